/*
 * Event describing a permission denial for an operation, capturing the operation, project, user
 * and an extra message when it is created. ToString builds a CRLF-separated message from the
 * operation id, project, user id and message. The operation name and user name are stored but left
 * out of that text. Null values concatenate as empty, so a null project yields the line
 * "Project:".
 */
using Elnenor.MAM.Enums;
using Elnenor.MAM.Events;
using Elnenor.MAM.Operations;

namespace Elnenor.MAM.Security
{
    public class SecurityCheckError : EventBase
    {
        #region Ctor
        /// <summary>
        /// Arguments are stored as given with no null checks, and the values cannot be changed
        /// after construction.
        /// </summary>
        public SecurityCheckError(string opName, string opId, string projectName, string userName, string userId, string extraMsg)
        {
            OperationName = opName;
            OperationId = opId;
            ProjectName = projectName;
            UserName = userName;
            UserId = userId;
            ExtraMessage = extraMsg;
        }
        #endregion
        #region Object Members
        public override string ToString()
        {
            return "User does not have required permissions to do this operation.\r\n" +
                "Operation Id:" + OperationId + "\r\n" +
                    "Project:" + ProjectName + "\r\n" +
                    "User Id:" + UserId + "\r\n" +
                    "Message:" + ExtraMessage;
        }
        #endregion
        #region Properties
        public string OperationId { get; private set; }
        public string OperationName { get; private set; }
        public string ProjectName { get; private set; }
        public string UserId { get; private set; }
        public string UserName { get; private set; }
        public string ExtraMessage { get; private set; }
        #endregion

    }
}
