/*
 * Animation direction: show or hide.
 */
namespace UI.Dates
{
	public enum AnimationType
	{
		Show,
		Hide
	}
}
