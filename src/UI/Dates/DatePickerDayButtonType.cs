/*
 * Day button kinds: today, selected day, current month, other months.
 */
namespace UI.Dates
{
	public enum DatePickerDayButtonType
	{
		Today,
		SelectedDay,
		CurrentMonth,
		OtherMonths
	}
}
