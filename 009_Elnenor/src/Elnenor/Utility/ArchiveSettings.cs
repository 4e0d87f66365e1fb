/*
 * Plain serializable configuration records for several archive targets, one class per target,
 * holding connection, credential and location values as public fields with no methods or
 * validation. Fields with an initializer start at that value; the rest start at their type
 * default, so strings are null, numbers zero and flags false until a caller sets them. The
 * Serializable attribute lets runtime serializers copy whole records, which stores credential
 * fields in the same output as the other values.
 */
using System;

namespace Elnenor.Utility
{
    [Serializable]
    public class ArchiveDivaSettings
    {
        #region Data Members
        public String URL;
        public String Username;
        public String Password;
        public String Source;
        public String Media;
        public String FilePathRoot;
        #endregion
    }

    [Serializable]
    public class ArchiveAmazonS3Settings
    {
		#region Data Members
		public string AccessKey;
        public string SecretKey;
        public string BucketName;
        public string RegionName;
        public string ServerURL;
        public string FileURL;
        /// <summary>
        /// Chunk encoding stays off unless a caller sets this flag.
        /// </summary>
        public bool UseChunkEncoding = false;

        #endregion
    }

    [Serializable]
    public class ArchiveGoogleCloudStorageSettings
    {
        #region Data Members
        public string GoogleSAccessKey;
        public string GoogleSSecretKey;
        public string GoogleSBucketName;
        public string GoogleSRegionName;
        public string GoogleSServerURL;
        public string GoogleSFileURL;
        public string GoogleSCredentialFileContent;
        /// <summary>
        /// Starts at zero when not set, since no initializer gives it a size.
        /// </summary>
        public int GoogleSChunkSize;
        #endregion
    }

    [Serializable]
    public class ArchiveSonyODASettings
    {
        #region Data Members
        public String ODABasePath;
        public String ODAPhysicalPath;
        public String ODAServerIP = "10.7.10.42";
        public String ODAServerPort = "8080";
        public String ODAAppID = "<ODA_APP_ID>";
        /// <summary>
        /// Starts as an empty string, not null, so string calls on it work without a null check.
        /// </summary>
        public string ODACatalogID = String.Empty;

        public string ODACartridgeID = String.Empty;

        #endregion
    }

    [Serializable]
    public class ArchiveStorenextSettings
    {
        #region Data Members
        public string ObjectID;
        public string MediaID;
        /// <summary>
        /// Starts at zero when not set.
        /// </summary>
        public int CopyCount;
        /// <summary>
        /// These three start empty rather than null, unlike the identifiers above them.
        /// </summary>
        public string ServerURL = string.Empty;
        public string DirectoryOld = string.Empty;
        public string DirectoryNew = string.Empty;

        public string LattusURL = "https://demo.lattusdemo.com";
        public string LattusAccessKey = "<LATTUS_ACCESS_KEY>";
        public string LattusSecretKey = "<LATTUS_SECRET_KEY>";
        public string LattusBucketName = "<LATTUS_BUCKET_NAME>";

        #endregion
    }

    [Serializable]
    public class ArchiveArchiwareP5Settings
    {
        #region Data Members
        public string ArchiveVolume;
        public string LocalDriveLetter;
        public string ServerIP = "10.7.10.59";
        public string ServerPort = "9001";
        public string UserName = "Administrator";
        public string Password = "<P5_PASSWORD>";
        /// <summary>
        /// Kept as a string even though the default is numeric.
        /// </summary>
        public string ArchivePlan = "10002";

        #endregion
    }

    [Serializable]
    public class ArchiveFlashNetSettings
    {
        #region Data Members
        public string Cluster1;
        public string Cluster2;
        public string VolumeGroup;
        public string UserName;
        /// <summary>
        /// The only numeric default in this class; the other fields start null.
        /// </summary>
        public int Port = 8199;

        #endregion
    }

}
