/*
 * Declares two ways to run a DownloadTask: one given a maximum wait time, one without.
 */
using System;

namespace AppUpdater.HttpDownloader
{
    public interface IDownloader
    {
        void Download(DownloadTask task,TimeSpan maxWaitTime);
        void BeginDownload(DownloadTask task);
    }
}
