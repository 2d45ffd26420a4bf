/*
 * Hosts the teacher-tool tutorial. Init resolves the four sidebar pages, and Play runs five stages
 * one after another, awaiting each and passing this script as their context. Init must run before
 * Play, because the stage constructors receive the page fields it fills.
 */
using ALVERIX.UI.Screens.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.Pages;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;

namespace ALVERIX.Tutorial
{
    public class TeacherToolTutorialScript : TutorialScript
    {
        /// <summary>
        /// Public so that HomeworkStage can show and hide the arrow through its cast of the
        /// context.
        /// </summary>
        public ArrowHint ArrowHint;

        [SerializeField]
        private Sidebar _sidebar;

        private DashboardView _dashboard;
        private ClassManagerView _classManager;
        private StudentManagerView _studentManager;
        private HomeworkManagerView _homeworkManager;

        public override void Init(TutorialController controller, TutorialStepPlayer stepPlayer, CancellationToken cancellationToken)
        {
            base.Init(controller, stepPlayer, cancellationToken);

            _dashboard = _sidebar.PageManager.Select<DashboardView>();
            _classManager = _sidebar.PageManager.Select<ClassManagerView>();
            _studentManager = _sidebar.PageManager.Select<StudentManagerView>();
            _homeworkManager = _sidebar.PageManager.Select<HomeworkManagerView>();
        }

        public override async UniTask Play()
        {
            await new EntryStage(Controller, this).Play();
            await new FirstClassCreationStage(Controller, this, _sidebar, _dashboard, _classManager).Play();
            await new StudentManagerStage(Controller, this, _sidebar, _studentManager).Play();
            await new DashboardStage(Controller, this, _sidebar, _dashboard).Play();
            await new HomeworkStage(Controller, this, _sidebar, _homeworkManager).Play();
            // After the last stage, Play holds for 5000 ms before completing.
            await UniTask.Delay(5000);
        }

        /// <summary>
        /// Reads the chart point's screen position and awaits a click in an 80 by 300 area whose
        /// pivot sits at 0.2 of its height, so most of the area lies above the point. It then
        /// selects the point itself.
        /// </summary>
        public async UniTask WaitForChartItemClick(int index, FocusMaskConfigSO config = null)
        {
            _dashboard.Chart.GetPointScreenPosition(index, out Vector2 point);
            await WaitForAreaClick(point, new Vector2(0.5f, 0.2f), new Vector2(80f, 300f), null, true, true, config);
            _dashboard.Chart.SelectPoint(index);
        }
    }
}
