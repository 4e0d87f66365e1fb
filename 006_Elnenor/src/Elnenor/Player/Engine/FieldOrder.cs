namespace Elnenor.Player.Engine
{
	/// <summary>
	/// Field order of a source's pictures, as the native media sources report and take it.
	/// </summary>
	internal enum FieldOrder
	{
		FIELD_ORDER_PROGRESSIVE,
		FIELD_ORDER_ODD_ODD,
		FIELD_ORDER_EVEN_EVEN
	}
}
