namespace Elnenor.Library.Enums
{
	/// <summary>
	/// Byte-sized; Read is 0 and Request is 6.
	/// </summary>
	public enum CasPermissionType : byte
	{
		Read,
		Edit,
		Retrieve,
		Delete,
		Add,
		Admin,
		Request,
		/// <summary>
		/// Reading an object's files (checked as Read).
		/// </summary>
		ReadAccess,
		/// <summary>
		/// Making new assets from an object (checked as Add).
		/// </summary>
		Creation,
		/// <summary>
		/// Archiving an object (checked as Add on the archive side).
		/// </summary>
		Archive,
		/// <summary>
		/// The same right as Edit.
		/// </summary>
		Update = Edit,
		/// <summary>
		/// The same right as Creation.
		/// </summary>
		Create = Creation
	}
}
