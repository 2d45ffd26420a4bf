/*
 * Base for student registration steps: Initialize keeps the manager narrowed through As to the
 * student controller, giving subclasses its form, data panel and step references.
 */
using _UkraineMath.Scripts.Registration.Controller;
using _UkraineMath.Scripts.Registration.View;
using _UkraineMath.Scripts.StudentRegistration.Controller;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public abstract class StudentRegistrationStep : RegistrationStep {
        public StudentRegistrationProcessController Manager { get; private set; }

        public override void Initialize(RegistrationProcessController manager) {
            Manager = manager.As<StudentRegistrationProcessController>();
        }
    }
}
