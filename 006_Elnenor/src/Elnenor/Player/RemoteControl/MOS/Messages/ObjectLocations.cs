namespace Elnenor.Player.RemoteControl.MOS.Messages
{
    using System;
    using System.Xml.Serialization;

    // The locations of objPath. They stand outside MOS_2_8_4 so that files importing both that
    // namespace and System.IO still see System.IO.File.

    [Serializable]
    public class File
    {
        [XmlAttribute]
        public string href { get; set; }
    }

    [Serializable]
    public class Proxy
    {
        [XmlAttribute]
        public string href { get; set; }
    }

    [Serializable]
    public class Agent
    {
        [XmlAttribute]
        public string href { get; set; }
    }

    [Serializable]
    public class Thumbnail
    {
        [XmlAttribute]
        public string href { get; set; }
    }
}
