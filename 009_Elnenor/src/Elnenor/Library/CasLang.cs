/*
 * Resolves the library's user-facing texts through the ILanguageProvider fetched from the
 * ServiceLocator on every call. Nothing is cached, so a provider registered or switched later
 * takes effect on the next read. GetStatement falls back to the key itself. The private
 * getStatement falls back to a default the caller passes in. PredefinedStatements wraps
 * getStatement with the fixed group "PredefinedLang" and one English default per property.
 */
using Elnenor.MAM.Localization;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
    /// <summary>
    /// Localized texts of the library. Statements come from the ILanguageProvider the
    /// application registers with the ServiceLocator; without one, or for a statement the
    /// provider doesn't hold, the key itself (or the English text of a predefined statement)
    /// is returned.
    /// </summary>
    public static class CasLang
    {
        /// <summary>
        /// Example: with no provider registered, GetStatement("PredefinedLang", "strFile") returns
        /// "strFile" rather than "file", because this path never knows the English default.
        /// </summary>
        public static string GetStatement(string group, string key)
        {
            ILanguageProvider provider = ServiceLocator.GetService<ILanguageProvider>();
            string statement = provider == null ? null : provider.TryGetStatement(group, key, false);
            // An empty translation counts as missing, so a language pack cannot blank out a text;
            // the key is shown instead.
            return string.IsNullOrEmpty(statement) ? key : statement;
        }

        /// <summary>
        /// Does the same lookup as GetStatement and differs only in what it falls back to; only
        /// PredefinedStatements calls it.
        /// </summary>
        private static string getStatement(string group, string key, string defaultText)
        {
            ILanguageProvider provider = ServiceLocator.GetService<ILanguageProvider>();
            string statement = provider == null ? null : provider.TryGetStatement(group, key, false);
            // Same rule as above: a null or empty statement from the provider yields defaultText,
            // e.g. "Delete" for m_langDelete.
            return string.IsNullOrEmpty(statement) ? defaultText : statement;
        }

        /// <summary>
        /// Messages the library shows or logs, in group "PredefinedLang" of the language pack.
        /// </summary>
        public static PredefinedStatements PredefinedLang { get; } = new PredefinedStatements();

        /// <summary>
        /// The statements of group "PredefinedLang", with their English text.
        /// </summary>
        public sealed class PredefinedStatements
        {
            /// <summary>
            /// Every property below reads through here, so the group name lives in one place and
            /// each property access repeats the provider lookup.
            /// </summary>
            private static string text(string key, string defaultText)
            {
                return getStatement("PredefinedLang", key, defaultText);
            }

            /// <summary>
            /// The key string, not the property name, decides which language-pack entry is read;
            /// changing one without the other keeps them out of step.
            /// </summary>
            public string strApplyAllItems { get { return text("strApplyAllItems", "Apply to all items"); } }
            public string strProtectedAssets { get { return text("strProtectedAssets", "Some of the selected assets are protected and are skipped."); } }
            public string strFile { get { return text("strFile", "file"); } }
            /// <summary>
            /// DeleteAssetWithSource passes this to string.Format with the asset's name, so a
            /// translation must keep {0}.
            /// </summary>
            public string strDelSmth { get { return text("strDelSmth", "Delete {0}"); } }
            public string strDelSrcFile { get { return text("strDelSrcFile", "Do you want to delete the source file {0}?"); } }
            public string strConfirmDel { get { return text("strConfirmDel", "Are you sure you want to delete?"); } }
            public string strConfirmDelCaption { get { return text("strConfirmDelCaption", "Confirm Delete"); } }
            public string strLangLogObjectDeleted { get { return text("strLangLogObjectDeleted", "Object deleted"); } }
            public string strLangLogObjectEdited { get { return text("strLangLogObjectEdited", "Object edited"); } }
            public string strLangLogNewObjectAdded { get { return text("strLangLogNewObjectAdded", "New {0} added"); } }
            public string strLangLogTemplateTypeChanged { get { return text("strLangLogTemplateTypeChanged", "Template type changed"); } }
            public string m_langDelete { get { return text("m_langDelete", "Delete"); } }
            public string m_langRequestText { get { return text("m_langRequestText", "A request is sent for your approval."); } }
            /// <summary>
            /// Texts with {n} are format strings; a translated placeholder beyond the caller's
            /// arguments makes string.Format throw a FormatException.
            /// </summary>
            public string m_langMsgNoDisk { get { return text("m_langMsgNoDisk", "There is no archive disk with enough space for {0}."); } }
            public string m_langMsgServerDisconnected { get { return text("m_langMsgServerDisconnected", "The server {0} is not connected."); } }
            public string m_langMsgSourceFileCannotbeAccessed { get { return text("m_langMsgSourceFileCannotbeAccessed", "The source file of {0} cannot be accessed."); } }
            public string m_langMsgOldDiskNotAvaliable { get { return text("m_langMsgOldDiskNotAvaliable", "The disk that holds {0} is not available."); } }
            public string m_langMsgMPSNotFound { get { return text("m_langMsgMPSNotFound", "No process server is found."); } }
            public string m_langMsgCreateOnlineProxy { get { return text("m_langMsgCreateOnlineProxy", "{0} is offline. Do you want to create an online proxy?"); } }
            public string m_langMsgReadyToArchive { get { return text("m_langMsgReadyToArchive", "Ready to archive"); } }
            public string m_langMsgCannotDeleteOnNotAvaliableDisk { get { return text("m_langMsgCannotDeleteOnNotAvaliableDisk", "{0} cannot be deleted because its disk is not available."); } }
            public string m_langMsgCannotDeleteDoubleCopy { get { return text("m_langMsgCannotDeleteDoubleCopy", "{0} has a double copy. Do you want to delete it?"); } }
            /// <summary>
            /// {1} precedes {0} here: the first format argument is the server and the second the
            /// file, so translations must keep that numbering rather than the textual order.
            /// </summary>
            public string m_langMsgCannotDeleteDisconnectedFile { get { return text("m_langMsgCannotDeleteDisconnectedFile", "{1} cannot be deleted because the server {0} is not connected."); } }
            /// <summary>
            /// Takes three format arguments; the third is placed in parentheses after the tape.
            /// </summary>
            public string OnOfflineCartridgeMsg { get { return text("OnOfflineCartridgeMsg", "{0} is on tape {1}, which is offline ({2})."); } }
            public string StillRestoredMsg { get { return text("StillRestoredMsg", "{0} is still being restored."); } }
            public string NearlineMsg { get { return text("NearlineMsg", "{0} is nearline. Do you want to restore it?"); } }
        }
    }
}
