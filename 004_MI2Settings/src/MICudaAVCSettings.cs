/*
 * Inherits the two-pass extension choice of MIAVCSettings unchanged.
 */
namespace MI2Settings
{
  public class MICudaAVCSettings : MIAVCSettings
  {
  }
}
