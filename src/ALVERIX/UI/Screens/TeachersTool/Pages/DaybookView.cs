/*
 * Declares an empty teachers' tool page with no behaviour of its own.
 */
namespace ALVERIX.UI.Screens.TeachersTool.Pages
{
    public class DaybookView: TeachersToolPage
    {
    }
}
