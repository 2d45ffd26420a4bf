using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using Syvovo.DebugMenu.Events;
using Syvovo.Events;
using RuntimeConsole;
using RSG;
using UnityEngine;
using Object = UnityEngine.Object;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Exercise.Controller;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;

/// <summary>
/// Ready-made runtime-console commands for the in-game debug terminal.
///
/// Example console input:
///     LaunchInteraction MG520
/// becomes a call to -> RuntimeConsoleCommands.LaunchInteraction("MG520")
/// </summary>
public static class RuntimeConsoleCommands
{
    /// <summary>
    /// Launches an interaction (non-bubble exercise) by its content id, e.g.
    /// "MG520", after unloading any interaction that is currently running.
    /// Use from the console: LaunchInteraction MG520
    /// </summary>
    [Command(null, "Launches an interaction by its content id (e.g. \"MG520\"). Requires the Exercise scene to be loaded.")]
    public static void LaunchInteraction(string interactionId)
    {
        // The factory lives in the Exercise scene's container, so a null here usually means that
        // scene is not loaded.
        var factory = ResolveLaunchFactory();
        if (factory == null)
        {
            LogError("LaunchInteraction: InteractionLaunchCommand.Factory is not available. Make sure the Exercise scene is loaded.");
            return;
        }

        // The command is created before the unload so that a missing id or bad arguments fail
        // before anything currently running is torn down.
        var command = factory.Create(interactionId, true, 0, false);
        // Launch only after every running interaction has unloaded, so the old and new interaction
        // never run at the same time.
        var promise = UnloadCurrentInteraction().Then(() =>
        {
            Log($"Launching interaction '{interactionId}'…");
            return command.Execute();
        });

        // Any rejection from an unload or from Execute ends up in this Catch; without it a failure
        // would be silent in the console.
        promise.Then(data => { Log($"Launched '{interactionId}' (type: {data.InteractionType})."); })
            .Catch(ex => { LogError($"Failed to launch '{interactionId}': {ex.Message}"); });
    }

    /// <summary>
    /// Unloads any interaction currently running so a new one can take its place.
    /// </summary>
    private static IPromise UnloadCurrentInteraction()
    {
        var launchers = ResolveLaunchers();
        // With no launchers there is nothing to unload, and the texture clear is skipped as well.
        if (launchers == null || launchers.Count == 0)
        {
            return Promise.Resolved();
        }

        // Chain each launcher's Unload so they run one after another.
        IPromise chain = Promise.Resolved();
        foreach (var launcher in launchers)
        {
            // Each Unload starts only after the previous one resolves; a rejection skips the rest
            // of the chain and the texture clear.
            chain = chain.Then(() => launcher.Unload());
        }

        // Free the textures once everything is unloaded.
        return chain.Then(() => ImageLoadUtils.ClearUnmanagedTextures());
    }

    /// <summary>
    /// Resolves the interaction launchers from the global container first, then
    /// falls back to each active SceneContext.
    /// </summary>
    private static List<IInteractionLauncher> ResolveLaunchers()
    {
        // The global container wins; scene contexts are only searched when it yields no launchers.
        if (ProjectContext.HasInstance)
        {
            var global = ProjectContext.Instance.Container.ResolveAll<IInteractionLauncher>();
            if (global != null && global.Count > 0)
            {
                return global;
            }
        }

        // The order of FindObjectsByType with SortMode.None is not defined, so when several scenes
        // bind launchers the first non-empty set is arbitrary.
        foreach (var sceneContext in Object.FindObjectsByType<SceneContext>(FindObjectsSortMode.None))
        {
            var perScene = sceneContext.Container.ResolveAll<IInteractionLauncher>();
            if (perScene != null && perScene.Count > 0)
            {
                return perScene;
            }
        }

        return null;
    }

