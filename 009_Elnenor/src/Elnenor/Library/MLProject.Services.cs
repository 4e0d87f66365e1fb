using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Elnenor.ImporterDSL;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Media;
using Elnenor.Utility;

namespace Elnenor.Library
{
    /// <summary>
    /// One rule of the attachment options: files whose name matches the pattern (wildcards * and
    /// ?, case-insensitive) are attached under the category.
    /// </summary>
    [Serializable]
    public class MtsAttachmentRule
    {
        public string Pattern { get; set; }
        public string Category { get; set; }

        public bool IsMatch(string path)
        {
            if (string.IsNullOrEmpty(Pattern) || string.IsNullOrEmpty(path))
                return false;
            string regex = "^" + Regex.Escape(Pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(Path.GetFileName(path), regex, RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// Which files found beside an asset's file become its attachments, and under which
    /// categories. Stored in the project settings under "AttachmentOptions".
    /// </summary>
    [Serializable]
    public class MtsAttachmentOptions
    {
        public const string SettingKey = "AttachmentOptions";

        public MtsAttachmentOptions()
        {
            Rules = new List<MtsAttachmentRule>();
        }

        public bool Enabled { get; set; }

        public List<MtsAttachmentRule> Rules { get; set; }

        /// <summary>
        /// The categories whose rules match the path (each once, in rule order); empty when the
        /// options are off or nothing matches.
        /// </summary>
        public List<string> Match(string path)
        {
            List<string> result = new List<string>();
            if (!Enabled || Rules == null)
                return result;
            foreach (MtsAttachmentRule r in Rules)
                if (r.IsMatch(path) && !result.Contains(r.Category ?? string.Empty))
                    result.Add(r.Category ?? string.Empty);
            return result;
        }

        public string ToXml()
        {
            XmlSerializer xs = new XmlSerializer(typeof(MtsAttachmentOptions));
            using (StringWriter sw = new StringWriter())
            {
                xs.Serialize(sw, this);
                return sw.ToString();
            }
        }

        public static MtsAttachmentOptions FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return new MtsAttachmentOptions();
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(MtsAttachmentOptions));
                using (StringReader sr = new StringReader(xml))
                    return (MtsAttachmentOptions)xs.Deserialize(sr) ?? new MtsAttachmentOptions();
            }
            catch (Exception)
            {
                return new MtsAttachmentOptions();
            }
        }
    }

    public partial class MLProject
    {
        private IMtsExplorerManager m_ExplorerManager;
        private MtsImporterScriptManager m_ImporterScriptManager;
        private MtsAttachmentOptions m_AttachmentOptions;

        /// <summary>
        /// The explorers (trees and lists) that show this project's objects; set by the application
        /// that shows them. Without one, the item updates below do nothing.
        /// </summary>
        public IMtsExplorerManager ExplorerManager
        {
            get { return m_ExplorerManager; }
            set { m_ExplorerManager = value; }
        }

        /// <summary>Shows the object's new state in the explorers.</summary>
        public void UpdateItem(CasObject obj)
        {
            if (obj != null && m_ExplorerManager != null)
                m_ExplorerManager.UpdateItemInExplorer(obj);
        }

        public void UpdateItem(CasObject obj, MtsExplorerUpdateParam param)
        {
            if (obj == null || m_ExplorerManager == null)
                return;
            if (param == null)
                m_ExplorerManager.UpdateItemInExplorer(obj);
            else
                m_ExplorerManager.UpdateItemInExplorer(obj, param);
        }

        /// <summary>Takes a deleted (or moved away) object out of the explorers.</summary>
        public void RemoveItemFromArea(CasObject obj)
        {
            if (obj != null && m_ExplorerManager != null)
                m_ExplorerManager.HandleObjectDelete(obj);
        }

