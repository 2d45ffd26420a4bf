using System;
using System.IO;
using System.Linq;
using MelvoRio.CantWaitToLearn.User.Services;
using Newtonsoft.Json.Linq;
using SRDebugger.Internal;
using SRF.Service;
using Xunit;

namespace Game.Tests
{
    public class DebugTests
    {
        // SROptions registers its container from its start-up hook, which the player runs before the first scene.
        [Fact]
        public void OptionsContainerIsRegisteredAtStart()
        {
            new GameHarness().Start();
            Assert.NotNull(SROptions.Current);
            Assert.Contains(SROptions.Current, SRServiceManager.GetService<InternalOptionsRegistry>().OptionContainers);
        }

        // The console's commands typed at the player by a pupil of the sample programme, on its lesson map.
        [Fact]
        public void ConsoleListsUnlocksAndLaunchesTheProgrammesExercises()
        {
            var game = ProgrammeTests.InGameworld();
            game.Do("click HUDView/mapButton");
            game.WaitForScene("GamesPerBuilding");

            Assert.Equal("ok", game.Do("ListExercises").Trim());
            var list = RuntimeConsole.Console.Instance.Lines.Last().message;
            Assert.Contains("[open] math-exercise-count", list);
            Assert.Contains("[open] math-exercise-letter", list);
            Assert.Contains("lock</color>] math-exercise-compare", list);
            Assert.Contains("15 exercise(s) listed", list);
            Assert.True(CompareIsLockedInTheSave(game));

            Assert.Equal("ok", game.Do("UnlockAllGames").Trim());
            game.Do("wait 1");
            Assert.StartsWith("Unlocked all games: 1 building(s), 2 lesson(s), 3 exercise(s)", RuntimeConsole.Console.Instance.Lines.Last().message);
            Assert.False(CompareIsLockedInTheSave(game));
            game.Do("ListExercises");
            Assert.Contains("[open] math-exercise-compare", RuntimeConsole.Console.Instance.Lines.Last().message);

            game.Do("LaunchExercise math-exercise-compare");
            game.WaitForScene("Exercise");
            Assert.Contains("Launching exercise 'math-exercise-compare'", string.Join("\n", UnityEngine.Debug.Lines.Select(l => l.message)));

            // An id with no launcher leaves the running interaction in place and says why.
            game.Do("LaunchInteraction no-such-id");
            Assert.Contains("No launcher for interaction 'no-such-id'", RuntimeConsole.Console.Instance.Lines.Last().message);
            Assert.Contains("SampleInteractionView/questionPanelView/questionText  \"5 > 3?\"", game.Tree());
        }

        /// <summary>The second lesson's exercise lock as saved in the pupil's progress on this device.</summary>
        private static bool CompareIsLockedInTheSave(GameHarness game)
        {
            var prefs = JObject.Parse(File.ReadAllText(Path.Combine(game.DataDir, "playerprefs.json")));
            var user = GameHarness.Resolve<IUserService>().Profile.PlayerGuid.Value.ToString();
            var progress = JObject.Parse((string)prefs["PlayerProgress_math"])[user];
            return (bool)progress["Grades"]["grade-1"]["Buildings"]["math-grade-1-building-1"]["Lessons"]["g1-b1-l2"]["Games"]["math-exercise-compare"]["IsLocked"];
        }
    }
}
