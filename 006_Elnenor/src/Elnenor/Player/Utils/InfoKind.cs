namespace Elnenor.Player.Utils
{
    /// <summary>
    /// Specifies Info() parameters
    /// </summary>
    public enum InfoKind
    {
        /// <summary>
        /// Value Name
        /// </summary>
        Name,
        /// <summary>
        /// Value Text
        /// </summary>
        Text,
        /// <summary>
        /// Value Measure (bytes, pixels...)
        /// </summary>
        Measure,
        /// <summary>
        /// Value Options (is the parameter a number, a String...)
        /// </summary>
        Options,
        /// <summary>
        /// Name of the Value
        /// </summary>
        NameText,
        /// <summary>
        /// Measure of the Value
        /// </summary>
        MeasureText,
        /// <summary>
        /// Info
        /// </summary>
        Info,
        /// <summary>
        /// How To Use
        /// </summary>
        HowTo
    };
}
