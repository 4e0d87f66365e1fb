using System;
using System.Collections.Generic;
using Elnenor.Player.Data.Models;

namespace Elnenor.Player.Core
{
    /// <summary>
    /// What identifies this Player to remote peers, and where its media data comes from.
    /// </summary>
    public static class PlayerContext
    {
        public static string SessionId { get; set; }

        public static string PlayerId { get; set; }

        public static IPlayerDataProvider DataProvider { get; set; }
    }

    /// <summary>
    /// The scheduled playlists and the media the Player can reach.
    /// </summary>
    public interface IPlayerDataProvider
    {
        IEnumerable<ScheduledPlaylist> GetAllScheduledPlaylists();

        Tuple<IEnumerable<MediaFolder>, IEnumerable<MediaEntry>> GetFoldersAndMediaAvailable();
    }

    /// <summary>
    /// Runs an action and logs, instead of passing on, any exception it throws.
    /// </summary>
    public static class UnhandledExceptionHandledAction
    {
        public static void Execute(Action action, string label)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Services.ServiceLocator.GetService<Logging.ILoggerFactory>().GetLogger(typeof(UnhandledExceptionHandledAction)).Error(label, ex);
            }
        }
    }
}
