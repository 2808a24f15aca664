/*
 * Gives a logging entry point whose calls the compiler removes unless DEBUG is defined.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;

internal sealed class DebugLog
{
	[Conditional("DEBUG")]
	public static void Log(string message)
	{
	}
}
