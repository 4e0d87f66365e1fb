namespace Elnenor.Player.Engine
{
	/// <summary>
	/// How a video's pictures are made: whole frames, or two fields, upper or lower first.
	/// </summary>
	public enum FieldOrdering
	{
		Full,
		UpperFieldFirst,
		LowerFieldFirst
	}
}
