/*
 * Defines what library code can ask of the host application: message boxes and exception messages,
 * previews and forms, archive, retrieve and metadata actions, MPS commands and connections, index
 * upkeep and per-project size figures. Code written against this interface does not depend on
 * which class supplies these calls. Every MsgBox overload returns a WinForms DialogResult, so the
 * caller can branch on the user's answer. Configuration, the talker, state images and StrQ sit
 * beside the methods as properties.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Elnenor.Servers;
using Elnenor.Utility;

namespace Elnenor.Library
{
    public interface IApplicationInformer
    {
        #region Methods

        /// <summary>
        /// Shows an information message.
        /// </summary>
        /// <param name="infoArg">The info argument.</param>
        void InfoMessage(object sender, MtsInfoMessageArg infoArg);

        /// <summary>
        /// The MSGBOX.
        /// </summary>
        /// <param name="sender">
        /// The sender reference.
        /// </param>
        /// <param name="msgArg">
        /// The message.
        /// </param>
        /// <returns>
        /// The dialog result.
        /// </returns>
        DialogResult MsgBox(Object sender, MtsInfoMessageArg msgArg);

        /// <summary>
        /// The overloads differ only in which of caption, message text or argument object, icon and
        /// buttons the caller passes.
        /// </summary>
        DialogResult MsgBox(Object sender, String msg);

        DialogResult MsgBox(Object sender, MtsInfoMessageArg msgArg, MessageBoxIcon icon);

        DialogResult MsgBox(object sender, string caption, MtsInfoMessageArg msgArg, MessageBoxIcon icon);

        DialogResult MsgBox(object sender, MtsInfoMessageArg msgArg, MessageBoxButtons buttons);

        DialogResult MsgBox(object sender, MtsInfoMessageArg msgArg, MessageBoxIcon icon, MessageBoxButtons buttons);

        DialogResult MsgBox(object sender, string caption, MtsInfoMessageArg msgArg, MessageBoxIcon icon, MessageBoxButtons buttons);

        DialogResult MsgBox(object sender, string caption, string msg, MessageBoxIcon icon, MessageBoxButtons buttons);

        DialogResult MsgBox(object sender, string caption, string msg, MessageBoxIcon icon);

        DialogResult MsgBox(object sender, string caption, string msg, MessageBoxButtons button);

        DialogResult MsgBox(object sender, string caption, string msg, MessageBoxIcon icon, MessageBoxButtons buttons, string strALL);

        /// <summary>
        /// Returns void, so an answer to the question can only reach the caller through the params
        /// object or other shared state.
        /// </summary>
        void RequestQuestion(Object sender, MtsRequestQuestionParams param, String caption, String message);

        /// <summary>
        /// Exception Mesajı
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="ExpArg">
        /// The message.
        /// </param>
        void ExceptionMessage(Object sender, MtsExceptionArg ExpArg);

        void ShowInPreview(CasObject obj);

		void ShowCategory(CasObjectCollection selectedObjects);

        /// <summary>
        /// Arşiv mesajını panele gönderir
        /// </summary>
        /// <param name="project"></param>
        void ArchiveStatusBarMessage(MLProject project);

        void Login(CasObject obj, CasPermission permission, CasUser lastLoggedUser);

        void CatchProgressEvent(object sender, MtsProgressArg progresArg);

        /// <summary>
        /// Both factory methods return the Form object to the caller; the field-list one is given a
        /// FieldSelectionHandler.
        /// </summary>
        Form CreateFieldListForm(FieldSelectionHandler selectionHandler);

        Form CreateStoryboardForm(CasObject obj);

        void TrimAdd(CasObject obj, CasTrimParamater param, bool asFile);

        void AddArchiveJob(CasArchiveJob Job);

        void SaveMetadata(CasObjectCollection selectedObjects, CasMetadataItem currentItem);

        void SetStatusBarMessage(MLProject project, string msg);

        /// <summary>
        /// There are two overloads, one taking a server name and one taking a ElnenorConnection,
        /// for callers that already hold a connection.
        /// </summary>
        bool SendMPSCommand(string serverName, CasCommand cmd);

        void WriteLog(string msg);
        bool SendMPSCommand(ElnenorConnection connection, CasCommand cmd);

        /// <summary>
        /// Returns the project's MPS connections as a list; each can be passed to the connection
        /// overload of SendMPSCommand.
        /// </summary>
        List<ElnenorConnection> GetProjectMPSConnections(MLProject projec);
        ElnenorConnection GetLocalMPSConnection();

        /// <summary>
        /// Retrieve takes a target bin CasObject and RetrieveFiles takes none; both take the
        /// checkSecurity flag first.
        /// </summary>
        void Retrieve(bool checkSecurity, CasObjectCollection coll, CasObject targetBin);
        void RetrieveFiles(bool checkSecurity, CasObjectCollection coll);

        /// <summary>
        /// Archive and ArchiveAs take the same arguments, a collection and an owner Form.
        /// </summary>
        void Archive(CasObjectCollection coll, Form owner);

        void ArchiveAs(CasObjectCollection coll, Form owner);

        bool IsConnectedToTheMPS(string serverName);

        /// <summary>
        /// Size figures are Int64 per project, so values beyond the int range fit; UpdateSize is
        /// given two of them and GetSize returns one.
        /// </summary>
        void UpdateSize(Int64 newSize, Int64 subSize, MLProject project);
        Int64 GetSize(MLProject project);
        #endregion

        #region Props
        /// <summary>
        /// All four properties are read-only except StrQ, which callers can also set.
        /// </summary>
        CasTalker Talker { get; }
        CasAppOptions Config { get; }
        ImageList StateImageList { get; }
        string StrQ { get; set; }
        #endregion
        void ArhciveVersion(PridaRex.Classes.PrepareUpdateJob job);

        void ShowMetadata(CasObjectCollection coll);
        /// <summary>
        /// IndexAdd and IndexRemove key on a project and an int object ID, while IndexChange works
        /// by path and a new set string.
        /// </summary>
        void IndexAdd(MLProject project, int objectID, string path);
        void IndexRemove(MLProject project, int objectID);
        void IndexChange(string path, string newSet);
        bool MetadataEntry(MLProject project, CasObject obj);
        void CheckVisualStyle();
    }
}
