/*
 * Holds a project's dynamic bin options: whether bins run at the service, plus the service's
 * connection and user details.
 */
namespace Elnenor.Library
{
	public class MtsProjectDynamicBinSettings
	{
		public bool RunDynamicBinsAtService { get; set; }
		public string DynamicBinServiceAddress { get; set; }
		public string DynamicBinServiceUser { get; set; }
		public string DynamicBinServicePassword { get; set; }
		public string ProjectUserId { get; set; }
	}
}
