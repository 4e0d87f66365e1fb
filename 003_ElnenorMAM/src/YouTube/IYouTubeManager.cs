/*
 * YouTube upload contract: it checks authentication, uploads a file with privacy, title,
 * description and tags while reporting progress, deletes videos, and adds them to playlists found
 * by channel and name.
 */
using System;
using System.Threading.Tasks;

namespace Elnenor.MAM.YouTube
{
    public interface IYouTubeManager : IDisposable
    {
        Task<bool> CheckIsAuthenticated();

        Task<IUploadedVideoInfo> UploadAsync(string filePath, YouTubePrivacyStatus privacyStatus
                                , string title, string description, string[] tags, Action<VideoUploadProgress> progressCallback);

        /// <summary>
        /// The same upload, but it takes the privacy status as a string instead of the enum.
        /// </summary>
        Task<IUploadedVideoInfo> UploadAsync(string filePath, string privacyStatus
                                , string title, string description, string[] tags, Action<VideoUploadProgress> progressCallback);


        bool DeleteVideo(string videoId);

        string GetPlaylistId(string channelId, string playlistName);

        bool AddVideoToPlaylist(string playlistId, string videoId);
    }

}
