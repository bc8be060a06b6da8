/*
 * Defines the record that XmlSerializer reads and writes for an update manifest, in the
 * urn:Ionic.Apps.Updates namespace. Each public field except CheckSucceeded maps to a child
 * element, and CheckSucceeded stays in memory only.
 */
using System;
using System.Xml.Serialization;

namespace AppUpdater
{
    // The attributes on this type control how it serializes.
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "urn:Ionic.Apps.Updates")]
    public class UpdateInfo
    {
        [System.Xml.Serialization.XmlElementAttribute()]
        public string              LatestAvailableVersion;
        [System.Xml.Serialization.XmlElementAttribute()]
        public string              ImageName;
        [System.Xml.Serialization.XmlElementAttribute()]
        public string              AssemblyFullName;
        [System.Xml.Serialization.XmlElementAttribute()]
        public DateTime            TimeStamp;
        /// <summary>
        /// The hash bytes are written as a hex string rather than the default base64.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "hexBinary")]
        public byte[]              Md5Hash;
        [System.Xml.Serialization.XmlElementAttribute()]
        public string              DownloadLocation;
        /// <summary>
        /// Any element that matches no other field is captured here whole, such as an embedded
        /// signature block.
        /// </summary>
        [System.Xml.Serialization.XmlAnyElement()]
        public System.Xml.XmlElement Signature;
        
        
        // Fields
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool               CheckSucceeded;

        /// <summary>
        /// TimeStamp defaults to the local time of construction; when deserializing, a TimeStamp
        /// element in the input replaces it.
        /// </summary>
        public UpdateInfo()
        {
            this.TimeStamp = System.DateTime.Now;
        }
    }
}
