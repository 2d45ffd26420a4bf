/*
 * Shows one programme enrollment: the programme name, looked up by id in the injected library, and
 * a grade label. Clicking the change-grade button raises an event that carries the programme id.
 * Init must run first, because it injects dependencies through the given container and sets
 * ProgrammeId. Setting GradeNumber later keeps the label in step with the value.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Controllers;
using Zenject;

namespace _UkraineMath.Scripts.UserProfile.View
{
    public class ProgrammePanel : MonoBehaviour
    {
        public string ProgrammeId { get; private set; }
        
        [SerializeField]
        private TextMeshProUGUI _programmeNameLabel;
        [SerializeField]
        private TextMeshProUGUI _gradeNumberLabel;
        [SerializeField]
        private Button _changeGradeButton;

        [Inject]
        private readonly ProgrammeLibrary programmeLibrary;
        
        private int _gradeNumber;
        
        public event Action<string> ChangeGradeButtonClicked;
        
        public int GradeNumber
        {
            get => _gradeNumber;
            set
            {
                _gradeNumber = value;
                // For example, grade 3 shows as "3 клас".
                _gradeNumberLabel.text = $"{value} клас";
            }
        }
        
        public void Init(ProgrammeEnrollment enrollment, DiContainer diContainer)
        {
            // Fills programmeLibrary, which the name lookup two lines below depends on.
            diContainer.Inject(this);
            
            ProgrammeId = enrollment.ProgrammeId;
            _programmeNameLabel.text = programmeLibrary.GetProgrammeById(enrollment.ProgrammeId).Label;
            // Goes through the property so the grade label updates too.
            GradeNumber = enrollment.StartingGrade;
        }
        
        private void Awake()
        {
            _changeGradeButton.onClick.AddListener(OnChangeButtonClicked);
        }
        
        private void OnChangeButtonClicked()
        {
            // Passes the id so listeners know which programme to change. The id is null if Init
            // never ran.
            ChangeGradeButtonClicked?.Invoke(ProgrammeId);
        }
    }
}
