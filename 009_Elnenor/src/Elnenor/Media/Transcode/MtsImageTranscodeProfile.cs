using System;
using Elnenor.Library.Enums;

namespace Elnenor.Media.Transcode
{
	/// <summary>
	/// The inner profile of an image MtsMLProfile: which format an image is transcoded to.
	/// </summary>
	[Serializable]
	public class MtsImageTranscodeProfile
	{
		public string Name;
		public string GUID = Guid.NewGuid().ToString();
		public CasFormat DestinationFormatElnenor = CasFormat.JPG;

		public string Category
		{
			get { return DestinationFormatElnenor.ToString(); }
		}
	}
}
