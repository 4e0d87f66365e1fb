using System;
using System.Collections.Generic;
using Data;
using Elnenor.Player;
using Elnenor.Player.UI;
using Items;

namespace Controllers
{
    /// <summary>
    /// The playlist of the current project, the one the Player plays: its clips, and their edit,
    /// which puts the clip on the preview, where its cue points are set.
    /// </summary>
    internal class PlaylistService
    {
        private readonly PlaybackController controller;

        public PlaylistService(PlaybackController controller)
        {
            this.controller = controller;
        }

        public List<PlaylistClip> Clips
        {
            get { return controller.Items; }
        }

        public void EditClip(object sender, ClipEditRequest request)
        {
            var clip = Clips.Find(item => item.ID == request.ClipId.ToString());
            if (clip == null)
                return;
            controller.PreviewedMediaItem = clip;
            if (request.StartFrame > 0)
                controller.PreviewGotoPosition(clip.InTime + new TimeCode((long)request.StartFrame));
            if (request.Play)
                controller.PreviewPlay();
        }
    }
}
