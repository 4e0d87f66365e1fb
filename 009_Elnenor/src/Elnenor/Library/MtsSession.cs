using System;

namespace Elnenor.Library
{
	/// <summary>
	/// The licence values of the running session (CasStatics.Session), as the servers read them:
	/// the counts C and M, the licence type LT ("M", "A" ...), the HSM mode and the AI object quota
	/// AIC in millions. The archive server gives itself C = M = long.MaxValue.
	/// </summary>
	[Serializable]
	public class MtsSession
	{
		public long C;
		public long M;
		public string LT;
		public int HSM;
		public long AIC;
	}
}
