/*
 * Describes the Accounts scene: its context type and the selection view, whose teacher and student
 * card prefabs each get an AccountCard component.
 */
using UnityEngine;
using MelvoRio.CantWaitToLearn.UserSelection;
using MelvoRio.CantWaitToLearn.UserSelection.Components;
using MelvoRio.CantWaitToLearn.UserSelection.Context;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        private static void AccountsScene_Accounts()
        {
            Context(typeof(AccountSelectionContext));
            var view = Field<AccountSelectionView>(Root<AccountSelectionController>(), "_selectionView");
            Field<Transform>(view, "accountTeacherCardPrefab").gameObject.AddComponent<AccountCard>();
            Field<Transform>(view, "accountStudentCardPrefab").gameObject.AddComponent<AccountCard>();
        }
    }
}
