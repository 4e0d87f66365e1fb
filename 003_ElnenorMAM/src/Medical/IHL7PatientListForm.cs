namespace Elnenor.MAM.Medical
{
    /// <summary>
    /// IHL7PatientListForm Form
    /// </summary>
    public interface IHL7PatientListForm
    {
        /// <summary>
        /// Show the appropiate form
        /// </summary>
        PatientInformationModel ShowForm(HL7Settings settings);
    }
}
