// Imported by TeacherSearchView; nothing of it is used there.
namespace Syvovo.ScreenTransition.Polyglot
{
}
