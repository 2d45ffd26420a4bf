/*
 * Drives the game's real start-up through GameHarness and reads the outcome from its text commands
 * ("scene", "click") and its printed UI tree. The profile tests start the harness once, store
 * profiles through Create and the resolved account services, then call Start again so start-up
 * finds those profiles. The other two tests overwrite a JSON file under the directory named by
 * GAME_RESOURCES_DIR before starting, and write the old text back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using _UkraineMath.Scripts.Registration.Model;
using _UkraineMath.Scripts.StudentRegistration.Model;
using _UkraineMath.Scripts.TeacherRegistration.Model;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Services;
using UnityEngine;
using Xunit;
using Zenject;

using static Game.Tests.GameHarness;

namespace Game.Tests
{
    /// <summary>
    /// The program's real start-up (Startup scene): where the stored profiles lead, the update
    /// prompt of a remote configuration that demands a newer app, and an unreachable server.
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void OneStoredProfileIsLoggedInAndOpensAccountEntry()
        {
            // Started before Create so the services that Create resolves belong to a running game;
            // the later Start runs start-up with the stored profile in place.
            var game = new GameHarness().Start();
            var id = Create(new StudentFormModel(), "Соломія");

            game.Start();
            Assert.Equal("scene: AccountEntry", game.Do("scene").Trim());
            Assert.Contains("Соломія", game.Tree());
            // The Guid returned by Create must be the logged-in profile's PlayerGuid, proving this
            // exact profile was chosen.
            Assert.Equal(id, Resolve<IUserService>().Profile.PlayerGuid.Value);
        }

        [Fact]
        public void TwoStoredProfilesOpenTheAccountListWithTeachersFirst()
        {
            var game = new GameHarness().Start();
            Create(new StudentFormModel(), "Василько");
            Create(new TeacherFormModel(), "Олена Петрівна");

            game.Start();
            Assert.Equal("scene: Accounts", game.Do("scene").Trim());
            // Group 1 keeps the path up to the container's direct child (for a tree line ending
            // "accountCardContainer/Card/button" it yields ".../accountCardContainer/Card"), and
            // Distinct collapses repeated matches of one card.
            var cards = Regex.Matches(game.Tree(), @"(\S*accountCardContainer/[^/\s]+)/button").Select(m => m.Groups[1].Value).Distinct().ToList();
            Assert.Equal(2, cards.Count);
            var tree = game.Tree();
            // The teacher's name must appear earlier in the tree text than the student's; the tree
            // is passed as the failure message.
            Assert.True(tree.IndexOf("Олена Петрівна") < tree.IndexOf("Василько"), tree);

            // Regex.Escape lets card paths containing characters such as parentheses match
            // literally; the card chosen is the one with a descendant line followed by the quoted
            // student name.
            var student = cards.Single(c => Regex.IsMatch(tree, Regex.Escape(c) + @"/\S*\s+""Василько"""));
            game.Do($"click {student}/button");
            Assert.Equal("scene: AccountEntry", game.Do("scene").Trim());
            Assert.Contains("Василько", game.Tree());
        }

        [Fact]
        public void ARemoteConfigDemandingANewerAppStopsAtTheUpdatePrompt()
        {
            var game = new GameHarness();
            var file = Path.Combine(Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR"), "AppVersion.json");
            string original = null;
            try
            {
                original = File.ReadAllText(file);
                // Writes a low local version, 0.9.0 build 1, so that the configuration this test
                // expects asks for a newer app.
                File.WriteAllText(file, "{ \"version\": \"0.9.0\", \"buildNumber\": \"1\" }");
                game.Start();

                Assert.Equal("scene: Startup", game.Do("scene").Trim());
                Assert.Contains("updatePanel", game.Tree());
                Assert.Contains("Оновити", game.Tree());
                Assert.Contains("Потрібно оновити застосунок", game.Tree());
                // The prompt's button opens the configuration's store address.
                game.Do("click StartupView/startUpdateButton");
                // The click is observed only through the recorded log lines, which must include
                // OpenURL with the backend's store address.
                Assert.Contains($"OpenURL {BackendFixture.Url}/store", UnityEngine.Debug.Lines.Select(l => l.message));
                // Start-up returned before the programmes were set up.
                Assert.Empty(Resolve<ProgrammeLibrary>().Programmes);
            }
            finally
            {
                // Restores only if the read succeeded, so a failed read never writes null over the
                // file.
                if (original != null) File.WriteAllText(file, original);
            }
        }

        [Fact]
        public void AnUnreachableServerEndsStartupQuietly()
        {
            var game = new GameHarness();
            var file = Path.Combine(Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR"), "RemoteConfiguration", "RemoteConfigurationSettings.json");
            string original = null;
            var logs = new List<string>();
            Action<string, string, LogType> onLog = (text, stack, type) => logs.Add($"{type}: {text}");
            try
            {
                original = File.ReadAllText(file);
                // Doubled braces are literal braces in the interpolated string; the URL points at
                // a loopback port that ClosedPort has just released.
                File.WriteAllText(file, $"{{ \"remoteConfigUrl\": \"http://127.0.0.1:{ClosedPort()}/content/app-config.json\" }}");
                // Attached before Start so start-up's logs are captured; it is removed in finally
                // so later tests do not keep adding to this list.
                Application.logMessageReceived += onLog;
                game.Start();

                Assert.Equal("scene: Startup", game.Do("scene").Trim());
                Assert.DoesNotContain("updatePanel", game.Tree());
                // No remote configuration was set and no error was raised (the generic-error path rethrows and logs).
                Assert.Null(Resolve<RemoteConfigurationProvider>().GetRemoteConfig());
                // Entries are formatted "{type}: {text}", so StartsWith matches the LogType names
                // Exception and Error.
                Assert.DoesNotContain(logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                if (original != null) File.WriteAllText(file, original);
            }
        }

        /// <summary>Makes a profile through the game's own account services, as registration does.</summary>
        private static Guid Create(RegistrationFormModel model, string name)
        {
            model.Name = name;
            // The GUID in "N" format (32 hex digits) gives each created profile its own address.
            model.Email = $"start-{Guid.NewGuid():N}@example.com";
            model.Password = "secret1";
            // Teachers get age 35, students 8; every other field is the same for both.
            model.Age = model is TeacherFormModel ? 35 : 8;
            model.Gender = "gender-girl";
            model.AvatarId = "avatar-1";
            model.Enrollments = new List<ProgrammeEnrollment> { new ProgrammeEnrollment { ProgrammeId = "ua-uk-math", StartingGrade = 1 } };
            // The cast throws if the registered IUserManagementService is not a
            // UserManagementService.
            var management = (UserManagementService)Resolve<IUserManagementService>();
            // Any model that is not a StudentFormModel is cast to TeacherFormModel, so other
            // RegistrationFormModel types throw here.
            return Run(() => model is StudentFormModel student
                ? management.CreateLocalUserFromStudentModel(student)
                : management.CreateLocalUserFromTeacherModel((TeacherFormModel)model));
        }

        private static int ClosedPort()
        {
            // Port 0 makes the system pick a free loopback port; after Stop nothing in this
            // process listens on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
