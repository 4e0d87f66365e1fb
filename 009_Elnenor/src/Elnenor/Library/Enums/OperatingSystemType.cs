namespace Elnenor.Library.Enums
{
    /// <summary>
    /// The Windows version MtsEnvironment detects; Unknown for any other system.
    /// </summary>
    public enum OperatingSystemType
    {
        Unknown,
        Win95,
        Win98,
        Win98SE,
        WinME,
        WinNT3_51,
        WinNT4_0,
        Win2000,
        WinXP,
        WinServer2003,
        WinVista
    }
}
