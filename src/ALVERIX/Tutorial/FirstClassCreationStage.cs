/*
 * Starts the tutorial on the dashboard's no-groups view, fades the tutorial background out and
 * guides the user into creating a first group. The user must click the add-group button, then
 * select the math programme toggle and the second-grade content toggle. Steps 1 to 3 play in
 * order, and the steps just played are registered with ActivateRepeating before each wait.
 */
using System;
using ALVERIX.UI.Screens.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.Pages;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.Tutorial
{
    public class FirstClassCreationStage : TutorialScriptStage
    {
        private readonly Sidebar _sidebar;
        private readonly DashboardView _dashboard;
        private readonly ClassManagerView _classManager;

        #region Initialization

        public FirstClassCreationStage(TutorialController controller, TutorialScript context, Sidebar sidebar,
            DashboardView dashboard, ClassManagerView classManager)
            : base(controller, context)
        {
            _sidebar = sidebar;
            _dashboard = dashboard;
            _classManager = classManager;
        }
        
        #endregion

        public override async UniTask Play()
        {
            #region Setup
            
            // The view state is set before the background fade so it is already in place when the
            // dashboard appears.
            _sidebar.ShowPage<DashboardView>();
            _dashboard.IsNoGroupsViewVisible = true;
            _sidebar.PageManager.Select<ClassManagerView>().IsStudentsFieldVisible = false;

            #endregion
            
            // Awaits the whole fade before the first step plays.
            await Controller.TutorialBackground.DOFade(0, Controller.Config.AnimationFadeTime);
            
            await Context.PlayStep(Controller.Config.Steps[1]);
            
            Context.ActivateRepeating(new [] { Controller.Config.Steps[1] });
            
            // The cancel button is shown and HideAfterDelay is scheduled for it, and it is
            // deactivated outright once the add-group click arrives.
            Controller.CancelTutorialButton.gameObject.SetActive(true);
            Context.HideAfterDelay(Controller.CancelTutorialButton.gameObject);
            
            await Context.WaitForButtonClick(_dashboard.AddGroupButton, 
                config: Controller.FocusMaskConfigs[0]);
            
            Controller.CancelTutorialButton.gameObject.SetActive(false);
            
            await Context.PlayStep(Controller.Config.Steps[2]);
            await Context.PlayStep(Controller.Config.Steps[3]);
            Context.ActivateRepeating(new [] { Controller.Config.Steps[2], Controller.Config.Steps[3] });
            
            // The group name is filled in by code rather than typed by the user.
            _classManager.GroupName.text = "Група 1";
            
            await Context.WaitForToggleSelect(_classManager.MathProgrammeToggle, null, false, false,
                Controller.FocusMaskConfigs[6]);
            await Context.WaitForToggleSelect(_classManager.SecondGradeContentToggle, null, false, false,
                Controller.FocusMaskConfigs[6]);
            
            // Play returns only after a 500 ms pause that follows the second toggle selection.
            await UniTask.Delay(TimeSpan.FromMilliseconds(500));
        }
    }
}
