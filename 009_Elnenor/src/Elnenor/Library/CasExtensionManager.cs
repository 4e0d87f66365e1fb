using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.MAM.Services;
using Elnenor.Utility;
using Elnenor.Library.Enums;
namespace Elnenor.Library
{
	/// <summary>
	/// Extension object providing additional information about a media file and its format
	/// </summary>
	public class CasExtension : IComparer
	{
		#region fields
		/// <summary>File extension. Example: mov, flv</summary>

		public string Extension = "";
		/// <summary>Human-readable description. Example: "OGG Vorbis Codec Compressed WAV File"</summary>
		public string Description = "";
		/// <summary>An object type that this format represents</summary>
		public CasObjectType Type;
		/// <summary>A known media format that this extension belongs to</summary>
		public CasFormat Format;
		/// <summary>Begs to question whether this is a system or a user extension.</summary>
		public bool System;
		public bool OpenWithExternal;

		#endregion
		#region methods
		public override string ToString()
		{
			string retVal = Extension;
			if (System == true)
				retVal += " [S]";
			return retVal;
		}
		/// <summary>
		/// Orders only by Type. A null argument compares as equal, and a non-CasExtension argument
		/// throws NullReferenceException.
		/// </summary>
		public int Compare(object x, object y)
		{
			if (x == null)
				return 0;
			if (y == null)
				return 0;
			CasExtension I = x as CasExtension;
			CasExtension O = y as CasExtension;
			return ((int)I.Type).CompareTo((int)O.Type);
		}
		#endregion
	}
	/// <summary>
	/// Sagrax extension manager
	/// </summary>
	public class CasExtensionManager
	{
		#region fields
		/// <summary>Current Sagrax project</summary>
		MLProject m_CurentProject;
		/// <summary>Extension list</summary>
		List<CasExtension> m_ExtensionList;
		/// <summary>Extension list (read-only)</summary>
		IList<CasExtension> m_ReadOnlyExtensionList;
		#endregion
		#region constructor
		/// <summary>
		/// Creates an extension manager for the given Sagrax project.
		/// </summary>
		/// <param name="project"></param>
		public CasExtensionManager(MLProject project)
		{
			m_CurentProject = project;
		}
		#endregion
		#region properties
		/// <summary>Current Sagrax project</summary>
		public MLProject CurrentProject
		{
			get { return m_CurentProject; }
		}
		/// <summary>Extension list</summary>
		public IList<CasExtension> ExtensionList
		{
			get { return m_ReadOnlyExtensionList; }
		}
		#endregion
		#region methods
		/// <summary>
		/// This function check if the object has specified extension.
		/// </summary>
		/// <param name="_extension">extension to search for</param>
		/// <returns>true if the object has specified extension, else false</returns>
		public bool Contains(string _extension)
		{
			if (m_ExtensionList == null)
				return false;

			// Stored extensions are lowered by ReloadExtensions, and the comparison is
			// case-insensitive anyway.
			string strExtension = ObmenoStringModifier.ToLower(_extension);
			foreach (CasExtension extension in m_ExtensionList)
			{
				if (String.Compare(extension.Extension, strExtension, true) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Check if extensionlist contains extension
		/// </summary>
		/// <param name="_extension">extension to check</param>
		/// <param name="objType">Type of object with extension</param>
		/// <returns></returns>
		public bool Contains(string _extension, CasObjectType objType)
		{
			if (m_ExtensionList == null)
				return false;

			string strExtension = ObmenoStringModifier.ToLower(_extension);
			foreach (CasExtension extension in m_ExtensionList)
			{
				if (extension.Type == objType && String.Compare(extension.Extension, strExtension, true) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Reload extensions.  Used for handling situations where database access fails!!!!
		/// </summary>
		public void ReloadExtensions()
		{
			if (m_ExtensionList != null)
			{
				m_ExtensionList.Clear();
				m_ExtensionList = null;
			}
			// The list stays null until this runs, and every query method treats null as empty or
			// not found.
			m_ExtensionList = m_CurentProject.Database.GetAllExtensions();
			m_ReadOnlyExtensionList = m_ExtensionList.AsReadOnly();

			foreach (CasExtension ext in m_ExtensionList)
			{
				// The extension strings are lowered in place after the read-only wrapper is
				// created; the wrapper shares these objects.
				ext.Extension = ObmenoStringModifier.ToLower(ext.Extension);
			}
		}
		/// <summary>
		/// Find extension with given name, ignoring case
		/// </summary>
		/// <param name="_strExtension"></param>
		/// <returns></returns>
		public CasExtension FindExtension(string _strExtension)
		{
			if (m_ExtensionList == null)
				return null;

			foreach (CasExtension ext in m_ExtensionList)
			{
				if (string.Compare(ext.Extension, _strExtension, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return ext;
				}
			}
			return null;
		}
		/// <summary>
		/// This function returns all extensions  for given type.
		/// </summary>
		/// <param name="type">CasObjectType</param>
		/// <returns>string representing all extensions for give type</returns>
		public string GetExtensionListString(CasObjectType type)
		{
			if (m_ExtensionList == null)
				return null;

			StringBuilder sb = new StringBuilder();

			foreach (CasExtension extension in m_ExtensionList)
			{
				if (extension.Type == type)
				{
					sb.Append(extension.Extension);
					sb.Append("; ");
				}
			}

			// Removes the trailing "; ", e.g. "mov; avi; " becomes "mov; avi".
			if (sb.Length > 2)
				sb.Remove(sb.Length - 2, 2);
			return sb.ToString();
		}
		public string GetAllExtensions()
		{
			return ".*";
		}

		public string GetExtensionListString(CasFormat _format)
		{
			if (m_ExtensionList == null)
				return "";

			string strTemp = "";
			foreach (CasExtension extension in m_ExtensionList)
			{
				if (extension.Format == _format)
				{
					if (strTemp != "")
						strTemp += "; " + extension.Extension;
					else
						strTemp = extension.Extension;
				}
			}

			return strTemp;
		}
		public List<CasExtension> GetFormatExtensions(CasFormat _format)
		{
			List<CasExtension> casList = new List<CasExtension>();

			if (m_ExtensionList == null)
				return casList;

			foreach (CasExtension extension in m_ExtensionList)
			{
				if (extension.Format == _format)
				{
					casList.Add(extension);
				}
			}

			return casList;
		}
		/// <summary>
		/// This function adds an extension to current list.
		/// </summary>
		/// <param name="_extension">extension to add</param>
		/// <returns>true when extension was added successfuly</returns>
		public bool AddExtension(CasExtension _extension)
		{

			// A duplicate is detected case-insensitively, and the local list is changed only after
			// the database succeeds.
			if (Contains(_extension.Extension) == true)
				return false;
			if (m_ExtensionList == null)
				return false;

			bool retVal = m_CurentProject.Database.AddExtension(_extension);
			if (retVal == true)
				m_ExtensionList.Add(_extension);
			return retVal;
		}
		/// <summary>
		/// This function deletes an extension from current list.
		/// </summary>
		/// <param name="_extension">extension to delete</param>
		/// <returns>true when extension was deleted successfuly</returns>
		public bool DeleteExtension(CasExtension _extension)
		{
			//cannot delete system extensions
			if (_extension.System == true)
				return false;
			if (m_ExtensionList == null)
				return false;
			//try to delete
			bool retVal = m_CurentProject.Database.DeleteExtension(_extension);
			if (retVal == true)
			{
				CasExtension foundExtension = null;
				foreach (CasExtension ext in m_ExtensionList)
				{
					// This match is case-sensitive, unlike Contains.
					if (ext.Extension == _extension.Extension)
					{
						foundExtension = ext;
						break;
					}
				}
				if (foundExtension != null)
					m_ExtensionList.Remove(foundExtension);
			}
			return retVal;
		}
		/// <summary>
		/// This function updates extension in database and in the list.
		/// </summary>
		/// <param name="_oldExtension">_oldExtension</param>
		/// <param name="_newExtension">_newExtension</param>
		/// <returns>true if succeeded</returns>
		public bool UpdateExtension(CasExtension _oldExtension, CasExtension _newExtension)
		{
			if (m_ExtensionList == null)
				return false;
			//try to update
			bool retVal = m_CurentProject.Database.UpdateExtension(_oldExtension, _newExtension);
			if (retVal == true)
			{
				foreach (CasExtension ext in m_ExtensionList)
				{
					// Only Extension, Description, OpenWithExternal, Type and Format are copied.
					// System keeps its old value in the list.
					if (ext.Extension == _oldExtension.Extension)
					{
						ext.Extension = _newExtension.Extension;
						ext.Description = _newExtension.Description;
						ext.OpenWithExternal = _newExtension.OpenWithExternal;
						ext.Type = _newExtension.Type;
						ext.Format = _newExtension.Format;
						break;
					}
				}
			}
			return retVal;
		}
		#endregion
	}
}
