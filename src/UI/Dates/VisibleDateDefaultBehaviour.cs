/*
 * Default visible date: the stored value or today's date.
 */
namespace UI.Dates
{
	public enum VisibleDateDefaultBehaviour
	{
		UseStoredValue,
		UseTodaysDate
	}
}
