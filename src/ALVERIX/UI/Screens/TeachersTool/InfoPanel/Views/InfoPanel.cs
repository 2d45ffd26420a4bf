/*
 * Base for info panels, giving subclasses one way to refill an activity list from rate records.
 */
using System.Collections.Generic;
using ALVERIX.UI.Screens.TeachersTool.Activities;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views
{
    public abstract class InfoPanel : View
    {
        private const string localizationKeyPrefix = "tt-dashboard-activities-";

        protected void SetActivity(ActivityManager activityManager, IEnumerable<UserRateDTO> userRates)
        {
            activityManager.Clear();
            foreach (var userRate in userRates)
            {
                // The label key is the prefix plus param, so param "x" gives
                // "tt-dashboard-activities-x".
                activityManager.AddText(localizationKeyPrefix + userRate.param, userRate.value.ToString());
            }
        }
    }
}
