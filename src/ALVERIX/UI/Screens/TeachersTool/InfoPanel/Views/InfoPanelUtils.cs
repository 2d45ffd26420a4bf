using MelvoRio.CantWaitToLearn.Grades;
using Polyglot;

namespace ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views
{
    public static class InfoPanelUtils
    {
        /// <summary>
        /// Puts the exercise's number key in the title and returns "lesson. number" as text.
        /// </summary>
        public static string CreateLocalizedExerciseTitle(LocalizedTextMeshProUGUI title, ButtonConfig exercise,
            string lessonShortName, string exerciseNumberKey)
        {
            title.Key = exerciseNumberKey;
            return $"{lessonShortName}. {Localization.Get(exerciseNumberKey)}";
        }
    }
}
