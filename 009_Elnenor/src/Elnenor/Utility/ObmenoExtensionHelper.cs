using System;
using System.Security.Principal;
using System.Collections;
using System.Threading;
using System.Windows;
using Microsoft.Win32;


using Elnenor.Library;
using Elnenor.Utility;

using System.Data;
using Elnenor.Extensions;
using Elnenor.Library.Enums;
using Elnenor.Servers;

namespace Elnenor.Utility
{
	public class ObmenoExtensionHelper
	{
		/// <summary>
		/// Holds all the file extensions currently supported by the agent
		/// </summary>
		public static ArrayList	Extensions;
		
		/// <summary>
		/// Holds the search patterns built from the supported file extensions.
		/// </summary>
		public static ArrayList	SearchPatterns;
		
		/// <summary>
		/// Agent cannot find any files without drives specified in agentFileExtensions.xml file.
		/// </summary>
		public static ArrayList	Drivers;

		/// <summary>
		/// Scripts (Agent, service20, service40) files formatNType values.
		/// </summary>
		private static ArrayList FormatNType = new ArrayList();

		/// <summary>
		/// Starts signalled; every reader or writer of the static lists waits on it and resets it,
		/// so only one runs at a time.
		/// </summary>
		private static ManualResetEvent MRE_Init = new ManualResetEvent(true);

		private static readonly object MRE_Lock = new object();

		private static void WaitAndReset()
		{
			lock(MRE_Lock)
			{
				MRE_Init.WaitOne();
				MRE_Init.Reset();
			}
		}

		/// <summary>
		/// Returns an empty metadata item collection.
		/// </summary>
		public static CasMetadataItemCollection GetMetadataCollection(string filePath)
		{ 
			return new CasMetadataItemCollection(null);
		}

		/// <summary>
		/// Sets the FormatNType arraylist. Should be called only once right after CasAppOptions hasbeen read from the disk.
		/// </summary>
		/// <param name="filePath">filePath of the agentFileExtensions.xml</param>
		public static void FillFormatNType(string filePath)
		{ 
			// Each early or normal exit must call Set again, or all later callers block forever.
			WaitAndReset();
			try
			{
			// A null path or one of length 0 or 1 leaves the existing list untouched.
			if(filePath != null && filePath.Length>1)
			{
				FormatNType.Clear();

				DataSet myDS = new DataSet(); 
				// If ReadXml or a row conversion throws, Set is still called in the finally
				// block below.
				myDS.ReadXml(filePath); 
				for(int i=0; i<myDS.Tables["Formats"].Rows.Count; i++)
				{
					string extension  =	(string) myDS.Tables["Formats"].Rows[i]["Extension"];
					string type		  = (string) myDS.Tables["Formats"].Rows[i]["Type"];
					string fileFormat = (string) myDS.Tables["Formats"].Rows[i]["Format"];

					TypeNFormat tmp = new TypeNFormat();
					tmp.Extension = extension;
					// Type and Format are stored as integer text in the XML and cast straight to
					// the enums.
					tmp.Type      =	(Elnenor.Library.Enums.CasObjectType) Convert.ToInt32(type);
					tmp.Format    =	(Elnenor.Library.Enums.CasFormat) Convert.ToInt32(fileFormat);

					FormatNType.Add(tmp);
				}	

				myDS.Dispose();
			}
			}
			finally
			{
				MRE_Init.Set();
			}
		}

		/// <summary>
		/// Generic version of the previous method.
		/// </summary>
		/// <param name="filePath">path to the agentFileExtensions.xml</param>
		public static ArrayList GetExtensions(string filePath)
		{
			WaitAndReset();
			try
			{
			Extensions = new ArrayList();

			DataSet myDS = new DataSet(); 
			myDS.ReadXml(filePath);  				
			for(int i=0; i<myDS.Tables["Formats"].Rows.Count; i++)
			{
				string extension  =	(string) myDS.Tables["Formats"].Rows[i]["Extension"];
				string type		  = (string) myDS.Tables["Formats"].Rows[i]["Type"];
				string fileFormat = (string) myDS.Tables["Formats"].Rows[i]["Format"];

				Extensions.Add(extension);

				TypeNFormat tmp = new TypeNFormat();
                tmp.Extension = extension;
				tmp.Type      =	(CasObjectType) Convert.ToInt32(type);
				tmp.Format    =	(CasFormat) Convert.ToInt32(fileFormat);

				// Appends without clearing, so calling this twice duplicates entries in
				// FormatNType.
				FormatNType.Add(tmp);
			}	

			myDS.Dispose();
			}
			finally
			{
				MRE_Init.Set();
			}
			return Extensions;
		}

		/// <summary>
		/// Builds the search patterns from the supported file extensions.
		/// </summary>
		/// <returns>search patterns for the extensions in agentFileExtensions.xml</returns>
		public static ArrayList GetSearchPatterns(string filepath)
		{
			WaitAndReset();

			if(Extensions == null)
			{
				// Set is called before GetExtensions because that method takes the same event
				// itself.
				MRE_Init.Set();
				GetExtensions(filepath);
			}

			SearchPatterns = new ArrayList();

			for(int i = 0;i < Extensions.Count;i++)
			{				
				SearchPatterns.Add(Extensions[i]);
			}
			
			MRE_Init.Set();
			return SearchPatterns;
		}

		public static ArrayList GetDriverList(string filePath)
		{ 
			WaitAndReset();
			try
			{
			Drivers = new ArrayList();
			DataSet myDS = new DataSet(); 
			myDS.ReadXml(filePath); 
			
			// Uses the first table and first column, whatever their names in the file.
			for(int i=0; i<myDS.Tables[0].Rows.Count; i++)
			{
				Drivers.Add((string) myDS.Tables[0].Rows[i][0]); 
			}
			
			myDS.Dispose();
			}
			finally
			{
				MRE_Init.Set();
			}
			return Drivers;
		}

		public static TypeNFormat GetFormatNType(string extension)
		{
			WaitAndReset();

			foreach(Elnenor.Servers.TypeNFormat tnf in FormatNType)
			{
				// Case-insensitive match; the first matching entry wins.
				if(tnf.Extension.ToLower() == extension.ToLower())
				{
					MRE_Init.Set();
					return tnf;
				}
			}

			MRE_Init.Set();
			// An unknown extension yields a default TypeNFormat rather than null.
			return new TypeNFormat();
		}

        /// <summary>
        /// Sets the Config variable.
        /// </summary>
        /// <param name="ConfigFilePath"></param>
        public static void SetConfig(string ConfigFilePath)
        { 
            CasServersStatics.CONFIG = new CasAppOptions(ConfigFilePath);
        }
    }
}
