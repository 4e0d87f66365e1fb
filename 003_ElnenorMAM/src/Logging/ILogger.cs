namespace Elnenor.MAM.Logging
{
    /// <summary>
    /// A named logger handed out by ILoggerFactory. No caller of this part uses a member of it yet.
    /// </summary>
    public interface ILogger
    {
    }
}
