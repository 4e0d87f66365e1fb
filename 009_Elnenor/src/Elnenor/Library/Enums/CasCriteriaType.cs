/*
 * Byte search comparisons numbered 0 to 11 in declared order.
 */
namespace Elnenor.Library.Enums
{
	public enum CasCriteriaType : byte
	{
		Less,
		Greater,
		Between,
		Exact,
		Contains,
		NotContain,
		ContainsAll,
		StartWith,
		EndWith,
		Not,
		EmptyOrNull,
		Today
	}
}
