// using ALVERIX.Time;
using ALVERIX.UI.Screens.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.Pages;
using ALVERIX.UI.Screens.TeachersTool.StudentManager;
// using ALVERIX.UI.Screens.TeachersTool.Tools;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace ALVERIX.Tutorial
{
    /// <summary>
    /// Scripted tutorial stage that walks the user through creating and sending one homework,
    /// replacing the real data with a fake task and driving the homework page directly.
    /// </summary>
    public class HomeworkStage : TutorialScriptStage
    {
        private readonly Sidebar _sidebar;
        private readonly HomeworkManagerView _homeworkManager;

        /// <summary>
        /// Null when Context is not a TeacherToolTutorialScript, so the ArrowHint calls below would
        /// then throw a NullReferenceException.
        /// </summary>
        private TeacherToolTutorialScript TeacherToolContext => Context as TeacherToolTutorialScript;

        public HomeworkStage(TutorialController controller, TutorialScript context, Sidebar sidebar, HomeworkManagerView homeworkManager) 
            : base(controller, context)
        {
            _sidebar = sidebar;
            _homeworkManager = homeworkManager;
        }

        public override async UniTask Play()
        {
            _homeworkManager.SkipLoadingHomework = true;
            _sidebar.ShowPage<HomeworkManagerView>();
            _homeworkManager.EmptyDataView.SetActive(true);

            // This stage uses Config.Steps indices 30 to 44 in order, so the asset's step array
            // must hold at least 45 entries.
            await Context.PlayStep(Controller.Config.Steps[30]);

            await Context.PlayStep(Controller.Config.Steps[31]);

            // Each prompt follows the same order: play the steps once, hand the same steps to
            // ActivateRepeating, then await the user's input.
            Context.ActivateRepeating(new[] { Controller.Config.Steps[30], Controller.Config.Steps[31] });

            await Context.WaitForButtonClick(_homeworkManager.CreateFirstHomeworkButton, null, false, false, Controller.FocusMaskConfigs[0]);

            await Context.PlayStep(Controller.Config.Steps[32]);
            await Context.PlayStep(Controller.Config.Steps[33]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[32], Controller.Config.Steps[33] });

            await Context.WaitForButtonClick(_homeworkManager.CreateTaskView.SelectLessonButton, null, false, false, Controller.FocusMaskConfigs[2]);

            // A Unity ToggleGroup normally keeps one toggle on; allowing switch-off lets the first
            // lesson be cleared so the wait below can require the user to turn it on, and
            // switch-off is disabled again after the selection.
            _homeworkManager.CreateTaskView.LessonList.Items[0].Toggle.group.allowSwitchOff = true;
            _homeworkManager.CreateTaskView.LessonList.Items[0].Toggle.isOn = false;

            await Context.PlayStep(Controller.Config.Steps[34]);
            await Context.PlayStep(Controller.Config.Steps[35]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[34], Controller.Config.Steps[35] });

            // The toggle's RectTransform is passed to the wait along with the toggle.
            RectTransform rect = _homeworkManager.CreateTaskView.LessonList.Items[0].Toggle.transform as RectTransform;
            await Context.WaitForToggleSelect(_homeworkManager.CreateTaskView.LessonList.Items[0].Toggle, rect, true,
                true, Controller.FocusMaskConfigs[3]);

            _homeworkManager.CreateTaskView.LessonList.Items[0].Toggle.group.allowSwitchOff = false;
            // The lesson list is hidden and the confirm button revealed only after the lesson has
            // been chosen.
            _homeworkManager.CreateTaskView.LessonList.Hide();
            _homeworkManager.CreateTaskView.ConfirmButton.gameObject.SetActive(true);

            await Context.PlayStep(Controller.Config.Steps[36]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[36] });

            RectTransform confirmRect = _homeworkManager.CreateTaskView.ConfirmButton.transform as RectTransform;
            // The click is awaited as an area centred on the confirm button (pivot 0.5, 0.5) with
            // the button's own rect size.
            await Context.WaitForAreaClick(
                confirmRect.position, 
                new Vector2(0.5f, 0.5f), 
                confirmRect.rect.size, 
                null, false, false, Controller.FocusMaskConfigs[7]);

            await _homeworkManager.CreateTaskView.Hide();

            // The fake task takes its lesson from the user's last selection; startDate is the
            // current UTC time in Unix seconds and endDate is 30 minutes later, so a start of 1000
            // gives an end of 2800.
            await _homeworkManager.AddHomeworkToListAsync(new TaskDTO
            {
                uuid = "tutorial",
                taskId = "tutorial",
                classId = "tutorial",
                name = "Завдання 4",
                programmeId = "ua-uk-math",
                lessonId = _homeworkManager.CreateTaskView.LessonList.LastSelectedLesson.LessonId,
                startDate = ((DateTimeOffset)DateTime.Now.ToUniversalTime()).ToUnixTimeSeconds(),
                endDate = ((DateTimeOffset)(DateTime.Now + new TimeSpan(0, 30, 0)).ToUniversalTime()).ToUnixTimeSeconds()
            });

            // Assumes the homework just added sits at index 0 of Homeworks.
            _homeworkManager.Homeworks[0].IsExpanded = true;

            await Context.PlayStep(Controller.Config.Steps[37]);
            await Context.PlayStep(Controller.Config.Steps[38]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[37], Controller.Config.Steps[38] });

            await Context.WaitForToggleSelect(_homeworkManager.Homeworks[0].Toggle, null, true, true, Controller.FocusMaskConfigs[8]);

            Vector3 sendButtonPosition = _homeworkManager.SendHomeworkButton.transform.position;

            // The arrow is placed 200 units to the left of the send button, with no rotation.
            TeacherToolContext.ArrowHint.Show(sendButtonPosition, new Vector2(-200f, 0), new Vector3(0, 0, 0));

            await Context.PlayStep(Controller.Config.Steps[39]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[39] });

            // The arrow stays up while step 39 plays and is hidden before the click is awaited.
            TeacherToolContext.ArrowHint.Hide();

            await Context.WaitForButtonClick(_homeworkManager.SendHomeworkButton, null, false, false, Controller.FocusMaskConfigs[9]);

            await Context.PlayStep(Controller.Config.Steps[40]);
            await Context.PlayStep(Controller.Config.Steps[41]);

            Vector3 showSidebarButtonPosition = _homeworkManager.Header.ShowSidebarButton.transform.position;

            // Here the arrow is offset 50 units to the right and rotated 180 degrees on z, so it
            // faces the opposite way from the send-button arrow.
            TeacherToolContext.ArrowHint.Show(showSidebarButtonPosition, new Vector2(50f, 0), new Vector3(0, 0, 180f));

            await Context.PlayStep(Controller.Config.Steps[42]);

            TeacherToolContext.ArrowHint.Hide();

            await Context.PlayStep(Controller.Config.Steps[43]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[42], Controller.Config.Steps[43] });

            await Context.WaitForButtonClick(_homeworkManager.Header.ShowSidebarButton, null, false, false, Controller.FocusMaskConfigs[10]);

            // The stage ends with step 44, played once the sidebar button has been clicked.
            await Context.PlayStep(Controller.Config.Steps[44]);

        }
    }
}
