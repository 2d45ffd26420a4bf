using System;
using System.Linq;
using System.Reflection;
using _UkraineMath.Scripts.Registration.Controller;
using _UkraineMath.Scripts.Registration.Model;
using _UkraineMath.Scripts.StudentRegistration.Context;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View;
using _UkraineMath.Scripts.StudentRegistration.View.Avatar;
using _UkraineMath.Scripts.TeacherRegistration.Context;
using _UkraineMath.Scripts.TeacherRegistration.Controller;
using ALVERIX.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Onboarding;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        private static void AccountsScene_StudentRegistration()
        {
            var controller = BuildRegistration<StudentRegistrationProcessController>(typeof(StudentRegistrationInstaller));
            // The tutorial's script and its 17 steps (blank, as missing art is).
            var tutorial = Field<TutorialController>(controller, "_tutorial");
            var config = ScriptableObject.CreateInstance<TutorialConfigSO>();
            // Seventeen blank steps, so valid step indices run from 0 to 16.
            config.Steps = Enumerable.Range(0, 17).Select(_ => ScriptableObject.CreateInstance<TutorialStepSO>()).ToArray();
            tutorial.Config = config;
            // The script is a child named _script, written back into the same field.
            Set(tutorial, "_script", Child<StudentRegistrationTutorialScript>(tutorial, "_script"));
            // One toggle per place, in the enum's order.
            var wherePlay = controller._stepWherePlay;
            // Each child is named after a PlayingPlace member, so renaming a member changes the
            // child's name.
            wherePlay._toggles = Enum.GetNames(typeof(PlayingPlace)).Select(place =>
            {
                var toggle = Child<Toggle>(wherePlay._wherePlayGroup, place);
                // Set off without raising onValueChanged, before the toggle joins the group.
                toggle.SetIsOnWithoutNotify(false);
                toggle.group = wherePlay._wherePlayGroup;
                return toggle;
            }).ToArray();
        }

        private static void AccountsScene_TeacherRegistration() => BuildRegistration<TeacherRegistrationProcessController>(typeof(TeacherRegistrationInstaller));

        /// <summary>
        /// Shared by both registration scenes. T's own public fields are the steps, so any new
        /// public Component field declared on T is moved under stepsContainer.
        /// </summary>
        private static T BuildRegistration<T>(Type installer) where T : RegistrationProcessController
        {
            Context(installer);
            var controller = Root<T>();
            // The caregiver lock starts hidden.
            Root<CaregiverLockView>().gameObject.SetActive(false);
            var steps = Field<Transform>(controller, "stepsContainer");
            // DeclaredOnly takes only fields declared on T, so fields of
            // RegistrationProcessController stay where they are. The is-pattern skips nulls and
            // non-Component values.
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                if (f.GetValue(controller) is Component step) step.transform.SetParent(steps, false);
            // Passing true includes inactive children, so avatar containers on hidden steps also
            // get their prefab's Image.
            foreach (var avatars in controller.GetComponentsInChildren<AvatarContainer>(true))
                Field<AvatarItemView>(avatars, "_avatarItemPrefab").gameObject.AddComponent<Image>();
            Inputs(controller);
            // The age step's input is an integer field.
            Field<TMP_InputField>(Field<Component>(controller, "_stepAge"), "_ageInput").contentType = TMP_InputField.ContentType.IntegerNumber;
            return controller;
        }
    }
}
