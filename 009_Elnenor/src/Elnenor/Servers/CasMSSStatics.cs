/*
 * Holds the key strings used to store and read values in CasMSSPackage, plus the int values of
 * CasMSSCommand members. These are mutable static fields, not constants.
 */
using Elnenor.Utility;

namespace Elnenor.Servers
{
	public class CasMSSStatics
	{
		public CasMSSStatics(){}
		public static string kProjectID = "ProjectID";
		public static string kObjectID = "ObjectID";
		public static string kSourceFilePath = "SourceFilePath";
		public static string kTask = "Task";
		public static string kStatus = "Status";
		public static string kNewDomainName = "NewDomainName";
		public static string kReceivers = "Receivers"; //ArrayList
		/// <summary>
		/// CasMSSManager reads this key with GetObject as a single ElnenorUser for the UserList
		/// command.
		/// </summary>
		public static string kUserList = "UserList"; //ArrayList
		public static string kSender = "Sender";
		public static string kMessage = "Message";
		/// <summary>
		/// Each of these holds the number of one enum member and is computed once when the type is
		/// initialized.
		/// </summary>
		public static int vIntMessage = (int)Library.Enums.CasMSSCommand.Message;
		public static int vIntMessageTo = (int)Library.Enums.CasMSSCommand.MessageTo;
		public static int vIntTask = (int)Library.Enums.CasMSSCommand.Task;
		public static int vIntTaskTo = (int)Library.Enums.CasMSSCommand.TaskTo;
		public static int vIntUserList = (int)Library.Enums.CasMSSCommand.UserList;
		public static int vIntUserListAdd = (int)Library.Enums.CasMSSCommand.UserListAdd;
		public static int vIntUserListRemove = (int)Library.Enums.CasMSSCommand.UserListRemove;
		public static int vIntHandshake = (int)Library.Enums.CasMSSCommand.Handshake;
		public static int vIntGetUserList = (int)Library.Enums.CasMSSCommand.GetUserList;
		public static int vIntGetGlobalFiles = (int)Library.Enums.CasMSSCommand.GetGlobalFiles;
		public static int vIntDomainChanged = (int)Library.Enums.CasMSSCommand.DomainChanged;
		public static int vNoneInt = -1131231233;
	}
}
