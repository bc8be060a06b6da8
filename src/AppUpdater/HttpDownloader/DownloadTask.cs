/*
 * Holds the ordered list of items, the task's state and a one-shot end signal, and raises the
 * download events for DownloadEngine. The engine sets State and calls the internal On methods.
 * Each of those calls its handlers synchronously on the calling thread, so handlers run on the
 * worker thread, except TaskStarted, which runs on the thread that began the download. A handler
 * cancels by setting Cancel on the args, which the engine reads after the call returns. End sets
 * the signal that WaitForEnd waits on.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace AppUpdater.HttpDownloader
{
    /// <summary>
    /// The items to fetch, in order, with the task's state and the events that the task raises
    /// while a DownloadEngine fetches it.
    /// </summary>
    public class DownloadTask
    {
        private List<DownloadItem> items = new List<DownloadItem>();
        private DownloadTaskState state = DownloadTaskState.None;
        /// <summary>
        /// A manual-reset event stays set once signalled, so any WaitForEnd after End returns true
        /// at once; nothing here resets it.
        /// </summary>
        private ManualResetEvent ended = new ManualResetEvent(false);

        public event DownloadStartedEventHandler DownloadStarted;
        public event DownloadProgressEventHandler DownloadProgress;
        public event DownloadCompletedEventHandler DownloadCompleted;
        public event DownloadErrorEventHandler DownloadError;

        public event DownloadTaskStartedEventHandler TaskStarted;
        public event DownloadTaskProgressEventHandler TaskProgress;
        public event DownloadTaskCompletedEventHandler TaskCompleted;
        public event DownloadTaskErrorEventHandler TaskError;

        /// <summary>
        /// Fill this before starting a download: the worker enumerates the list, and changing it
        /// during that enumeration throws, which ends the task in DownloadError.
        /// </summary>
        public List<DownloadItem> Items { get { return items; } }

        public DownloadTaskState State
        {
            get { return state; }
            // Only code in this assembly sets State; subscribers can only read it.
            internal set { state = value; }
        }

        /// <summary>
        /// Called by the engine once the end state's events are raised; releases WaitForEnd.
        /// </summary>
        internal void End()
        {
            ended.Set();
        }

        internal bool WaitForEnd(TimeSpan maxWaitTime)
        {
            // True if End was called within maxWaitTime, false on timeout.
            return ended.WaitOne(maxWaitTime);
        }

        internal void OnDownloadStarted(DownloadStartedEventArgs e)
        {
            // With no subscribers the event is null, and the null check turns raising it into a
            // no-op.
            if (DownloadStarted != null) DownloadStarted(this, e);
        }

        internal void OnDownloadProgress(DownloadProgressEventArgs e)
        {
            if (DownloadProgress != null) DownloadProgress(this, e);
        }

        internal void OnDownloadCompleted(DownloadItemEventArgs e)
        {
            if (DownloadCompleted != null) DownloadCompleted(this, e);
        }

        internal void OnDownloadError(DownloadItemErrorEventArgs e)
        {
            if (DownloadError != null) DownloadError(this, e);
        }

        internal void OnTaskStarted(TaskEventArgs e)
        {
            if (TaskStarted != null) TaskStarted(this, e);
        }

        internal void OnTaskProgress(DownloadTaskProgressEventArgs e)
        {
            if (TaskProgress != null) TaskProgress(this, e);
        }

        internal void OnTaskCompleted(TaskEventArgs e)
        {
            if (TaskCompleted != null) TaskCompleted(this, e);
        }

        internal void OnTaskError(DownloadTaskErrorEventArgs e)
        {
            if (TaskError != null) TaskError(this, e);
        }
    }
}
