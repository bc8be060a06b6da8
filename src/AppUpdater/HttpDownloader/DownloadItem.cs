namespace AppUpdater.HttpDownloader
{
    /// <summary>
    /// One file to fetch: the URL to read and the local file to write it to.
    /// </summary>
    public class DownloadItem
    {
        private string url;
        private string localFile;

        public DownloadItem(string url, string localFile)
        {
            this.url = url;
            this.localFile = localFile;
        }

        public string Url { get { return url; } }
        public string LocalFile { get { return localFile; } }
    }
}
