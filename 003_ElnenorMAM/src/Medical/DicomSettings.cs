/*
 * Holds DICOM connection settings (local and target AE titles, host, port), the worklist grid
 * layout options and an import profile name.
 */
using System;

namespace Elnenor.MAM.Medical
{
    public class DicomSettings
    {
        #region Ctor
        public DicomSettings()
        {
            // A new instance uses port 106 and 25-pixel grid rows, and shows four optional grid
            // columns by default.
            Port = 106;
            Grid_RowHeight = 25;
            Grid_ShowAccessionNumber = true;
            Grid_ShowRequestedProcedureDescription = true;
            Grid_ShowRequestedProcedureID = true;
            Grid_ShowReferringPhysicianName = true;
        }
        #endregion
        #region Properties
        public string LocalAE { get; set; }
        public string TargetAE { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public int Grid_RowHeight { get; set; }
        public bool Grid_ShowAccessionNumber { get; set; }
        public bool Grid_ShowRequestedProcedureID { get; set; }
        public bool Grid_ShowRequestedProcedureDescription { get; set; }
        public bool Grid_ShowReferringPhysicianName { get; set; }
        /// <summary>
        /// This flag is not set in the constructor, so it starts false, while the other grid column
        /// flags start true.
        /// </summary>
        public bool Grid_ShowInstitutionalDepartmentName { get; set; }
        public String DICOMImportProfile { get; set; }
        #endregion
    }


}
