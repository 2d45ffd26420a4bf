using _UkraineMath.Scripts.TeacherSearch.Context;
using _UkraineMath.Scripts.TeacherSearch.Controller;
using _UkraineMath.Scripts.TeacherSearch.Model;
using _UkraineMath.Scripts.TeacherSearch.View;
using _UkraineMath.Scripts.TeacherSearch.View.EnterSymbols;
using Polyglot;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Onboarding;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        private static void AccountsScene_TeacherSearch()
        {
            Context(typeof(TeacherSearchInstaller));
            // The pages are made first, so that they wake before TeacherSearchView hides them.
            var bySymbols = Root<FindTeacherBySymbolsView>();
            var views = new FindTeacherView[] { bySymbols, Root<FindTeacherByCodeView>(), Root<ConfirmTeacherView>() };
            var view = Field<TeacherSearchView>(Root<TeacherSearchController>(), "_view");
            // Passing false keeps each page's local layout values under the view.
            foreach (var page in views) page.transform.SetParent(view.transform, false);
            // _views keeps this order: by symbols, by code, confirm. views[2] below is the confirm
            // page.
            Set(view, "_views", views);
            Field<LocalizedTextMeshProUGUI>(Field<FindTeacherCard>(views[2], "_teacherCardPrefab"), "_teacherAge").Key = "find-teacher-card-age";
            Root<CaregiverLockView>().gameObject.SetActive(false);
            // The keypad: six symbols standing for the code's digits 1–6, five places for the code.
            var panel = Field<SymbolsPanelView>(bySymbols, "_symbolsPanelView");
            // Keys are the chars '1' to '6'. For example, i = 3 gives key '3' and sprite symbol-3.
            Set(panel, "_keyValuePairs", Enumerable.Range(1, 6).Select(i => new SymbolKeyValuePair { Key = (char)('0' + i), Value = new Sprite { name = "symbol-" + i } }).ToArray());
            // Children Symbol1 to Symbol6, in the same order as the keys above.
            Set(panel, "_inputs", Enumerable.Range(1, 6).Select(i => Child<InputSymbol>(panel, "Symbol" + i)).ToArray());
            Set(panel, "_outputs", Enumerable.Range(1, 5).Select(i => Child<OutputSymbol>(panel, "Output" + i)).ToArray());
            Inputs(view);
        }
    }
}
