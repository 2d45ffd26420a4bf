using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.App;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// Starts the program as the player does, on a fresh data folder and against the server stand-in,
    /// and runs the player's commands.
    /// </summary>
    public sealed class GameHarness
    {
        private readonly StringWriter output = new StringWriter();

        public EnginePlayer Player { get; }
        public string DataDir { get; }

        public GameHarness()
        {
            BackendFixture.EnsureStarted();
            // The previous game stops on its own device before this one's data folder is chosen.
            EngineLoop.AttachToCurrentThread();
            EngineLoop.Reset();
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            SceneCatalogue.Register();
            Player = new EnginePlayer(output);
        }

        public GameHarness Start(string scene = SceneCatalogue.FirstScene)
        {
            Player.Start(scene);
            return this;
        }

        /// <summary>A service of the game's project context.</summary>
        public static T Resolve<T>() => ProjectContext.Instance.Container.Resolve<T>();

        /// <summary>Runs the game's async call on the player's main thread until it ends (30 s at most).</summary>
        public static T Run<T>(Func<UniTask<T>> call)
        {
            async Task<T> Await() => await call();
            var task = Await();
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!task.IsCompleted && DateTime.UtcNow < deadline) EngineLoop.RunFrame();
            return task.GetAwaiter().GetResult();
        }

        public static void Run(Func<UniTask> call) => Run(async () => { await call(); return true; });

        /// <summary>Runs one player command and returns what it printed.</summary>
        public string Do(string command)
        {
            var before = output.GetStringBuilder().Length;
            Player.Execute(command);
            return output.ToString().Substring(before);
        }

        public string Tree() => Do("tree");

        /// <summary>Answers the caregiver lock's question (a product of two numbers) with the right toggle.</summary>
        public void PassCaregiverLock(bool required = true)
        {
            var tree = Tree();
            var question = Regex.Match(tree, @"Скільки буде (\d+) × (\d+)");
            if (!required && !question.Success) return;
            Assert.True(question.Success, "the caregiver lock is not shown:\n" + tree);
            var answer = int.Parse(question.Groups[1].Value) * int.Parse(question.Groups[2].Value);
            Do("toggle " + Regex.Match(tree, $@"(\S*CaregiverLockView/_answer\d)/Label\s+""{answer}""").Groups[1].Value);
            Do("wait 1");
        }

        /// <summary>Registers a new pupil from ChooseContext through every step (agreeing unless told not to; name Оленка, password secret1, age 8, avatar-2) and closes the programme step's modal.</summary>
        public void RegisterStudent(string email, bool agree = true)
        {
            Do("click _registerWidgetView/RegisterStudentBtn");
            PassCaregiverLock();
            Do(agree ? "click _stepAgreementView/Agree" : "click _stepAgreementView/Decline");
            Do("type _stepName/_nameInput Оленка");
            Do("click _stepName/Next");
            Do("click _stepDoYouNeedPassword/Agree");
            Do("type _stepPassword/_password secret1");
            Do("type _stepPassword/_confirmPassword secret1");
            Do("click _stepPassword/Next");
            Do("click _stepEmail/Agree");
            Do($"type _stepEmail/_email {email}");
            Do("click _stepEmail/Confirm");
            Do("type _stepAge/_ageInput 8");
            Do("click _stepAge/Next");
            Do("click _stepGender/Female");
            var place = Regex.Match(Tree(), @"_stepWherePlay/_wherePlayGroup/(\w+)").Groups[1].Value;
            Do($"toggle _stepWherePlay/_wherePlayGroup/{place}");
            Do("click _stepWherePlay/Next");
            Do("click _stepAvatarSelection/_avatarContainer/_content/avatar-2/_button");
            Do("click _stepAvatarSelection/Next");
            // The step's own gate, unless the registration tutorial (playing on a new device) skipped it.
            PassCaregiverLock(required: false);
            Do("click _stepSelectStudyProgramm/NextBtn");
            Do("click " + Regex.Match(Tree(), @"(\S*_modalViewManager/[^/\s]+/_button)").Groups[1].Value);
        }

        /// <summary>Logs in from ChooseContext with the server account's email (password secret1), accepting the download, and plays to the Programme screen.</summary>
        public void LogInToProgrammeScreen(string email)
        {
            Do("click _registerWidgetView/LoginBtn");
            Do($"type _formView/_emailInput {email}");
            Do("type _formView/_passwordInput secret1");
            Do("click _formView/NextBtn");
            AcceptDownload();
            Do("wait 2");
            Assert.Equal("scene: AccountEntry", Do("scene").Trim());
            Do("click _accountActionButtons/_playButton");
            WaitForScene("Programme");
        }

        /// <summary>Lets time pass until the scene is open (20 s at most).</summary>
        public void WaitForScene(string scene)
        {
            for (var i = 0; i < 20 && Do("scene").Trim() != "scene: " + scene; i++) Do("wait 1");
            Assert.Equal("scene: " + scene, Do("scene").Trim());
        }

        /// <summary>Confirms and starts the grade download that the game asks for, when its panel is open.</summary>
        public void AcceptDownload()
        {
            if (!Tree().Contains("DownloadableContentView/confirmButton  [button]")) return;
            Do("click DownloadableContentView/confirmButton");
            Do("click DownloadableContentView/startDownloadButton");
        }
    }
}
