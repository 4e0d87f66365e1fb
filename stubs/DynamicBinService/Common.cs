// Stand-in for the dynamic bin service's client library: the communicator posts each request as
// JSON to <ServiceUri><method> with basic authentication and reads the JSON response message.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace DynamicBinService.Common
{
    public class DynamicBinServiceCommunicator
    {
        public string ServiceUri { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Posts the request to the service method; a failed call gives a response with
        /// IsSuccess false and the error as its message.
        /// </summary>
        public T Post<T>(string method, object request) where T : APIResponseMessage, new()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(UserName))
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password)));
                    StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = client.PostAsync(ServiceUri + method, content).Result;
                    string body = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                        return new T { IsSuccess = false, Message = ((int)response.StatusCode) + " " + body };
                    return JsonConvert.DeserializeObject<T>(body);
                }
            }
            catch (Exception e)
            {
                return new T { IsSuccess = false, Message = e.GetBaseException().Message };
            }
        }
    }

    public class APIResponseMessage
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }

    public class APIResponseMessage<T> : APIResponseMessage
    {
        public T Data { get; set; }
    }

    public class DbConnectionSettings
    {
        public string FullConnectionString { get; set; }
        public string DbType { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string AppName { get; set; }
        public bool WindowsAuthentication { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
    }

    public class MAMProjectItem
    {
        public string ProjectGUID { get; set; }
        public string ProjectName { get; set; }
        public int ProjectType { get; set; }
        public string ProjectUserId { get; set; }
        public string ProjectUserName { get; set; }
        public DbConnectionSettings DbSettings { get; set; }
    }

    public class AddBinRequest
    {
        public string ProjectGUID { get; set; }
        public int BinId { get; set; }
        public string DirectoryPath { get; set; }
        public bool CheckPath { get; set; }
    }

    public class RemoveBinRequest
    {
        public string ProjectGUID { get; set; }
        public int BinId { get; set; }
    }

    public class IsIndexFileExistsRequest
    {
        public string ProjectGUID { get; set; }
        public string FileSignature { get; set; }
    }
}

namespace DynamicBinService.Models
{
    public class BinOperationRequest
    {
        public string ProjectGUID { get; set; }
        public int BinId { get; set; }
    }

    public class SetBinPathRequest : BinOperationRequest
    {
        public string DirectoryPath { get; set; }
    }

    /// <summary>The state of a watched bin on the service.</summary>
    public class BinInfo
    {
        public bool IsWatching { get; set; }
        public bool IsScanning { get; set; }
        public int QueueCount { get; set; }
        public int IndexCount { get; set; }
    }
}