        /// <summary>
        /// The project's administrator: the user named by the ProjectAdmin setting; null when none
        /// is set or the user is gone.
        /// </summary>
        public CasUser ProjectAdmin
        {
            get
            {
                string id = ProjectInfo == null ? null : ProjectInfo.GetStrValue(MtsProjectPropertyKeys.ProjectAdmin);
                if (string.IsNullOrEmpty(id) || Database == null)
                    return null;
                try
                {
                    return Database.UserGet(id);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>The import scripts the project's metadata imports try first.</summary>
        public MtsImporterScriptManager ImporterScriptManager
        {
            get
            {
                if (m_ImporterScriptManager == null)
                    m_ImporterScriptManager = new MtsImporterScriptManager(this);
                return m_ImporterScriptManager;
            }
        }

        /// <summary>Which files become attachments of an asset (see MtsAttachmentOptions).</summary>
        public MtsAttachmentOptions AttachmentOptions
        {
            get
            {
                if (m_AttachmentOptions == null)
                    m_AttachmentOptions = MtsAttachmentOptions.FromXml(ProjectInfo == null ? null : ProjectInfo.GetStrValue(MtsAttachmentOptions.SettingKey));
                return m_AttachmentOptions;
            }
            set
            {
                m_AttachmentOptions = value;
                if (ProjectInfo != null && value != null)
                    ProjectInfo.SetValue(MtsAttachmentOptions.SettingKey, value.ToXml());
            }
        }

        /// <summary>
        /// Computes file signatures of new assets in the background; set by the server or client
        /// that runs it.
        /// </summary>
        public MtsFileSignatureWorker FileSignatureWorker { get; set; }

        /// <summary>
        /// Stores one metadata item of the object (a normal field, not one of the special ones
        /// like the name), with the modification data; with updateExplorer the explorers show it.
        /// </summary>
        public void SaveNormalMetadata(CasObject obj, CasMetadataItem item, bool updateExplorer)
        {
            if (obj == null || item == null)
                return;
            if (obj.Metadata == null)
                obj.LoadMetadata();
            CasMetadataItem copy = new CasMetadataItem(item.Field, item.Value);
            copy.LanguageIndex = item.LanguageIndex;
            obj.Metadata.AddItem(copy);
            obj.Metadata.AddModificationMetadata();
            obj.Save();
            if (updateExplorer)
                UpdateItem(obj);
        }

        /// <summary>Asks for a speech-to-text run over the asset; false when it could not be queued.</summary>
        public bool AddSpeechToTextTask(int objectID, string languageCode, string[] outputFormats)
        {
            return Database != null && Database.AddSpeechToTextTask(objectID, languageCode, outputFormats);
        }

        /// <summary>
        /// The AI service of the project, from its settings AIServerURL, AIServerUserName and
        /// AIServerPassword; null when no address is set (there is no built-in address).
        /// </summary>
        public PridaRex.Utilities.AIClient.APIConfiguration GetAIServer()
        {
            string url = ProjectInfo == null ? null : ProjectInfo.GetStrValue("AIServerURL");
            if (string.IsNullOrEmpty(url))
                return null;
            PridaRex.Utilities.AIClient.APIConfiguration config = new PridaRex.Utilities.AIClient.APIConfiguration();
            config.Url = url.EndsWith("/") ? url : url + "/";
            config.UserName = ProjectInfo.GetStrValue("AIServerUserName");
            config.Password = ProjectInfo.GetStrValue("AIServerPassword");
            return config;
        }

        /// <summary>
        /// A client of a project's AI service (see GetAIServer); null when none is set.
        /// </summary>
        public PridaRex.Utilities.AIClient GetAIClient(MLProject project)
        {
            PridaRex.Utilities.AIClient.APIConfiguration config = (project ?? this).GetAIServer();
            return config == null ? null : new PridaRex.Utilities.AIClient(config);
        }

        /// <summary>
        /// Records a proxy (or, with isForWeb, web proxy) file made for the object, stores it and
        /// shows it in the explorers.
        /// </summary>
        public void SetProxyOfObj(CasObject obj, string proxyPath, bool isForWeb)
        {
            if (obj == null || string.IsNullOrEmpty(proxyPath))
                return;
            if (obj.Metadata == null)
                obj.LoadMetadata();
            if (isForWeb)
            {
                obj.Metadata.AddItem((int)CasMetadataKeys.AssetWebProxyFilePath, proxyPath);
            }
            else
            {
                obj.Metadata.AddItem((int)CasMetadataKeys.AssetProxyFilePath, proxyPath);
                obj.Metadata.AddItem((int)CasMetadataKeys.AssetHasProxy, true);
            }
            obj.Metadata.Save(false);
            UpdateItem(obj, new MtsExplorerUpdateParam(false, MtsExplorerUpdate.Proxy));
        }

        /// <summary>
        /// Connects the application to the project's archive servers that are not connected
        /// yet (by name, then by address, on the archive server port); true when all are.
        /// </summary>
        public bool ConnectToMAS(bool silent)
        {
            Elnenor.Servers.CasTalker talker = Talker;
            if (talker == null)
                return false;
            bool all = true;
            foreach (Elnenor.StorageManagement.MtsArchiverServerInfo server in ArchiveProject.ArchiveServerList)
            {
                if (!Elnenor.StorageManagement.MtsArchiverServerInfo.IsNullOrOffline(server))
                    continue;
                List<string> ips = string.IsNullOrEmpty(server.IP) ? null : new List<string> { server.IP };
                if (talker.AddConnection(server.Name, ips, Elnenor.StorageManagement.MtsArchiverServerInfo.MASPort) < 0)
                {
                    all = false;
                    if (!silent)
                        CasObject.NotifyApp(server.Name, InfoMessage.Archive, InfoMessage.Canceled,
                            string.Format(CasLang.PredefinedLang.m_langMsgServerDisconnected, server.Name));
                }
            }
            return all;
        }

        /// <summary>The port of the media index and retrieval server (MIRS).</summary>
        public const int MIRSPort = 6214;

        /// <summary>
        /// Connects the application to the project's media index and retrieval server, from the
        /// settings MIRSServerName and MIRSServerPort; false when none is set or it cannot be
        /// reached.
        /// </summary>
        public bool ConnectToMIRS(bool silent)
        {
            Elnenor.Servers.CasTalker talker = Talker;
            string name = ProjectInfo == null ? null : ProjectInfo.GetStrValue("MIRSServerName");
            if (talker == null || string.IsNullOrEmpty(name))
                return false;
            int port = ProjectInfo.GetIntValue("MIRSServerPort", MIRSPort);
            if (talker.Contains(name, port) != null)
                return true;
            bool ok = talker.AddConnection(name, port) >= 0;
            if (!ok && !silent)
                CasObject.NotifyApp(name, InfoMessage.Running, InfoMessage.Canceled, string.Format(CasLang.PredefinedLang.m_langMsgServerDisconnected, name));
            return ok;
        }

        private IDynamicBinWatcherManager m_DynamicBinMngr;

        /// <summary>
        /// The watchers of the project's dynamic bins, made on first use by the registered
        /// IDynamicBinWatcherFactory; null without one.
        /// </summary>
        public IDynamicBinWatcherManager DynamicBinMngr
        {
            get
            {
                if (m_DynamicBinMngr == null)
                {
                    IDynamicBinWatcherFactory factory = ServiceLocator.GetService<IDynamicBinWatcherFactory>();
                    if (factory != null)
                        m_DynamicBinMngr = factory.CreateManager(this);
                }
                return m_DynamicBinMngr;
            }
            set
            {
                m_DynamicBinMngr = value;
            }
        }

        /// <summary>
        /// Where the project's dynamic bins are watched: the project object's property
        /// ProjectDynamicBinSettings (JSON), which RemoteDynamicBinWatcherManager reads too;
        /// defaults (watched here) when it is missing or can't be read.
        /// </summary>
        public MtsProjectDynamicBinSettings GetProjectDynamicBinSettings()
        {
            object value = Database == null ? null : Database.ObjectPropertiesGet(GUID, "ProjectDynamicBinSettings");
            MtsProjectDynamicBinSettings settings = null;
            if (value is string)
            {
                try
                {
                    settings = Newtonsoft.Json.JsonConvert.DeserializeObject<MtsProjectDynamicBinSettings>((string)value);
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
            }
            return settings ?? new MtsProjectDynamicBinSettings();
        }

        /// <summary>Project setting: the directory domains the project reads users from (XML list of DomainInfo).</summary>
        public const string DomainsKey = "Domains";

        /// <summary>
        /// The stored connection data of a directory domain (by name, letter case ignored); null
        /// when the project has none for it.
        /// </summary>
        public Elnenor.Win32.Network.DomainInfo GetDomainInfo(string domainName)
        {
            string xml = ProjectInfo == null ? null : ProjectInfo.GetStrValue(DomainsKey);
            if (string.IsNullOrEmpty(xml) || string.IsNullOrEmpty(domainName))
                return null;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(List<Elnenor.Win32.Network.DomainInfo>));
                using (StringReader sr = new StringReader(xml))
                {
                    List<Elnenor.Win32.Network.DomainInfo> domains = (List<Elnenor.Win32.Network.DomainInfo>)xs.Deserialize(sr);
                    return domains.Find(d => string.Equals(d.DomainName, domainName, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(d.GetDomainNameWithoutExtension(), domainName, StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>Stores the project's directory domains (see GetDomainInfo).</summary>
        public void SetDomainInfos(List<Elnenor.Win32.Network.DomainInfo> domains)
        {
            XmlSerializer xs = new XmlSerializer(typeof(List<Elnenor.Win32.Network.DomainInfo>));
            using (StringWriter sw = new StringWriter())
            {
                xs.Serialize(sw, domains ?? new List<Elnenor.Win32.Network.DomainInfo>());
                ProjectInfo.SetValue(DomainsKey, sw.ToString());
            }
        }

        /// <summary>The category with this ID among the project's categories, or null.</summary>
        public CasCategory FindCategory(int categoryID)
        {
            if (RootCategory == null && Database != null)
                LoadProjectCategories();
            return RootCategory == null ? null : RootCategory.FindCategory(categoryID);
        }

        /// <summary>
        /// Deletes the object's proxy file: through the archive server in archive projects, else
        /// the file itself.
        /// </summary>
        public void DeleteProxyOfObj(CasObject obj)
        {
            if (obj == null)
                return;
            if (ProjectType == CasProjectType.ARCHIVE)
            {
                ArchiveProject.DeleteProxy(obj);
                return;
            }
            if (obj.Metadata == null)
                obj.LoadMetadata();
            string proxy = obj.Metadata.GetString((int)CasMetadataEnum.ProxyPathLocal);
            if (string.IsNullOrEmpty(proxy))
                proxy = obj.Metadata.GetString((int)CasMetadataEnum.ProxyPath);
            if (!string.IsNullOrEmpty(proxy))
                MtsFileHelper.DeleteFile(proxy);
        }

        /// <summary>
        /// Makes the object's storyboard from its file with the options of its parent (bin);
        /// the object keeps it in Storyboard.
        /// </summary>
        public void CreateStoryboard(CasObject obj)
        {
            if (obj == null)
                return;
            if (obj.Metadata == null)
                obj.LoadMetadata();
            string path = obj.Metadata.GetFullPath();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            CasStoryboardOptions options = obj.ParentObject != null ? obj.ParentObject.StoryboardOptions : null;
            CasStoryboardParam param = new CasStoryboardParam();
            param.FilePath = path;
            param.FileExtension = Path.GetExtension(path);
            param.m_Project = this;
            param.Tag = obj;
            param.FileSignature = obj.FileSignature;
            param.FrameRate = obj.Metadata.GetDouble((int)BuiltinFields.FrameRate);
            if (options != null)
            {
                param.SampleCount = options.TotalFramesCount;
                param.Interval = options.Interval;
                param.Width = options.Width;
                param.Height = options.Height;
            }
            CasStoryboardCreater creater = new CasStoryboardCreater();
            obj.Storyboard = creater.CreateStoryboard(param);
        }
    }
}

namespace Elnenor.ImporterDSL
{
    using Elnenor.Library;

    /// <summary>
    /// A metadata import script reader: it says whether it understands a script and turns it into
    /// objects under a parent.
    /// </summary>
    public abstract class Importer
    {
        public abstract string Name { get; }

        public abstract bool CanImport(string script);

        public abstract CasObjectCollection Import(string script, CasObject parent);

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The import scripts registered for a project. ImportInto runs the one importer that
    /// understands the script (asking the resolver, or taking the first, when several do) and
    /// gives its objects; null when none does.
    /// </summary>
    public class MtsImporterScriptManager
    {
        private readonly List<Importer> m_Importers = new List<Importer>();

        public MtsImporterScriptManager(MLProject project)
        {
            Project = project;
        }

        public MLProject Project { get; private set; }

        public IList<Importer> Importers
        {
            get { return m_Importers.AsReadOnly(); }
        }

        public void Register(Importer importer)
        {
            if (importer != null && !m_Importers.Contains(importer))
                m_Importers.Add(importer);
        }

        public void Unregister(Importer importer)
        {
            m_Importers.Remove(importer);
        }

        public CasObjectCollection ImportInto(string script, CasObject parent, PridaRex.Classes.Bussines_Objects.IScriptConflictResolver resolver)
        {
            if (string.IsNullOrEmpty(script))
                return null;
            List<Importer> able = m_Importers.FindAll(i => i.CanImport(script));
            if (able.Count == 0)
                return null;
            Importer chosen = able.Count == 1 || resolver == null ? able[0] : resolver.Resolve(able);
            return chosen == null ? null : chosen.Import(script, parent);
        }
    }
}
