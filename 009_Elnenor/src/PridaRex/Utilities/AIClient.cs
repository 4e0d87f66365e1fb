/*
 * Wraps a remote JSON HTTP service for databases, processing tasks, embedding records, searches,
 * translation, database connection details and SMB mounts. Nearly every operation has an async and
 * a sync twin that build a parameter dictionary, send it through one of the private Send*Command
 * helpers, and then either deserialize the body with Json.NET into a nested model class or throw
 * an APIException built from the response. A token from GetToken or GetTokenAsync is stored on the
 * instance and sent as a bearer header on every later request, so obtaining it must come first.
 * Each request builds a fresh RestClient from configuration.Url. POST sends a JSON body, PUT sends
 * query parameters, and GET and DELETE add plain parameters.
 */
using Elnenor.StorageManagement;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Utilities
{
    public class AIClient
    {
        /// <summary>
        /// Only Url is read by this class. It is read again on every request, so changing it on the
        /// shared configuration object affects the next call.
        /// </summary>
        private APIConfiguration configuration;
        /// <summary>
        /// Null until HandleTokenResponse stores a successful token. Every request builder checks
        /// this field and adds the Authorization header only when it is non-null.
        /// </summary>
        private string token;
        /// <summary>
        /// Set from the server's expires_at string by DateTime.Parse. It is compared with local
        /// DateTime.Now in IsTokenExpired.
        /// </summary>
        private DateTime tokenExpiryDate;

        #region models 
        /// <summary>
        /// Holds the base address and credentials. The parameterless constructor fills in defaults,
        /// and the settable properties can overwrite them afterwards.
        /// </summary>
        public class APIConfiguration
        {
            public string Url { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
            public APIConfiguration()
            {
                // Base address that RestClient combines with each command path, such as "tasks" or
                // "records/count".
                this.Url = "http://10.7.10.129:5001/";
                this.UserName = "user";
                this.Password = "<password>";
            }
        }
        /// <summary>
        /// Turned into the "model_name" request value by GetModelName: CLIP becomes "Clip" and FACE
        /// becomes "Face".
        /// </summary>
        public enum ModelType
        {
            CLIP,
            FACE
        }

        /// <summary>
        /// Turned into the "collection_name" value by GetCollectionName, for example
        /// FACE_EMBEDDINGS becomes "face_embeddings".
        /// </summary>
        public enum CollectionType
        {
            FACE_EMBEDDINGS,
            OPEN_CLIP_EMBEDDINGS
        }

        /// <summary>
        /// Placed into request dictionaries as the enum value itself, with no mapping helper. Its
        /// wire form therefore depends on how RestSharp's JSON serializer writes enums.
        /// </summary>
        public enum FileType
        {
            VIDEO,
            IMAGE
        }
        #endregion models

        /// <summary>
        /// Only stores the configuration. No token is requested here, so requests made before
        /// GetToken/GetTokenAsync succeeds carry no Authorization header.
        /// </summary>
        public AIClient(APIConfiguration configuration)
        {
            this.configuration = configuration;
        }


        /// <summary>
        /// Reports true when no token is stored, null or empty, or when the current local time is
        /// later than the parsed expiry. For example, an expiry of 12:00 checked at 12:00:01 gives
        /// true. Nothing in this class calls it, so callers decide when to fetch a new token.
        /// </summary>
        public bool IsTokenExpired()
        {
            if (string.IsNullOrEmpty(this.token))
            {
                return true;
            }

            return DateTime.Now > this.tokenExpiryDate;
        }

        #region Connection    

        /// <summary>
        /// Thrown by every operation on a non-success response. The base Exception message is not
        /// set, so the details live in these properties: RestSharp's transport error text, the raw
        /// response body, and the HTTP status as an int, which is 0 when no HTTP response arrived.
        /// </summary>
        public class APIException : Exception
        {
            public string ErrorMessage { get; set; }
            public string Content { get; set; }
            public int StatusCode { get; set; }
        }

        /// <summary>
        /// Field names match the JSON keys of the "connect" response. Only access_token and
        /// expires_at are read; expires_in is deserialized but not used.
        /// </summary>
        public class TokenResponse
        {
            public string access_token;
            public string token_type;
            public int expires_in;
            public string expires_at;
        }

        /// <summary>
        /// Posts the credentials as a JSON body to "connect" and passes the response to
        /// HandleTokenResponse. As well as returning the token, this stores it and its expiry for
        /// every later request on this instance.
        /// </summary>
        public async Task<string> GetTokenAsync(string userName, string password)
        {
            var parameters = new Dictionary<string, object>
            {
                { "username", userName },
                { "password", password }
            };

            var response = await this.SendPostCommandAsync("connect", parameters);

            return HandleTokenResponse(response);
        }

        /// <summary>
        /// Blocking twin of GetTokenAsync, with the same body, endpoint and side effects on the
        /// stored token.
        /// </summary>
        public string GetToken(string userName, string password)
        {
            var parameters = new Dictionary<string, object>
            {
                { "username", userName },
                { "password", password }
            };

            var response = this.SendPostCommand("connect", parameters);

            return HandleTokenResponse(response);
        }

        /// <summary>
        /// Turns a "connect" response into the stored token. A null response returns null and
        /// leaves the previous token and expiry untouched. A success overwrites both. Any other
        /// status throws APIException.
        /// </summary>
        private string HandleTokenResponse(RestResponse response)
        {
            if (response == null)
            {
                return null;
            }

            if (response.IsSuccessful)
            {
                var responseJson = JsonConvert.DeserializeObject<TokenResponse>(response.Content);
                // The token is stored before the expiry is parsed. If expires_at is missing or
                // malformed, DateTime.Parse throws and leaves the new token paired with the old
                // expiry.
                this.token = responseJson.access_token;
                this.tokenExpiryDate = DateTime.Parse(responseJson.expires_at);
                return this.token;
            }

            throw GenerateException(response);
        }

        #endregion Connection

        #region Database

        /// <summary>
        /// Shape of the "databases" GET response. Only the exists flag is returned to callers.
        /// </summary>
        public class DBExistsResponse
        {
            public string db_name;
            public bool exists;
        }

        /// <summary>
        /// Sends GET "databases" with the name as the "name" parameter, while CreateDB uses the key
        /// "db_name". Returns the server's exists flag, and throws APIException on a non-success
        /// status.
        /// </summary>
        public async Task<bool> DBExistsAsync(string dbName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("name", dbName);

            var response = await SendGetCommandAsync("databases", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<DBExistsResponse>(response.Content).exists;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of DBExistsAsync.
        /// </summary>
        public bool DBExists(string dbName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("name", dbName);

            var response = SendGetCommand("databases", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<DBExistsResponse>(response.Content).exists;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Shape of the create-database response, returned whole. The status string is passed
        /// through exactly as the server sends it.
        /// </summary>
        public class CreateDBResponse
        {
            public string db_name;
            public string status;
        }

        /// <summary>
        /// Posts {"db_name": dbName} as JSON to "databases" and returns the deserialized response.
        /// A non-success status throws APIException.
        /// </summary>
        public async Task<CreateDBResponse> CreateDBAsync(string dbName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);

            var response = await SendPostCommandAsync("databases", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<CreateDBResponse>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of CreateDBAsync.
        /// </summary>
        public CreateDBResponse CreateDB(string dbName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);

            var response = SendPostCommand("databases", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<CreateDBResponse>(response.Content);
            }

            throw GenerateException(response);
        }

        #endregion Database

        #region Task

        /// <summary>
        /// Task record returned by the create, get-by-id and list calls. The date fields are
        /// nullable longs because they may be null in the JSON.
        /// </summary>
        public class AITask
        {
            public string id;
            public int mam_id;
            public string server_name;
            public long? task_created_date;
            public long? task_completed_date;
            public string status;
            public string error_string;
        }

        /// <summary>
        /// Builds the task body with BuildCreateTaskParameters, posts it to "tasks", and returns
        /// the created task through HandleCreateTaskResponse.
        /// </summary>
        public async Task<AITask> CreateTaskAsync(string dbName
            , ModelType modelType
            , int mamObjectId
            , string assetName
            , string filePath
            , long mamCreatedDate
            , long fileSize
            , FileType fileType
            , long fileDurationInSeconds
            , int interval
            , string detectionMethod)
        {
            var parameters = BuildCreateTaskParameters(dbName, modelType, mamObjectId, assetName, filePath, mamCreatedDate, fileSize, fileType, fileDurationInSeconds, interval, detectionMethod);

            var response = await SendPostCommandAsync("tasks", parameters);

            return HandleCreateTaskResponse(response);
        }
        /// <summary>
        /// Blocking twin of CreateTaskAsync, sharing the same builder and response handler.
        /// </summary>
        public AITask CreateTask(string dbName
            , ModelType modelType
            , int mamObjectId
            , string assetName
            , string filePath
            , long mamCreatedDate
            , long fileSize
            , FileType fileType
            , long fileDurationInSeconds
            , int interval
            , string detectionMethod)
        {
            var parameters = BuildCreateTaskParameters(dbName, modelType, mamObjectId, assetName, filePath, mamCreatedDate, fileSize, fileType, fileDurationInSeconds, interval, detectionMethod);

            var response = SendPostCommand("tasks", parameters);

            return HandleCreateTaskResponse(response);
        }

        /// <summary>
        /// Maps the arguments to the body keys of the "tasks" POST. Every key is always present
        /// except "interval", which is added only for the "none" detection method.
        /// </summary>
        private Dictionary<string, object> BuildCreateTaskParameters(string dbName
            , ModelType modelType
            , int mamObjectId
            , string assetName
            , string filePath
            , long mamCreatedDate
            , long fileSize
            , FileType fileType
            , long fileDurationInSeconds
            , int interval
            , string detectionMethod)
        {
            var parameters = new Dictionary<string, object>()
            {
                { "db_name", dbName },
                { "model_name", GetModelName(modelType) },
                { "mam_id", mamObjectId },
                { "asset_name", assetName },
                { "file_path", filePath },
                { "mam_created_date", mamCreatedDate },
                { "file_size", fileSize },
                { "file_type", fileType },
                { "file_duration_in_seconds", fileDurationInSeconds},
                { "detection_method", detectionMethod }
            };

            // The comparison is ordinal and case-sensitive. With "none" and interval 5 the body
            // gains "interval": 5, while "None" or any other method omits it. A null
            // detectionMethod throws NullReferenceException here, before any request is sent.
            if (detectionMethod.Equals("none"))
            {
                parameters.Add("interval", interval);
            }

            return parameters;
        }

        /// <summary>
        /// Shared by both CreateTask variants. It deserializes the created task on success and
        /// throws APIException otherwise.
        /// </summary>
        private AITask HandleCreateTaskResponse(RestResponse response)
        {
            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<AITask>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Sends GET "tasks/{taskId}" with the id inserted into the path as given. Returns the task
        /// on success and throws APIException otherwise.
        /// </summary>
        public async Task<AITask> GetTaskByIdAsync(string taskId)
        {
            var response = await SendGetCommandAsync($"tasks/{taskId}");

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<AITask>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of GetTaskByIdAsync.
        /// </summary>
        public AITask GetTaskById(string taskId)
        {
            var response = SendGetCommand($"tasks/{taskId}");

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<AITask>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Sends GET "tasks" with status and limit as string parameters, for example limit 20
        /// becomes "20". The body is deserialized as a JSON array of tasks.
        /// </summary>
        public async Task<List<AITask>> GetTasksAsync(string status, int limit)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("status", status);
            parameters.Add("limit", limit);

            var response = await SendGetCommandAsync("tasks", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<List<AITask>>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of GetTasksAsync.
        /// </summary>
        public List<AITask> GetTasks(string status, int limit)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("status", status);
            parameters.Add("limit", limit);

            var response = SendGetCommand("tasks", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<List<AITask>>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Sends DELETE "tasks/{taskId}". It only ever returns true, because every failure is
        /// thrown as APIException instead of returned as false.
        /// </summary>
        public async Task<bool> CancelTaskAsync(string taskId)
        {
            var response = await SendDeleteCommandAsync($"tasks/{taskId}");

            if (response.IsSuccessful)
            {
                return true;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of CancelTaskAsync, with the same true-or-throw contract.
        /// </summary>
        public bool CancelTask(string taskId)
        {
            var response = SendDeleteCommand($"tasks/{taskId}");

            if (response.IsSuccessful)
            {
                return true;
            }

            throw GenerateException(response);
        }

        #endregion Task

        #region Records

        /// <summary>
        /// Fields shared by both embedding collections. frame_number and timestamp are nullable so
        /// records without them still deserialize.
        /// </summary>
        public class AIRecord
        {
            public long id;
            public float score;
            public long? frame_number;
            public float? timestamp;
            public long created_time;
            public string media_path;
            public int object_id;
        }

        /// <summary>
        /// Adds no fields. It exists as a separate type for the OpenCLIP record and search
        /// deserialization calls.
        /// </summary>
        public class OpenClipEmbedding : AIRecord { }

        /// <summary>
        /// Adds face-specific fields. face_bbox is kept as a list of doubles in whatever order the
        /// server sends.
        /// </summary>
        public class FaceEmbedding : AIRecord
        {
            public List<double> face_bbox;
            public float face_confidence;
            public int face_gender;
            public int face_age;
        }

        /// <summary>
        /// Sends GET "records" for the face collection, passing page and limit straight through as
        /// paging parameters, and deserializes a JSON array of FaceEmbedding.
        /// </summary>
        public async Task<List<FaceEmbedding>> GetFaceEmbeddingRecordsAsync(string dbName, int page, int limit)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(CollectionType.FACE_EMBEDDINGS));
            parameters.Add("page", page);
            parameters.Add("limit", limit);

            var response = await SendGetCommandAsync("records", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<List<FaceEmbedding>>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of GetFaceEmbeddingRecordsAsync.
        /// </summary>
        public List<FaceEmbedding> GetFaceEmbeddingRecords(string dbName, int page, int limit)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(CollectionType.FACE_EMBEDDINGS));
            parameters.Add("page", page);
            parameters.Add("limit", limit);

            var response = SendGetCommand("records", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<List<FaceEmbedding>>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Shape of the "records/count" response. Only row_count is returned.
        /// </summary>
        public class RowCountResponse
        {
            public int row_count;
        }

        /// <summary>
        /// Sends GET "records/count" for the chosen collection and returns row_count. A non-success
        /// status throws APIException.
        /// </summary>
        public async Task<int> GetRecordCountAsync(string dbName, CollectionType collectionType)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(collectionType));

            var response = await SendGetCommandAsync("records/count", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<RowCountResponse>(response.Content).row_count;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of GetRecordCountAsync.
        /// </summary>
        public int GetRecordCount(string dbName, CollectionType collectionType)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(collectionType));

            var response = SendGetCommand("records/count", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<RowCountResponse>(response.Content).row_count;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Shape of the translation response. Only translated_text is returned.
        /// </summary>
        public class TranslateResponse
        {
            public string translated_text;
        }

        /// <summary>
        /// Posts {"text": text} as JSON to "translate/tr-to-en" and returns the translated_text
        /// field.
        /// </summary>
        public async Task<string> TranslateTrToEnAsync(string text)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("text", text);

            var response = await SendPostCommandAsync("translate/tr-to-en", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<TranslateResponse>(response.Content).translated_text;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of TranslateTrToEnAsync.
        /// </summary>
        public string TranslateTrToEn(string text)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("text", text);

            var response = SendPostCommand("translate/tr-to-en", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<TranslateResponse>(response.Content).translated_text;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Same request as GetFaceEmbeddingRecordsAsync, except it uses the OpenCLIP collection
        /// name and deserializes into OpenClipEmbedding.
        /// </summary>
        public async Task<List<OpenClipEmbedding>> GetOpenClipEmbeddingRecordsAsync(string dbName, int page, int limit)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(CollectionType.OPEN_CLIP_EMBEDDINGS));
            parameters.Add("page", page);
            parameters.Add("limit", limit);

            var response = await SendGetCommandAsync("records", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<List<OpenClipEmbedding>>(response.Content);
            }

            throw GenerateException(response);
        }


        /// <summary>
        /// Blocking twin of GetOpenClipEmbeddingRecordsAsync.
        /// </summary>
        public List<OpenClipEmbedding> GetOpenClipEmbeddingRecords(string dbName, int page, int limit)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(CollectionType.OPEN_CLIP_EMBEDDINGS));
            parameters.Add("page", page);
            parameters.Add("limit", limit);

            var response = SendGetCommand("records", parameters);

            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<List<OpenClipEmbedding>>(response.Content);
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Sends DELETE "records" with db_name, collection_name and mam_id as parameters. It
        /// returns true or throws APIException, never false.
        /// </summary>
        public async Task<bool> DeleteRecordAsync(string dbName, CollectionType collectionType, int mamId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(collectionType));
            parameters.Add("mam_id", mamId);

            var response = await SendDeleteCommandAsync("records", parameters);

            if (response.IsSuccessful)
            {
                return true;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of DeleteRecordAsync.
        /// </summary>
        public bool DeleteRecord(string dbName, CollectionType collectionType, int mamId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(collectionType));
            parameters.Add("mam_id", mamId);

            var response = SendDeleteCommand("records", parameters);

            if (response.IsSuccessful)
            {
                return true;
            }

            throw GenerateException(response);
        }
        #endregion Records

        #region Search
        /// <summary>
        /// Input for all three searches. Every builder copies all filters, so null fields stay in
        /// the dictionary as null values. limit is sent as "group_size", prompt is used only by the
        /// prompt search, and base64Image only by the image and face searches.
        /// </summary>
        public class SearchRequest
        {
            public string dbName;

            public int? page;
            public int? pageSize;
            public int? limit;
            public string prompt;
            public string base64Image;
            public long? dateFrom;
            public long? dateTo;
            public FileType? fileType;
            public int? objectID;
            public long? fileSizeBiggerThan;
            public long? fileSizeSmallerThan;
            public long? durationLongerThan;
            public long? durationShorterThan;
            public string assetName;
        }

        /// <summary>
        /// Search response. total_results is nullable, and results hold one group per object.
        /// </summary>
        public class SearchResult<T>
        {
            public int? total_results;
            public List<SearchItem<T>> results;
        }

        /// <summary>
        /// One object_id together with the matching records of type T found for it.
        /// </summary>
        public class SearchItem<T>
        {
            public int object_id;
            public List<T> items;
        }


        /// <summary>
        /// Posts the prompt filters to "search/prompt" and deserializes the groups as OpenCLIP
        /// records.
        /// </summary>
        public async Task<SearchResult<OpenClipEmbedding>> SearchPromptAsync(SearchRequest request)
        {
            var parameters = BuildSearchPromptParameters(request);

            var response = await SendPostCommandAsync("search/prompt", parameters);

            return HandleSearchPromptResultResponse<OpenClipEmbedding>(response);
        }

        /// <summary>
        /// Blocking twin of SearchPromptAsync.
        /// </summary>
        public SearchResult<OpenClipEmbedding> SearchPrompt(SearchRequest request)
        {
            var parameters = BuildSearchPromptParameters(request);
            var response = SendPostCommand("search/prompt", parameters);
            return HandleSearchPromptResultResponse<OpenClipEmbedding>(response);
        }

        /// <summary>
        /// Builds the prompt search body. "group_size" takes request.limit while "page_size" takes
        /// request.pageSize, so the two sizes must not be confused. A null request throws
        /// NullReferenceException here.
        /// </summary>
        private Dictionary<string, object> BuildSearchPromptParameters(SearchRequest request)
        {
            return new Dictionary<string, object>
            {
                { "db_name", request.dbName },
                { "prompt", request.prompt },
                { "date_from", request.dateFrom },
                { "date_to", request.dateTo },
                { "page", request.page },
                { "page_size", request.pageSize },
                { "group_size", request.limit },
                { "file_type", request.fileType },
                { "object_id", request.objectID },
                { "file_size_bigger_than", request.fileSizeBiggerThan },
                { "file_size_smaller_than", request.fileSizeSmallerThan },
                { "duration_longer_than", request.durationLongerThan },
                { "duration_shorter_than", request.durationShorterThan },
                { "asset_name", request.assetName }
            };
        }

        /// <summary>
        /// Same success-or-throw logic as HandleSearchResultResponse, used only by the prompt
        /// searches.
        /// </summary>
        private SearchResult<T> HandleSearchPromptResultResponse<T>(RestResponse response)
        {
            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<SearchResult<T>>(response.Content);
            }
            throw GenerateException(response);
        }

        /// <summary>
        /// Posts the image filters to "search/image-similarity" and deserializes the groups as
        /// OpenCLIP records.
        /// </summary>
        public async Task<SearchResult<OpenClipEmbedding>> SearchImageSimilarityAsync(SearchRequest request)
        {
            var parameters = BuildSearchImageSimilarityParameters(request);
            var response = await SendPostCommandAsync("search/image-similarity", parameters);
            return HandleSearchResultResponse<OpenClipEmbedding>(response);
        }
        /// <summary>
        /// Blocking twin of SearchImageSimilarityAsync.
        /// </summary>
        public SearchResult<OpenClipEmbedding> SearchImageSimilarity(SearchRequest request)
        {
            var parameters = BuildSearchImageSimilarityParameters(request);
            var response = SendPostCommand("search/image-similarity", parameters);
            return HandleSearchResultResponse<OpenClipEmbedding>(response);
        }

        /// <summary>
        /// Identical to the prompt builder except that "base64_string" replaces "prompt".
        /// BuildSearchFaceParameters produces the same keys.
        /// </summary>
        private Dictionary<string, object> BuildSearchImageSimilarityParameters(SearchRequest request)
        {
            return new Dictionary<string, object>
            {
                { "db_name", request.dbName },
                { "base64_string", request.base64Image },
                { "date_from", request.dateFrom },
                { "date_to", request.dateTo },
                { "page", request.page },
                { "page_size", request.pageSize },
                { "group_size", request.limit },
                { "file_type", request.fileType },
                { "object_id", request.objectID },
                { "file_size_bigger_than", request.fileSizeBiggerThan },
                { "file_size_smaller_than", request.fileSizeSmallerThan },
                { "duration_longer_than", request.durationLongerThan },
                { "duration_shorter_than", request.durationShorterThan },
                { "asset_name", request.assetName }
            };
        }

        /// <summary>
        /// Deserializes a search result on success and throws APIException otherwise, with the same
        /// logic as the other search handlers.
        /// </summary>
        private SearchResult<T> HandleSearchImageSimilarityResultResponse<T>(RestResponse response)
        {
            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<SearchResult<T>>(response.Content);
            }
            throw GenerateException(response);
        }

        /// <summary>
        /// Posts the same image-based filters to "search/face", but deserializes the groups as
        /// FaceEmbedding records.
        /// </summary>
        public async Task<SearchResult<FaceEmbedding>> SearchFaceAsync(SearchRequest request)
        {
            var parameters = BuildSearchFaceParameters(request);
            var response = await SendPostCommandAsync("search/face", parameters);
            return HandleSearchResultResponse<FaceEmbedding>(response);
        }
        /// <summary>
        /// Blocking twin of SearchFaceAsync.
        /// </summary>
        public SearchResult<FaceEmbedding> SearchFace(SearchRequest request)
        {
            var parameters = BuildSearchFaceParameters(request);
            var response = SendPostCommand("search/face", parameters);
            return HandleSearchResultResponse<FaceEmbedding>(response);
        }

        /// <summary>
        /// Key for key the same as BuildSearchImageSimilarityParameters. Only the endpoint and the
        /// result type of the callers differ.
        /// </summary>
        private Dictionary<string, object> BuildSearchFaceParameters(SearchRequest request)
        {
            return new Dictionary<string, object>
            {
                { "db_name", request.dbName },
                { "base64_string", request.base64Image },
                { "date_from", request.dateFrom },
                { "date_to", request.dateTo },
                { "page", request.page },
                { "page_size", request.pageSize },
                { "group_size", request.limit },
                { "file_type", request.fileType },
                { "object_id", request.objectID },
                { "file_size_bigger_than", request.fileSizeBiggerThan },
                { "file_size_smaller_than", request.fileSizeSmallerThan },
                { "duration_longer_than", request.durationLongerThan },
                { "duration_shorter_than", request.durationShorterThan },
                { "asset_name", request.assetName }
            };
        }

        /// <summary>
        /// Shared by the image-similarity and face searches. It deserializes SearchResult&lt;T&gt;
        /// on success and throws APIException otherwise.
        /// </summary>
        private SearchResult<T> HandleSearchResultResponse<T>(RestResponse response)
        {
            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<SearchResult<T>>(response.Content);
            }
            throw GenerateException(response);
        }
        #endregion Search

        #region others
        /// <summary>
        /// Posts database connection details to "db-connection". It returns true or throws
        /// APIException.
        /// </summary>
        public async Task<bool> SendDBInfoAsync(string dbGUID, string dbServer, string dbName, string dbuser, string dbpwd, string dbType, int? port)
        {
            var parameters = BuildSendDBInfoParameters(dbGUID, dbServer, dbName, dbuser, dbpwd, dbType, port);

            var response = await SendPostCommandAsync("db-connection", parameters);

            return HandleSendDBInfoResponse(response);
        }
        /// <summary>
        /// Blocking twin of SendDBInfoAsync.
        /// </summary>
        public bool SendDBInfo(string dbGUID, string dbServer, string dbName, string dbuser, string dbpwd, string dbType, int? port)
        {
            var parameters = BuildSendDBInfoParameters(dbGUID, dbServer, dbName, dbuser, dbpwd, dbType, port);

            var response = SendPostCommand("db-connection", parameters);

            return HandleSendDBInfoResponse(response);
        }
        /// <summary>
        /// Maps the arguments to the server's key names. The password is the only value transformed
        /// before sending.
        /// </summary>
        private Dictionary<string, object> BuildSendDBInfoParameters(string dbGUID, string dbServer, string dbName, string dbuser, string dbpwd, string dbType, int? port)
        {
            return new Dictionary<string, object>
            {
                { "project_guid", dbGUID },
                { "db_type", dbType },
                { "user", dbuser },
                { "encrypted_password", AIUtility.EncryptXor( dbpwd, "<xor-key>") },
                { "host", dbServer },
                { "port", port?.ToString() },
                { "db_name", dbName }
            };
        }
        /// <summary>
        /// Shared by both SendDBInfo variants. It returns true on success and throws APIException
        /// otherwise.
        /// </summary>
        private bool HandleSendDBInfoResponse(RestResponse response)
        {
            if (response.IsSuccessful)
            {
                return true;
            }

            throw GenerateException(response);
        }
        /// <summary>
        /// Sends the whole list as a JSON array body to "mount-smb". It returns nothing on success
        /// and throws APIException on any non-success status.
        /// </summary>
        public async Task MountSmbAsync(List<MtsMountInfo> smbs)
        {
            var response = await SendPostCommandWithArrayAsync("mount-smb", smbs);
            if (!response.IsSuccessful)
            {
                throw GenerateException(response);
            }

        }
        /// <summary>
        /// Blocking twin of MountSmbAsync.
        /// </summary>
        public void MountSmb(List<MtsMountInfo> smbs)
        {

            var response = SendPostCommandWithArray("mount-smb", smbs);
            if (!response.IsSuccessful)
            {
                throw GenerateException(response);
            }

        }
        /// <summary>
        /// Sends PUT "records/asset-name". The four values travel as query parameters because
        /// SendPutCommandAsync never writes a body. It returns true or throws APIException.
        /// </summary>
        public async Task<bool> RecordUpdateAssetNameAsync(string dbName, int ObjectID, CollectionType collectionType, string newAssetName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(collectionType));
            parameters.Add("object_id", ObjectID);
            parameters.Add("asset_name", newAssetName);

            var response = await SendPutCommandAsync("records/asset-name", parameters);

            if (response.IsSuccessful)
            {
                return true;
            }

            throw GenerateException(response);
        }

        /// <summary>
        /// Blocking twin of RecordUpdateAssetNameAsync.
        /// </summary>
        public bool RecordUpdateAssetName(string dbName, int ObjectID, CollectionType collectionType, string newAssetName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("db_name", dbName);
            parameters.Add("collection_name", GetCollectionName(collectionType));
            parameters.Add("object_id", ObjectID);
            parameters.Add("asset_name", newAssetName);

            var response = SendPutCommand("records/asset-name", parameters);

            if (response.IsSuccessful)
            {
                return true;
            }

            throw GenerateException(response);
        }

        #endregion

        #region helpers
        /// <summary>
        /// Maps each defined CollectionType to the collection name the server expects. Any other
        /// numeric value cast to the enum falls through and returns null.
        /// </summary>
        private string GetCollectionName(CollectionType type)
        {
            switch (type)
            {
                case CollectionType.FACE_EMBEDDINGS:
                    return "face_embeddings";
                case CollectionType.OPEN_CLIP_EMBEDDINGS:
                    return "open_clip_embeddings";
            }

            return null;
        }

        /// <summary>
        /// Maps each defined ModelType to its server model name. Undefined values return null.
        /// </summary>
        private string GetModelName(ModelType type)
        {
            switch (type)
            {
                case ModelType.CLIP:
                    return "Clip";
                case ModelType.FACE:
                    return "Face";
            }

            return null;
        }
        /// <summary>
        /// Only builds the exception, and the caller throws it. StatusCode is cast from
        /// HttpStatusCode, so for example NotFound becomes 404.
        /// </summary>
        private APIException GenerateException(RestResponse response)
        {
            return new APIException()
            {
                ErrorMessage = response.ErrorMessage,
                Content = response.Content,
                StatusCode = (int)response.StatusCode
            };
        }

        /// <summary>
        /// POST variant that serializes a list, so the body is a JSON array instead of an object.
        /// Otherwise it sets the same headers as CreatePostRequest and creates its own RestClient.
        /// </summary>
        private async Task<RestResponse> SendPostCommandWithArrayAsync<T>(string commandName, List<T> parameters = null)
        {
            RestClient client = new RestClient(configuration.Url);
            RestRequest request = new RestRequest(commandName, Method.Post);

            // The bearer header is added only once a token has been stored. Earlier calls go out
            // without authorization.
            if (token != null)
                request.AddHeader("Authorization", "Bearer " + token);

            request.AddHeader("Content-Type", "application/json");

            if (parameters != null)
                request.AddJsonBody(parameters);

            RestResponse response = await client.ExecuteAsync(request);

            return response;
        }
        /// <summary>
        /// Blocking twin of SendPostCommandWithArrayAsync, using client.Execute.
        /// </summary>
        private RestResponse SendPostCommandWithArray<T>(string commandName, List<T> parameters = null)
        {
            RestClient client = new RestClient(configuration.Url);
            RestRequest request = new RestRequest(commandName, Method.Post);

            if (token != null)
                request.AddHeader("Authorization", "Bearer " + token);

            request.AddHeader("Content-Type", "application/json");

            if (parameters != null)
                request.AddJsonBody(parameters);

            RestResponse response = client.Execute(request);

            return response;
        }
        /// <summary>
        /// Sends each dictionary entry as a query parameter. For example, ObjectID 42 becomes "42",
        /// and a null value is passed on as null through the ?. operator. The Content-Type header
        /// is set, but no body is added.
        /// </summary>
        private async Task<RestResponse> SendPutCommandAsync(string commandName, Dictionary<string, object> parameters = null)
        {
            RestClient client = new RestClient(configuration.Url);
            RestRequest request = new RestRequest(commandName, Method.Put);

            if (token != null)
                request.AddHeader("Authorization", "Bearer " + token);

            request.AddHeader("Content-Type", "application/json");

            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> item in parameters)
                {
                    request.AddQueryParameter(item.Key, item.Value?.ToString());
                }
            }

            RestResponse response = await client.ExecuteAsync(request);

            return response;
        }

        /// <summary>
        /// Blocking twin of SendPutCommandAsync.
        /// </summary>
        private RestResponse SendPutCommand(string commandName, Dictionary<string, object> parameters = null)
        {
            RestClient client = new RestClient(configuration.Url);
            RestRequest request = new RestRequest(commandName, Method.Put);

            if (token != null)
                request.AddHeader("Authorization", "Bearer " + token);

            request.AddHeader("Content-Type", "application/json");

            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> item in parameters)
                {
                    request.AddQueryParameter(item.Key, item.Value?.ToString());
                }
            }

            RestResponse response = client.Execute(request);

            return response;
        }

        /// <summary>
        /// Shared by the dictionary-based POST helpers. The dictionary is serialized as one JSON
        /// object whose keys are the dictionary keys, and with a null dictionary no body is added.
        /// </summary>
        private RestRequest CreatePostRequest(string commandName, Dictionary<string, object> parameters = null)
        {
            RestRequest request = new RestRequest(commandName, Method.Post);

            if (token != null)
                request.AddHeader("Authorization", "Bearer " + token);

            request.AddHeader("Content-Type", "application/json");

            if (parameters != null)
            {
                request.AddJsonBody(parameters);
            }

            return request;
        }

        /// <summary>
        /// Creates a fresh RestClient from the current configuration.Url for each call and awaits
        /// the response. Transport failures come back as an unsuccessful response rather than an
        /// exception here.
        /// </summary>
        private async Task<RestResponse> SendPostCommandAsync(string commandName, Dictionary<string, object> parameters = null)
        {
            var client = new RestClient(this.configuration.Url);

            RestRequest request = CreatePostRequest(commandName, parameters);

            var response = await client.ExecuteAsync(request);

            return response;
        }
        /// <summary>
        /// Blocking twin of SendPostCommandAsync.
        /// </summary>
        private RestResponse SendPostCommand(string commandName, Dictionary<string, object> parameters = null)
        {
            var client = new RestClient(this.configuration.Url);
            RestRequest request = CreatePostRequest(commandName, parameters);
            var response = client.Execute(request);
            return response;
        }

        /// <summary>
        /// Adds each entry as a string with AddParameter's default parameter type, which becomes
        /// the query string for GET. For example, page 2 and limit 50 give page=2&amp;limit=50. No
        /// Content-Type header is set here.
        /// </summary>
        private RestRequest CreateGetRequest(string commandName, Dictionary<string, object> parameters = null)
        {
            RestRequest request = new RestRequest(commandName, Method.Get);

            if (token != null)
                request.AddHeader("Authorization", "Bearer " + token);

            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> item in parameters)
                {
                    request.AddParameter(item.Key, item.Value?.ToString());
                }
            }

            return request;
        }

        /// <summary>
        /// Fresh RestClient per call, and the request comes from CreateGetRequest.
        /// </summary>
        private async Task<RestResponse> SendGetCommandAsync(string commandName, Dictionary<string, object> parameters = null)
        {
            var client = new RestClient(this.configuration.Url);

            RestRequest request = CreateGetRequest(commandName, parameters);

            var response = await client.ExecuteAsync(request);

            return response;
        }

        /// <summary>
        /// Blocking twin of SendGetCommandAsync.
        /// </summary>
        private RestResponse SendGetCommand(string commandName, Dictionary<string, object> parameters = null)
        {
            var client = new RestClient(this.configuration.Url);

            RestRequest request = CreateGetRequest(commandName, parameters);

            var response = client.Execute(request);

            return response;
        }

        /// <summary>
        /// Same construction as CreateGetRequest but with the DELETE method, shared by task
        /// cancellation and record deletion.
        /// </summary>
        private RestRequest CreateDeleteRequest(string commandName, Dictionary<string, object> parameters = null)
        {
            RestRequest request = new RestRequest(commandName, Method.Delete);

            if (token != null)
                request.AddHeader("Authorization", "Bearer " + token);

            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> item in parameters)
                {
                    request.AddParameter(item.Key, item.Value?.ToString());
                }
            }

            return request;
        }

        /// <summary>
        /// Fresh RestClient per call, and the request comes from CreateDeleteRequest.
        /// </summary>
        private async Task<RestResponse> SendDeleteCommandAsync(string commandName, Dictionary<string, object> parameters = null)
        {
            var client = new RestClient(this.configuration.Url);

            RestRequest request = CreateDeleteRequest(commandName, parameters);

            var response = await client.ExecuteAsync(request);

            return response;
        }

        /// <summary>
        /// Blocking twin of SendDeleteCommandAsync.
        /// </summary>
        private RestResponse SendDeleteCommand(string commandName, Dictionary<string, object> parameters = null)
        {
            var client = new RestClient(this.configuration.Url);

            RestRequest request = CreateDeleteRequest(commandName, parameters);

            var response = client.Execute(request);

            return response;
        }

        /// <summary>
        /// Prefixes an underscore and replaces every hyphen with an underscore. For example,
        /// "ab-cd-ef" becomes "_ab_cd_ef". A null guid throws NullReferenceException.
        /// </summary>
        public static string FormatGUID(string guid)
        {
            return "_" + guid.Replace('-', '_');
        }

        #endregion helpers
    }
}
