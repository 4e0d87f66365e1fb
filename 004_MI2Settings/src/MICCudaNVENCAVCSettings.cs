/*
 * Adds nothing, so it uses the base muxer-to-extension mapping.
 */
namespace MI2Settings
{
	public class MICCudaNVENCAVCSettings : MIConfigurableSettings
  {
  }
}
