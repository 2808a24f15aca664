using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xunit;

namespace Alrinia.Tests
{
    /// <summary>
    /// One loopback HttpListener (127.0.0.1, free port) for the whole run; AppPaths.ServerHost and
    /// FeedbackHost point at it when the test assembly loads, before any client is made. Each test
    /// sets the reply function and reads the calls it got. It stops by itself after ten minutes or
    /// when the run ends.
    /// </summary>
    internal static class LoopbackServer
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StartWithTheRun()
        {
            Start();
        }

        public sealed class Call
        {
            public string Method;
            public string Json;
            public string Form;
            public NameValueCollection Headers;
        }

        public static readonly ConcurrentQueue<Call> Calls = new ConcurrentQueue<Call>();

        public static Func<Call, string> Reply = call => string.Empty;

        private static HttpListener listener;

        // Held so the ten-minute stop is not collected before it fires.
        private static Timer stopTimer;

        public static void Start()
        {
            lock (Calls)
            {
                if (listener != null)
                {
                    return;
                }
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                string url = "http://127.0.0.1:" + port + "/";
                listener = new HttpListener();
                listener.Prefixes.Add(url);
                listener.Start();
                AppPaths.ServerHost = url;
                AppPaths.FeedbackHost = url;
                Task.Run(ServeAsync);
                stopTimer = new Timer(_ => listener.Close(), null, TimeSpan.FromMinutes(10), Timeout.InfiniteTimeSpan);
                AppDomain.CurrentDomain.ProcessExit += (s, e) => listener.Close();
            }
        }

        /// <summary>
        /// Clears the calls and sets the reply for the next test.
        /// </summary>
        public static void Serve(Func<Call, string> reply)
        {
            Start();
            while (Calls.TryDequeue(out _)) { }
            Reply = reply;
        }

        public static string Ok(object data)
        {
            return JsonConvert.SerializeObject(new { Status = new { success = true, code = 0, message = "" }, Data = data });
        }

        public static string Refused(int code, string message)
        {
            return JsonConvert.SerializeObject(new { Status = new { success = false, code, message, description = message } });
        }

        private static async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string form = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Dictionary<string, string> fields = form.Split('&', StringSplitOptions.RemoveEmptyEntries)
                    .Select(pair => pair.Split('=', 2))
                    .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : string.Empty);
                Call call = new Call
                {
                    Method = fields.TryGetValue("Sifre", out string method) ? method : null,
                    Json = fields.TryGetValue("JsonDeger", out string json) ? json : null,
                    Form = form,
                    Headers = context.Request.Headers
                };
                Calls.Enqueue(call);
                byte[] reply = Encoding.UTF8.GetBytes(Reply(call) ?? string.Empty);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(reply);
                context.Response.Close();
            }
        }
    }

    [CollectionDefinition("loopback", DisableParallelization = true)]
    public sealed class LoopbackCollection
    {
    }

    /// <summary>
    /// The language culture names are hidden, so the tests read every text key as its own text.
    /// </summary>
    internal sealed class KeysAsText : ITextHandler
    {
        public static void Install() =>
            typeof(ServiceRegistry).GetField("languageManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new KeysAsText());

        public void ClearText() { }
        public string FormatText(string text) => text;
        public string TrimText(string text) => text;
        public void ResetText() { }
        public void FlushText() { }
    }
}
