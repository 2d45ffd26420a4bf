/*
 * View contract for a building's lesson map. It shows a building and updates its progress,
 * animates the intro and button unlocks by lesson number, sets and finds minigame buttons by
 * panel, exercise id and index, and turns interactivity and multitouch on or off.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    public interface IGamesPerBuildingView
    {
        public Action OnBackButtonPressed { get; set; }
        public Button BackButton { get; }
        public Transform CanvasTransform { get; }

        UniTask ShowMap(Building config);
        void UpdateProgress(Building progressData);
        void Initialize();
        UniTask AnimateIntro(int lesson);
        void LockJustUnlockedButtons(int lesson);
        UniTask UnlockButtonsAnimation(int lesson);
        void PulseFirstButton(int lesson);
        bool ButtonsReadyToUnlock(int lesson);
        UniTask SetMinigameProgress(int panel, string exerciseId, float progress, int currentIndex);
        Vector3 GetMinigamePosition(int panel, string exerciseId, int currentIndex = 0); // vector3 if no game in panel
        void SetInteractivity(bool interactive);
        void SetMultitouch(bool allow);
        void ShowNotification();
        /// <summary>
        /// Returns the concrete GameButton type rather than IGameButton.
        /// </summary>
        GameButton[] GetAllGameButtons();
        /// <summary>
        /// Takes the ids of the exercises already completed.
        /// </summary>
        void HighlightIncompleteExercises(string[] completedExercises);
    }
}
