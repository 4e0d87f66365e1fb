namespace Elnenor.Player.Utils
{
    /// <summary>
    /// Specifies whether to load in recursive mode the URL
    /// </summary>
    /// <value>Nothing (default), NoRecursive, CloseAll, Max</value>
    public enum InfoFileOptions
    {
        /// <summary>
        /// No option (default)
        /// </summary>
        FileOption_Nothing = 0,

        /// <summary>
        /// Elnenor Player will not try to load in recursive mode
        /// </summary>
        FileOption_NoRecursive = 1,

        /// <summary>
        /// Elnenor Player will close previous files
        /// </summary>
        FileOption_CloseAll = 2,

        /// <summary>
        /// Maximum option value
        /// </summary>
        FileOption_Max = 4
    };
}
