using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Views;
using Xunit;

namespace Alrinia.Tests
{
    public class DownloadTests
    {
        // A job the scheduler can start, pause and cancel without a network.
        private sealed class QueuedJob : IEventSource
        {
            private EventHandler<ValueChangedEventArgs> handlers;
            public QueuedJob(string id) { Id = id; }
            public string Id { get; }
            public ReadingState DownloadStatus { get; private set; } = ReadingState.STARTING;
            public float Progress => 0;
            public bool Started;
            public void AddProgressHandler(EventHandler<ValueChangedEventArgs> handler) => handlers += handler;
            public void RemoveProgressHandler(EventHandler<ValueChangedEventArgs> handler) => handlers -= handler;
            public void SetEnabled(bool enabled) { Started = true; DownloadStatus = ReadingState.RUNNING; }
            public void BeginUpdate() => DownloadStatus = ReadingState.RUNNING;
            public void EndUpdate() { }
            public void Refresh() => DownloadStatus = ReadingState.FAILED;
            public void SetStatus(string status) { }
            public void Pause() { DownloadStatus = ReadingState.PAUSED; Raise(JobEventKind.Updated); }
            public void Cancel() => DownloadStatus = ReadingState.CANCELED;
            public void Raise(JobEventKind kind) => handlers?.Invoke(this, new ValueChangedEventArgs(kind));
        }

        [Fact]
        public void QueueRunsOneJobAtATimeHonoursQueueFirstAndMovesOnAfterFinishAndCancel()
        {
            var scheduler = new TaskScheduler2();
            var stopped = new List<string>();
            scheduler.AddTaskStopped((s, t) => stopped.Add(t.Id));
            QueuedJob a = new QueuedJob("a"), b = new QueuedJob("b"), c = new QueuedJob("c"), d = new QueuedJob("d");

            scheduler.EnqueueTask(a, false);
            scheduler.EnqueueTask(b, false);
            scheduler.EnqueueTask(c, true);
            scheduler.EnqueueTask(d, false);

            Assert.True(a.Started);
            Assert.Equal(new[] { "c", "b", "d" }, scheduler.GetPendingTasks().Select(t => t.Id));

            a.Raise(JobEventKind.Finished);
            Assert.True(c.Started);
            Assert.False(b.Started);

            scheduler.RemoveTask("c");
            Assert.Equal(ReadingState.CANCELED, c.DownloadStatus);
            Assert.Equal(new[] { "c" }, stopped);
            Assert.True(b.Started);

            b.Raise(JobEventKind.ErrorOcurred);
            Assert.Equal(new[] { "b" }, scheduler.GetFinishedTasks().Select(t => t.Id));
            Assert.True(d.Started);
        }

        [Fact]
        public void PausedJobGoesBackToTheHeadOfTheQueueAndResumesFirst()
        {
            var scheduler = new TaskScheduler2();
            QueuedJob a = new QueuedJob("a"), b = new QueuedJob("b");
            scheduler.EnqueueTask(a, false);
            scheduler.EnqueueTask(b, false);

            scheduler.PauseAll();
            Assert.Equal(new[] { "a", "b" }, scheduler.GetPendingTasks().Select(t => t.Id));
            Assert.False(b.Started);

            scheduler.ResumeAll();
            Assert.Equal(ReadingState.RUNNING, a.DownloadStatus);
            Assert.False(b.Started);

            // One job paused from its row stays paused instead of being resumed by its own requeue.
            scheduler.StartTask("a");
            Assert.Equal(ReadingState.PAUSED, a.DownloadStatus);
            Assert.False(b.Started);
        }

        [Fact]
        public async Task FileStepsRetryOnlyWhileTheFileIsBrieflyLocked()
        {
            int calls = 0;
            await FileUtils.RetryAsync(() => { if (++calls < 3) throw new IOException("in use", unchecked((int)0x80070020)); }, "t", null);
            Assert.Equal(3, calls);

            calls = 0;
            await Assert.ThrowsAsync<FileNotFoundException>(() => FileUtils.RetryAsync(() => { calls++; throw new FileNotFoundException(); }, "t", null));
            Assert.Equal(1, calls);
            await Assert.ThrowsAsync<OperationCanceledException>(() => FileUtils.RetryAsync(() => { }, "t", () => true));
        }

        [Fact]
        public void FilesOfABookFolderAreCountedByPattern()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bk" + Guid.NewGuid().ToString("N"))).FullName;
            foreach (string name in new[] { "1.html", "2.html", "1.apk" })
                File.WriteAllText(Path.Combine(folder, name), "");

            Assert.Equal(2, FileUtils.CountFiles(folder, "*.html"));
            Assert.Equal(1, FileUtils.CountFiles(folder, "*.apk"));
            Assert.Equal(0, FileUtils.CountFiles(Path.Combine(folder, "none"), "*.apk"));
        }
    }
}
