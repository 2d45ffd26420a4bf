/*
 * Date picker placement: below is 0, above is 1.
 */
namespace UI.Dates
{
	public enum DatePickerPosition
	{
		Below = 0x0,
		Above = 0x1
	}
}
