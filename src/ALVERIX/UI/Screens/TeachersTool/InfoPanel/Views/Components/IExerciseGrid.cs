using ALVERIX.UI.Screens.Components.TeachersTool;

namespace ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views.Components
{
    /// <summary>
    /// An info panel that shows an exercise grid.
    /// </summary>
    public interface IExerciseGrid
    {
        ExerciseGrid ExerciseGrid { get; }
    }
}
