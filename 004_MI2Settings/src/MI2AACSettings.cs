/*
 * AAC settings with a fixed ".aac" extension, compared only by their property groups.
 */
namespace MI2Settings
{
  public class MI2AACSettings : MIConfigurableSettings
  {
    public override string GetFileExtension()
    {
      return ".aac";
    }

    internal static bool CheckSame(MI2AACSettings set1, MI2AACSettings set2)
    {
      if (set1 == null && set2 == null)
        return true;

      if (set1 == null || set2 == null)
        return false;

      // Group order matters: the same groups in another order compare unequal.
      return CompareSettings(set1.Settings, set2.Settings);
    }

  }
}
