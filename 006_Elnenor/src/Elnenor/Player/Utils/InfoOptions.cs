namespace Elnenor.Player.Utils
{
    /// <summary>
    /// Specifies Info() parameters
    /// </summary>
    /// <value>ShowInInform (default), Support, ShowInSupported, TypeOfValue</value>
    public enum InfoOptions
    {
        /// <summary>
        /// Info returns information more suitable for an end/user (example: "1 min 30 s")
        /// </summary>
        ShowInInform,
        /// <summary>
        /// Info returns information from an "internal" point of view (example: "1mn 30s")
        /// </summary>
        Support,
        /// <summary>
        /// Info returns information more suitable for developpers
        /// </summary>
        ShowInSupported,
        /// <summary>
        /// Info returns additional value type (without information value)
        /// </summary>
        TypeOfValue
    };
}
