/*
 * Base for teacher-tool pages that sets up an optional header, passes on the header's sidebar
 * request, and switches programmes. Show and Hide add and remove the header subscription as a
 * pair. Subclasses choose when to call SubscribeEvents and UnsubscribeEvents for the
 * change-programme button. A programme change starts loading that programme's remote content, then
 * runs a change command built for its id.
 */
using System;
using ALVERIX.UI.Screens.TeachersTool.Header;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using Zenject;
using MelvoRio.CantWaitToLearn.RemoteContent;

namespace ALVERIX.UI.Screens.TeachersTool.Pages
{
    public abstract class TeachersToolPage : View
    {
        public TeachersToolHeader Header;
        [SerializeField] public ChangeProgrammeButton ChangeProgrammeButton;
        
        [Inject] private readonly ChangeProgrammeCommand.Factory changeProgrammeCommandFactory;
        [Inject] private readonly IRemoteContentService remoteContentService;

        public event Action ShowSidebarClicked;

        public virtual void Init()
        {
            if (Header)
            {
                Header.Init();
            }
        }

        public override UniTask Show()
        {
            if (Header)
            {
                // This copies the page's current subscribers onto the header event rather than
                // adding a forwarder. Handlers added to the page after Show are not reached, and
                // nothing is added if the page has none.
                Header.ShowSidebarClicked += ShowSidebarClicked;
            }
            return base.Show();
        }

        public override UniTask Hide()
        {
            if (Header)
            {
                Header.ShowSidebarClicked -= ShowSidebarClicked;
            }
            return base.Hide();
        }
        
        protected virtual void SubscribeEvents()
        {
            ChangeProgrammeButton.ChangeProgrammePressed += OnProgrammeChanged;
        }

        protected virtual void UnsubscribeEvents()
        {
            ChangeProgrammeButton.ChangeProgrammePressed -= OnProgrammeChanged;
        }

        protected virtual UniTask OnProgrammeChangedAsync(Programme programme)
        {
            // The content load is started but not awaited, and the command is created and run
            // right after it.
            remoteContentService.LoadProgrammeContent(programme);
            return changeProgrammeCommandFactory.Create(programme.Id).Execute();
        }

        protected void OnShowSidebarClicked()
        {
            ShowSidebarClicked?.Invoke();
        }

        private void OnProgrammeChanged(Programme programme)
        {
            // Bridges the button's synchronous event to the async handler. The returned task is
            // dropped without being awaited.
            OnProgrammeChangedAsync(programme);
        }
    }
}
