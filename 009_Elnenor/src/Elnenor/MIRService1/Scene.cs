using System.Runtime.Serialization;

namespace Elnenor.MIRService1
{
    /// <summary>
    /// A scene the video retrieval service matched: the index (asset) it is in, where it starts
    /// and ends (seconds) and how well it matched.
    /// </summary>
    [DataContract(Name = "Scene", Namespace = "http://schemas.datacontract.org/2004/07/MIRService")]
    public class Scene
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public double Start { get; set; }

        [DataMember]
        public double End { get; set; }

        [DataMember]
        public double Score { get; set; }
    }
}
