/*
 * Byte MSS command codes set explicitly from 0 (Handshake) to 10.
 */
namespace Elnenor.Library.Enums
{
	public enum CasMSSCommand : byte
	{
		Handshake = 0,
		GetUserList = 1,
		UserList = 2,
		Message = 3,
		MessageTo = 4,
		Task = 5,
		TaskTo = 6,
		GetGlobalFiles = 7,
		DomainChanged = 8,
		UserListRemove = 9,
		UserListAdd = 10
	}
}
