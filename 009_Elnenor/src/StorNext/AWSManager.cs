/*
 * Fetches an S3 object into a local file through one client built per instance. The client targets
 * either the fixed US East 1 region or, when a URL is given, that service URL, and GetObject
 * reuses it for every request.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Newtonsoft.Json;
using System.IO;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace StorNext
{
    public class AWSManager
    {
        /// <summary>
        /// Per instance, so each AWSManager keeps the client built from its own endpoint and
        /// credentials.
        /// </summary>
        private Amazon.S3.IAmazonS3 client;
        Amazon.RegionEndpoint endPoint = Amazon.RegionEndpoint.USEast1;
        public AWSManager(string url, string accesskey, string secretkey)
        {
            // A null or empty url selects the region endpoint.
            if (string.IsNullOrEmpty(url))
            {
                client = new AmazonS3Client(accesskey, secretkey, endPoint);
            }
            else
            {
                AmazonS3Config objS3Config = new AmazonS3Config();
                objS3Config.ServiceURL = url;
                client = new AmazonS3Client(accesskey, secretkey, objS3Config);
            }
        }
        public bool GetObject(string bucket, string keyName, string destFile)
        {
            try
            {
                GetObjectRequest request = new GetObjectRequest
                {
                    BucketName = bucket,
                    Key = keyName,
                };

                using (GetObjectResponse response = client.GetObject(request))
                {
                    // An existing destination file is kept as it is, yet true is still returned.
                    if (!System.IO.File.Exists(destFile))
                    {
                        response.WriteResponseStreamToFile(destFile);
                    }
                }

                return true;
            }
            catch (AmazonS3Exception ex)
            {
                // S3 errors reach the caller as exceptions, so false is never returned.
                throw ex;
            }

        }
    }
}
