using System.Collections.Generic;

namespace Elnenor.MAM.Medical
{
    /// <summary>
    /// IPACSManager Interface
    /// </summary>
    public interface IPACSManager
    {
        /// <summary>
        /// Send a file to PACS
        /// </summary>        
        void SendToPACS(string localAE, string targetAE, string host, int port, string filePath);      

        /// <summary>
        /// Check if the file exists at PACS
        /// </summary>        
        bool CheckFileExists(PACSSettings pacsSettings, string localAE, string targetAE, string host, int port, string filePath, int timeoutSeconds);

        /// <summary>
        /// Check if the file exists at PACS
        /// </summary>        
        bool CheckFileExists(PACSSettings pacsSettings, string localAE, string targetAE, string host, int port, object asset, int timeoutSeconds, Dictionary<string, int> fieldMappingList =null);        
    }
}
