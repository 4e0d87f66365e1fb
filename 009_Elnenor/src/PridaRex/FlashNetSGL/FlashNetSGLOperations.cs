/*
 * Runs an archive or restore job on the server and waits for it to end. Each exchange opens a new
 * FlashNetServerTalker, connects, sends one XML request, parses the reply and disposes the talker.
 * The first exchange submits the job and yields a RequestId. A status request with that id is then
 * polled every 500 ms until the job's status code reads 0, and the final error code becomes the
 * FlashNetSGLOperationResult. The calling thread is blocked for the whole job.
 */
using System;
using System.Threading;

namespace PridaRex.FlashNetSGL
{
    public class FlashNetSGLOperations
    {
        /// <summary>
        /// Archive raises this with a null argument on every status poll, before that poll
        /// connects. Because it is static, handlers receive it for any Archive call in the process.
        /// </summary>
        public static event FlashNetSGLHandler Event;
        public static FlashNetSGLOperationResult Archive(FlashNetSGLServerParam serverParam, FlashNetSGLArchiveParam archiveParam)
        {
            FlashNetSGLOperationResult result = new FlashNetSGLOperationResult();
            // First Connect and send the request
            FlashNetServerTalker sgl = new FlashNetServerTalker(serverParam);

            // A negative return means the connection failed. The result then carries ErrorCode 1,
            // and the message names ClusterNode1.
            int retVal = sgl.Connect();

            if (retVal < 0)
            {
                result.ErrorCode = 1;
                result.ErrorString = string.Format("Cannot Connect to Server '{0}'", serverParam.ClusterNode1);
                return result;
            }

            // The submission reply's RequestId is kept in reply. Every status request below reuses
            // it to identify this job.
            string responseXML = sgl.Send(FlashNetSGLArchiveDTO.GenerateXML(archiveParam));
            ReplyDTO reply = ReplyDTO.Generate(responseXML);
            sgl.Dispose();

            // Status is compared case-insensitively, so "Passed" or "passed" also count as
            // accepted. Any other value returns ErrorCode 2 with the server's Error text.
            if (reply.Status.ToLowerInvariant() != "PASSED".ToLowerInvariant())
            {
                result.ErrorCode = 2;
                result.ErrorString = string.Format("Error: '{0}'", reply.Error);
                return result;
            }

            // Now Loop The Send Status command to report on progress
            StatusReplyDTO statusReply;
            // The loop sleeps first, so the first status check comes 500 ms after submission. It
            // has no poll limit: it ends only when JobStatusID reads 0, or when a reconnect fails
            // and returns ErrorCode 1 while the job is still running.
            do
            {
                Thread.Sleep(500);
                if (Event != null)
                    Event(null);


                // Connect and send the status command
                sgl = new FlashNetServerTalker(serverParam);
                retVal = sgl.Connect();

                if (retVal < 0)
                {
                    result.ErrorCode = 1;
                    result.ErrorString = string.Format("Cannot Connect to Server '{0}'", serverParam.ClusterNode1);
                    return result;
                }
                responseXML = sgl.Send(StatusRequestDTO.GenerateXML(reply.RequestId, archiveParam.UserName));
                statusReply = StatusReplyDTO.Generate(responseXML);
                sgl.Dispose();
            } while (statusReply.StatusInfo.JobStatusID != 0);


            // Job Done - Compelted OK or With Error
            if ((statusReply.StatusInfo.JobErrorCode == 11) || (statusReply.StatusInfo.JobErrorCode == 18))
            {
                // Error codes 11 and 18 both count as success and map to ErrorCode 0 with no
                // message.
                result.ErrorCode = 0;
                result.ErrorString = null;
                return result;
            }
            // Any other final code is passed through unchanged, together with the job's status
            // text.
            result.ErrorCode = statusReply.StatusInfo.JobErrorCode;
            result.ErrorString = statusReply.StatusInfo.JobStatus;
            return result;

        }

        /// <summary>
        /// Follows the same submit-then-poll steps as Archive with a restore request. It raises no
        /// Event; instead it writes each poll's status and transferred byte count to the console.
        /// </summary>
        public static FlashNetSGLOperationResult Restore(FlashNetSGLServerParam serverParam, FlashNetSGLRestoreParam restoreParam)
        {
            FlashNetSGLOperationResult result = new FlashNetSGLOperationResult();
            // First Connect and send the request
            FlashNetServerTalker sgl = new FlashNetServerTalker(serverParam);

            int retVal = sgl.Connect();

            if (retVal < 0)
            {
                result.ErrorCode = 1;
                result.ErrorString = string.Format("Cannot Connect to Server '{0}'", serverParam.ClusterNode1);
                return result;
            }

            string responseXML = sgl.Send(FlashNetSGLRestoreDTO.GenerateXML(restoreParam));
            ReplyDTO reply = ReplyDTO.Generate(responseXML);
            sgl.Dispose();

            if (reply.Status.ToLowerInvariant() != "PASSED".ToLowerInvariant())
            {
                result.ErrorCode = 2;
                result.ErrorString = string.Format("Error: '{0}'", reply.Error);
                return result;
            }

            // Now Loop The Send Status command to report on progress
            StatusReplyDTO statusReply;
            do
            {
                Thread.Sleep(500);

                // Connect and send the status command
                sgl = new FlashNetServerTalker(serverParam);
                retVal = sgl.Connect();

                if (retVal < 0)
                {
                    result.ErrorCode = 1;
                    result.ErrorString = string.Format("Cannot Connect to Server '{0}'", serverParam.ClusterNode1);
                    return result;
                }
                responseXML = sgl.Send(StatusRequestDTO.GenerateXML(reply.RequestId, restoreParam.UserName));
                statusReply = StatusReplyDTO.Generate(responseXML);
                Console.WriteLine($"Job ID: {reply.RequestId}, status: {statusReply.StatusInfo.JobStatus}, DataTransferred {statusReply.StatusInfo.DataTransferred}: ");
                sgl.Dispose();
            } while (statusReply.StatusInfo.JobStatusID != 0);


            // Job Done - Compelted OK or With Error
            if ((statusReply.StatusInfo.JobErrorCode == 11) || (statusReply.StatusInfo.JobErrorCode == 18))
            {
                result.ErrorCode = 0;
                result.ErrorString = null;
                return result;
            }
            result.ErrorCode = statusReply.StatusInfo.JobErrorCode;
            result.ErrorString = statusReply.StatusInfo.JobStatus;
            return result;

        }
    }
}
