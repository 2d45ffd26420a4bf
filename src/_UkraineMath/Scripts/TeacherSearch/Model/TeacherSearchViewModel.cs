/*
 * Empty model type that the installer binds as an instance.
 */
namespace _UkraineMath.Scripts.TeacherSearch.Model
{
    public class TeacherSearchViewModel
    {
    }
}
