namespace Elnenor.Player.RemoteControl
{
	/// <summary>
	/// Returns whether a token is accepted for remote requests.
	/// </summary>
	public interface IAuthenticationService
	{
		bool ValidateToken(string token);

		/// <summary>
		/// Whether remote requests must carry a token.
		/// </summary>
		bool RequireAuthentication { get; }
	}
}
