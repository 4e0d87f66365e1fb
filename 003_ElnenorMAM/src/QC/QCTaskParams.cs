/*
 * Identifies one QC request by asset id, project GUID and file path.
 */
namespace Elnenor.MAM.QC
{
    public class QCTaskParams
    {
        public int AssetID { get; set; }
        public string ProjectGUID { get; set; }
        public string FilePath { get; set; }
    }
}
