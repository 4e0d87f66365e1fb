/*
 * Bundles the settings for a file copy: the source content folder and target folder, which parts
 * to copy, an optional custom naming format, attachments, user credentials, the objects to copy
 * and the project they belong to. Each property reads or writes its backing field directly, with
 * no validation and no link between related settings. A consumer elsewhere therefore decides what
 * each combination means.
 */
namespace Elnenor.Library
{
    public class FileCopyParameters
    {
        private string m_AVIDContentFolder;
        private bool m_OnlyProxy;
        private bool m_CopyProxy;
        private bool m_CopyMetadata;
        private bool m_CopyStoryboard;
        private string m_TargetFolder;
        private bool m_UseCustomNameFormatting;
        private string m_CustomNamingFormat;
        private System.Collections.Generic.List<MtsAttachment> m_Attachments;
        private string m_UserName;
        private string m_Password;
        private CasObjectCollection m_Objects;
        private MLProject m_Project;

        /// <summary>
        /// Attachments starts as an empty list so callers can add to it without a null check, but
        /// the setter can still replace it with null.
        /// </summary>
        public FileCopyParameters()
        {
            this.Attachments = new System.Collections.Generic.List<MtsAttachment>();
        }
        public string AVIDContentFolder
        {
            get 
            { 
                return m_AVIDContentFolder;
            }
            set
            {
                m_AVIDContentFolder=value;
            }
        }
        /// <summary>
        /// OnlyProxy and CopyProxy are stored independently; nothing here keeps the two consistent.
        /// </summary>
        public bool OnlyProxy
        {
            get { return m_OnlyProxy; }
            set { m_OnlyProxy = value; }
        }
        public bool CopyProxy
        {
            get 
            {
                return m_CopyProxy;
            }
            set
            {
                m_CopyProxy=value;
            }
        }
        public bool CopyMetadata
        {
            get
            {
                return m_CopyMetadata;
            }
            set
            {
                m_CopyMetadata=value;
            }
        }
        public bool CopyStoryboard
        {
            get
            {
                return m_CopyStoryboard;
            }
            set
            {
                m_CopyStoryboard=value;
            }
        }
        public string TargetFolder
        {
            get
            {
                return m_TargetFolder;
            }
            set
            {
                m_TargetFolder=value;
            }
        }
        public bool UseCustomNameFormatting
        {
            get
            {
                return m_UseCustomNameFormatting;
            }
            set
            {
                m_UseCustomNameFormatting=value;
            }
        }

        /// <summary>
        /// The format is kept even when UseCustomNameFormatting is false, so toggling the flag does
        /// not lose it.
        /// </summary>
        public string CustomNamingFormat
        {
            get
            {
                return m_CustomNamingFormat;
            }
            set
            {
                m_CustomNamingFormat = value;
            }
        }

        public System.Collections.Generic.List<MtsAttachment> Attachments
        {
            get
            {
                return m_Attachments;
            }
            set
            {
                m_Attachments = value;
            }
        }

        public string UserName
        {
            get
            {
                return m_UserName;
            }
            set
            {
                m_UserName = value;
            }
        }
        public string Password
        {
            get
            {
                return m_Password;
            }
            set
            {
                m_Password = value;
            }
        }
        /// <summary>
        /// Objects and Project stay null until a caller assigns them.
        /// </summary>
        public CasObjectCollection Objects
        {
            get
            {
                return m_Objects;
            }
            set
            {
                m_Objects = value;
            }
        }
        public MLProject Project
        {
            get
            {
                return m_Project;
            }
            set {
                m_Project= value;
            }
        }
        
    }
}
