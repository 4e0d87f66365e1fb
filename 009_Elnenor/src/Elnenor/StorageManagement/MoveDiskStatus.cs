/*
 * Lists the outcomes of a disk move: success or one of four refusal reasons.
 */
namespace Elnenor.StorageManagement;

public enum MoveDiskStatus
{
	OK,
	NotEnoughSpace,
	NotActive,
	NotOnMe,
	InvalidObject
}
