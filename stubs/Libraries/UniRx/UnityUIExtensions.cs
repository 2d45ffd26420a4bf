// Stand-in for UniRx's UnityUIComponentExtensions: the UI controls' events as observables. The
// value-changed ones of Toggle, Slider, InputField and Dropdown emit the current value first, as UniRx does.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UniRx
{
    public static partial class UnityUIComponentExtensions
    {
        /// <summary>
        /// UniRx's class also has members such as InputField.OnEndEditAsObservable and
        /// SubscribeToText, which are absent here.
        /// </summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) =>
            WithCurrent(() => toggle.isOn, toggle.onValueChanged.AsObservable());

        public static IObservable<float> OnValueChangedAsObservable(this Slider slider) =>
            WithCurrent(() => slider.value, slider.onValueChanged.AsObservable());

        public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect) => scrollRect.onValueChanged.AsObservable();

        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField) =>
            WithCurrent(() => inputField.text, inputField.onValueChanged.AsObservable());

        public static IObservable<int> OnValueChangedAsObservable(this Dropdown dropdown) =>
            WithCurrent(() => dropdown.value, dropdown.onValueChanged.AsObservable());

        private static IObservable<T> WithCurrent<T>(Func<T> current, IObservable<T> changes) => Observable.Create<T>(observer =>
        {
            observer.OnNext(current());
            return changes.Subscribe(observer);
        });
    }
}
