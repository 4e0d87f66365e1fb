/*
 * Upload stages; NotStarted is zero, so it is the default value.
 */
namespace Elnenor.MAM.YouTube
{
    public enum VideoUploadStatus
    {
        NotStarted = 0
        ,Starting = 1
        , Uploading = 2
        , Completed = 3
        , Failed = 4
        , Processing = 5
    }
}
