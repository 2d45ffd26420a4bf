/*
 * Teacher-specific controller built on the shared RegistrationProcessController. It owns the
 * TeacherFormModel that the steps write into, and it declares the eight step views and links them
 * into a linear graph. It also marks which steps are already prefilled. It finishes by creating,
 * syncing and logging in a local user, then loads the programme scene. Start creates the form
 * before calling base.Start, so anything base.Start triggers already finds the form in place.
 */
using _UkraineMath.Scripts.TeacherRegistration.Model;
using _UkraineMath.Scripts.TeacherRegistration.View;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Services;

namespace _UkraineMath.Scripts.TeacherRegistration.Controller
{
    public class TeacherRegistrationProcessController : Registration.Controller.RegistrationProcessController
    {
        [Header("Steps")]
        [SerializeField] public StepAgreement _stepAgreementView;
        [SerializeField] public StepName _stepName;
        [SerializeField] public StepPassword _stepPassword;
        [SerializeField] public StepEmail _stepEmail;
        [SerializeField] public StepAge _stepAge;
        [SerializeField] public StepGender _stepGender;
        [SerializeField] public StepAvatarSelection _stepAvatarSelection;
        [SerializeField] public StepSelectStudyProgramm _stepSelectStudyProgramm;
        
        public TeacherFormModel TeacherForm {  get; private set; }
        protected override string TutorialStateKey => "TutorialTeacherRegistration";
        
        /// <summary>
        /// Shows the loader and creates the user locally from the form. It starts the remote sync
        /// without awaiting it, logs in with the new id, switches the context to Remote and loads
        /// the "Programme" scene. A failure in any awaited call stops the chain at that point.
        /// </summary>
        public async override UniTask FinishRegistration()
        {
            await globalLoaderView.ShowWithDelayAsync();
            var id = await userManagementService.CreateLocalUserFromTeacherModel(TeacherForm);
            userManagementService.SyncWithALVERIX(id).Forget();
            await userAuthService.Login(id);
            gameContextController.SetGameContextMode(GameContextMode.Remote);
            await sceneLoader.LoadSceneAsync("Programme");
        }
        
        protected override async void Start()
        {
            TeacherForm = new TeacherFormModel();
            base.Start();
            await PlayTutorialIfNeeded();
        }
        
        protected override void InitializeGraph()
        {
            base.InitializeGraph();
            
            // Registers the eight step views as vertices; this count feeds the total-steps label
            // below.
            graphService
                .AddItem(_stepAgreementView)
                .AddItem(_stepName)
                .AddItem(_stepPassword)
                .AddItem(_stepEmail)
                .AddItem(_stepAge)
                .AddItem(_stepGender)
                .AddItem(_stepAvatarSelection)
                .AddItem(_stepSelectStudyProgramm);
            
            // Edges chain agreement, name, password, email, avatar, age, gender and programme in
            // that order. This matches the targets that the shown steps pass to OnOptionSelected.
            graphService
                .AddRelation(_stepAgreementView, _stepName)
                .AddRelation(_stepName, _stepPassword)
                .AddRelation(_stepPassword, _stepEmail)
                .AddRelation(_stepEmail, _stepAvatarSelection)
                .AddRelation(_stepAvatarSelection, _stepAge)
                .AddRelation(_stepAge, _stepGender)
                .AddRelation(_stepGender, _stepSelectStudyProgramm);
            
            // The label shows the vertex count minus prefilled steps; for example, with all five
            // prefillable fields filled, 8 - 5 = 3.
            _totalStepsCountText.text = (graphService.GetItemCount()-GetPrefilledValuesCount()).ToString();
            
            currentStep = _stepAgreementView;
        }

        protected override void CheckPrefilledValues()
        {
            // Only these five steps can be marked prefilled; agreement, avatar and programme never
            // are.
            _stepAge.IsPreFilled = IsAgePrefilled();
            _stepName.IsPreFilled = IsNamePrefilled();
            _stepPassword.IsPreFilled = IsPasswordPrefilled();
            _stepEmail.IsPreFilled = IsEmailPrefilled();
            _stepGender.IsPreFilled = IsGenderPrefilled();
        }
        
        /// <summary>
        /// Through PrefillChecker, Age counts as prefilled when nonzero and each string field when
        /// not null.
        /// </summary>
        public bool IsEmailPrefilled() => Services.PrefillChecker.IsPrefilled<string>(TeacherForm.Email);
        public bool IsAgePrefilled() => Services.PrefillChecker.IsPrefilled<int>(TeacherForm.Age);
        public bool IsNamePrefilled() => Services.PrefillChecker.IsPrefilled<string>(TeacherForm.Name);
        public bool IsGenderPrefilled() => Services.PrefillChecker.IsPrefilled<string>(TeacherForm.Gender);
        public bool IsPasswordPrefilled() => Services.PrefillChecker.IsPrefilled<string>(TeacherForm.Password);
        
        /// <summary>
        /// Counts the same five steps flagged in CheckPrefilledValues.
        /// </summary>
        protected override int GetPrefilledValuesCount()
        {
            return CountPrefilled(_stepAge, _stepName, _stepPassword, _stepEmail, _stepGender);
        }

    }

}
