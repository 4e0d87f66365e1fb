/*
 * Static frame playout state. The static constructor runs once, before the class is first used,
 * and creates the frame factory and a frame-time list with room for 255 entries.
 */
using System.Collections.Generic;
using System.Drawing;
using MFORMATSLib;
using Elnenor.Player.Frames;

namespace PlayoutBootstrap
{
    internal static class PlayoutContext
    {
        private static MFFrame currentFrame;
        private static MFFactory factory;
        private static Size frameSize;
        private static List<long> frameTimes;

        private static void Prepare()
        {
        }

        internal static void Dispatch(FrameSource source)
        {
        }

        static PlayoutContext()
        {
            factory = new MFFactoryClass();
            frameTimes = new List<long>(255);
        }
    }
}
