/*
 * Alignment with fixed values: left 0, center 1, right 2.
 */
namespace UI.Dates
{
	public enum Alignment
	{
		Left = 0x0,
		Center = 0x1,
		Right = 0x2
	}
}
