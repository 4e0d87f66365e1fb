using System.Collections.Generic;

namespace Elnenor.Utility
{
	/// <summary>
	/// The users an archive server tries, in order, when it must reach a share; each carries the
	/// share root (k) it is tried on.
	/// </summary>
	public class CasConnecterUserCollection : List<CasNetConnParam>
	{
	}

	/// <summary>
	/// Connects to a share with the first of its users that works.
	/// </summary>
	public class CasSession
	{
		readonly CasNetConnecter m_Connecter = new CasNetConnecter();

		public event OnErrorEventHandler OnError;
		public event OnInformaionEventHandler OnInformation;

		/// <summary>
		/// Returns 0 once a user connected, else the last error (-2 when no user had a root).
		/// </summary>
		public int Connect(CasConnecterUserCollection users)
		{
			int result = -2;
			foreach (CasNetConnParam user in users)
			{
				if (user == null || string.IsNullOrEmpty(user.k))
					continue;
				result = m_Connecter.Connect(user.k, user);
				if (result == 0)
				{
					if (OnInformation != null)
						OnInformation(this, user.k + " connected as " + user);
					return 0;
				}
				if (OnError != null)
					OnError(this, user.k + " (" + user + "): " + CasWin32Error.GetError(result));
			}
			return result;
		}

		public void CancelConn(CasConnecterUserCollection users)
		{
			foreach (CasNetConnParam user in users)
				if (user != null && !string.IsNullOrEmpty(user.k))
					m_Connecter.Disconnect(user.k);
		}
	}
}
