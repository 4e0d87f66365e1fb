using System;
using System.Threading;

namespace MI2Settings
{
  public class MI2QTSettings : MIConfigurableSettings
  {
    public MI2QTSettings()
    {

    }
    public override String GetFileExtension()
    {
      return ".mov";
    }

    /// <summary>
    /// Hides rather than overrides the base method, so a call through an MIConfigurableSettings
    /// reference runs the base version. The value comes from the "Frame Rate" property of the
    /// "Compression Settings" group.
    /// </summary>
    public double GetFrameRate()
    {
      string fpsstr = (string)this.GetValue("Compression Settings", "Frame Rate");
      if (fpsstr == null) return 0;
      fpsstr = fpsstr.Trim();
      if (string.IsNullOrEmpty(fpsstr)) return 0;
      //migrated to .net 2, need specify the culture info
      string DecSym = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      // Same separator normalization as the base GetFrameRate.
      if (fpsstr.IndexOf(',') > -1 && DecSym != ",") fpsstr = fpsstr.Replace(",", DecSym);
      if (fpsstr.IndexOf('.') > -1 && DecSym != ".") fpsstr = fpsstr.Replace(".", DecSym);

      return Double.Parse(fpsstr);

    }


  }

}
