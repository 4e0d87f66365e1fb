/*
 * Declares a public class that has no fields, methods or behaviour.
 */
#region Using Directives

	using System.Management;

#endregion Using Directives


namespace Elnenor.Utility
{
	public class MtsXenDataConvertor
	{
    }

}
