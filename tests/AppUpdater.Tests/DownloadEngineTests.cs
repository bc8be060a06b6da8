/*
 * Runs DownloadEngine against a local TestServer and checks the files written, the final states
 * and the order of events. xUnit makes a new instance for each test, so each test gets a fresh
 * server, temp directory and log, which Dispose removes. MakeTask wires every event to a log line,
 * so whole event sequences can be compared as lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AppUpdater.HttpDownloader;
using Xunit;

namespace AppUpdater.Tests
{
    public class DownloadEngineTests : IDisposable
    {
        private TestServer server = new TestServer();
        private string dir = Directory.CreateTempSubdirectory().FullName;
        private List<string> log = new List<string>();

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Each name is both the URL path on the server and the file name in the temp directory.
        /// </summary>
        private DownloadTask MakeTask(params string[] names)
        {
            DownloadTask task = new DownloadTask();
            foreach (string name in names)
                task.Items.Add(new DownloadItem(server.BaseUrl + name, Path.Combine(dir, name)));
            task.TaskStarted += delegate { log.Add("task started"); };
            task.DownloadStarted += delegate(object s, DownloadStartedEventArgs e) { log.Add("started " + Path.GetFileName(e.DownloadItem.LocalFile)); };
            // How many progress lines appear depends on how the network splits the body, so tests
            // check only the last one before completion. The log is never empty here, because
            // TaskStarted has already been logged.
            task.DownloadProgress += delegate(object s, DownloadProgressEventArgs e)
            {
                string line = "progress " + e.BytesTransferred + "/" + e.BytesTotal;
                if (log[log.Count - 1] != line) log.Add(line);
            };
            task.DownloadCompleted += delegate(object s, DownloadItemEventArgs e) { log.Add("completed " + Path.GetFileName(e.DownloadItem.LocalFile)); };
            task.DownloadError += delegate(object s, DownloadItemErrorEventArgs e) { log.Add("error " + Path.GetFileName(e.DownloadItem.LocalFile)); };
            task.TaskCompleted += delegate { log.Add("task completed"); };
            // Logs True or False for whether the failure was a WebException.
            task.TaskError += delegate(object s, DownloadTaskErrorEventArgs e) { log.Add("task error " + (e.Exception is System.Net.WebException)); };
            return task;
        }

        [Fact]
        public void TaskOfTwoItemsCompletesWithFilesAndEventsInOrder()
        {
            // 20000 bytes is more than the 8192-byte buffer, so it takes at least three reads; the
            // seeded Random keeps the content the same on every run.
            byte[] big = new byte[20000];
            new Random(1).NextBytes(big);
            server.Files["/a.bin"] = big;
            server.Files["/b.txt"] = new byte[] { 1, 2, 3 };
            long lastTaskTransferred = 0;
            DownloadTask task = MakeTask("a.bin", "b.txt");
            task.TaskProgress += delegate(object s, DownloadTaskProgressEventArgs e) { lastTaskTransferred = e.BytesTransferred; };

            new DownloadEngine().Download(task, TimeSpan.FromSeconds(30));

            Assert.Equal(DownloadTaskState.Completed, task.State);
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(dir, "a.bin")));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "b.txt")));
            Assert.Equal("task started", log[0]);
            Assert.Equal("started a.bin", log[1]);
            // The server sends Content-Length, so the last progress line before completion shows
            // the full 20000/20000.
            Assert.Equal("progress 20000/20000", log[log.IndexOf("completed a.bin") - 1]);
            Assert.Equal(new string[] { "started b.txt", "progress 3/3", "completed b.txt", "task completed" },
                log.GetRange(log.IndexOf("completed a.bin") + 1, 4).ToArray());
            // 20000 from the first item plus 3 from the second.
            Assert.Equal(20003, lastTaskTransferred);
        }

        [Fact]
        public void NotFoundEndsInDownloadErrorWithTheItemsErrorEvent()
        {
            // "missing" is not in Files, so the server answers 404 and GetResponse throws a
            // WebException; no progress line appears because no body is read.
            DownloadTask task = MakeTask("missing");

            new DownloadEngine().Download(task, TimeSpan.FromSeconds(30));

            Assert.Equal(DownloadTaskState.DownloadError, task.State);
            Assert.Equal(new string[] { "task started", "started missing", "error missing", "task error True" }, log.ToArray());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CancelFromAHandlerEndsCancelledWithNoFile(bool inProgress)
        {
            server.Files["/a.bin"] = new byte[100];
            DownloadTask task = MakeTask("a.bin");
            // With false, the cancel happens in DownloadStarted before any request; with true, it
            // happens after the first chunk is written, and the file is then deleted.
            if (inProgress)
                task.DownloadProgress += delegate(object s, DownloadProgressEventArgs e) { e.Cancel = true; };
            else
                task.DownloadStarted += delegate(object s, DownloadStartedEventArgs e) { e.Cancel = true; };

            new DownloadEngine().Download(task, TimeSpan.FromSeconds(30));

            Assert.Equal(DownloadTaskState.Cancelled, task.State);
            Assert.False(File.Exists(Path.Combine(dir, "a.bin")));
            Assert.DoesNotContain("task completed", log);
            Assert.DoesNotContain("completed a.bin", log);
        }

        [Fact]
        public void DownloadWaitsNoLongerThanMaxWaitTime()
        {
            // "slow" is not served, so the server sleeps 3000 ms before answering 404; the 2500 ms
            // bound leaves slack above the 300 ms wait while staying under that delay.
            server.DelayMs = 3000;
            DownloadTask task = MakeTask("slow");
            Stopwatch watch = Stopwatch.StartNew();

            new DownloadEngine().Download(task, TimeSpan.FromMilliseconds(300));

            Assert.True(watch.ElapsedMilliseconds < 2500);
            // The worker is still blocked waiting for the server's answer when Download returns.
            Assert.Equal(DownloadTaskState.InProgress, task.State);
        }
    }
}
