using _UkraineMath.Scripts.UserProfile.Context;
using _UkraineMath.Scripts.UserProfile.Controller;
using _UkraineMath.Scripts.UserProfile.View;
using _UkraineMath.Scripts.UserProfile.Views;
using BetterUnityDropdown;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        private static void AccountsScene_UserProfile()
        {
            Context(typeof(UserProfileInstaller));
            var view = Field<UserProfileView>(Root<UserProfileController>(), "_view");
            Root<NotificationDialog>();
            Field<LocalizedTextMeshProUGUI>(view, "_age").Key = "user-profile-age";
            Field<LocalizedTextMeshProUGUI>(view, "_grade").Key = "user-profile-grade";
            // Shown only when asked for: the delete question and the grade panel.
            foreach (var hidden in new[] { "_deleteConfirmation", "_downloadContentPanel" })
                Field<Component>(view, hidden).gameObject.SetActive(false);
            // Each info text sits in the content root that its tab toggles.
            foreach (var info in new[] { "_totalInfo", "_mathInfo", "_readingInfo" })
            {
                // One new object per info text, named for example _mathInfoTab, under the view.
                // The info text is moved into it.
                var tab = new GameObject(info + "Tab");
                tab.transform.SetParent(view.transform, false);
                Field<Component>(view, info).transform.SetParent(tab.transform, false);
            }
            var userId = Field<DropdownUserId>(view, "_userIdDropdown");
            // Six icons, symbol-1 to symbol-6, and five Symbol children, Symbol1 to Symbol5, the
            // same shape as the teacher search keypad.
            Set(userId, "_icons", Enumerable.Range(1, 6).Select(i => new Sprite { name = "symbol-" + i }).ToArray());
            Set(userId, "_symbols", Enumerable.Range(1, 5).Select(i => Child<Image>(userId, "Symbol" + i)).ToArray());
            var settings = Field<BetterDropdown>(view, "_profileSettingsDropdown");
            // Each option's text is also its value, and the dropdown keeps the order given here.
            foreach (var option in new[] { "Редагувати профіль", "Додати профіль", "Видалити профіль", "Змінити пароль" })
                settings.Add(new DropdownItemData(option, option));
        }
    }
}
