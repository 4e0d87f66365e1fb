using System.Xml;

namespace Persistence
{
    /// <summary>
    /// A playlist file read as XML, with the directory it belongs to (the root element's
    /// "directory" attribute).
    /// </summary>
    internal class PlaylistFileDocument
    {
        public XmlDocument XmlDocument { get; private set; }

        public PlaylistDirectory Directory { get; private set; }

        public static PlaylistFileDocument Read(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            return new PlaylistFileDocument
            {
                XmlDocument = document,
                Directory = new PlaylistDirectory { Guid = document.DocumentElement.GetAttribute("directory") }
            };
        }
    }

    internal class PlaylistDirectory
    {
        public string Guid { get; set; }
    }
}
