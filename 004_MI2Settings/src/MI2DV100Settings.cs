/*
 * Adds nothing, so it uses the base muxer mapping, in which "DIF" gives ".dif".
 */
namespace MI2Settings
{
	public class MI2DV100Settings : MIConfigurableSettings
	{

	}
}
