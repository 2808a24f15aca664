// Stand-in for the obfuscator's code interpreter (HandlerHost) and the loader of its encrypted resource
// (EmbeddedResourceLoader). The interpreter and the resource that holds the virtualized method bodies are
// not part of the source. This stand-in runs no hidden body: a call that returns a value gives the default
// of the calling method's return type (null for a reference type), a call without a result does nothing.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

internal static class EmbeddedResourceLoader
{
    private static readonly HandlerHost host = new HandlerHost();

    public static HandlerHost AcquireHandle()
    {
        return host;
    }

    public static Stream GetResourceStream()
    {
        return Stream.Null;
    }
}

internal sealed class HandlerHost
{
    public object lso(Stream resource, string methodKey, object[] args)
    {
        return DefaultOfCaller();
    }

    public void giv(Stream resource, string methodKey, object[] args)
    {
    }

    public object Invoke(Stream resource, string methodKey, object[] args)
    {
        return DefaultOfCaller();
    }

    public object InvokeWithResult(Stream resource, string methodKey, object[] args)
    {
        return DefaultOfCaller();
    }

    public void Run(Stream resource, string methodKey, object[] args)
    {
    }

    public void Execute(Stream resource, string methodKey, object[] args) { }

    private static object DefaultOfCaller()
    {
        foreach (StackFrame frame in new StackTrace().GetFrames())
        {
            MethodInfo method = frame.GetMethod() as MethodInfo;
            if (method == null || method.DeclaringType == typeof(HandlerHost))
            {
                continue;
            }
            Type type = method.ReturnType;
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
        return null;
    }
}
