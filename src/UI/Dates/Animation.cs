/*
 * Animation kinds in UI.Dates: none, slide or fade.
 */
namespace UI.Dates
{
	public enum Animation
	{
		None,
		Slide,
		Fade
	}
}
