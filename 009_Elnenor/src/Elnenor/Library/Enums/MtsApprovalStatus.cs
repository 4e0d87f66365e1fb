/*
 * Approval state; Pending is 0 and so is the default.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsApprovalStatus
	{
		Pending,
		Approved,
		Rejected
	}//MtsApprovalStatus
}
