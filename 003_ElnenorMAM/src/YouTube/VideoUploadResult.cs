/*
 * Upload outcome; Failed is zero, so it is the default value.
 */
namespace Elnenor.MAM.YouTube
{
    public enum VideoUploadResult
    {
        Failed = 0
        ,Succeeded = 1
        , Cancelled = 2
    }
}
