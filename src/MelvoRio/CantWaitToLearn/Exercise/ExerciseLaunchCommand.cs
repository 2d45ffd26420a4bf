/*
 * Launches an exercise by loading the "Exercise" scene through Zenject and gives the caller an
 * awaitable result. ExecuteAndWait reads the config for the stored exercise id, and only ordered
 * exercises go on. For those, LaunchOrderedExercise creates a completion source and binds it, with
 * the config, launch arguments and mode, into the scene's ExerciseInstaller. It then awaits that
 * source, which something inside the loaded scene must complete. Afterwards the scene is unloaded,
 * but only if it was loaded additively. Instances come from the nested Factory, which takes three
 * strings and a Lesson.
 */
using System;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.HomePage;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using MelvoRio.CantWaitToLearn.Exercise.DressUp;
using MelvoRio.CantWaitToLearn.Exercise.FillInArea;
using MelvoRio.CantWaitToLearn.Exercise.FillTiles;
using MelvoRio.CantWaitToLearn.Exercise.FindMissingLetter;
using MelvoRio.CantWaitToLearn.Exercise.FindMissingNumber;
using MelvoRio.CantWaitToLearn.Exercise.FindWord;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Exercise.Scripts;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.VideoPlayerController;
using UnityEngine.SceneManagement;

namespace MelvoRio.CantWaitToLearn.Exercise
{
    public class ExerciseLaunchCommand
    {
        //dependency injection
        [Inject] protected ExerciseConfigProvider configProvider;
        [Inject] protected ZenjectSceneLoader sceneLoader;

        //results
        protected ExerciseLaunchArgs args;
        /// <summary>
        /// Created in LaunchOrderedExercise and awaited in two places: ExecuteAndWait returns its
        /// result to the caller, and LaunchOrderedExercise uses its completion to start scene
        /// cleanup.
        /// </summary>
        private UniTaskCompletionSource<ExerciseResult> exerciseResultCompletionSource;


        /// <summary>
        /// Only packs the identifiers and lesson into args; the injected fields are filled by
        /// Zenject after construction, so they can't be used here.
        /// </summary>
        public ExerciseLaunchCommand(string exerciseId, string buildingId, string poiId, Lesson lesson)
        {
            args = new ExerciseLaunchArgs(exerciseId, buildingId, poiId, lesson);
        }

        /// <summary>
        /// LaunchExercise starts the scene load without awaiting it. LaunchOrderedExercise assigns
        /// the completion source before its first await, so the field is already set when the next
        /// line reads it.
        /// </summary>
        public async UniTask<ExerciseResult> ExecuteAndWait(ExerciseMode exerciseMode = ExerciseMode.Default)
        {
            LaunchExercise(exerciseMode);

            //wait here until exercise is done
            var exerciseResult = await exerciseResultCompletionSource.Task;
            return exerciseResult;
        }

        private void LaunchExercise(ExerciseMode exerciseMode = ExerciseMode.Default)
        {
            //config
            var exerciseConfig = configProvider.GetExerciseConfig(args.ExerciseId);

           //ordered exercise
            if (exerciseConfig.ExerciseType == ExerciseType.OrderedExercise)
            {
                // Forget() lets the load and cleanup run in the background; the caller waits on
                // the completion source, not on this task.
                LaunchOrderedExercise(exerciseConfig as OrderedExerciseConfig, exerciseMode).Forget();
            }
            else //ERROR
            {
                Debug.LogError($"[{GetType().Name}] Could not launch exercise with type {exerciseConfig.ExerciseType}");
            }
        }

        protected async UniTask LaunchOrderedExercise(OrderedExerciseConfig config, ExerciseMode exerciseMode)
        {
            exerciseResultCompletionSource = new UniTaskCompletionSource<ExerciseResult>();

            //<-- Launch Exercise Scene --->
            var loadSceneMode = GetLoadSceneMode(exerciseMode);
            // The bindings made in this callback reach only ExerciseInstaller in the new scene.
            // This is how the config, args, mode and the shared completion source get into the
            // exercise.
            await sceneLoader.LoadSceneAsync("Exercise", loadSceneMode, (diContainer) =>
            {
                //Interactable | ExerciseConfig
                diContainer.BindInstance(config).WhenInjectedInto<ExerciseInstaller>();
                //Launcher arguments
                diContainer.BindInstance(args).WhenInjectedInto<ExerciseInstaller>();

                diContainer.BindInstance(exerciseMode).WhenInjectedInto<ExerciseInstaller>();
                
                //completion source
                diContainer.BindInstance(exerciseResultCompletionSource).WhenInjectedInto<ExerciseInstaller>();
            });

            //wait here until exercise is done >>>
            var exerciseResult = await exerciseResultCompletionSource.Task;

            //<-- Close exercise --->
            await FinishOrderedExercise(config, exerciseMode);
        }

        /// <summary>
        /// In Single mode the exercise scene replaced the previous one and stays loaded; only an
        /// additive load, the teacher preview, is removed here.
        /// </summary>
        private async UniTask FinishOrderedExercise(OrderedExerciseConfig config, ExerciseMode exerciseMode)
        {
            //unload exercise scene
            if (GetLoadSceneMode(exerciseMode) == LoadSceneMode.Additive)
            {
                await SceneManager.UnloadSceneAsync("Exercise");
            }
        }

        /// <summary>
        /// Teacher preview loads the exercise on top of the current scene, and every other mode
        /// replaces it: TeacherPreview gives Additive, Default gives Single.
        /// </summary>
        private LoadSceneMode GetLoadSceneMode(ExerciseMode exerciseMode)
        {
            switch (exerciseMode)
            {
                case ExerciseMode.TeacherPreview:
                    return LoadSceneMode.Additive;
                default:
                    return LoadSceneMode.Single;
            }
        }

        /// <summary>
        /// Zenject factory whose four parameters go to the constructor in order: exercise id,
        /// building id, poi id, lesson.
        /// </summary>
        public class Factory : PlaceholderFactory<string, string, string, Lesson, ExerciseLaunchCommand>
        {
            //override for IDE navigation, makes factory calls goto reachable
            public override ExerciseLaunchCommand Create(string exerciseId, string buildingId, string poiId, Lesson lesson)
            {
                return base.Create(exerciseId, buildingId, poiId, lesson);
            }
        }
    }
}
