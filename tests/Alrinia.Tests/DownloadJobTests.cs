using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Views;
using Xunit;

namespace Alrinia.Tests
{
    public class DownloadJobTests
    {
        // One file from a loopback listener, as BookArchiveHandler queues it: primary and spare URL, folder, name.
        private sealed class FileJob : DownloadJob
        {
            private readonly ClientSettings item = new ClientSettings();
            public readonly ConcurrentQueue<JobEventKind> Events = new ConcurrentQueue<JobEventKind>();
            public readonly TaskCompletionSource<JobEventKind> Ended = new TaskCompletionSource<JobEventKind>();

            public FileJob(string primary, string spare, string folder) : base("7")
            {
                item.SetFirstText(primary);
                item.SetSecondText(spare);
                item.SetThirdText(folder);
                item.SetFourthText("0000000007.bin");
                item.SetFifthText("7");
                AddProgressHandler((s, e) =>
                {
                    Events.Enqueue(e.GetValue());
                    if (e.GetValue() != JobEventKind.ProgressChanged && e.GetValue() != JobEventKind.Updated)
                        Ended.TrySetResult(e.GetValue());
                });
            }

            public string FinalPath => Path.Combine(item.GetThirdText(), item.GetFourthText());

            protected override Task<LinkedList<ClientSettings>> FetchQueueAsync(bool isUpdate)
            {
                SetCounts(0, 1);
                return Task.FromResult(new LinkedList<ClientSettings>(new[] { item }));
            }

            protected override Task<bool> FinalizeAsync() => Task.FromResult(File.Exists(FinalPath));
        }

        // Loopback server: /missing answers 404, /short sends half of what it announces, /file honours Range
        // and, when holdHalf is set, stops after the first half until released.
        private sealed class Server : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public readonly byte[] Content = Enumerable.Range(0, 64 * 1024).Select(i => (byte)(i * 7)).ToArray();
            public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
            public readonly SemaphoreSlim Release = new SemaphoreSlim(0);
            public bool HoldHalf;
            public readonly string Root;

            public Server()
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Root = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(Root);
                listener.Start();
                Task.Run(Loop);
            }

