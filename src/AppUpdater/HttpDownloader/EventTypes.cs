/*
 * Declares the handler signatures for download events: one group for single download items, one
 * for whole tasks, and one for detected pending downloads.
 */
namespace AppUpdater.HttpDownloader
{
    /// <summary>
    /// Item-level handlers take distinct event-args types for progress, start, completion and
    /// error.
    /// </summary>
    public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);
    public delegate void DownloadStartedEventHandler(object sender, DownloadStartedEventArgs e);
    public delegate void DownloadCompletedEventHandler(object sender, DownloadItemEventArgs e);
    public delegate void DownloadErrorEventHandler(object sender, DownloadItemErrorEventArgs e);

    /// <summary>
    /// Task-level handlers: started and completed share TaskEventArgs, while progress and error
    /// take their own argument types.
    /// </summary>
    public delegate void DownloadTaskProgressEventHandler(object sender, DownloadTaskProgressEventArgs e);
    public delegate void DownloadTaskStartedEventHandler(object sender, TaskEventArgs e);
    public delegate void DownloadTaskCompletedEventHandler(object sender, TaskEventArgs e);
    public delegate void DownloadTaskErrorEventHandler(object sender, DownloadTaskErrorEventArgs e);

    public delegate void PendingDownloadsDetectedEventHandler(object sender, PendingDownloadsDetectedEventArgs e);

}
