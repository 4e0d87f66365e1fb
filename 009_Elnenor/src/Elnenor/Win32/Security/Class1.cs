/*
 * Creates Windows network shares and grants or revokes user access on shares and folders by
 * editing the DACL of their security descriptors. CasNetShare copies SHARE_INFO_502 records
 * between managed and unmanaged memory around the netapi32 calls. AddUser and RemoveUser read a
 * share with NetShareGetInfo, change its DACL through SecurityDescriptor, Dacl and Sid, and write
 * it back with NetShareSetInfo. CreateShare builds an Everyone DACL from the folder's file
 * security before calling NetShareAdd. CasFileSecurity makes the same kind of DACL edits on
 * folders through GetFileSecurity and SetFileSecurity, and reports failure as 0 or false instead
 * of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security;

namespace Elnenor.Win32.Security
{
	#region NetShare Helpers
	public class CasNetShare
	{
		/// <summary>
		/// The fields follow the level 502 share record that NetShareGetInfo returns and
		/// NetShareAdd and NetShareSetInfo read, so their order and widths decide how
		/// Marshal.PtrToStructure and StructureToPtr lay them out. The string fields travel as
		/// pointers to UTF-16 text.
		/// </summary>
		public struct SHARE_INFO_502
		{
			[MarshalAs(UnmanagedType.LPWStr)]
			public string shi502_netname;
			public uint shi502_type;   
			[MarshalAs(UnmanagedType.LPWStr)]
			public string shi502_remark;
			public int shi502_permissions;
			public int shi502_max_uses;
			public int shi502_current_uses;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string shi502_path;
			public IntPtr shi502_passwd;
			public int shi502_reserved;
			public IntPtr shi502_security_descriptor;
		}

		/// <summary>
		/// CreateShare ORs STYPE_SPECIAL with STYPE_DISKTREE for admin shares, giving 0x80000000,
		/// which still fits when cast to the uint type field.
		/// </summary>
		public enum SHARE_TYPE : ulong
		{
			STYPE_DISKTREE = 0x0,
			STYPE_PRINTQ = 0x1,
			STYPE_DEVICE = 0x2,
			STYPE_IPC = 0x3,
			STYPE_SPECIAL = 0x80000000
		};

		/// <summary>
		/// Net API status codes sit above NERR_BASE, so NERR_UnknownDevDir is 2116,
		/// NERR_DuplicateShare is 2118 and NERR_BufTooSmall is 2123. Native results are cast into
		/// this enum even when the value has no named member.
		/// </summary>
		public enum NetError
		{
			NERR_Success = 0,
			NERR_BASE = 2100,
			NERR_UnknownDevDir = (NERR_BASE + 16),
			NERR_DuplicateShare = (NERR_BASE + 18),
			NERR_BufTooSmall = (NERR_BASE + 23),
			ERROR_NOT_SUPPORTED = 50
		}

		/// <summary>
		/// netapi32 is there on Windows only; elsewhere a call is answered ERROR_NOT_SUPPORTED.
		/// </summary>
		static bool NotSupported(Exception e)
		{
			// Used as an exception filter, so only a missing DLL or entry point becomes
			// ERROR_NOT_SUPPORTED and every other exception still propagates to the caller.
			return e is DllNotFoundException || e is EntryPointNotFoundException;
		}
    
		/// <summary>
		/// NetShareAdd reports its status only through the return value; the other imports also set
		/// the thread's last error.
		/// </summary>
		[DllImport("Netapi32.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern int NetShareAdd([MarshalAs(UnmanagedType.LPWStr)] string strServer, int dwLevel, IntPtr buf, IntPtr parm_err); 
		[DllImport("netapi32.dll", SetLastError=true)]
		[SuppressUnmanagedCodeSecurity]
		public static extern int NetShareDel([MarshalAs(UnmanagedType.LPWStr)] string strServer, [MarshalAs (UnmanagedType.LPWStr)] string ShareName, int something);
		[DllImport("Netapi32.dll", SetLastError=true)]
		[SuppressUnmanagedCodeSecurity]
		public static extern int NetShareGetInfo([MarshalAs(UnmanagedType.LPWStr)] string serverName, 
												 [MarshalAs(UnmanagedType.LPWStr)] string netName, 
												 int level, 
												 out IntPtr bufPtr);
		[DllImport("Netapi32.dll", SetLastError=true)]
		[SuppressUnmanagedCodeSecurity]
		public static extern int NetShareSetInfo([MarshalAs(UnmanagedType.LPWStr)] string serverName, 
												 [MarshalAs(UnmanagedType.LPWStr)] string netName, 
												 int level, 
												 IntPtr bufPtr, 
												 IntPtr ErrPtr);

		/// <summary>
		/// NetShareDel always receives 0 as its third argument, whatever the caller passes, and its
		/// status comes back as a plain int.
		/// </summary>
		public static int DeleteShare(string strServer, string ShareName, int something)
		{
			something = 0;
			int netRet = NetShareDel(strServer, ShareName, 0);

			return netRet;
		}


		/// <summary>
		/// Read, change and write back: the share's current level 502 record supplies the security
		/// descriptor, one ACE is appended to its DACL, and the record is stored again. A null user
		/// gets a default ACE for UserName with delete, read, write and execute rights, inherited
		/// by subfolders and files. The result is ERROR_NOT_SUPPORTED, the NetShareGetInfo error,
		/// or the NetShareSetInfo status.
		/// </summary>
		public static NetError AddUser(string strServer, string strPath, string strShareName, string UserName, AceAccessAllowed user)
		{
			SHARE_INFO_502 si502 = new SHARE_INFO_502();
			si502.shi502_netname = strShareName;
			si502.shi502_type = 0;
			si502.shi502_path = strPath;
			si502.shi502_passwd = IntPtr.Zero;

			IntPtr _si502;

			int retVal;
			try
			{
				retVal = NetShareGetInfo(strServer, strShareName, 502, out _si502);
			}
			catch (Exception e) when (NotSupported(e))
			{
				return NetError.ERROR_NOT_SUPPORTED;
			}
			// On a failed lookup the method returns before _si502 is read, so the buffer pointer
			// is never used when it holds no record.
			if(retVal != 0)
			{
				return (NetError)retVal;
			}

			// The copied record still holds the raw security descriptor pointer from the buffer
			// that NetShareGetInfo filled.
			SHARE_INFO_502 oldShare502 = (SHARE_INFO_502)Marshal.PtrToStructure(_si502, typeof(SHARE_INFO_502));
			SecurityDescriptor oldSD = new SecurityDescriptor(oldShare502.shi502_security_descriptor, true);
			Dacl oldDACL = oldSD.Dacl;
			Sid oldSid = new Sid(UserName);
			AceAccessAllowed AccessAceToAdd = null;

			if(user == null)
			{
				AccessAceToAdd = 
					new AceAccessAllowed(oldSid, 
						AccessType.DELETE | AccessType.GENERIC_READ | AccessType.GENERIC_WRITE | AccessType.GENERIC_EXECUTE,
						AceFlags.CONTAINER_INHERIT_ACE | AceFlags.OBJECT_INHERIT_ACE
					);
			}
			else
			{
				AccessAceToAdd = user;
			}
		
			oldDACL.AddAce(AccessAceToAdd);
			oldSD.SetDacl(oldDACL);
			// The security descriptor, remark and connection limit are taken from the existing share;
			// name, type and path come from the caller's arguments, not from the fetched structure.
			si502.shi502_security_descriptor = oldSD.Ptr;
			si502.shi502_remark = oldShare502.shi502_remark;
			si502.shi502_max_uses = oldShare502.shi502_max_uses;

			int errRet = 0;
			int token;
			// The buffer is sized by Marshal.SizeOf. StructureToPtr is called with false because
			// freshly allocated memory holds no earlier structure whose strings would need
			// freeing.
			token = Marshal.SizeOf(si502);
			IntPtr ptr = Marshal.AllocCoTaskMem(token);
			Marshal.StructureToPtr(si502, ptr, false);

			IntPtr parm_err = IntPtr.Zero;
			// A zero parm_err asks for no index of a rejected field; only the returned status
			// shows failure.
			errRet = NetShareSetInfo(strServer, strShareName, 502, ptr, parm_err);
			Marshal.FreeCoTaskMem(ptr);
			return (NetError)errRet;
		}

		/// <summary>
		/// This follows the same path as AddUser, but RemoveAces drops every ACE for UserName's
		/// SID. Only the descriptor is taken from the fetched share, so the remark and max_uses
		/// keep their defaults of null and 0.
		/// </summary>
		public static NetError RemoveUser(string strServer, string strPath, string strShareName, string UserName)
		{
			SHARE_INFO_502 si502 = new SHARE_INFO_502();
			si502.shi502_netname = strShareName;
			si502.shi502_type = 0 ;
			si502.shi502_path = strPath;

			IntPtr _si502 = IntPtr.Zero;

			int retVal;
			try
			{
				retVal = NetShareGetInfo(strServer, strShareName, 502, out _si502);
			}
			catch (Exception e) when (NotSupported(e))
			{
				return NetError.ERROR_NOT_SUPPORTED;
			}
			if(retVal != 0)
			{
				return (NetError)retVal;
			}

			SHARE_INFO_502 oldShare502 = (SHARE_INFO_502)Marshal.PtrToStructure(_si502, typeof(SHARE_INFO_502));
			SecurityDescriptor oldSD = new SecurityDescriptor(oldShare502.shi502_security_descriptor, true);
			Dacl oldDACL = oldSD.Dacl;
			Sid oldSid = new Sid(UserName);
		
			oldDACL.RemoveAces(oldSid);
			oldSD.SetDacl(oldDACL);
			si502.shi502_security_descriptor = oldSD.Ptr;

			int errRet = 0;
			int token;
			token = Marshal.SizeOf(si502);
			IntPtr ptr = Marshal.AllocCoTaskMem(token);
			Marshal.StructureToPtr(si502, ptr, false);
      
			IntPtr parm_err = IntPtr.Zero;
			errRet = NetShareSetInfo(strServer, strShareName, 502, ptr, parm_err);
			Marshal.FreeCoTaskMem(ptr);
			return  (NetError)errRet;
		}

		/// <summary>
		/// this function will share a folder
		/// </summary>
		/// <param name="strServer">server name on which to share the folder</param>
		/// <param name="strPath">path of folder to share</param>
		/// <param name="strShareName">share name of folder</param>
		/// <param name="strShareDesc">description to be given to the shared folder</param>
		/// <param name="bAdmin">TRUE:admin share, FALSE: not admin share</param>
		public static int AddShare(string strServer, string strPath, string strShareName, string strShareDesc, bool bAdmin)
		{
			// Creates a plain share with full Everyone access. Success (0) maps to 1 and
			// NERR_DuplicateShare (2118) maps to 2; any other status is returned as its raw value,
			// so a missing netapi32 yields 50.
			int ret = (int)CreateShare(strServer, strPath, strShareName, strShareDesc, bAdmin, false);
			if(ret == (int)NetError.NERR_Success)
			{
				return 1;
			}
			else if( ret == (int)NetError.NERR_DuplicateShare )
			{
				return 2; //someone else has beaten us to it.
			}

			return ret;
		}

		/// <summary>
		/// this function will create a security descriptor and alloc memory for the structure
		/// </summary>
		public static int ChangeShareSecurityToEveryone(ref SHARE_INFO_502 shInfo, string strServerName, string strShareName, bool everyoneReadOnly)
		{
		    // The descriptor is read from the folder at shInfo.shi502_path, and the DACL is
		    // cleared so the Everyone ACE becomes its only entry. Full access adds delete, read,
		    // execute and generic-all rights with inheritance flags. Read-only access grants only
		    // read and execute, with no inheritance flags.
		    try
		    {				
                // GET CURRENT SD FROM FOLDERE
                SecurityDescriptor sd = SecurityDescriptor.GetFileSecurity(shInfo.shi502_path);
				

                Dacl dacl = sd.Dacl;
                dacl.Clear();

				Sid sid = new Sid("Everyone");
				AceAccessAllowed aaa = null;

				if(everyoneReadOnly == false)
				{
					aaa = new AceAccessAllowed(
						sid, 
						AccessType.DELETE | AccessType.GENERIC_READ | AccessType.GENERIC_EXECUTE | AccessType.GENERIC_ALL, 
						AceFlags.OBJECT_INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE
					);
				}
				else
				{
					aaa = new AceAccessAllowed(sid, AccessType.GENERIC_READ | AccessType.GENERIC_EXECUTE);
				}

				dacl.AddAce(aaa);
				
				sd.SetDacl(dacl);

		       // save newly changed SD to shInfo struct thats going to be used to create the share
                shInfo.shi502_security_descriptor = sd.Ptr;
                // Returns 1 only after shInfo points at the new descriptor; any exception along
                // the way gives -1 and leaves shInfo unchanged.
                return 1;
		    }
		    catch (Exception e)
		    {		        
		        return -1;
		    }
		}


		/// <param name="strServer">Share on local machine if Server Name is empty</param>
		public static NetError CreateShare(
			string	strServer, 
			string	strPath, 
			string	strShareName,  
			string	strShareDesc, 
			bool bAdmin,
		    bool everyoneOnlyRead)
		{
		    // Starts a disk share record (type 0), which the admin branch may widen.
		    SHARE_INFO_502 si502 = new SHARE_INFO_502();
			si502.shi502_netname = strShareName;
			si502.shi502_type = 0;

			if(bAdmin == true)
			{
				si502.shi502_type = (uint)(SHARE_TYPE.STYPE_SPECIAL | SHARE_TYPE.STYPE_DISKTREE);
				// For example, a share named "Data" becomes "Data$".
				si502.shi502_netname += "$"; //admin shares are postfixed by $
			}
			si502.shi502_permissions = 0;
			si502.shi502_path = strPath;
			si502.shi502_passwd = IntPtr.Zero;
			si502.shi502_remark = strShareDesc;
			// A max_uses of -1 asks for no connection limit.
			si502.shi502_max_uses = -1;
			si502.shi502_security_descriptor = IntPtr.Zero;

			// If this fails for a read-only share, no share is created; otherwise the descriptor
			// stays IntPtr.Zero and the share is created with that.
			if(ChangeShareSecurityToEveryone(ref si502, strServer, strShareName, everyoneOnlyRead) != 1 && everyoneOnlyRead)
			{
				return NetError.NERR_UnknownDevDir;
			}

			// A bare name such as "srv" becomes @"\\srv", and an empty string stays empty, which
			// targets the local machine. A null strServer throws here.
			if(strServer.Length != 0 && strServer[0] != '\\')
			{
				strServer = @"\\" + strServer;
			}

			int retVal = 0;
			int token;

			token = Marshal.SizeOf(si502);
			IntPtr ptr = Marshal.AllocCoTaskMem(token);
			Marshal.StructureToPtr(si502, ptr, false);
			try
			{
				// Only a missing DLL or entry point is turned into a status here, so the buffer is
				// freed afterwards on both of those paths.
				retVal = NetShareAdd(strServer, 502, ptr, IntPtr.Zero);
			}
			catch (Exception e) when (NotSupported(e))
			{
				retVal = (int)NetError.ERROR_NOT_SUPPORTED;
			}
			Marshal.FreeCoTaskMem(ptr);

			return (NetError)retVal;
		}
	}
	#endregion //NetShareHelpers


	#region WorkingWithFiles

	/// <summary>
	/// Grants or revokes user access on local or remote folders by rewriting their DACL.
	/// </summary>
	public class CasFileSecurity
	{

#region InitMembers

        public CasFileSecurity()
        {
            // ShareTryCount starts at 31 and can be changed through its property.
            ShareTryCount = 31;
             
        }

  #endregion


#region Members
	    
        private int m_ShareTryCount; 

	    public int ShareTryCount
	    {
	        get { return m_ShareTryCount; }
	        set { m_ShareTryCount = value; }
	    }


#endregion
		/// <summary>
		/// this function will create a directory(if it does not exist) and give a user full control on the folder
		/// </summary>
		/// <param name="userName">(optional) if no user is given, only LoggedOn User will get Full Control Rights</param>
		public int CreateDir(string path, string userName, string serverName)
		{
			int toReturn = 0;
			try
			{
				Directory.CreateDirectory(path);
                SecurityDescriptor sd = SecurityDescriptor.GetFileSecurity(path, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
                Dacl dacl = sd.Dacl;
                // Clearing first means the folder ends up with only the optional user ACE and the
                // current Windows identity ACE.
                dacl.Clear();

                Sid userSid = null;
                if(userName != null)
                {
                    userSid = new Sid(userName);
                }

                Sid wiSid = new Sid(System.Security.Principal.WindowsIdentity.GetCurrent().Name);

                AceAccessAllowed userACE = null;

                if(userName != null) userACE = new 
						AceAccessAllowed(userSid, AccessType.DELETE | AccessType.GENERIC_READ | AccessType.GENERIC_WRITE | AccessType.GENERIC_EXECUTE,(AceFlags)(AceFlags.OBJECT_INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE));

                AceAccessAllowed wiACE = new
                        AceAccessAllowed(wiSid, AccessType.DELETE | AccessType.MAXIMUM_ALLOWED | AccessType.GENERIC_READ | AccessType.GENERIC_EXECUTE | AccessType.GENERIC_ALL,
                        (AceFlags)(AceFlags.OBJECT_INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE));

                // The user ACE, when present, is added before the current identity's ACE.
                if (userName != null) dacl.AddAce(userACE);

                dacl.AddAce(wiACE);

                sd.SetDacl(dacl);
                sd.SetFileSecurity(path, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
                toReturn = 1;
            }
			catch(Exception exc)
			{
                if (Elnenor.MAM.Services.ServiceLocator.GetService<Elnenor.Library.IApplicationInformer>() != null)
                {
                    Elnenor.MAM.Services.ServiceLocator.GetService<Elnenor.Library.IApplicationInformer>().WriteLog("CreateDir:" + exc.ToString());
                }
			}
			return toReturn;
		}

		/// <summary>
		/// Unlike CreateDir, this appends to the folder's existing DACL without clearing it. The
		/// name is resolved against serverName, and the default ACE also includes GENERIC_ALL. Any
		/// exception returns false and nothing is logged.
		/// </summary>
		public bool AddUser(string serverName, string folderName, String userName, AceAccessAllowed userACE)
		{
			try
			{
				SecurityDescriptor sd = SecurityDescriptor.GetFileSecurity(folderName);
				Sid userSid = new Sid(userName, serverName);
				AceAccessAllowed toAdd;
				if(userACE == null) toAdd = new AceAccessAllowed(userSid, AccessType.DELETE | AccessType.GENERIC_READ | AccessType.GENERIC_WRITE | AccessType.GENERIC_EXECUTE | AccessType.GENERIC_ALL,(AceFlags)(AceFlags.OBJECT_INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE));
				else toAdd = userACE;
				
				Dacl dacl = sd.Dacl;
				dacl.AddAce(toAdd);
				sd.SetDacl(dacl);
				sd.SetFileSecurity(folderName, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
				return true;
			}
			catch(Exception exc)
			{
			}
			return false;
		}

		/// <summary>
		/// Removes every ACE for the user's SID from the folder's DACL and writes the DACL back.
		/// Any exception returns false.
		/// </summary>
		public bool RemoveUser(string serverName, string folderName, String userName)
		{
			try
			{
				SecurityDescriptor sd = SecurityDescriptor.GetFileSecurity(folderName);
				Sid userSid = new Sid(userName, serverName);
				AceAccessAllowed toAdd = new AceAccessAllowed(userSid, AccessType.DELETE | AccessType.GENERIC_READ | AccessType.GENERIC_WRITE | 
					AccessType.GENERIC_EXECUTE, (AceFlags)(AceFlags.OBJECT_INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE));
				Dacl dacl = sd.Dacl;
				dacl.RemoveAces(userSid);
				sd.SetDacl(dacl);
				sd.SetFileSecurity(folderName, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
				return true;
			}
			catch(Exception exc)
			{
			}
			return false;
		}

		public void CopyUser(string userName)
		{
			// Resolves the name to a Sid and discards it; no file or share is changed.
			Sid userSid = new Sid(userName);
		}
	}

#endregion
}
