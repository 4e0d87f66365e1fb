/*
 * Static helpers that link objects to an AI indexing service through an AIClient. AddAITask checks
 * an object's type, archive state, file path and the license limit on stored embeddings. It then
 * asks the service to create visual-concept and face tasks in the project's database. DeleteAIData
 * removes an object's records from one collection, StartSync fetches embedding records, and
 * EncryptXor encodes a string with a repeating key. Errors from the service calls are caught and
 * written to the log instead of being raised.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using PridaRex.AI;
using Npgsql;
using static PridaRex.Utilities.AIClient;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Newtonsoft.Json;

namespace PridaRex.Utilities
{
    public class AIUtility
    {

        public const string API_Key = "YOUR_API_KEY";

        /// <summary>
        /// async void, so callers cannot await it; failures of the two record fetches are caught
        /// and logged here.
        /// </summary>
        public static async void StartSync(MLProject project, AIClient aiClient)
        {
            // The project's GUID, passed through FormatGUID, names the project's database on the
            // service.
            string dbName = AIClient.FormatGUID(project.GUID);


            try
            {
                var Embeddingsfaces = await aiClient.GetFaceEmbeddingRecordsAsync(dbName, 1, 1000);
                var EmbeddingsClipConcepts = await aiClient.GetFaceEmbeddingRecordsAsync(dbName, 3, 1000);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("StartSync : " + ex.ToString());
            }

        }

        /// <summary>
        /// XORs each character with the key character at the same position, repeating the key, then
        /// returns the UTF-8 bytes of the result as Base64. For example, input of length 5 with a
        /// key of length 2 uses key characters 0, 1, 0, 1, 0. An empty key throws
        /// DivideByZeroException when the input is not empty.
        /// </summary>
        public static string EncryptXor(string input, string key)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < input.Length; i++)
            {
                char encryptedChar = (char)(input[i] ^ key[i % key.Length]);
                result.Append(encryptedChar);
            }
            var resultString = result.ToString();
            var bytesOfencryptedString = Encoding.UTF8.GetBytes(resultString);
            return Convert.ToBase64String(bytesOfencryptedString);
        }

        #region UTIL

        /// <summary>
        /// Deletes the object's records from the given collection, blocking until the service
        /// answers. A null client does nothing, and API errors log their content when it is
        /// present.
        /// </summary>
        public static void DeleteAIData(AIClient aiClient, CasObject obj, AIClient.CollectionType collectionType)
        {
            try
            {
                if (aiClient == null)
                {
                    return;
                }
                string dbName = AIClient.FormatGUID(obj.OwnerProject.GUID);
                var result = aiClient.DeleteRecordAsync(dbName, collectionType, obj.ObjectID).GetAwaiter().GetResult();
            }
            catch (APIException apiex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog($"Delete_AI_Data : ObjectID: {obj.ObjectID} " + (apiex.Content != null ? apiex.Content.ToString() : apiex.ToString()));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("Delete_AI_Data : " + ex.ToString());
            }

        }

        /// <summary>
        /// async void: the caller regains control at the first await that does not complete at
        /// once, and never sees the early returns or the logged errors.
        /// </summary>
        public static async void AddAITask(AIClient aiClient, CasObject obj, MtsAISettings aiSettings)
        {
            if (aiSettings == null)
            {
                return;
            }
            if (aiClient == null)
            {
                return;
            }

            // Only video and image objects are indexed, and archived objects are skipped.
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Image)
            {
                return;
            }

            if (obj.StatusContains(CasObjectStatus.Archived))
            {
                return;
            }

            string _assetName = obj.ObjectName;
            string filePath = null;
            obj.Metadata.GetOneOfPath(ref filePath);
            long _fileSize = obj.Metadata.GetLong(MetadataType.FileSize);

            string proxyPath = null;
            obj.Metadata.GetOneOfProxyPath(ref proxyPath);

            // A proxy file, when one exists, is analysed in place of the main file.
            if (!string.IsNullOrEmpty(proxyPath))
            {
                filePath = proxyPath;
            }

            bool isOnTape = obj.Metadata.GetBool(MFConstants.F_MULTI_Tapes);


            // Tape-held objects are indexed only from a proxy; without one, the object is logged
            // and skipped.
            if (isOnTape && string.IsNullOrEmpty(proxyPath))
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog($"Object ID:{obj.ObjectID}, Proxy file is needed in order to create AI index from offline files");
                return;
            }
            long durationInSeconds = 0;

            CasMetadataItem dauraiton_item = obj.Metadata.Items.GetItem(MetadataType.Duration);
            DateTime createdDate_metadata = obj.Metadata.GetDateTime(MetadataType.CreateDate);

            // Duration stays zero when the item is missing or null in the database; otherwise the
            // timecode's seconds are truncated, so 90.8 seconds becomes 90.
            if (dauraiton_item != null && !(dauraiton_item.Value.Equals(DBNull.Value)))
            {
                CasTimeCode spanDuration = (CasTimeCode)dauraiton_item.Value;

                durationInSeconds = (long)spanDuration.TotalSeconds;
            }


            string dbName = AIClient.FormatGUID(obj.OwnerProject.GUID);

            #region CreateDBIFNotExist

            try
            {
                // Check if the database exists
                var dbExists = await aiClient.DBExistsAsync(dbName);
                // The database must already exist; a missing one is reported through the general
                // catch, and no task is created.
                if (!dbExists)
                {
                    throw new Exception("Please Register AI database first!");
                }

                var facecount = await aiClient.GetRecordCountAsync(dbName, CollectionType.FACE_EMBEDDINGS);
                var openclipCount = await aiClient.GetRecordCountAsync(dbName, CollectionType.OPEN_CLIP_EMBEDDINGS);

                long allcount = facecount + openclipCount;

                //check if allcount is more than the license allows
                if (allcount > CasStatics.Session.AIC * 1000000)
                {
                    var str = $"You have exceeded your licensed number of objects. Please upgrade your plan or contact support for assistance. Total object count: {allcount}, AI License: {CasStatics.Session.AIC * 1000000}";
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog(str);
                    return;
                }

                // Starts as VIDEO; the type checks above leave only video or image objects here.
                AIClient.FileType _fileType = AIClient.FileType.VIDEO;
                if (obj.AssetType == CasObjectType.Video)
                {
                    _fileType = AIClient.FileType.VIDEO;
                }
                else if (obj.AssetType == CasObjectType.Image)
                {
                    _fileType = AIClient.FileType.IMAGE;
                }

                #region Add CLIP Task

                // Each enabled analysis creates its own task with its own interval and detection
                // method. The visual-concept task is created first, so an error there also stops
                // the face task.
                if (aiSettings.AnalyzeForVisualConcepts)
                {
                    var clipTask = await aiClient.CreateTaskAsync(
                        dbName, ModelType.CLIP, obj.ObjectID, _assetName, filePath, createdDate_metadata.Ticks, _fileSize,
                        _fileType, durationInSeconds, aiSettings.VisualConceptOptions.Interval,
                        aiSettings.VisualConceptOptions.DetectionMethod.ToString());
                }

                #endregion Add CLIP Task

                #region Add FACE Task

                if (aiSettings.AnalyzeForFace)
                {
                   
                    var faceTask = await aiClient.CreateTaskAsync(
                        dbName, ModelType.FACE, obj.ObjectID, _assetName, filePath, createdDate_metadata.Ticks, _fileSize, _fileType,
                        durationInSeconds, aiSettings.FaceOptions.Interval, aiSettings.FaceOptions.DetectionMethod.ToString());

                }

                #endregion Add FACE Task
            }
            catch (APIException apiex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("AddAITask : " + apiex.ToString());
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("AddAITask : " + ex.ToString());
            }

            #endregion CreateDBIFNotExist
        }



        #endregion
    }
}
