/*
 * Lists the states of a download task; None is zero, so it is the default value.
 */
namespace AppUpdater.HttpDownloader
{
    public enum DownloadTaskState
    {
        None = 0,
        InProgress = 1,
        Completed = 2,
        DownloadError = 3,
        Cancelled = 4,
    }
}
