/*
 * Account scene tests that start the game as a fresh device through GameHarness and drive it with
 * text commands (click, type, select, wait, scene). Each test checks the outcome in up to three
 * places: the scene name and UI tree text, the saved playerprefs.json in the harness data
 * directory, and the server reached through BackendFixture and the static HttpClient. Accounts
 * that another device would have made are created straight on the server by ServerAccount. Every
 * email carries a Uid suffix so tests never meet each other's accounts. Password restore
 * subscribes to BackendServer.MailSent to capture the mailed token.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The account scenes (choose context, registration, login, restore password, account entry,
    /// profile, teacher search) driven through the player's commands against the server stand-in.
    /// </summary>
    public class AccountsTests
    {
        /// <summary>
        /// One shared client for direct GETs against BackendFixture.Url, used to check server state
        /// that the game does not show.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// Shared generator for the five-character teacher codes; '1' + Next(6) only ever yields
        /// the digits 1 to 6.
        /// </summary>
        private static readonly Random Random = new Random();

        [Fact]
        public void WithNoProfilesChooseContextOpensRegistrationAndLogin()
        {
            // A new Boot for each button, because each click leaves ChooseContext and the next
            // check needs a device that has never chosen.
            var game = Boot();
            game.Do("click _registerWidgetView/RegisterStudentBtn");
            Assert.Equal("scene: StudentRegistration", game.Do("scene").Trim());

            game = Boot();
            game.Do("click _registerWidgetView/RegisterTeacherBtn");
            Assert.Equal("scene: TeacherRegistration", game.Do("scene").Trim());

            game = Boot();
            game.Do("click _registerWidgetView/LoginBtn");
            Assert.Equal("scene: Login", game.Do("scene").Trim());
        }

        [Fact]
        public void StudentRegistersThroughEveryStepAndLandsInProgramme()
        {
            // The Uid suffix keeps the address unused on the server, so registration cannot fail
            // as a duplicate on reruns.
            var email = $"student-{Uid()}@example.com";
            var game = Boot();
            game.RegisterStudent(email);
            // The wait lets the registration's remaining asynchronous steps finish before the
            // scene is read.
            game.Do("wait 2");

            Assert.Equal("scene: Programme", game.Do("scene").Trim());
            Assert.Contains("Оленка", File.ReadAllText(Path.Combine(game.DataDir, "playerprefs.json")));
            // A direct server login with secret1 succeeds only if RegisterStudent really created
            // the account with that password.
            Assert.True(BackendFixture.Post("api/Auth/Login", new { email, password = "secret1" }).IsSuccessStatusCode);
        }

        [Fact]
        public void RegistrationTutorialPlaysOnlyOnTheFirstStudentRegistrationOnADevice()
        {
            var game = Boot();
            game.Do("click _registerWidgetView/RegisterStudentBtn");
            // On a device that has not yet seen the tutorial, the first registration shows its
            // escort container.
            Assert.Contains("_tutorial/EscortContainer/", game.Tree());
            game.Do("click CaregiverLockView/_backButton");
            game.Do("wait 1");
            Assert.Equal("scene: ChooseContext", game.Do("scene").Trim());
            // PlayerPrefs is read in this process, so the flag the game set while leaving through
            // the caregiver lock's back button is visible here.
            Assert.NotEqual(0, UnityEngine.PlayerPrefs.GetInt("TutorialStudentRegistration"));

            game.Do("click _registerWidgetView/RegisterStudentBtn");
            var tree = game.Tree();
            Assert.Contains("_stepAgreementView/Agree", tree);
            // The second visit goes straight to the agreement step with no tutorial, because the
            // stored flag is now nonzero.
            Assert.DoesNotContain("_tutorial/EscortContainer/", tree);
        }

        [Fact]
        public void GoogleSignInOfANewUserPrefillsTheRegistration()
        {
            try
            {
                var game = Boot();
                Cdm.Authentication.GoogleSignInStandIn.NextEmail = $"google-{Uid()}@example.com";
                Cdm.Authentication.GoogleSignInStandIn.NextName = "Богдан";
                game.Do("click _registerWidgetView/SignInWithGoogleButton");
                game.Do("wait 1");
                Assert.Equal("scene: StudentRegistration", game.Do("scene").Trim());
                game.PassCaregiverLock();
                game.Do("click _stepAgreementView/Agree");
                // Reaching the password question right after the agreement shows that the Google
                // name and email were taken into the registration.
                Assert.Contains("_stepDoYouNeedPassword/Agree", game.Tree());
            }
            finally
            {
                // Reset runs in finally so the queued email and name never leak into another test,
                // even when an assertion fails.
                Cdm.Authentication.GoogleSignInStandIn.Reset();
            }
        }

        [Fact]
        public void ValidationMessagesKeepTheStep()
        {
            var game = Registration("RegisterStudentBtn");
            game.PassCaregiverLock();
            game.Do("click _stepAgreementView/Agree");
            // A one-letter name is entered to trip the length check.
            game.Do("type _stepName/_nameInput A");
            game.Do("click _stepName/Next");
            var tree = game.Tree();
            Assert.Contains("Недопустима довжина", tree);
            Assert.Contains("_stepName/_nameInput", tree);
            // The name input is still present and the next step is not, so the graph did not
            // advance.
            Assert.DoesNotContain("_stepDoYouNeedPassword/Agree", tree);
        }

        [Fact]
        public void TeacherRegistersThroughTheTeacherGraph()
        {
            var email = $"teacher-{Uid()}@example.com";
            var game = TeacherUpToTheEmailStep();
            game.Do("click _stepEmail/Agree");
            game.Do($"type _stepEmail/_email {email}");
            game.Do("click _stepEmail/Confirm");
            game.Do("click _stepAvatarSelection/_avatarContainer/_content/avatar-3/_button");
            game.Do("click _stepAvatarSelection/Next");
            // The age field takes digits only: "3.5" reads 35.
            game.Do("type _stepAge/_ageInput 3.5");
            game.Do("click _stepAge/Next");
            game.Do("click _stepGender/Female");
            game.Do("click _stepSelectStudyProgramm/NextBtn");
            // The last teacher step opens a modal that has to be dismissed before the game moves
            // on.
            CloseModal(game);
            game.Do("wait 2");

            Assert.Equal("scene: Programme", game.Do("scene").Trim());
            Assert.Contains("Марія Іванівна", File.ReadAllText(Path.Combine(game.DataDir, "playerprefs.json")));
        }

        [Fact]
        public void TeacherDecliningTheEmailGoesOnToTheAvatar()
        {
            var game = TeacherUpToTheEmailStep();
            // Declining skips entering an email: the avatar step appears next, and the age step
            // has not been reached.
            game.Do("click _stepEmail/Decline");
            var tree = game.Tree();
            Assert.Contains("_stepAvatarSelection/Next", tree);
            Assert.DoesNotContain("_stepAge/_ageInput", tree);
        }

        /// <summary>Opens the teacher registration and fills it up to the email step (name Марія Іванівна, password secret1).</summary>
        private static GameHarness TeacherUpToTheEmailStep()
        {
            var game = Registration("RegisterTeacherBtn");
            game.PassCaregiverLock();
            game.Do("click _stepAgreementView/Agree");
            game.Do("type _stepName/_nameInput Марія Іванівна");
            game.Do("click _stepName/Next");
            game.Do("type _stepPassword/_password secret1");
            game.Do("type _stepPassword/_confirmPassword secret1");
            game.Do("click _stepPassword/Next");
            return game;
        }

        [Fact]
        public void LoginOnANewDevicePullsTheProfileAndOpensAccountEntry()
        {
            var email = $"login-{Uid()}@example.com";
            // The account exists only on the server, so the login has to download the profile. Its
            // age of 9 comes from ServerAccount.
            ServerAccount(email, "secret1", "Student", "Тарас");
            var game = Login(email, "secret1");

            Assert.Equal("scene: AccountEntry", game.Do("scene").Trim());
            Assert.Contains("Тарас", game.Tree());
            Assert.Contains("\"Вік: 9\"", game.Tree());
            Assert.Contains(email, File.ReadAllText(Path.Combine(game.DataDir, "playerprefs.json")));
        }

        [Fact]
        public void WrongPasswordShowsTheServersError()
        {
            var email = $"wrong-{Uid()}@example.com";
            ServerAccount(email, "secret1", "Student", "Петро");
            // A wrong password keeps the Login scene and shows the server's error message.
            var game = Login(email, "secret2");

            Assert.Equal("scene: Login", game.Do("scene").Trim());
            Assert.Contains("Неправильний пароль", game.Tree());
        }

        [Fact]
        public void ATeacherPickedFromTheAccountListReentersThePassword()
        {
            var email = $"check-{Uid()}@example.com";
            ServerAccount(email, "secret1", "Teacher", "Зоя");
            var game = Login(email, "secret1");
            // Switching accounts opens the saved account list, where the teacher's role label is
            // shown.
            game.Do("click _accountWidget/_switchAccountButton");
            Assert.Equal("scene: Accounts", game.Do("scene").Trim());
            Assert.Contains("\"Вчитель\"", game.Tree());
            // Takes the path of the first account card button that appears in the tree.
            var card = Regex.Match(game.Tree(), @"(\S*accountCardContainer/[^/\s]+/button)").Groups[1].Value;
            game.Do($"click {card}");
            Assert.Equal("scene: AccountEntry", game.Do("scene").Trim());
            Assert.Contains("_checkPasswordView/_password", game.Tree());

            game.Do("type _checkPasswordView/_password secret2");
            game.Do("click _checkPasswordView/_confirmButton");
            // After a wrong password the check view stays.
            Assert.Contains("_checkPasswordView/_password", game.Tree());
            game.Do("type _checkPasswordView/_password secret1");
            game.Do("click _checkPasswordView/_confirmButton");
            // After the right password the check view is gone.
            Assert.DoesNotContain("_checkPasswordView/_password", game.Tree());
        }

        /// <summary>
        /// Opens the restore flow from the login screen on a new device; beforeEmail runs on the e-mail
        /// step, then the address and the token mailed to it are entered, leaving the new-password step.
        /// </summary>
        private static (GameHarness Game, string Token) RestoreUpToNewPassword(string email, Action<GameHarness> beforeEmail = null)
        {
            string token = null;
            // The token is the last space-separated word of the mail sent to this address. Mail to
            // other addresses is ignored.
            Action<string, string> onMail = (to, text) => { if (to == email) token = text.Split(' ').Last(); };
            Backend.BackendServer.MailSent += onMail;
            try
            {
                var game = Boot();
                game.Do("click _registerWidgetView/LoginBtn");
                game.Do("click _formView/ResetPwdBtn");
                beforeEmail?.Invoke(game);
                game.Do($"type _StepEnterEmail/_emailInput {email}");
                game.Do("click _StepEnterEmail/_nextButton");
                // The token must already be set when the click returns, so the mail has to be
                // raised during that command.
                Assert.NotNull(token);
                game.Do($"type _StepEnterToken/_tokenInput {token}");
                game.Do("click _StepEnterToken/_nextButton");
                return (game, token);
            }
            finally
            {
                // The handler is detached in finally so later mails never write into this closure.
                Backend.BackendServer.MailSent -= onMail;
            }
        }

        [Fact]
        public void RestorePasswordSetsANewPassword()
        {
            var email = $"restore-{Uid()}@example.com";
            ServerAccount(email, "secret1", "Student", "Ганна");
            // Before the real address, an unknown one is tried. It must give the not-found message
            // and leave the flow on the e-mail step.
            var (game, _) = RestoreUpToNewPassword(email, beforeEmail: g =>
            {
                Assert.Equal("scene: RestorePassword", g.Do("scene").Trim());
                g.Do($"type _StepEnterEmail/_emailInput nobody-{Uid()}@example.com");
                g.Do("click _StepEnterEmail/_nextButton");
                Assert.Contains("Користувача з таким Email не знайдено", g.Tree());
            });
            game.Do("type _StepEnterNewPassword/_passwordInput secret9");
            game.Do("type _StepEnterNewPassword/_passwordRepeatInput secret9");
            game.Do("click _StepEnterNewPassword/_nextButton");
            game.Do("wait 1");

            Assert.Equal("scene: Login", game.Do("scene").Trim());
            // The server now accepts secret9. The UI login that follows checks that the game
            // itself works with the new password too.
            Assert.True(BackendFixture.Post("api/Auth/Login", new { email, password = "secret9" }).IsSuccessStatusCode);
            game.Do($"type _formView/_emailInput {email}");
            game.Do("type _formView/_passwordInput secret9");
            game.Do("click _formView/NextBtn");
            game.AcceptDownload();
            game.Do("wait 2");
            Assert.Equal("scene: AccountEntry", game.Do("scene").Trim());
        }

        [Fact]
        public void RestorePasswordStaysOnTheLastStepWhenTheServerRefusesTheReset()
        {
            var email = $"refused-{Uid()}@example.com";
            ServerAccount(email, "secret1", "Student", "Ганна");
            // The token is returned so that the test can spend it directly on the server before
            // the game sends it.
            var (game, token) = RestoreUpToNewPassword(email);
            // The token is used up elsewhere before this step sends it.
            Assert.True(BackendFixture.Post("api/PasswordReset/reset", new { token, password = "secret5" }).IsSuccessStatusCode);
            game.Do("type _StepEnterNewPassword/_passwordInput secret9");
            game.Do("type _StepEnterNewPassword/_passwordRepeatInput secret9");
            game.Do("click _StepEnterNewPassword/_nextButton");
            game.Do("wait 1");

            // A refused reset leaves the game in RestorePassword with its error text, not on the
            // Login scene.
            Assert.Equal("scene: RestorePassword", game.Do("scene").Trim());
            Assert.Contains("Не вдалося змінити пароль", game.Tree());
        }

        [Fact]
        public void UserProfileShowsTheDataAndItsSettingsMenuWorks()
        {
            var email = $"profile-{Uid()}@example.com";
            ServerAccount(email, "secret1", "Student", "Остап");
            var game = Login(email, "secret1");
            game.Do("click _accountWidget/_showProfileButton");
            Assert.Equal("scene: UserProfile", game.Do("scene").Trim());
            var tree = game.Tree();
            Assert.Contains("Остап", tree);
            Assert.Contains(email, tree);
            // The tree prints a node name, two spaces, then its quoted text. Age 9 and grade 1
            // come from ServerAccount and Enrollments.
            Assert.Contains("_age  \"Вік: 9\"", tree);
            Assert.Contains("_grade  \"Клас: 1\"", tree);

            // Dropdown option 3 is the entry that opens password restore.
            game.Do("select _view/_profileSettingsDropdown 3");
            Assert.Equal("scene: RestorePassword", game.Do("scene").Trim());
        }

        [Fact]
        public void DeletingTheAccountFromTheProfileAsksThenRemovesItHereAndOnTheServer()
        {
            var email = $"delete-{Uid()}@example.com";
            var id = ServerAccount(email, "secret1", "Student", "Олесь");
            var game = Login(email, "secret1");
            game.Do("click _accountWidget/_showProfileButton");
            // Dropdown option 2 asks for deletion, which first shows a yes/no confirmation.
            game.Do("select _view/_profileSettingsDropdown 2");
            Assert.Contains("_deleteConfirmation/_yesButton", game.Tree());
            game.Do("click _view/_deleteConfirmation/_yesButton");
            game.Do("wait 1");

            Assert.Equal("scene: Accounts", game.Do("scene").Trim());
            Assert.DoesNotContain(email, File.ReadAllText(Path.Combine(game.DataDir, "playerprefs.json")));
            // The user endpoint answering NotFound shows the account was deleted on the server as
            // well as in the local prefs.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, Http.GetAsync($"{BackendFixture.Url}/api/User/{id}").GetAwaiter().GetResult().StatusCode);
        }

        [Fact]
        public void ChangingTheGradeInTheProfileUpdatesEnrolmentAndProgress()
        {
            var email = $"grade-{Uid()}@example.com";
            var id = ServerAccount(email, "secret1", "Student", "Устим");
            var game = Login(email, "secret1");
            game.Do("click _accountWidget/_showProfileButton");
            game.Do("click _programmesPanelContainer/_programmePanelPrefab(Clone)/_changeGradeButton");
            // Starting from grade 1, option 2 of the dropdown gives grade 3, as the label and both
            // stores check below.
            game.Do("select _downloadContentPanel/_gradeDropdown 2");
            game.Do("click _downloadContentPanel/_proceedButton");
            game.Do("wait 1");

            Assert.Contains("_gradeNumberLabel  \"3 клас\"", game.Tree());
            var prefs = File.ReadAllText(Path.Combine(game.DataDir, "playerprefs.json"));
            // The prefs file stores nested JSON strings, so the inner quotes appear
            // backslash-escaped in the raw text.
            Assert.Contains("\\\"PlayerGrade\\\":{\\\"Value\\\":3", prefs);
            var profile = Http.GetStringAsync($"{BackendFixture.Url}/api/Profile/{id}").GetAwaiter().GetResult();
            Assert.Contains("\\\"StartingGrade\\\":3", profile);
        }

        [Fact]
        public void TeacherSearchWithAnUnknownCodeFindsNobody()
        {
            var studentEmail = $"s-{Uid()}@example.com";
            ServerAccount(studentEmail, "secret1", "Student", "Учениця");
            string code;
            // Draws codes until the server's lookup for that code returns no entry containing
            // "uuid", so the search is sure to find nobody.
            do code = new string(Enumerable.Range(0, 5).Select(_ => (char)('1' + Random.Next(6))).ToArray());
            while (Http.GetStringAsync($"{BackendFixture.Url}/api/User/all-by-code?code={code}").GetAwaiter().GetResult().Contains("uuid"));
            var game = Login(studentEmail, "secret1");
            game.Do("click _accountActionButtons/_findTeacherButton");
            foreach (var digit in code)
                game.Do($"click _symbolsPanelView/Symbol{digit}/_button");
            game.Do("wait 1");

            var tree = game.Tree();
            Assert.Equal("scene: TeacherSearch", game.Do("scene").Trim());
            // With no teacher card there is no confirm button, while the keypad (checked through
            // Symbol1) is still on screen.
            Assert.DoesNotContain("_confirmButton", tree);
            Assert.Contains("_symbolsPanelView/Symbol1/_button", tree);
        }

        [Fact]
        public void TeacherSearchByCodeSendsAnInviteToTheTeacher()
        {
            var code = new string(Enumerable.Range(0, 5).Select(_ => (char)('1' + Random.Next(6))).ToArray());
            // The teacher gets the random code, which the student then types digit by digit on the
            // keypad.
            var teacher = ServerAccount($"t-{Uid()}@example.com", "secret1", "Teacher", "Вчителька", code);
            var studentEmail = $"s-{Uid()}@example.com";
            var student = ServerAccount(studentEmail, "secret1", "Student", "Учень");
            var game = Login(studentEmail, "secret1");
            game.Do("click _accountActionButtons/_findTeacherButton");
            Assert.Equal("scene: TeacherSearch", game.Do("scene").Trim());
            foreach (var digit in code)
                game.Do($"click _symbolsPanelView/Symbol{digit}/_button");
            game.Do("wait 1");
            // Takes the confirm button of the first result card in the tree.
            var confirm = Regex.Match(game.Tree(), @"(\S*_cardContainer/\S+/_confirmButton)").Groups[1].Value;
            game.Do($"click {confirm}");
            game.Do("wait 1");

            Assert.Equal("scene: AccountEntry", game.Do("scene").Trim());
            var data = Http.GetStringAsync($"{BackendFixture.Url}/api/teacher-tool/TeacherData/{teacher}").GetAwaiter().GetResult();
            // The invite shows up as the student's uuid inside the teacher's data on the server.
            Assert.Contains(student, data);
        }

        // ---- helpers ----

        /// <summary>Starts the game on a device with no profiles: Startup leads to ChooseContext.</summary>
        private static GameHarness Boot()
        {
            // Each test gets its own new harness, and so its own device data; it must open on
            // ChooseContext because no profile exists.
            var game = new GameHarness().Start();
            Assert.Equal("scene: ChooseContext", game.Do("scene").Trim());
            return game;
        }

        private static GameHarness Registration(string button)
        {
            var game = Boot();
            game.Do($"click _registerWidgetView/{button}");
            return game;
        }

        /// <summary>
        /// One programme starting at grade 1, sent as a JSON string inside the profile body. It is
        /// the source of the "Клас: 1" and grade-change expectations.
        /// </summary>
        private const string Enrollments = "[{\"ProgrammeId\":\"ua-uk-math\",\"StartingGrade\":1}]";

        /// <summary>
        /// The first eight hex digits of a new GUID, enough to keep test emails apart.
        /// </summary>
        private static string Uid() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A user and profile made on the server only, as another device would have made them.</summary>
        private static string ServerAccount(string email, string password, string role, string name, string code = "66666")
        {
            // The uuid is chosen here, so the same value ties the user to its profile and can be
            // returned for later server lookups.
            var uuid = Guid.NewGuid().ToString();
            Assert.True(BackendFixture.Post("api/User/", new { uuid, email, password, role, username = name, code }).IsSuccessStatusCode);
            // The profile is posted after the user and shares its uuid. Each post must succeed, or
            // the test fails at once.
            Assert.True(BackendFixture.Post("api/Profile/", new { uuid, agreement = "true", name, age = 9, gender = "Male", avatarId = "avatar-1", enrollments = Enrollments }).IsSuccessStatusCode);
            return uuid;
        }

        /// <summary>Logs in through the Login scene on a fresh device.</summary>
        private static GameHarness Login(string email, string password)
        {
            var game = Boot();
            game.Do("click _registerWidgetView/LoginBtn");
            game.Do($"type _formView/_emailInput {email}");
            game.Do($"type _formView/_passwordInput {password}");
            game.Do("click _formView/NextBtn");
            // The login is followed by a download prompt for the account's content, and the wait
            // lets the download and scene change finish.
            game.AcceptDownload();
            game.Do("wait 2");
            return game;
        }

        /// <summary>Closes the "game is ready" modal of the last step.</summary>
        private static void CloseModal(GameHarness game)
        {
            // Takes the path of the first modal button the tree shows under the modal view
            // manager.
            var button = Regex.Match(game.Tree(), @"(\S*_modalViewManager/[^/\s]+/_button)").Groups[1].Value;
            game.Do($"click {button}");
        }

    }
}
