/*
 * Defines two serializable parameter records for media edits: one names a source and target with
 * an in/out range and an output type, and one names a source range with its frame rate.
 */
namespace Elnenor.MAM.Media.Edit
{
    [System.Serializable]
    public class FileTrimParam
    {
        public string SourcePath;
        public string TargetPath;
        public double IN;
        public double OUT;
        public int OutputType;
        public object Tag;
        public FileTrimParam()
        {
            // A new trim request uses output type 1 unless the caller sets another value.
            OutputType = 1;
        }
    }

    #region IFileJoiner
    [System.Serializable]
    public class FileJoinItem
    {
        public double FrameRate;
        public string SourcePath;
        public double IN;
        public double OUT;

        public override string ToString()
        {
            // Without a source path the default type name is shown instead of the range.
            if (SourcePath == null)
                return base.ToString();

            return SourcePath + ": " + IN.ToString() + "-" + OUT.ToString();
        }
    }
    #endregion IFileJoiner
}
