using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;
using AppUpdater.HttpDownloader;

namespace AppUpdater
{
    /// <summary>
    /// Reads the update manifest at a URL and, when it names a newer version, downloads that
    /// build, checks its MD5 and puts it in place of the running one for the next start.
    /// </summary>
    public class SimpleAppUpdater
    {
        /// <summary>
        /// How long each download may take before the update gives up.
        /// </summary>
        private const int MaxWaitSeconds = 60;

        private string _ManifestUrl;

        public SimpleAppUpdater(string manifestUrl)
        {
            _ManifestUrl = manifestUrl;
        }

        public string AppCurrentVersion
        {
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Runs inside the main window's constructor, so every failure ends in the returned
        /// status and nothing is thrown.
        /// </summary>
        public UpdateStatus Startup(string[] args)
        {
            UpdateStatus status = new UpdateStatus();
            string manifestFile = null;
            try
            {
                manifestFile = Path.GetTempFileName();
                string reason = Fetch(_ManifestUrl, manifestFile);
                if (reason != null)
                {
                    status.Message = "The update check failed: " + reason;
                    return status;
                }

                UpdateInfo info;
                using (FileStream fs = File.OpenRead(manifestFile))
                {
                    info = (UpdateInfo)new XmlSerializer(typeof(UpdateInfo)).Deserialize(fs);
                }
                info.CheckSucceeded = true;

                if (new Version(info.LatestAvailableVersion) <= new Version(AppCurrentVersion))
                {
                    status.Message = "This version (" + AppCurrentVersion + ") is the latest.";
                    return status;
                }

                string image = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, info.ImageName);
                string newImage = image + ".new";
                reason = Fetch(info.DownloadLocation, newImage);
                if (reason != null)
                {
                    status.Message = "The download of version " + info.LatestAvailableVersion + " failed: " + reason;
                    return status;
                }

                byte[] hash;
                using (FileStream fs = File.OpenRead(newImage))
                {
                    hash = MD5.Create().ComputeHash(fs);
                }
                if (info.Md5Hash == null || !System.Linq.Enumerable.SequenceEqual(hash, info.Md5Hash))
                {
                    File.Delete(newImage);
                    status.Message = "The download of version " + info.LatestAvailableVersion + " failed its MD5 check.";
                    return status;
                }

                File.Delete(image + ".old");
                File.Move(image, image + ".old");
                File.Move(newImage, image);
                status.Success = true;
                status.Message = "Version " + info.LatestAvailableVersion + " is installed; it takes effect at the next start.";
            }
            catch (Exception ex)
            {
                status.Message = "The update failed: " + ex.Message;
            }
            finally
            {
                // A download that timed out may still hold the file open.
                try { File.Delete(manifestFile); }
                catch (Exception) { }
            }
            return status;
        }

        /// <summary>
        /// Downloads url to file; returns null when that worked, else the reason it did not.
        /// </summary>
        private string Fetch(string url, string file)
        {
            string reason = "no answer within " + MaxWaitSeconds + " seconds";
            DownloadTask task = new DownloadTask();
            task.Items.Add(new DownloadItem(url, file));
            task.TaskError += delegate(object sender, DownloadTaskErrorEventArgs e) { reason = e.Exception.Message; };
            new DownloadEngine().Download(task, TimeSpan.FromSeconds(MaxWaitSeconds));
            return (task.State == DownloadTaskState.Completed) ? null : reason;
        }
    }
}
