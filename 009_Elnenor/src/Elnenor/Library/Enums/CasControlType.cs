/*
 * Byte control kinds: the first eight take 0 to 7, ColorBox jumps to 9 so 8 is unnamed, and
 * Undefined shares 255 with None.
 */
namespace Elnenor.Library.Enums
{
	public enum CasControlType : byte
	{
		TextBox,
		MemoBox,
		DropDown,
		NumericBox,
		DatePicker,
		TimePicker,
		CheckBox,
		CalculatorBox,
		ColorBox = 9,
		MultiValue = 10,
		CheckedList = 11,
		PictureBox = 12,
		ListView = 13,
		DateTimePicker = 14,
		Link = 15,
		Email = 16,
		Image = 17,
		ImageList = 18,
		List = 19,
		RTFEditor = 20,
		None = 255,
		Undefined = None
	}
}
