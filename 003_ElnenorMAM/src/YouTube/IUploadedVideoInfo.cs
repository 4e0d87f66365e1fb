/*
 * Outcome of a video upload: the video ID, the result, and any exception or error message.
 */
using System;

namespace Elnenor.MAM.YouTube
{
    public interface IUploadedVideoInfo
    {
        string VideoId { get; }
        VideoUploadResult UploadResult { get; }

        Exception Exception { get; }
        string ErrorMessage { get; }
    }
}
