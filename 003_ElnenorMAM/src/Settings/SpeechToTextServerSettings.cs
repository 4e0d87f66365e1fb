/*
 * Lists speech-to-text servers, each with a name, service address, credentials and project user
 * id. Servers stays null until assigned.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.Settings
{
    public class SpeechToTextServerSettings
    {
        public List<SpeechToTextServer>  Servers { get; set; }
    }

    public class SpeechToTextServer
    {
        public string Name { get; set; }
        public string ServiceAddress { get; set; }
        public string ServiceUserName { get; set; }
        public string ServicePassword { get; set; }
        public string ProjectUserId { get; set; }
    }
}
