/*
 * Holds three HL7-related settings: a connection string, a table name and a scanner flag.
 */
namespace Elnenor.MAM.Medical
{
    public class HL7Settings
    {
        #region Properties
        public string ConnectionString { get; set; }
        public string TableName { get; set; }
        public bool EnableMotorolaScanner { get; set; }
        #endregion
    }
}
