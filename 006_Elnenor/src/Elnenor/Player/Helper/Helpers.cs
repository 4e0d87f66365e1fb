namespace Elnenor.Player.Helper
{
	internal static class Helpers
	{
		/// <summary>
		/// Two nulls are equal; a null and a string are not.
		/// </summary>
		public static bool CompareStringsNullable(string a, string b)
		{
			return string.Equals(a, b);
		}
	}
}
