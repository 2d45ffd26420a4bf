using MelvoRio.CantWaitToLearn.Celebration;
using MelvoRio.CantWaitToLearn.Celebration.Context;
using MelvoRio.CantWaitToLearn.Controllers.Gameworld.Reading;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Exercise.Controller;
using MelvoRio.CantWaitToLearn.Exercise.ProgressionSystem;
using MelvoRio.CantWaitToLearn.Exercise.View;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Gameworld.Reading;
using MelvoRio.CantWaitToLearn.HUD;
using MelvoRio.CantWaitToLearn.HUD.Modals;
using MelvoRio.CantWaitToLearn.Interactions.RMG460;
using MelvoRio.CantWaitToLearn.Interactions.RMGBook;
using MelvoRio.CantWaitToLearn.Interactions.SampleInteraction;
using MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.Rewards;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using MelvoRio.CantWaitToLearn.Shared;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        /// <summary>
        /// GameworldMath and GameworldReading share BuildGameworld, so any change there applies to
        /// both worlds.
        /// </summary>
        static partial void RegisterGameplay()
        {
            // The game worlds, named by each programme's Gameworld scene.
            foreach (var name in new[] { "GameworldMath", "GameworldReading" })
                SceneManager.RegisterScene(name, BuildGameworld);
            SceneManager.RegisterScene("GamesPerBuilding", () =>
            {
                // Two installers: the scene's own, and the progression system that the RewardRoots
                // views go with.
                Context(typeof(GamesPerBuildingInstaller), typeof(ExerciseProgressionSystemInstaller));
                var view = Root<GamesPerBuildingView>();
                var swiper = Root<PageSwiper>();
                // A single Lessons transform fills both the swiper's content and the view's
                // lessonsContent, so the two fields name the same object.
                var lessons = new GameObject("Lessons");
                lessons.transform.SetParent(swiper.transform, false);
                Set(swiper, "content", lessons.transform);
                Set(view, "lessonsContent", lessons.transform);
                // Each template is named after its type, GameButton or AssessmentButton, and sits
                // under its own inactive holder.
                Set(view, "gameButtonPrefab", GameButtonTemplate<GameButton>());
                Set(view, "assessmentButtonPrefab", GameButtonTemplate<AssessmentButton>());
                RewardRoots();
            });
            SceneManager.RegisterScene("Exercise", () =>
            {
                Context(typeof(ExerciseInstaller), typeof(ExerciseProgressionSystemInstaller));
                Root<ExerciseView>();
                RewardRoots();
                Root<ExerciseSettingsModal>();
                Root<ExerciseSettingsController>();
                Root<MiniGameInstructor>();
                Root<BaseExerciseController>();
            });
            SceneManager.RegisterScene("SampleInteraction", () =>
            {
                Context(typeof(SampleInteractionInstaller));
                InteractionRoots();
                Root<SampleInteractionView>();
            });
            SceneManager.RegisterScene("RMG460", () =>
            {
                Context(typeof(RMG460InteractionInstaller));
                InteractionRoots();
                var view = Root<RMG460InteractionView>();
                view.gameObject.AddComponent<Canvas>();
                // The collection holds a single letter, A.
                Field<TraceableLettersCollection>(view, "traceableLettersCollection").TraceableLetters =
                    new System.Collections.Generic.List<TraceableLetter> { TraceableLetterTemplate('A') };
            });
            SceneManager.RegisterScene("RMGBook", () =>
            {
                Context(typeof(RMGBookInteractionInstaller));
                InteractionRoots();
                var view = Root<RMGBookInteractionView>();
                // The page and the answer button are both inactive-holder prefabs. The answer
                // button is set into the page, and the page into the view.
                var page = Prefab<BookPageView>("BookPage");
                // Two blank frames for each flip direction.
                Set(page, "flipInFrames", new[] { new Sprite(), new Sprite() });
                Set(page, "flipOutFrames", new[] { new Sprite(), new Sprite() });
                var answer = Prefab<AnswerButton>("AnswerButton");
                answer.gameObject.AddComponent<Button>();
                answer.gameObject.AddComponent<ButtonPosNegFeedback>();
                Set(page, "answerButtonPrefab", answer);
                Set(view, "booPagePrefab", page);
                Field<Transform>(view, "bookContainer").gameObject.AddComponent<ButtonPosNegFeedback>();
                // The book's animator: open, turn to the back cover (book-close) and back to the front.
                Field<Animator>(view, "animator").runtimeAnimatorController = new RuntimeAnimatorController()
                    .AddState("book-front", 0.5f, true).AddState("book-open", 0.5f, true).AddState("book-close", 0.5f)
                    .AddTransition(null, "book-open", "Open").AddTransition(null, "book-close", "ShowBack").AddTransition(null, "book-front", "ShowFront");
            });
            SceneManager.RegisterScene("Celebration", () =>
            {
                Context(typeof(CelebrationSceneInstaller));
                Field<Button>(Root<CelebrationView>(), "closeButton").gameObject.AddComponent<CanvasGroup>();
            });
        }

        private static void BuildGameworld()
        {
            Context(typeof(GameworldInstaller), typeof(CelebrationInstaller));
            // Each view here is made before its controller: the caregiver lock, the HUD and the
            // major upgrade.
            Root<HUDView>();
            Root<SettingsModal>();
            Root<NotificationDialog>().gameObject.SetActive(false);
            Root<CaregiverLockView>().gameObject.SetActive(false);
            Root<CaregiverLockController>();
            Root<HUDController>();
            Root<GameworldReadingController>();
            Root<MajorUpgradeReadingView>();
            Root<MajorUpgradeReadingController>();
        }

        // The reward views that ExerciseProgressionSystemInstaller binds, and the input blocker.
        private static void RewardRoots()
        {
            Root<ExerciseProgressionSystemView>();
            // The showcase starts hidden.
            Root<RewardShowcaseView>().gameObject.SetActive(false);
            Root<RewardsCollectionsSystemView>();
            Root<ExerciseInteractionBlockView>();
        }

        // What every interaction scene holds beside its own view: the character and the input blocker.
        private static void InteractionRoots()
        {
            Root<ExerciseCharacterView>();
            Root<ExerciseInteractionBlockView>();
        }

        // A letter of one stroke, traced left to right, as the letters collection holds it.
        private static TraceableLetter TraceableLetterTemplate(char character)
        {
            // Named per character, so 'A' gives TraceableLetterA.
            var letter = Prefab<TraceableLetter>("TraceableLetter" + character);
            Set(letter, "character", character);
            var draggable = Field<DraggableAlongBezierController>(letter, "sharedDraggable");
            draggable.gameObject.AddComponent<Image>();
            draggable.gameObject.AddComponent<ButtonPosNegFeedback>();
            var parts = new GameObject("Parts");
            parts.transform.SetParent(letter.transform, false);
            // SetAsFirstSibling puts Parts first among the letter's children, so later UI siblings
            // draw over it.
            parts.transform.SetAsFirstSibling();
            var part = Child<TraceableLetterPart>(parts.transform, "Stroke1");
            var spline = Field<BezierSolution.BezierSpline>(part, "spline");
            // Two points 200 units apart on x, from (-100, 0) to (100, 0), so the stroke runs left
            // to right through the spline's origin.
            spline.Initialize(2);
            spline[0].localPosition = new Vector3(-100, 0, 0);
            spline[1].localPosition = new Vector3(100, 0, 0);
            var trail = Field<PaintTrail>(part, "paintTrail");
            Set(trail, "draggableComponent", draggable);
            var line = Field<UnityEngine.UI.Extensions.UILineRenderer>(trail, "lineRenderer");
            // The new renderer on the line's object and the trail's bezierLineRenderer both follow
            // this same spline.
            Set(line.gameObject.AddComponent<BezierUILineRenderer>(), "spline", spline);
            Set(Field<BezierUILineRenderer>(trail, "bezierLineRenderer"), "spline", spline);
            // The stroke part starts inactive.
            part.gameObject.SetActive(false);
            return letter;
        }

        // The game button that the lesson map copies for each game.
        private static T GameButtonTemplate<T>() where T : GameButton
        {
            // The prefab is named after its type, so AssessmentButton sits under
            // AssessmentButtonPrefab.
            var button = Prefab<T>(typeof(T).Name);
            button.gameObject.AddComponent<Button>();
            button.gameObject.AddComponent<ButtonPosNegFeedback>();
            return button;
        }

        // A prefab: an active object under an inactive holder, so that only its copies run.
        private static T Prefab<T>(string name) where T : Component
        {
            var holder = new GameObject(name + "Prefab");
            // The holder is turned off before Child runs, so the new child is inactive in the
            // hierarchy from the start.
            holder.SetActive(false);
            return Child<T>(holder.transform, name);
        }
    }
}
