/*
 * Describes the projects handled by lifecycle management and persists the list as an encrypted XML
 * file. MtsProjectInfoList finds entries by ProjectID with a linear search. MtsILMSettings
 * serialises itself with the base XML serializer, then encrypts the result. Loading goes the other
 * way through a temporary decrypted file that is deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.EnterpriseServices;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.StorageManagement
{
    /* PROJECT INFO */
    [Serializable]
    public class MtsILMProjectInfo
    {
        public string ProjectID;
        public string ProjectName;
        public string ConnectionString;
        public string OracleDBName;
        public CasDatabaseType DatabaseType;
    }

    /// <summary>
    /// Defines the own project info list
    /// </summary>
    public class MtsProjectInfoList : List<MtsILMProjectInfo>
    {
        public MtsProjectInfoList() : base() { }

        public bool Contains(String GUID)
        {
            // The indexer returns null for an unknown ID, so existence is checked through it.
            if (this[GUID] == null)
                return false;
            return true;
        }

        public void Remove(string GUID)
        {
            MtsILMProjectInfo projectInfo = this[GUID];
            // Only the first entry with a matching ProjectID is removed; the call resolves to
            // List's Remove overload for the object.
            if (projectInfo != null)
                this.Remove(projectInfo);
        }

        //--------------------------------------------  THE INDEXER METHOD  ------------------------------------
        public MtsILMProjectInfo this[string GUID]
        {
            get
            {
                MtsILMProjectInfo projectInfo = null;
                // A case-sensitive ordinal match on ProjectID returns the first hit, and no match
                // returns null.
                for (int i = 0; i < this.Count; i++)
                {
                    projectInfo = this[i];
                    if (projectInfo.ProjectID == GUID)
                        return projectInfo;
                }
                return null;
            }
        }
    }

    /* ILM SETTINGS */
    /// <summary>
    /// Defines the ILM settings
    /// </summary>
    [Serializable]
    [XmlRoot("ILMProjectList")]
    public class MtsILMSettings : MtsXMLBaseSerializer
    {
        /// <summary>
        /// XmlElement on a collection writes each entry as its own ProjectList element under the
        /// ILMProjectList root, without a wrapper element.
        /// </summary>
        [XmlElement("ProjectList")]
        public MtsProjectInfoList ProjectList;

        /// <summary>
        /// Constructor of class.
        /// </summary>
        public MtsILMSettings()
        {
            this.ProjectList = new MtsProjectInfoList();
        }

        /// <summary>
        /// Saves the <see cref="MtsILMSettings"/> object to the file.
        /// </summary>
        /// <param name="path">File path to write to</param>
        public void Save(string path)
        {
            // base.Save writes plain XML to path, and the next line encrypts it into the fixed
            // encrypted file name. The plain file is then deleted. This method hides the base
            // method, so calls through an MtsXMLBaseSerializer reference skip the encryption.
            base.Save(path);
            CasEncryption.EncryptFile(path, MtsStorageManagementKeys.ILMSettingsEFileName, CasEncryption.Key);
            File.Delete(path);
        }


        /// <summary>
        /// Loads the <see cref="MtsILMSettings"/> object from the specified file.
        /// </summary>
        /// <param name="strFilePath">File path to read from</param>
        public void LoadFromFile(string strFilePath)
        {
            if (!File.Exists(strFilePath))
                return;

            if (File.Exists(MtsStorageManagementKeys.ILMSettingsDFileName))
                File.Delete(MtsStorageManagementKeys.ILMSettingsDFileName);

            CasEncryption.DecryptFile(strFilePath, MtsStorageManagementKeys.ILMSettingsDFileName, CasEncryption.Key);
            object obj = Load(MtsStorageManagementKeys.ILMSettingsDFileName, typeof(MtsILMSettings));

            File.Delete(MtsStorageManagementKeys.ILMSettingsDFileName);

            // A null load, which happens when no decrypted file exists, becomes an empty list;
            // ProjectList is never left null.
            if (obj == null)
				ProjectList = new MtsProjectInfoList();
			else ProjectList = ((MtsILMSettings)obj).ProjectList;
        }
    }
}
