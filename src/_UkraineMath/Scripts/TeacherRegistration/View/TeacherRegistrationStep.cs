/*
 * Base for teacher steps: Initialize casts the shared controller to
 * TeacherRegistrationProcessController and exposes it as Manager. Each teacher step uses Manager
 * to reach the form and navigate.
 */
using _UkraineMath.Scripts.Registration.Controller;
using _UkraineMath.Scripts.Registration.View;
using _UkraineMath.Scripts.TeacherRegistration.Controller;
using _UkraineMath.Scripts.TeacherRegistration.View;

namespace _UkraineMath.Scripts.TeacherRegistration.View
{
    public class TeacherRegistrationStep : RegistrationStep
    {
        public TeacherRegistrationProcessController Manager { get; private set; }

        public override void Initialize(RegistrationProcessController manager)
        {
            Manager = manager.As<TeacherRegistrationProcessController>();
        }
    }
}
