/*
 * Week numbering: week of the month or week of the year.
 */
namespace UI.Dates
{
	public enum WeekNumberMode
	{
		WeekOfMonth,
		WeekOfYear
	}
}
