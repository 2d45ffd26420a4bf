/*
 * Shows or hides this bar's canvas from the menu style of the current view, and sends home-button
 * clicks to the home view. Both subscriptions start after injection and are disposed with this
 * component.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Service.Base
{
    public class NavigationBar : MonoBehaviour
    {
        [SerializeField]
        private Button homeButton;

        [Inject]
        private ViewService viewService;

        private Canvas canvas;

        private void Awake()
        {
            // Only the Canvas is toggled later, not the GameObject, so this component and its
            // subscriptions stay active while the bar is hidden.
            canvas = GetComponent<Canvas>();
        }

        private void Start()
        {
        }

        [Inject]
        private void PostConstruct()
        {
            viewService.CurrentViewRX
                .Select((view) => viewService.GetNavigationMenuStyle(view))
                .Subscribe((navigationMenuStyle) => 
                {
                    // Only Hidden turns the canvas off; every other style, including any added
                    // later, shows it.
                    switch (navigationMenuStyle)
                    {
                        case NavigationMenuStyle.Hidden:
                            canvas.enabled = false;
                            break;
                        default:
                            canvas.enabled = true;
                            break;
                    }
                })
                .AddTo(this);

            homeButton
                .OnClickAsObservable()
                .Subscribe(x =>
                {
                    viewService.GoToView(ViewType.Home);
                })
                .AddTo(this);
        }
    }
}
