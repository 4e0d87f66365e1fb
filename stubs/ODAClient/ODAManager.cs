// Stand-in for the optical disc archive client: the cartridges the archive knows and where each
// one is (DRIVE when it is loaded), read from the archive's service as JSON.
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace ODAClient
{
    public class Cartridge
    {
        public string mediaId { get; set; }
        public string name { get; set; }
        public string location { get; set; }
    }

    public class CartridgeList
    {
        public List<Cartridge> cartridges { get; set; }
    }

    public class ODAManager
    {
        public class ODAConfiguration
        {
            public string ServerIP { get; set; }
            public string ServerPort { get; set; }
        }

        private readonly ODAConfiguration m_Config;

        public ODAManager(ODAConfiguration config)
        {
            m_Config = config;
        }

        /// <summary>The archive's cartridges; throws when the service can't be reached.</summary>
        public CartridgeList GetCartridges()
        {
            using (HttpClient client = new HttpClient())
            {
                string json = client.GetStringAsync("http://" + m_Config.ServerIP + ":" + m_Config.ServerPort + "/cartridges").Result;
                return JsonConvert.DeserializeObject<CartridgeList>(json);
            }
        }
    }
}
