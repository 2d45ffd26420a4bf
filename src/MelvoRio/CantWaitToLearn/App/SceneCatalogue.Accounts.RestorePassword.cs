using _UkraineMath.Scripts.Login.Context;
using _UkraineMath.Scripts.Login.Controller;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        private static void AccountsScene_RestorePassword()
        {
            Context(typeof(RestorePasswordInstaller));
            var controller = Root<RestorePasswordController>();
            // The three steps go under stepsContainer in this order: email, token, new password.
            // Passing false keeps their local transform values.
            foreach (var step in new Component[] { controller._StepEnterEmail, controller._StepEnterToken, controller._StepEnterNewPassword })
                step.transform.SetParent(controller.stepsContainer, false);
            Inputs(controller);
        }
    }
}
