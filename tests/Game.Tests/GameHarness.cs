using System;
using System.IO;
using System.Text.RegularExpressions;
using MelvoRio.CantWaitToLearn.App;
using UnityEngine;
using Xunit;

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
