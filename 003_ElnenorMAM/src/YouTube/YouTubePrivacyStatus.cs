/*
 * Privacy choices; Privacy_Unlisted is zero, so it is the default value.
 */
namespace Elnenor.MAM.YouTube
{
    public enum YouTubePrivacyStatus
    {
        Privacy_Unlisted = 0
        ,Privacy_Private = 1
        , Privacy_Public = 2
    }
}
