/*
 * Describes the AccountEntry scene for SceneCatalogue: its installer, its root controller and
 * inputs, the password check starting hidden, and the scene's own avatar provider.
 */
using _UkraineMath.Scripts.AccountEntry.Context;
using _UkraineMath.Scripts.AccountEntry.Controller;
using _UkraineMath.Scripts.AccountEntry.View;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Gameworld;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        private static void AccountsScene_AccountEntry()
        {
            Context(typeof(AccountEntryInstaller));
            var controller = Root<AccountEntryController>();
            Inputs(controller);
            // The password check shows only when the view asks for it.
            Field<Component>(Field<AccountEntryView>(controller, "_view"), "_checkPasswordView").gameObject.SetActive(false);
            // This copy of the avatars belongs to this scene, separate from the one AppInstaller
            // binds.
            Avatars(Root<AvatarImageProvider>());
        }
    }
}
