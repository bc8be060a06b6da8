/*
 * Runs SimpleAppUpdater.Startup against a TestServer that serves a serialized manifest and a new
 * build. The tests check the file swap, the MD5 check, and failures that end in a returned status
 * rather than an exception. The image is a uniquely named file in the application base directory,
 * because Startup resolves ImageName there; Dispose removes it along with its .old and .new files.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Xunit;

namespace AppUpdater.Tests
{
    public class SimpleAppUpdaterTests : IDisposable
    {
        private TestServer server = new TestServer();
        /// <summary>
        /// The "N" format gives a GUID without separators, so each test instance works on its own
        /// file.
        /// </summary>
        private string imageName = "UpdateTest-" + Guid.NewGuid().ToString("N") + ".exe";
        private string image;
        private SimpleAppUpdater updater;
        private byte[] oldBytes = Encoding.ASCII.GetBytes("old build");
        private byte[] newBytes = Encoding.ASCII.GetBytes("new build");

        public SimpleAppUpdaterTests()
        {
            image = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, imageName);
            File.WriteAllBytes(image, oldBytes);
            server.Files["/app.exe"] = newBytes;
            updater = new SimpleAppUpdater(server.BaseUrl + "manifest.xml");
        }

        public void Dispose()
        {
            server.Dispose();
            foreach (string suffix in new string[] { "", ".old", ".new" })
                File.Delete(image + suffix);
        }

        /// <summary>
        /// Serialized with the same XmlSerializer type that Startup deserializes; DownloadLocation
        /// points at the server's /app.exe.
        /// </summary>
        private void ServeManifest(string version, byte[] md5)
        {
            UpdateInfo info = new UpdateInfo();
            info.LatestAvailableVersion = version;
            info.ImageName = imageName;
            info.Md5Hash = md5;
            info.DownloadLocation = server.BaseUrl + "app.exe";
            MemoryStream ms = new MemoryStream();
            new XmlSerializer(typeof(UpdateInfo)).Serialize(ms, info);
            server.Files["/manifest.xml"] = ms.ToArray();
        }

        private string NewerVersion()
        {
            Version current = new Version(updater.AppCurrentVersion);
            return new Version(current.Major + 1, 0, 0, 0).ToString();
        }

        [Fact]
        public void NewerVersionWithRightMd5IsInstalledAndOldOneKept()
        {
            // This is the correct hash of the bytes served as /app.exe, so the check passes.
            ServeManifest(NewerVersion(), MD5.HashData(newBytes));

            UpdateStatus status = updater.Startup(new string[0]);

            Assert.True(status.Success, status.Message);
            Assert.Contains(NewerVersion(), status.Message);
            Assert.Equal(newBytes, File.ReadAllBytes(image));
            // The previous build survives as .old after the swap.
            Assert.Equal(oldBytes, File.ReadAllBytes(image + ".old"));
            Assert.False(File.Exists(image + ".new"));
        }

        [Fact]
        public void WrongMd5LeavesTheImageAsItWas()
        {
            // The hash of the old bytes cannot match the downloaded new bytes, so the .new file is
            // deleted before any file is moved.
            ServeManifest(NewerVersion(), MD5.HashData(oldBytes));

            UpdateStatus status = updater.Startup(new string[0]);

            Assert.False(status.Success);
            Assert.Contains("MD5", status.Message);
            Assert.Equal(oldBytes, File.ReadAllBytes(image));
            Assert.False(File.Exists(image + ".new"));
            Assert.False(File.Exists(image + ".old"));
        }

        [Fact]
        public void VersionNotNewerDownloadsNothing()
        {
            // An equal version counts as not newer; Requests proves /app.exe was never asked for.
            ServeManifest(updater.AppCurrentVersion, MD5.HashData(newBytes));

            UpdateStatus status = updater.Startup(new string[0]);

            Assert.False(status.Success);
            Assert.Contains("latest", status.Message);
            Assert.DoesNotContain("/app.exe", server.Requests);
            Assert.Equal(oldBytes, File.ReadAllBytes(image));
        }

        [Theory]
        [InlineData(null, "404")]
        [InlineData("<UpdateInfo", "update failed")]
        [InlineData("not a version", "update failed")]
        public void ManifestThatCannotBeHadOrReadFailsWithoutThrowing(string manifest, string expected)
        {
            // With null, nothing is served and the fetch fails with a 404 reason. "<UpdateInfo" is
            // cut-off XML that fails to deserialize, and "not a version" is valid XML whose
            // version string fails to parse; Startup's catch turns both into "The update failed".
            if (manifest == "not a version")
                ServeManifest(manifest, MD5.HashData(newBytes));
            else if (manifest != null)
                server.Files["/manifest.xml"] = Encoding.ASCII.GetBytes(manifest);

            UpdateStatus status = updater.Startup(new string[0]);

            Assert.False(status.Success);
            Assert.Contains(expected, status.Message);
            Assert.DoesNotContain("/app.exe", server.Requests);
            Assert.Equal(oldBytes, File.ReadAllBytes(image));
        }
    }
}
