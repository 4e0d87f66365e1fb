/*
 * Talks to a remote archive service through a JSON HTTP interface. A login call stores a bearer
 * token on the shared HttpClient. After that, archive and restore calls each post a request body,
 * read back a request id, and poll that request once a second until its state code reaches one of
 * the values that end the loop. Every HTTP task is awaited by blocking on Result, so all public
 * methods are synchronous. The remaining classes are plain shapes that Newtonsoft.Json serializes
 * into request bodies or fills from responses.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;


namespace Diva
{
    /// <summary>
    /// One instance holds one HttpClient and one configuration object, so all calls made through it
    /// share headers, base URL and token.
    /// </summary>
    public class DivaAPIClient
    {
        /// <summary>
        /// Reused for every request, so the Accept header set in the constructor and the
        /// Authorization header set by login apply to every later call.
        /// </summary>
        private HttpClient client;
        /// <summary>
        /// Holds the caller's own object, not a copy. Url prefixes every endpoint, and a successful
        /// login overwrites Token in a way the caller can see.
        /// </summary>
        private DivaAPIConfiguration config;

        public DivaAPIClient(DivaAPIConfiguration config)
        {
            HttpClientHandler clientHandler = new HttpClientHandler();
            // Accepts a server certificate only when the platform reported no policy errors; any
            // chain or name error makes the blocking HTTP call throw instead of returning a
            // response.
            clientHandler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            this.config = config;
            client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Must succeed before archive, restore or request lookups, because this is the only place
        /// the Authorization header is set. Returns true only for status 200; any other status
        /// prints a message and returns false.
        /// </summary>
        public bool SendLoginRequest(string userName, string password)
        {
            string apiUrl = this.config.Url + "/users/login";

            var data = new Dictionary<string, string>
            {
                { "username", userName },
                { "password", password }
            };

            var jsonData = JsonConvert.SerializeObject(data);

            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
            var response = client.PostAsync(apiUrl, content).Result;

            if (response.StatusCode == HttpStatusCode.OK)
            {
                string responseContent = response.Content.ReadAsStringAsync().Result;

                JObject jsonObject = JObject.Parse(responseContent);
                string token = jsonObject["token"].ToString();
                // Removes every occurrence of "Bearer ", so a returned "Bearer abc123" becomes
                // "abc123" and the header below reads "Bearer abc123" rather than repeating the
                // scheme.
                token = token.Replace("Bearer ", "");
                this.config.Token = token;

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", this.config.Token);

                return true;
            }
            else
            {
                Console.WriteLine("Cannot authenticate.");
                return false;
            }
        }

        /// <summary>
        /// Submits a single file for archiving and blocks until the service reports a final state.
        /// The result is true only when that state is 3.
        /// </summary>
        public bool SendArchiveRequest(string source, string fileName, string media, string filePathRoot, string objectName)
        {
            string apiUrl = this.config.Url + "/manager/requests/archive";

            ArchiveData data = new ArchiveData();

            // The collection name is fixed. Fields not set here keep their defaults and are still
            // serialized, so comments, options and uuids go out as null and priority and qos as 0.
            data.collectionName = "Elnenor_MAM";
            data.media = media;
            data.sourceServer = source;
            data.objectName = objectName;
            data.filePathRoot = filePathRoot;
            data.components = new List<string>();
            // Only one component is ever sent: the given file name, resolved on the server side
            // against filePathRoot.
            data.components.Add(fileName);

            var jsonData = JsonConvert.SerializeObject(data);

            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
            var response =  client.PostAsync(apiUrl, content).Result;

            // Only exactly 200 counts as accepted; a 201 or 202 falls to the else branch and is
            // reported as a failure.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                string responseContent =  response.Content.ReadAsStringAsync().Result;

                DivaArchiveRequestResult result = JsonConvert.DeserializeObject<DivaArchiveRequestResult>(responseContent);

                DivaRequestInfo requestSchema = null;

                // Polls until stateCode is 3, 4, 5, 6 or 11. Any other code keeps the loop running
                // with no limit on attempts. A failed lookup (null) ends the call with false.
                do
                {
                    requestSchema =  GetRequestInfo(result.requestId);

                    if (requestSchema == null)
                    {
                        Console.WriteLine("Archive Failed.");
                        return false;
                    }

                    // The sleep also runs after the poll that returned a final state, so each call
                    // waits at least one second after the outcome is already known.
                    Thread.Sleep(1000);
                }
                while (requestSchema.stateCode != 3 && requestSchema.stateCode != 4 && requestSchema.stateCode != 5 && requestSchema.stateCode != 6 && requestSchema.stateCode != 11);

                // Of the five codes that end the loop, only 3 is treated as success; the other
                // four print their code and return false.
                if (requestSchema.stateCode == 3)
                {
                    Console.WriteLine("Archive completed successfully.");
                    return true;
                }
                else
                {
                    Console.WriteLine("Archive Failed." + requestSchema.stateCode.ToString());
                    return false;
                }
            }
            else
            {
                Console.WriteLine("Archive Failed.");
                return false;
            }
        }

        /// <summary>
        /// Restore follows the same submit-then-poll path as archive, with the fixed collection
        /// name and the defaults set in the RestoreData constructor.
        /// </summary>
        public bool SendRestoreRequest(string destinationServer, string filePathRoot, string objectName)
        {
            string apiUrl = this.config.Url + "/manager/requests/restore";

            RestoreData restoreData = new RestoreData();

            restoreData.destinationServer = destinationServer;
            restoreData.objectName = objectName;
            restoreData.filePathRoot = filePathRoot;
            restoreData.collectionName = "Elnenor_MAM";

            var jsonData = JsonConvert.SerializeObject(restoreData);

            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
            var response =  client.PostAsync(apiUrl, content).Result;

            if (response.StatusCode == HttpStatusCode.OK)
            {
                string responseContent =  response.Content.ReadAsStringAsync().Result;

                // The restore response is read with the archive result shape, because only
                // requestId is needed for polling.
                DivaArchiveRequestResult result = JsonConvert.DeserializeObject<DivaArchiveRequestResult>(responseContent);

                DivaRequestInfo requestSchema = null;

                do
                {
                    requestSchema =  GetRequestInfo(result.requestId);

                    if (requestSchema == null)
                    {
                        // Unlike the archive path, this branch prints nothing of its own;
                        // GetRequestInfo has already logged the HTTP status.
                        return false;
                    }

                    Thread.Sleep(1000);
                }
                while (requestSchema.stateCode != 3 && requestSchema.stateCode != 4 && requestSchema.stateCode != 5 && requestSchema.stateCode != 6 && requestSchema.stateCode != 11);

                if (requestSchema.stateCode == 3)
                {
                    Console.WriteLine("Restore completed successfully.");

                    return true;
                }
                else
                {
                    Console.WriteLine("Restore Failed." + requestSchema.stateCode.ToString());
                    return false;
                }
            }
            else
            {
                Console.WriteLine("Restore Failed." + response.StatusCode.ToString());

                return false;
            }
        }

        public DivaRequestInfo GetRequestInfo(int ID)
        {
            string apiUrl = this.config.Url + "/requests/" + ID.ToString();

            var response = client.GetAsync(apiUrl).Result;

            if (response.StatusCode == HttpStatusCode.OK)
            {
                string responseContent = response.Content.ReadAsStringAsync().Result;

                DivaRequestInfo requestInfo = JsonConvert.DeserializeObject<DivaRequestInfo>(responseContent);

                Console.WriteLine(requestInfo.stateCode.ToString() + ":" + requestInfo.stateDescription.ToString() + ". " + requestInfo.statusCode.ToString() + ":" + requestInfo.statusDescription);

                return requestInfo;
            }
            else
            {
                Console.WriteLine("Restore Failed." + response.StatusCode.ToString());

                return null;
            }
        }
    }

    /// <summary>
    /// Url must be the base without a trailing slash, since endpoint paths beginning with "/" are
    /// appended directly.
    /// </summary>
    public class DivaAPIConfiguration
    {
        public string Url { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// Property names match the JSON keys exactly as serialized.
    /// </summary>
    public class ArchiveData
    {
        public string collectionName { get; set; }
        public string comments { get; set; }
        public List<string> components { get; set; }
        public string filePathRoot { get; set; }
        public string media { get; set; }
        public string objectName { get; set; }
        public string options { get; set; }
        public int priority { get; set; }
        public int qos { get; set; }
        public string sourceServer { get; set; }
        public List<string> uuids { get; set; }
    }

    /// <summary>
    /// Only requestId is read by the client; the status fields are filled but not inspected.
    /// </summary>
    public class DivaArchiveRequestResult
    {
        public int requestId { get; set; }
        public int statusCode { get; set; }
        public string statusDescription { get; set; }
        public string statusName { get; set; }
    }

    /// <summary>
    /// One entry of a request listing, identified by id, with its object name and status code.
    /// </summary>
    public class DivaRequest
    {
        public int id { get; set; }

        public string objectName { get; set; }

        public int statusCode { get; set; }
    }

    /// <summary>
    /// stateCode is the field that drives the polling loops. completionDate is nullable so that a
    /// null value deserializes, and the object-typed fields accept any JSON value.
    /// </summary>
    public class DivaRequestInfo
    {
        public int id { get; set; }
        public object abortReason { get; set; }
        public string additionalInfo { get; set; }
        public int? completionDate { get; set; }
        public int currentPriority { get; set; }
        public string destinationTape { get; set; }
        public string objectName { get; set; }
        public int progress { get; set; }
        public int throughputMbPerSec { get; set; }
        public string currentStep { get; set; }
        public string sourceTape { get; set; }
        public List<string> servers { get; set; }
        public int stateCode { get; set; }
        public string stateName { get; set; }
        public string stateDescription { get; set; }
        public int submissionDate { get; set; }
        public string type { get; set; }
        public string typeDescription { get; set; }
        public int typeCode { get; set; }
        public string thirdPartyId { get; set; }
        public string comments { get; set; }
        public int statusCode { get; set; }
        public string statusDescription { get; set; }
        public string statusName { get; set; }
        public string collectionName { get; set; }
        public object estimatedRetrievalDuration { get; set; }
    }


    /// <summary>
    /// Wraps the "requests" array of a listing response.
    /// </summary>
    public class DivaRequestsResult
    {
        public List<DivaRequest> requests { get; set; }
    }

    public class RestoreData
    {
        public string collectionName { get; set; }
        public string destinationServer { get; set; }
        public string filePathRoot { get; set; }
        public int instance { get; set; }
        public string objectName { get; set; }
        public string options { get; set; }
        public int priority { get; set; }
        public int qos { get; set; }

        /// <summary>
        /// These defaults are sent with every restore unless changed before serialization, so each
        /// restore request carries options "string", priority 50, instance -1 and qos 0.
        /// </summary>
        public RestoreData()
        {
            this.options = "string";
            this.priority = 50;
            this.instance = -1;
            this.qos = 0;
        }
    }
}
