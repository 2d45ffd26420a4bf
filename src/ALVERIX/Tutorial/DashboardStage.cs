/*
 * Fills the data repository with one mocked class, two student users linked to it and a progress
 * record for each student, then walks the dashboard through a scripted run of tutorial steps. Play
 * first resets the view: it hides the info panel and student list, forces the active programme to
 * the one the mocked data uses, and draws the chart from fixed values. After that it alternates
 * awaited Context.PlayStep calls with UI changes and waits for the user to click a chart point, a
 * tag button or a student toggle. Before each such wait, the steps just played are passed to
 * ActivateRepeating. Every ArrowHint.Show is followed by a Hide before the next Show.
 */
using System.Collections.Generic;
using System.Linq;
using ALVERIX.UI.Screens.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views;
using ALVERIX.UI.Screens.TeachersTool.Pages;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace ALVERIX.Tutorial
{
    /// <summary>
    /// Plays config steps 8 through 29 strictly in ascending order and uses focus mask configs 3, 4
    /// and 5, so reordering or inserting steps in the config changes what each call here plays.
    /// </summary>
    public class DashboardStage : TutorialScriptStage
    {
        private readonly Sidebar _sidebar;
        private readonly DashboardView _dashboard;
        
        /// <summary>
        /// The "as" cast yields null when Context is another script type, and then every ArrowHint
        /// and WaitForChartItemClick call below throws a NullReferenceException.
        /// </summary>
        private TeacherToolTutorialScript TeacherToolContext => Context as TeacherToolTutorialScript;
        
        #region Initialization

        public DashboardStage(TutorialController controller, TutorialScript context, Sidebar sidebar,
            DashboardView dashboard)
            : base(controller, context)
        {
            _sidebar = sidebar;
            _dashboard = dashboard;
        }

        #endregion

        public override async UniTask Play()
        {
            #region Mocked data

            // The uuid and ClassId match the classUuid of both ClassUser rows, and ProgrammeId
            // matches the programme forced below and the progress records.
            var firstClass = new ClassDTO()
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
            
            // Clearing before adding leaves this mocked class as the only class in the repository.
            Controller.DataRepository.Data.Classes.Clear();
            Controller.DataRepository.Data.Classes.Add(firstClass);
          
            // These rows are the only link between the class and the two users, by uuid.
            Controller.DataRepository.Data.ClassesAndUsers.Clear();
            Controller.DataRepository.Data.ClassesAndUsers.AddRange(new List<ClassUser>()
            {
                new ClassUser()
                {
                    classUuid = "tutorial-class",
                    userUuid = "tutorial-user-1"
                },
                new ClassUser()
                {
                    classUuid = "tutorial-class",
                    userUuid = "tutorial-user-2"
                }
            });
            
            // Each uuid must match a userUuid above and a StudentId passed to
            // CreateMockedProgressFor.
            Controller.DataRepository.Data.Users.Clear();
            Controller.DataRepository.Data.Users.AddRange(new List<UserDTO>()
            {
                new UserDTO()
                {
                    uuid = "tutorial-user-1",
                    email = "tutorial-student1@mail.com",
                    passwordHash = "0",
                    username = "anna",
                    role = "Student"
                },
                new UserDTO()
                {
                    uuid = "tutorial-user-2",
                    email = "tutorial-student2@mail.com",
                    passwordHash = "1",
                    username = "stanistav",
                    role = "Student"
                }
            });
            
            // Progress is appended without clearing, so records already in the list stay alongside
            // these two.
            Controller.DataRepository.Data.Progress.Add(CreateMockedProgressFor("tutorial-user-1"));
            Controller.DataRepository.Data.Progress.Add(CreateMockedProgressFor("tutorial-user-2"));
            
            #endregion

            #region Setup

            // Initialisation runs only while no programme is active.
            if (_dashboard.ChangeProgrammeButton.ActiveProgramme == null)
            {
                _dashboard.InitChangeProgrammeButton();
            }
            
            _dashboard.Chart.ClearChartScroll();
            
            // A zero-duration fade to 0 sets the alpha at once, so the later fades to 0.5 and then
            // 1 start from invisible.
            _dashboard.InfoPanelCanvas.DOFade(0, 0);
            _dashboard.InfoPanelCanvas.gameObject.SetActive(false);
            
            _dashboard.StudentListCanvas.DOFade(0, 0);
            _dashboard.StudentListCanvas.gameObject.SetActive(false);

            _sidebar.ShowPage<DashboardView>();
            
            // The null-conditional treats "no active programme" as a mismatch. ChangeProgramme
            // takes no argument, so which programme it picks is decided inside it.
            if (_dashboard.ChangeProgrammeButton.ActiveProgramme?.Id != "ua-uk-math")
            {
                _dashboard.ChangeProgrammeButton.ChangeProgramme();
            }
            
            // There are eleven values, for points 0 to 10. The user later clicks point 3 (value
            // 10) and point 10 (value 10).
            var chartValues = new List<int>() { 70, 50, 40, 10, 25, 80, 70, 25, 50, 60, 10 };
            _dashboard.Chart.GenerateMockedChart(chartValues);
            
            // The same LessonId is written again after the tag click further down.
            foreach (var studentListItem in _dashboard.StudentList.Items)
            {
                studentListItem.LessonId = "7";
            }

            // Step 8 shows only the title. The header and chart are revealed once the step
            // finishes.
            _dashboard.Title.SetActive(true);
            _dashboard.Header.gameObject.SetActive(false);
            _dashboard.Chart.gameObject.SetActive(false);

            #endregion

            await Context.PlayStep(Controller.Config.Steps[8]);

            _dashboard.DashboardHeader.gameObject.SetActive(true);
            _dashboard.DashboardHeader.Dropdown.SetActive(false);
            _dashboard.Chart.gameObject.SetActive(true);
            
            await Context.PlayStep(Controller.Config.Steps[9]);

            // chartPos is taken once, at point 3, and reused for the arrows shown during steps 24
            // and 25.
            _dashboard.Chart.GetPointScreenPosition(3, out var chartPos);
            TeacherToolContext.ArrowHint.Show(chartPos, new Vector2(0, 50), new Vector3(0, 0, -104));
            
            await Context.PlayStep(Controller.Config.Steps[10]);
            
            // Steps 9 and 10 are registered before the wait for point 3, the point the arrow
            // targeted.
            Context.ActivateRepeating(new []{Controller.Config.Steps[9], Controller.Config.Steps[10]});
            TeacherToolContext.ArrowHint.Hide();
            
            await TeacherToolContext.WaitForChartItemClick(3, Controller.FocusMaskConfigs[3]);

            _dashboard.Title.SetActive(false);
            _dashboard.DashboardHeader.Dropdown.SetActive(true);

            // The panel is revealed in two stages: first to half alpha during step 11, then fully
            // for step 12.
            _dashboard.InfoPanelCanvas.gameObject.SetActive(true);
            _dashboard.InfoPanelCanvas.DOFade(0.5f, Controller.Config.AnimationFadeTime);
            
            // The success rate is written again after each later wait, for the chart point 10
            // click and the toggle select.
            foreach (var studentListItem in _dashboard.StudentList.Items)
            {
                studentListItem.LessonSuccessRate = 10;
            }

            await Context.PlayStep(Controller.Config.Steps[11]);
            
            _dashboard.InfoPanelCanvas.DOFade(1, Controller.Config.AnimationFadeTime);
            
            await Context.PlayStep(Controller.Config.Steps[12]);

            _dashboard.StudentListCanvas.gameObject.SetActive(true);
            _dashboard.StudentListCanvas.DOFade(0.5f, Controller.Config.AnimationFadeTime);

            await Context.PlayStep(Controller.Config.Steps[13]);
            _dashboard.StudentListCanvas.DOFade(1, Controller.Config.AnimationFadeTime);
            
            await Context.PlayStep(Controller.Config.Steps[14]);

            // This reads FirstOrDefault().Button directly, so it needs at least one tag. The first
            // tag is both the arrow target and the button awaited below.
            var tagButtonPos = _dashboard.TagManager.Tags.FirstOrDefault().Button.transform.position;
            TeacherToolContext.ArrowHint.Show(tagButtonPos, new Vector2(-100, 0), new Vector3(0, 0, 0));
            
            await Context.PlayStep(Controller.Config.Steps[15]);
            await Context.PlayStep(Controller.Config.Steps[16]);
            
            Context.ActivateRepeating(new []
            {
                Controller.Config.Steps[14], Controller.Config.Steps[15], Controller.Config.Steps[16]
            });
            TeacherToolContext.ArrowHint.Hide();

            await Context.WaitForButtonClick(_dashboard.TagManager.Tags.FirstOrDefault().Button,
                config: Controller.FocusMaskConfigs[4]);

            foreach (var studentListItem in _dashboard.StudentList.Items)
            {
                studentListItem.LessonId = "7";
            }

            // The chart is redrawn from the same eleven values after the tag click.
            _dashboard.Chart.GenerateMockedChart(chartValues);

            // Items[0] needs at least one student item. Its toggle position is reused for the
            // arrow shown during step 26.
            var studentPos = _dashboard.StudentList.Items[0].Toggle.transform.position;
            TeacherToolContext.ArrowHint.Show(studentPos, new Vector2(530, 150), new Vector3(0, 0, 180));
            
            await Context.PlayStep(Controller.Config.Steps[17]);
            
            TeacherToolContext.ArrowHint.Hide();
            await Context.PlayStep(Controller.Config.Steps[18]);
            
            Context.ActivateRepeating(new []
            {
                Controller.Config.Steps[17], Controller.Config.Steps[18]
            });
            
            // Waits for a click on point 10, the last point of the chart values.
            await TeacherToolContext.WaitForChartItemClick(10, Controller.FocusMaskConfigs[3]);
            
            foreach (var studentListItem in _dashboard.StudentList.Items)
            {
                studentListItem.LessonSuccessRate = 10;
            }
            
            await Context.PlayStep(Controller.Config.Steps[19]);
            await Context.PlayStep(Controller.Config.Steps[20]);
            
            Context.ActivateRepeating(new []
            {
                Controller.Config.Steps[19], Controller.Config.Steps[20]
            });

            await Context.WaitForToggleSelect(_dashboard.StudentList.Items[0].Toggle, null, true, true,
                Controller.FocusMaskConfigs[5]);

            foreach (var studentListItem in _dashboard.StudentList.Items)
            {
                studentListItem.LessonSuccessRate = 10;
            }

            await Context.PlayStep(Controller.Config.Steps[21]);
            await Context.PlayStep(Controller.Config.Steps[22]);
            await Context.PlayStep(Controller.Config.Steps[23]);
            // The next two arrows point at the same chart point, with different offsets and the
            // same rotation.
            TeacherToolContext.ArrowHint.Show(chartPos, new Vector2(-100, 100), new Vector3(0, 0, -72));

            await Context.PlayStep(Controller.Config.Steps[24]);
            TeacherToolContext.ArrowHint.Hide();
            TeacherToolContext.ArrowHint.Show(chartPos, new Vector2(0, 50), new Vector3(0, 0, -72));

            await Context.PlayStep(Controller.Config.Steps[25]);
            TeacherToolContext.ArrowHint.Hide();
            TeacherToolContext.ArrowHint.Show(studentPos, new Vector2(250, 200), new Vector3(0, 0, -72));
            
            await Context.PlayStep(Controller.Config.Steps[26]);
            TeacherToolContext.ArrowHint.Hide();

            // The arrow targets the first child of the lesson info panel's exercise grid.
            var infoPanelPos = _dashboard.InfoPanels.Select<LessonInfoPanel>().ExerciseGrid.transform.GetChild(0).position;
            TeacherToolContext.ArrowHint.Show(infoPanelPos, new Vector2(0, 0), new Vector3(0, 0, -72));
            
            await Context.PlayStep(Controller.Config.Steps[27]);
            
            TeacherToolContext.ArrowHint.Hide();
            await Context.PlayStep(Controller.Config.Steps[28]);
            await Context.PlayStep(Controller.Config.Steps[29]);

            // The character is hidden only after every step of this stage has played.
            await Context.StepPlayer.HideCharacter();
}
        
        /// <summary>
        /// Builds one progress record for the given student in the same programme, with a uuid
        /// prefixed to the student id. It holds one lesson with two exercises and three
        /// interactions, all marked completed.
        /// </summary>
        private ProgressDataDTO CreateMockedProgressFor(string studentId) => new ProgressDataDTO
        {
            uuid = "tutorial-progress-" + studentId,
            StudentId = studentId,
            ProgrammeId = "ua-uk-math",
            Lessons = new List<LessonProgress>
            {
                new LessonProgress()
                {
                    LessonId = "lesson-g1-b1-l1",
                    Exercises = new List<ExerciseProgress>
                    {
                        new ExerciseProgress
                        {
                            ExerciseId = "bubble-a82b67f8",
                            Interactions = new List<InteractionProgress>
                            {
                                new InteractionProgress
                                {
                                    InteractionId = "interaction-bubble-a82b67f8-i1",
                                    IsCompleted = true
                                }
                            }
                        },
                        new ExerciseProgress
                        {
                            ExerciseId = "bubble-2867b757",
                            Interactions = new List<InteractionProgress>
                            {
                                new InteractionProgress
                                {
                                    InteractionId = "spot_shapesMatchVolume_1-1-G_GX_01",
                                    IsCompleted = true
                                },
                                new InteractionProgress
                                {
                                    InteractionId = "spot_shapesMatchVolume_1-1-G_GX_02",
                                    IsCompleted = true
                                }
                            }
                        }
                    }
                }
            }
        };
    }
}
