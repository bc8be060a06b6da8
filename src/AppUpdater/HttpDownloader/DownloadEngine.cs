/*
 * Downloads each item of a task in list order on one background thread, copying each response body
 * to its local file in 8192-byte chunks and raising the task's events along the way. BeginDownload
 * marks the task in progress and raises TaskStarted on the caller's thread, then starts a worker.
 * The worker's Run passes each item to Fetch, turns a negative byte count into Cancelled and any
 * exception into DownloadError, and always signals the task's end. Download is the blocking form:
 * it starts the same work and waits up to a limit for that signal.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace AppUpdater.HttpDownloader
{
    /// <summary>
    /// Fetches the items of a DownloadTask over HTTP, one after another, on a background thread.
    /// </summary>
    public class DownloadEngine : IDownloader
    {
        private const int BufferSize = 8192;

        /// <summary>
        /// Download returns nothing, so a caller tells a finished task from a timed-out one only by
        /// task.State, which stays InProgress while the worker is still running.
        /// </summary>
        public void Download(DownloadTask task, TimeSpan maxWaitTime)
        {
            BeginDownload(task);
            task.WaitForEnd(maxWaitTime);
        }

        public void BeginDownload(DownloadTask task)
        {
            // These run on the caller's thread before the worker exists, so TaskStarted comes
            // before every event the worker raises.
            task.State = DownloadTaskState.InProgress;
            task.OnTaskStarted(new TaskEventArgs(task));

            Thread worker = new Thread(delegate() { Run(task); });
            // A background thread, so an unfinished download does not keep the process alive.
            worker.IsBackground = true;
            worker.Start();
        }

        private void Run(DownloadTask task)
        {
            DownloadItem current = null;
            try
            {
                // Bytes of the items already finished, passed to Fetch so task progress
                // accumulates across items: after a 20000-byte item, the next item's progress
                // starts at 20000.
                long taskDone = 0;
                foreach (DownloadItem item in task.Items)
                {
                    current = item;
                    long bytes = Fetch(task, item, taskDone);
                    if (bytes < 0)
                    {
                        // On a cancel, the remaining items are skipped and no completed or error
                        // event is raised.
                        task.State = DownloadTaskState.Cancelled;
                        return;
                    }
                    taskDone += bytes;
                    task.OnDownloadCompleted(new DownloadItemEventArgs(item));
                }
                task.State = DownloadTaskState.Completed;
                task.OnTaskCompleted(new TaskEventArgs(task));
            }
            catch (Exception ex)
            {
                // Both error events name the item in progress, and the item event comes first.
                task.State = DownloadTaskState.DownloadError;
                task.OnDownloadError(new DownloadItemErrorEventArgs(current, ex));
                task.OnTaskError(new DownloadTaskErrorEventArgs(task, ex));
            }
            finally
            {
                // This runs on every exit, including the cancel return, so WaitForEnd is always
                // released; State is set before this, so a waiter reads the final state.
                task.End();
            }
        }

        /// <summary>
        /// Writes one item to its local file. Returns the bytes written, or -1 when a handler
        /// cancelled; a cancelled item leaves no file. The task's progress counts the bytes of
        /// the items already done plus those of this one.
        /// </summary>
        private long Fetch(DownloadTask task, DownloadItem item, long taskDone)
        {
            DownloadStartedEventArgs started = new DownloadStartedEventArgs(item);
            task.OnDownloadStarted(started);
            // A cancel here comes before any request, so no local file is created.
            if (started.Cancel) return -1;

            WebRequest request = WebRequest.Create(item.Url);
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            {
                // ContentLength is -1 when the response gives no length.
                long total = response.ContentLength;
                long done = 0;
                bool cancelled = false;
                using (FileStream output = File.Create(item.LocalFile))
                {
                    byte[] buffer = new byte[BufferSize];
                    int n;
                    // The cancel flag is checked before the next read, so a handler's cancel takes
                    // effect after the chunk it was told about; a Read of 0 ends the loop.
                    while (!cancelled && (n = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, n);
                        done += n;
                        DownloadProgressEventArgs progress = new DownloadProgressEventArgs(total, done, item);
                        task.OnDownloadProgress(progress);
                        // The task total is the finished items plus this item's length, not the
                        // whole task's size; for items of 20000 and 3 bytes, the second ends at
                        // 20003/20003, or -1 when the length is unknown.
                        DownloadTaskProgressEventArgs taskProgress = new DownloadTaskProgressEventArgs(
                            (total < 0) ? -1 : taskDone + total, taskDone + done, task);
                        task.OnTaskProgress(taskProgress);
                        cancelled = progress.Cancel || taskProgress.Cancel;
                    }
                }
                // The using block has already closed the file, so the delete does not hit an open
                // handle.
                if (cancelled)
                {
                    File.Delete(item.LocalFile);
                    return -1;
                }
                return done;
            }
        }
    }
}
