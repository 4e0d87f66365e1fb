/*
 * Determines the Windows version once, when the class is first used, and offers two helpers. One
 * checks a directory and can ask the user, through the application informer, to create a missing
 * folder. The other launches Explorer to either highlight a file or open a folder. The object
 * overload of LocateOnDisk picks the stored path or the local path from metadata, then defers to
 * the string overload.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Elnenor.Library;
using Elnenor.MAM.Services;
using Enums = Elnenor.Library.Enums;

namespace Elnenor.Utility
{
	public static class MtsEnvironment
	{
		#region Properties

		public static Enums.OperatingSystemType OperatingSystem { get; private set; }

		#endregion Properties

		#region Constructor

		static MtsEnvironment()
		{
			OperatingSystem = Enums.OperatingSystemType.Unknown;
			// The detection result is stored straight into OperatingSystem; versions that match no
			// case stay Unknown.
			setOSType();
		}

		#endregion Constructor

		#region Methods - Public

		/// <summary>
		/// checks whether the directory exists; optionally asks the user to create it
		/// </summary>
		/// <param name="path">directory to check</param>
		/// <param name="createIfNotExists">when true, the user is asked to create the missing directory</param>
		/// <returns>true when the directory exists or the user chose to create it</returns>
		public static bool IsDirectoryValid( string path, bool createIfNotExists )
		{
			if( Directory.Exists( path ) )
				return true;

			if( !createIfNotExists )
				return false;

			// Paths with invalid characters are rejected before prompting, so the user is never
			// asked to create a path that cannot exist.
			char[] invalidChars = Path.GetInvalidPathChars();
			if( path.IndexOfAny( invalidChars ) >= 0 )
				return false;

			string message = string.Format( CasLang.GetStatement( "General", "CreateDirectory" ), path );
			DialogResult res = ServiceLocator.GetService<IApplicationInformer>().MsgBox( "", CasStatics.ApplicationName, message, MessageBoxButtons.YesNo );

			if( res == DialogResult.Yes )
			{
				try
				{
					Directory.CreateDirectory( path );
				}
				catch( Exception )
				{
					return false;
				}
			}

			// Yes with a successful create gives true and No gives false; any other dialog result
			// also counts as valid.
			return res != DialogResult.No;
		}

		/// <summary>
		/// opens the explorer at the source file of the object
		/// </summary>
		public static bool LocateOnDisk( CasObject obj )
		{
			if( obj.Metadata == null || !obj.SourceFileExists )
				return false;

			string path = string.Empty;
			string pcName = null;

			path = obj.Metadata.GetFullPath();

			// For assets flagged local, the local path replaces the full path only when the stored
			// PC name matches this machine, compared case-insensitively.
			if( obj.Metadata.GetBool( CFields.Elnenor_Asset_IsLocal ) )
			{
				pcName = obj.Metadata.GetString( CFields.Elnenor_PCName );
				if( pcName != null && pcName.ToLower() == CasStatics.PC_FULLNAME.ToLower() )
					path = obj.Metadata.GetFullLocalPath();
			}

			if( path == null )
				return false;

			return LocateOnDisk( path );
		}

		/// <summary>
		/// opens the explorer at the given file or folder
		/// </summary>
		public static bool LocateOnDisk( string strPath )
		{
			if( string.IsNullOrEmpty( strPath ) )
				return false;

			Process proc = new Process();
			proc.StartInfo.FileName = "explorer.exe";

			// Whether the path has an extension decides the mode: for example, C:\media\clip.mov
			// must exist as a file and is selected in its folder, while C:\media must exist as a
			// directory and is opened.
			if( Path.HasExtension( strPath ) )
			{
				if( !File.Exists( strPath ) )
					return false;

				proc.StartInfo.Arguments = "/select, \"" + strPath + "\"";
			}
			else
			{
				if( !Directory.Exists( strPath ) )
					return false;

				proc.StartInfo.Arguments = strPath;
			}

			proc.Start();
			return true;
		}

		#endregion Methods - Public

		#region Methods - Private

		private static Enums.OperatingSystemType setOSType()
		{
			System.OperatingSystem osInfo = Environment.OSVersion;

			switch( osInfo.Platform )
			{
				case PlatformID.Win32Windows:
					// Win9x releases are told apart by minor version: 0, 10 and 90.
					switch( osInfo.Version.Minor )
					{
						case 0:
							OperatingSystem = Enums.OperatingSystemType.Win95;
							break;
						case 10:
							if( osInfo.Version.Revision.ToString() == "2222A" )
								OperatingSystem = Enums.OperatingSystemType.Win98SE;
							else
								OperatingSystem = Enums.OperatingSystemType.Win98;
							break;
						case 90:
							OperatingSystem = Enums.OperatingSystemType.WinME;
							break;
					}
					break;

				case PlatformID.Win32NT:
					// NT releases are told apart by major version, and for major 5 by minor
					// version (5.0, 5.1 and 5.2); every major 6 version maps to WinVista.
					switch( osInfo.Version.Major )
					{
						case 3:
							OperatingSystem = Enums.OperatingSystemType.WinNT3_51;
							break;
						case 4:
							OperatingSystem = Enums.OperatingSystemType.WinNT4_0;
							break;
						case 5:
							if( osInfo.Version.Minor == 0 )
								OperatingSystem = Enums.OperatingSystemType.Win2000;
							else if( osInfo.Version.Minor == 1 )
								OperatingSystem = Enums.OperatingSystemType.WinXP;
							else if( osInfo.Version.Minor == 2 )
								OperatingSystem = Enums.OperatingSystemType.WinServer2003;
							break;
						case 6:
							OperatingSystem = Enums.OperatingSystemType.WinVista;
							break;
					}
					break;
			}

			return OperatingSystem;
		}

		#endregion Methods - Private
	}
}
