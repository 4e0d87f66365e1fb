namespace Elnenor.MAM.Medical
{
    /// <summary>
    /// IDicomWorklist Form
    /// </summary>
    public interface IDicomWorklistForm
    {
        /// <summary>
        /// Show the appropiate form
        /// </summary>
        PatientInformationModel ShowForm(DicomSettings dicomSettings);
    }
}