    /// <summary>
    /// Lists the available exercises (bubbles) grouped by grade, building and
    /// lesson. Pass an optional building id (e.g. "01") to show only one building.
    /// Use from the console: ListExercises 01
    /// </summary>
    [Command(null, "Lists exercise (bubble) ids grouped by grade/building/lesson. Optionally pass a building id to filter.")]
    public static void ListExercises(string buildingFilter = null)
    {
        var gradeProvider = Resolve<IGradeDataProvider>();
        if (gradeProvider == null)
        {
            LogError("ListExercises: IGradeDataProvider is not available. Make sure the app is past startup.");
            return;
        }

        List<Grade> grades;
        try
        {
            // The Grades getter can throw before content is loaded, so it is wrapped rather than
            // null-checked.
            grades = gradeProvider.Grades;
        }
        catch (Exception ex)
        {
            // Reading the grades can fail until the content is loaded.
            LogError($"ListExercises: could not read grade data ({ex.Message}). Make sure content is loaded.");
            return;
        }

        if (grades == null || grades.Count == 0)
        {
            Log("ListExercises: no grades loaded.");
            return;
        }

        var output = new StringBuilder();
        var total = 0;

        foreach (var grade in grades)
        {
            if (grade?.Buildings == null) continue;
            foreach (var building in grade.Buildings)
            {
                if (building == null) continue;
                // An empty or null filter shows every building; the match ignores case.
                if (!string.IsNullOrEmpty(buildingFilter)
                    && !string.Equals(building.BuildingId, buildingFilter, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                output.AppendLine($"<b>Grade {grade.GradeId} · Building {building.BuildingId}</b>");
                if (building.Lessons == null) continue;
                foreach (var lesson in building.Lessons)
                {
                    if (lesson == null) continue;
                    output.AppendLine($"  <color=#9AA0A6>Lesson {lesson.LessonId}</color>");
                    if (lesson.Configuration == null) continue;
                    foreach (var button in lesson.Configuration)
                    {
                        if (button == null) continue;
                        // Completed wins over locked, so an exercise that is both shows as done.
                        var state = button.IsCompleted ? "<color=#7FE0A1>done</color>" : (button.IsLocked ? "<color=#9AA0A6>lock</color>" : "open");
                        output.AppendLine($"    [{state}] {button.ExerciseId}");
                        total++;
                    }
                }
            }
        }

        // Grades with no buildings, or a filter that matches nothing, reach this point with
        // nothing listed.
        if (total == 0)
        {
            Log(string.IsNullOrEmpty(buildingFilter)
                ? "ListExercises: no exercises found."
                : $"ListExercises: no exercises found for building '{buildingFilter}'.");
            return;
        }

        output.Append($"{total} exercise(s) listed. Launch with: LaunchExercise <id>");
        Log(output.ToString());
    }

    /// <summary>
    /// Launches a specific exercise (bubble) by its exercise id, e.g. "L110101".
    /// Works from anywhere once past startup.
    /// Use from the console: LaunchExercise L110101
    /// </summary>
    [Command(null, "Launches a specific exercise (bubble) by its exercise id. Loads the Exercise scene; works from anywhere past startup.")]
    public static void LaunchExercise(string exerciseId)
    {
        var factory = Resolve<ExerciseLaunchCommand.Factory>();
        if (factory == null)
        {
            LogError("LaunchExercise: ExerciseLaunchCommand.Factory is not available. Make sure the app is past startup.");
            return;
        }

        var gradeProvider = Resolve<IGradeDataProvider>();
        // Lesson and building id may be null when the id is unknown; the launch still goes ahead
        // with them.
        var lesson = gradeProvider?.LessonByExerciseId(exerciseId);
        var buildingId = lesson?.Building?.BuildingId;

        Log($"Launching exercise '{exerciseId}'…");

        // Fire-and-forget: the console call returns at once, and errors are reported inside
        // LaunchExerciseAsync.
        LaunchExerciseAsync(factory, exerciseId, buildingId, lesson).Forget();
    }

    private static async UniTaskVoid LaunchExerciseAsync(ExerciseLaunchCommand.Factory factory, string exerciseId, string buildingId, Lesson lesson)
    {
        try
        {
            var command = factory.Create(exerciseId, buildingId, null, lesson);
            await command.ExecuteAndWait(ExerciseMode.Default);
            Log($"Exercise '{exerciseId}' ended.");
        }
        catch (Exception ex)
        {
            LogError($"Failed to launch exercise '{exerciseId}': {ex.Message}");
        }
    }

    /// <summary>
    /// Completes the active exercise (bubble) as a pass, skipping it to the end,
    /// by dispatching a CompleteExerciseEvent. Requires an exercise to currently
    /// be running.
    /// Use from the console: CompleteExercise
    /// </summary>
    [Command(null, "Completes the active exercise as a pass, skipping to the end (mirrors the debug menu's complete-exercise cheat). Requires an exercise to be running.")]
    public static void CompleteExercise()
    {
        // Only checks that some exercise controller exists; the event itself is not tied to this
        // instance.
        var activeController = Object.FindAnyObjectByType<BaseExerciseController>();
        if (activeController == null)
        {
            LogError("CompleteExercise: no active exercise found. Start an exercise first.");
            return;
        }

        var eventDispatcher = Resolve<IEventDispatcher>();
        if (eventDispatcher == null)
        {
            LogError("CompleteExercise: IEventDispatcher is not available.");
            return;
        }

        // 0 is passed exactly as the debug menu cheat passes it.
        eventDispatcher.DispatchEvent(new CompleteExerciseEvent(0));
        Log("Completing the active exercise…");
    }

    /// <summary>
    /// Unlocks every building (category), lesson and exercise (game) for the
    /// current user: flips each exercise/lesson/building configuration plus
    /// UserService.Progress to unlocked, then persists it.
    /// Use from the console: UnlockAllGames
    /// </summary>
    [Command(null, "Unlocks every building, lesson and exercise for the current user (mirrors the UnlockAllGames feature flag) and persists it to the save file.")]
    public static void UnlockAllGames()
    {
        var userService = Resolve<IUserService>();
        if (userService == null)
        {
            LogError("UnlockAllGames: IUserService is not available. Make sure the app is past startup and a user is loaded.");
            return;
        }

        var buildingCount = 0;
        var lessonCount = 0;
        var exerciseCount = 0;

        // 1) Content/grade configuration: every lesson map entry and exercise button.
        var grade = userService.CurrentGradeConfig;
        // Only the current grade's configuration is unlocked here, while the progress loop below
        // walks every grade.
        if (grade != null)
        {
            foreach (var building in grade.Buildings)
            {
                building.IsLocked = false;
                // Clearing IsUnlockable keeps a building from still showing as waiting to be
                // unlocked after IsLocked is cleared.
                building.IsUnlockable = false;
                buildingCount++;
                foreach (var lesson in building.Lessons)
                {
                    lesson.IsLocked = false;
                    lessonCount++;
                    foreach (var button in lesson.Configuration)
                    {
                        button.IsLocked = false;
                        exerciseCount++;
                    }
                }
            }
        }

        // 2) Persisted progress data: every building/lesson/exercise entry.
        var progress = userService.Progress;
        if (progress != null)
        {
            foreach (var gradeProgress in progress.Grades.Values)
            {
                foreach (var buildingProgress in gradeProgress.Buildings.Values)
                {
                    buildingProgress.IsLocked = false;
                    buildingProgress.IsUnlockable = false;
                    foreach (var lessonProgress in buildingProgress.Lessons.Values)
                    {
                        lessonProgress.IsLocked = false;
                        foreach (var exerciseProgress in lessonProgress.Games.Values)
                        {
                            exerciseProgress.IsLocked = false;
                        }
                    }
                }
            }

            // Only progress is saved; the configuration changes above stay in memory.
            PersistProgress(userService, progress);
        }

        Log($"Unlocked all games: {buildingCount} building(s), {lessonCount} lesson(s), {exerciseCount} exercise(s). "
            + "Re-enter the lessons map to see the result.");
    }

    private static void PersistProgress(IUserService userService, UserProgressData progress)
    {
        var dataProvider = Resolve<IUserDataProvider>();
        var profile = userService.Profile;
        // Without a player guid there is no save slot, so the unlock lasts only for this session.
        if (dataProvider == null || profile == null || !profile.PlayerGuid.HasValue)
        {
            Log("Unlock applied in-memory, but could not persist (no data provider or no signed-in user).");
            return;
        }

        dataProvider.SaveUserProgress(profile.PlayerGuid.Value, progress);
    }

    /// <summary>
    /// Resolves a dependency from the global ProjectContext first (available from
    /// anywhere in the app), then from any active scene context (e.g. the Exercise
    /// scene). Mirrors ResolveLaunchers but for arbitrary services.
    /// </summary>
    private static T Resolve<T>() where T : class
    {
        if (ProjectContext.HasInstance)
        {
            // TryResolve returns null instead of throwing when nothing is bound, which the
            // fallbacks rely on.
            var global = ProjectContext.Instance.Container.TryResolve<T>();
            if (global != null)
            {
                return global;
            }
        }

        foreach (var sceneContext in Object.FindObjectsByType<SceneContext>(FindObjectsSortMode.None))
        {
            var perScene = sceneContext.Container.TryResolve<T>();
            if (perScene != null)
            {
                return perScene;
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves the interaction launch factory from whichever container has it,
    /// preferring the ProjectContext and falling back to the active scene contexts.
    /// </summary>
    private static InteractionLaunchCommand.Factory ResolveLaunchFactory()
    {
        return Resolve<InteractionLaunchCommand.Factory>();
    }

    /// <summary>
    /// Writes to the runtime console output (RuntimeConsole.Console.Instance.Log).
    /// Guarded so it's a safe no-op when no console instance exists.
    /// </summary>
    private static void Log(string message)
    {
        // The console may not exist, for example before it is created, so messages are dropped
        // instead of throwing.
        var instance = RuntimeConsole.Console.Instance;
        if (instance != null)
        {
            instance.Log(message);
        }
    }

    private static void LogError(string message)
    {
        var instance = RuntimeConsole.Console.Instance;
        if (instance != null)
        {
            instance.LogError(message);
        }
    }
}
