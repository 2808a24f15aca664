/*
 * Builds a JavaScript call from a function name and JSON-serialized arguments joined by fixed
 * separator strings, runs it in the WebView2, and returns the result string that
 * ExecuteScriptAsync gives back.
 */
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;

public static class WebView2Extensions
{
	public static async Task<string> CallScriptAsync(this WebView2 webView, string functionName, params object[] arguments)
	{
		string script = functionName + CallerCheck.anw(1061128381);
		for (int i = 0; i < arguments.Length; i++)
		{
			// Serializing each argument quotes and escapes strings before they go into the script.
			script += JsonConvert.SerializeObject(arguments[i]);
			if (i < arguments.Length - 1)
			{
				script += CallerCheck.anw(1061128334);
			}
		}
		script += CallerCheck.anw(1061126488);
		return await webView.ExecuteScriptAsync(script);
	}
}