            private async Task Loop()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    _ = Task.Run(() => Serve(ctx));
                }
            }

            private async Task Serve(HttpListenerContext ctx)
            {
                string range = ctx.Request.Headers["Range"];
                Requests.Enqueue(ctx.Request.Url.AbsolutePath + " " + range);
                try
                {
                    if (ctx.Request.Url.AbsolutePath.StartsWith("/missing"))
                    {
                        ctx.Response.StatusCode = 404;
                        ctx.Response.Close();
                        return;
                    }
                    int from = range != null && range.StartsWith("bytes=") ? int.Parse(range.Substring(6).TrimEnd('-')) : 0;
                    if (from > 0)
                    {
                        ctx.Response.StatusCode = 206;
                        ctx.Response.AddHeader("Content-Range", $"bytes {from}-{Content.Length - 1}/{Content.Length}");
                    }
                    ctx.Response.ContentLength64 = Content.Length - from;
                    var output = ctx.Response.OutputStream;
                    if (ctx.Request.Url.AbsolutePath.StartsWith("/short"))
                    {
                        await output.WriteAsync(Content, from, (Content.Length - from) / 2);
                        ctx.Response.Abort();
                        return;
                    }
                    int half = HoldHalf && from == 0 ? Content.Length / 2 : Content.Length;
                    await output.WriteAsync(Content, from, half - from);
                    await output.FlushAsync();
                    if (half < Content.Length)
                    {
                        await Release.WaitAsync(TimeSpan.FromSeconds(10));
                        ctx.Response.Abort();
                        return;
                    }
                    ctx.Response.Close();
                }
                catch { }
            }

            public void Dispose()
            {
                listener.Stop();
                listener.Close();
            }
        }

        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dl" + Guid.NewGuid().ToString("N"))).FullName;

        private static async Task<JobEventKind> Ended(FileJob job) =>
            await job.Ended.Task.WaitAsync(TimeSpan.FromSeconds(30));

        [Fact]
        public async Task DownloadRetriesOnTheSpareUrlAndFinishes()
        {
            using var server = new Server();
            var job = new FileJob(server.Root + "missing/", server.Root + "file/", NewFolder());

            job.SetEnabled();

            Assert.Equal(JobEventKind.Finished, await Ended(job));
            Assert.Equal(server.Content, File.ReadAllBytes(job.FinalPath));
            Assert.False(File.Exists(job.FinalPath + ResumableDownload.UNCONFIRM_FILE_NAME));
            Assert.Equal(new[] { "missing", "file" }, server.Requests.Select(r => r.Split('/')[1]));
            Assert.Equal(JobEventKind.Finished, job.Events.Last());
            Assert.Contains(JobEventKind.ProgressChanged, job.Events);
        }

        [Fact]
        public async Task PausedDownloadResumesWhereItStopped()
        {
            using var server = new Server { HoldHalf = true };
            var job = new FileJob(server.Root + "file/", "", NewFolder());
            job.SetEnabled();
            for (int i = 0; i < 300 && job.GetCompletedBytes() < server.Content.Length / 2; i++)
                await Task.Delay(20);

            job.Pause();
            server.Release.Release();
            Assert.Equal(ReadingState.PAUSED, job.DownloadStatus);
            await Task.Delay(200);
            job.BeginUpdate();

            Assert.Equal(JobEventKind.Finished, await Ended(job));
            Assert.Equal(server.Content, File.ReadAllBytes(job.FinalPath));
            Assert.Equal(2, server.Requests.Count);
            Assert.EndsWith("bytes=" + server.Content.Length / 2 + "-", server.Requests.Last());
            var events = job.Events.ToList();
            Assert.True(events.IndexOf(JobEventKind.Updated) >= 0 && events.IndexOf(JobEventKind.Updated) < events.Count - 1);
            Assert.Single(events, JobEventKind.Finished);
        }

        [Fact]
        public async Task TruncatedDownloadFailsAfterItsRetriesAndLeavesNoFile()
        {
            using var server = new Server();
            var job = new FileJob(server.Root + "short/", server.Root + "short/", NewFolder());

            job.SetEnabled();

            Assert.Equal(JobEventKind.ErrorOcurred, await Ended(job));
            Assert.Equal(4, server.Requests.Count);
            Assert.False(File.Exists(job.FinalPath));
            Assert.False(File.Exists(job.FinalPath + ResumableDownload.UNCONFIRM_FILE_NAME));
        }

        private static string Zip(string path, params string[] names)
        {
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (string name in names)
                    using (var w = new StreamWriter(zip.CreateEntry(name).Open()))
                        w.Write("{}");
            return path;
        }

        [Fact]
        public void ArchiveIsValidOnlyAsAZipWithItsManifest()
        {
            string folder = NewFolder();

            Assert.Null(BookArchiveHandler.ValidateArchive(Zip(Path.Combine(folder, "good.zip"), "MANIFEST.json", "a.xhtml")));
            Assert.NotNull(BookArchiveHandler.ValidateArchive(Zip(Path.Combine(folder, "bare.zip"), "a.xhtml")));
            File.WriteAllBytes(Path.Combine(folder, "cut.zip"), File.ReadAllBytes(Path.Combine(folder, "good.zip")).Take(40).ToArray());
            Assert.NotNull(BookArchiveHandler.ValidateArchive(Path.Combine(folder, "cut.zip")));
        }

        [Fact]
        public async Task RepackedFolderIsAValidArchiveAndABrokenArchiveIsNotUnpacked()
        {
            // The extractor turns '/' into '\' (Windows paths), so these paths are relative names without slashes.
            string name = "pack" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(name);
            File.WriteAllText(Path.Combine(name, "MANIFEST.json"), "{}");
            var extractor = new ZipExtractor(name + ".zip");

            Assert.True(await extractor.CopyPathAsync(name, name + ".zip"));
            Assert.Null(BookArchiveHandler.ValidateArchive(name + ".zip"));

            File.WriteAllBytes(name + ".bad", new byte[100]);
            Assert.False(await extractor.ExtractArchiveAsync(name + "out", name + ".bad"));
            Assert.False(Directory.Exists(name + "out"));
            Directory.Delete(name, true);
            File.Delete(name + ".zip");
            File.Delete(name + ".bad");
        }
    }
}
