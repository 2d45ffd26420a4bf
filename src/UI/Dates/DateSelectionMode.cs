/*
 * Date selection: a single date or multiple dates.
 */
namespace UI.Dates
{
	public enum DateSelectionMode
	{
		SingleDate,
		MultipleDates
	}
}
