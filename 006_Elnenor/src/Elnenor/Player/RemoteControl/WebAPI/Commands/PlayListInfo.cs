/*
 * Carries a playlist's ID, name, flags, clip count and version, together with a list of ClipInfo
 * entries and a Data.Models.Playlist in Containers.
 */
using System.Collections.Generic;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class PlayListInfo
    {
        public string ID;
        public string Name;
        public bool IsMOSEnabled;
        public int ClipCount;
        public bool IsActive;
        public List<ClipInfo> Clips;
        public int Version;
        public Elnenor.Player.Data.Models.Playlist Containers;
    }
}
