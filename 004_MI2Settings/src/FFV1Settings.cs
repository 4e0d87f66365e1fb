/*
 * Adds nothing to MI2MPEGSettings, so it uses that class's muxer-to-extension mapping.
 */
namespace MI2Settings
{
  public class FFV1Settings : MI2MPEGSettings
  {
  }
}
