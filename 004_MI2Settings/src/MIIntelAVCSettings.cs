/*
 * Inherits MIAVCSettings' muxer and format based extension choice as is.
 */
namespace MI2Settings
{
    public class MIIntelAVCSettings : MIAVCSettings
    {

    }
}
