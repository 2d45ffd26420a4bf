/*
 * Runs the student-manager part of the tutorial. It replaces the repository's classes and profiles
 * with one mock class and two mock students, and strips the page buttons of their listeners so
 * that clicks only advance the tutorial. It then awaits each prompted input in turn: the
 * add-students area, both student toggles, the confirm button and finally the proceed button. The
 * mock students are added to the class list by the stage itself, not by the page.
 */
using ALVERIX.UI.Screens.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.Pages;
using ALVERIX.UI.Screens.TeachersTool.StudentManager;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace ALVERIX.Tutorial
{
    public class StudentManagerStage : TutorialScriptStage
    {
        private readonly Sidebar _sidebar;
        private readonly StudentManagerView _studentManager;

        public StudentManagerStage(TutorialController controller, TutorialScript context, Sidebar sidebar,
            StudentManagerView studentManager) : base(controller, context)
        {
            _sidebar = sidebar;
            _studentManager = studentManager;
        }

        public override async UniTask Play()
        {
            //Filling class with representative data
            ClassDTO mockedClass = new ClassDTO()
            {
                uuid = "tutorial-class",
                ClassId = "tutorial-class",
                Name = "Група 1",
                StartFromLessons = new List<StartFromLesson>()
                {
                    new StartFromLesson()
                    {
                        ProgrammeId = "ua-uk-math",
                        LessonId = "g1-b1-l1"
                    }
                }
            };

            // Clearing before adding leaves the repository with exactly this one class.
            Controller.DataRepository.Data.Classes.Clear();
            Controller.DataRepository.Data.Classes.Add(mockedClass);

            _sidebar.ShowPage<StudentManagerView>();
            _studentManager.IsNoStudentsViewVisible = true;

            // With its listeners removed, the button does nothing itself. The click is awaited as
            // a 550 by 550 area centred on the button.
            _studentManager.AddFirstStudentsButton.onClick.RemoveAllListeners();

            await Context.PlayStep(Controller.Config.Steps[4]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[4] });

            await Context.WaitForAreaClick(_studentManager.AddFirstStudentsButton.transform.position, new Vector2(0.5f, 0.5f), 
                new Vector2(550, 550), null, false, false, Controller.FocusMaskConfigs[0]);

            _studentManager.IsNoStudentsViewVisible = false;

            ProfileDTO mockedStudent = new ProfileDTO()
            {
                uuid = "tutorial-user-1",
                name = "Анна Мельяновська",
                age = 9,
                avatarId = "avatar_artist",
                StartingGrade = Grade.IdFromNumber(1),
                StartingProgramme = "ua-uk-math"
            };
            ProfileDTO mockedStudent2 = new ProfileDTO()
            {
                uuid = "tutorial-user-2",
                name = "Станістав Грушевський",
                age = 10,
                avatarId = "avatar_fox",
                StartingGrade = Grade.IdFromNumber(1),
                StartingProgramme = "ua-uk-math"
            };

            List<ProfileDTO> mockedStudents = new List<ProfileDTO>() { mockedStudent, mockedStudent2 };
            Controller.DataRepository.Data.Profiles.Clear();
            Controller.DataRepository.Data.Profiles.AddRange(mockedStudents);

            // Both lists are emptied before the two mocks are added, so Items[0] and Items[1]
            // below are exactly these students.
            _studentManager.RemoveAll();
            SelectStudentsToClassList studentsToBeAdded = _studentManager.SelectStudentsToClassList;
            studentsToBeAdded.ClearAll();
            studentsToBeAdded.AddRange(mockedStudents);
            studentsToBeAdded.Show();

            // The confirm button's listeners are removed, so its click only ends the wait at 238,
            // and the students are added by hand afterwards.
            studentsToBeAdded.ConfirmButton.onClick.RemoveAllListeners();

            await Context.PlayStep(Controller.Config.Steps[5]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[5] });

            Toggle toggleButton = studentsToBeAdded.Items[0].Toggle;
            RectTransform rectTransform = toggleButton.transform as RectTransform;

            await Context.WaitForToggleSelect(toggleButton, rectTransform, true, true, Controller.FocusMaskConfigs[1]);

            toggleButton = studentsToBeAdded.Items[1].Toggle;
            rectTransform = toggleButton.transform as RectTransform;

            await Context.WaitForToggleSelect(toggleButton, rectTransform, true, true, Controller.FocusMaskConfigs[1]);

            await Context.WaitForButtonClick(studentsToBeAdded.ConfirmButton, null, false, false, Controller.FocusMaskConfigs[2]);

            studentsToBeAdded.Hide();
            _studentManager.IsNoStudentsViewVisible = false;

            // Adds each mock student to the page's class list in order.
            mockedStudents.ForEach(_studentManager.AddStudentToClassList);

            await Context.PlayStep(Controller.Config.Steps[6]);
            await Context.PlayStep(Controller.Config.Steps[7]);

            Context.ActivateRepeating(new[] { Controller.Config.Steps[6], Controller.Config.Steps[7] });

            // The character fades out over AnimationFadeTime before the proceed button appears,
            // and the button is hidden again after the click so later stages start without it.
            await Context.StepPlayer.ActiveCharacter.Hide(Controller.Config.AnimationFadeTime);
            Controller.ProceedButton.gameObject.SetActive(true);
            await Context.WaitForButtonClick(Controller.ProceedButton, null, false, false, Controller.FocusMaskConfigs[2]);
            Controller.ProceedButton.gameObject.SetActive(false);
        }
    }
}
