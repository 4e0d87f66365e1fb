/*
 * Holds one clip's details as public fields: an integer Index plus strings for its identifiers,
 * name, In, Out and Duration, status, note, item type, source path and thumbnail.
 */
namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class ClipInfo
    {
        public int Index;
        public string ItemID;
        public string ID;
        public string StoryID;
        public string Name;
        public string In;
        public string Out;
        public string Duration;
        public string PlaybackAction;
        public string Status;
        public string Note;
        public string ItemType;
        public string SourcePath;
        public string Thumbnail;
    }
}
