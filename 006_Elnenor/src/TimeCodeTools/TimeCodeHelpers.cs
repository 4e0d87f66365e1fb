namespace TimeCodeTools
{
	using Elnenor.Player;

	/// <summary>
	/// Contains time code helper functions.
	/// </summary>
	internal static class TimeCodeHelpers
	{
        /// <summary>
        /// The frame count comes from TimeCode as it is, with no rate conversion here.
        /// </summary>
        public static int ToFrames(TimeCode timeCode) {
            return timeCode.TotalFrames;
        }
    }
}
