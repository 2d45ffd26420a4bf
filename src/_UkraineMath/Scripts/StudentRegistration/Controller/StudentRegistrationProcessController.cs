/*
 * Drives student sign-up as a graph of ten steps, starting at the agreement step. The password
 * question branches to either the password step or the email step. Start builds the form model,
 * copies any injected name or email into it, then runs the base start and the tutorial. Five steps
 * can be flagged as prefilled from the form's values, and the prefilled count is taken off the
 * displayed total. FinishRegistration turns the form into a local user, logs in as that user and
 * loads the Programme scene.
 */
using System;
using _UkraineMath.Scripts.Registration.Controller;
using _UkraineMath.Scripts.Registration.View;
using _UkraineMath.Scripts.StudentRegistration.Model;
using _UkraineMath.Scripts.StudentRegistration.Services;
using _UkraineMath.Scripts.StudentRegistration.View;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;


namespace _UkraineMath.Scripts.StudentRegistration.Controller
{
    public class StudentRegistrationProcessController : RegistrationProcessController
    {
        [Header("Steps")]
        [SerializeField] public StepAgreement _stepAgreementView;
        [SerializeField] public StepName _stepName;
        [SerializeField] public StepDoYouNeedPassword _stepDoYouNeedPassword;
        [SerializeField] public StepPassword _stepPassword;
        [SerializeField] public StepEmail _stepEmail;
        [SerializeField] public StepAge _stepAge;
        [SerializeField] public StepGender _stepGender;
        [SerializeField] public StepWherePlay _stepWherePlay;
        [SerializeField] public StepAvatarSelection _stepAvatarSelection;
        [SerializeField] public StepSelectStudyProgramm _stepSelectStudyProgramm;
        public StudentFormModel StudentForm { get; private set; }
        /// <summary>
        /// Zenject leaves these null when no binding with that Id exists, so Start copies only
        /// values that were supplied.
        /// </summary>
        [InjectOptional(Id = "Name")] readonly string _name;
        [InjectOptional(Id = "Email")] readonly string _email;
        protected override string TutorialStateKey { get { return "TutorialStudentRegistration"; } }

        public override async UniTask FinishRegistration()
        {
            await globalLoaderView.ShowWithDelayAsync();
            // The Guid from creating the local user is used by the sync and login calls below, so
            // creation must finish first.
            Guid id = await userManagementService.CreateLocalUserFromStudentModel(StudentForm);
            // Forget starts the sync without awaiting it, so login and scene loading do not wait
            // for it.
            userManagementService.SyncWithALVERIX(id).Forget();
            await userAuthService.Login(id);
            gameContextController.SetGameContextMode(MelvoRio.CantWaitToLearn.ChooseContext.Controller.GameContextMode.Remote);
            await sceneLoader.LoadSceneAsync("Programme");
        }
        protected override async void Start()
        {
            // The form is created and seeded before base.Start(). The prefill checks read
            // StudentForm and would throw on a null form.
            StudentForm = new StudentFormModel();
            if (_name != null)
            {
                StudentForm.Name = _name;
                _stepName.SetName(_name);
            }

            if (_email != null)
            {
                StudentForm.Email = _email;
            }
            base.Start();


            await PlayTutorialIfNeeded();
        }

        protected override void InitializeGraph()
        {
            base.InitializeGraph();
            graphService.AddItem(_stepAgreementView)
                .AddItem(_stepName)
                .AddItem(_stepDoYouNeedPassword)
                .AddItem(_stepPassword)
                .AddItem(_stepEmail)
                .AddItem(_stepAge)
                .AddItem(_stepGender)
                .AddItem(_stepWherePlay)
                .AddItem(_stepAvatarSelection)
                .AddItem(_stepSelectStudyProgramm);

            graphService.AddRelation(_stepAgreementView, _stepName)
                .AddRelation(_stepName, _stepDoYouNeedPassword)
                .AddRelation(_stepDoYouNeedPassword, _stepPassword)
                .AddRelation(_stepDoYouNeedPassword, _stepEmail)
                .AddRelation(_stepEmail, _stepAge)
                .AddRelation(_stepAge, _stepGender)
                .AddRelation(_stepGender, _stepWherePlay)
                .AddRelation(_stepWherePlay, _stepAvatarSelection)
                .AddRelation(_stepAvatarSelection, _stepSelectStudyProgramm);

            // Shown total is all graph items minus the prefilled count: ten items with a prefilled
            // count of 2 display 8.
            _totalStepsCountText.text = (graphService.GetItemCount() - GetPrefilledValuesCount()).ToString();
            currentStep = _stepAgreementView;
        }

        protected override void CheckPrefilledValues()
        {
            // Only these five steps are flagged here; the agreement, password question, place,
            // avatar and programme steps are not.
            _stepAge.IsPreFilled = IsAgePrefilled();
            _stepName.IsPreFilled = IsNamePrefilled();
            _stepPassword.IsPreFilled = IsPasswordPrefilled();
            _stepEmail.IsPreFilled = IsEmailPrefilled();
            _stepGender.IsPreFilled = IsGenderPrefilled();
        }

        public bool IsEmailPrefilled() => PrefillChecker.IsPrefilled(StudentForm.Email);
        /// <summary>
        /// Age counts as prefilled only when nonzero, since PrefillChecker compares it with the int
        /// default 0.
        /// </summary>
        public bool IsAgePrefilled() => PrefillChecker.IsPrefilled(StudentForm.Age);
        public bool IsNamePrefilled() => PrefillChecker.IsPrefilled(StudentForm.Name);
        public bool IsGenderPrefilled() => PrefillChecker.IsPrefilled(StudentForm.Gender);
        public bool IsPasswordPrefilled() => PrefillChecker.IsPrefilled(StudentForm.Password);

        protected override int GetPrefilledValuesCount()
        {
            // Lists the same five steps that CheckPrefilledValues flags.
            RegistrationStep[] studentSteps =
            {
                _stepAge,
                _stepName,
                _stepPassword,
                _stepEmail,
                _stepGender
            };
            return CountPrefilled(studentSteps);
        }
    }
}
