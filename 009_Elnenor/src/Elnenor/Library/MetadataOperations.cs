/*
 * Declares two interfaces. The first gives metadata code the current project, selection and search
 * state, along with operations for editing fields, saving metadata and handling the window. The
 * second exposes visibility, caption and field import for an MXF view.
 */
using System.Data;
using System.Windows.Forms;

using System.Runtime.CompilerServices;




namespace Elnenor.Library
{
    public interface IMetadataHelper
    {
        void Fields();
        void ShowHideFields();
        void AddNewField(CasField parentField);
        void FieldDefinitions();
        void FieldRelations();

        bool IsFromSearhResult();
        void EditField(CasField field);
        void AddFieldFromList(Elnenor.Utility.FieldSelectionHandler handler);
        void SaveMetadata(CasObjectCollection ObjColl, CasMetadataItem changedItem);
        void SaveMetadataOptions(string strStates);
        void SetMetadataWindowTitle(string stsTitle);
        string GetMetadataOptions();

        /// <summary>
        /// Takes the pending image deletions and image parameters together with the selection, so
        /// one call can save all three.
        /// </summary>
        void SaveUnsavedMetadata(CasObjectCollection selectedObjects, System.Collections.Generic.List<MtsMetadataImageItem> imageDeleteList, System.Collections.Generic.List<MtsImageParamHolder> imageParamList);
        /// <summary>
        /// The add flag lets a single method serve both adding a row to listMetadata and the other
        /// case.
        /// </summary>
        void UpdateListMetadata(CasObject obj, CasMetadataItem listMetadata, DataTable dt, DataRow row, bool add);
        MLProject CurrentProject { get; }
        CasObjectCollection SelectedObjects { get; }
        CasSearch CurrentSearchParam { get; }
        string CurrentSearchString { get; }

        ImageList StateImageList { get; }

        DialogResult ShowMasterApprove(CasObjectCollection masters, CasObjectCollection relateds);

        void Play(CasObject obj, double position);

        bool EnableRaiseUpdateObjectEvent { get; }
        void ActivateMainForm();
    }

    public interface IMxfHelper
    {
        bool Visible { get; set; }
        void Caption(string text);
        /// <summary>
        /// Unlike AddFieldFromList above, this also takes a root CasField alongside the handler.
        /// </summary>
        void AddFieldsFromList(Elnenor.Utility.FieldSelectionHandler handler, CasField rootField);
    }
}
