// Stand-in for the UI Dates date picker (namespace UI.Dates): the range picker, its config and the
// serializable date, beside the enums and DatePickerEventConfig already in src/UI/Dates. It shows the
// month's days as buttons and buttons to the previous and next month; a click on a day picks it.
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.Dates
{
    [Serializable]
    public class DatePickerEvent : UnityEvent<DateTime> { }

    // A date that may be unset.
    [Serializable]
    public class SerializableDate
    {
        [SerializeField] private bool hasValue;
        [SerializeField] private long ticks;

        public SerializableDate() { }
        public SerializableDate(DateTime date) { Date = date; }

        public bool HasValue => hasValue;

        public DateTime Date
        {
            get => hasValue ? new DateTime(ticks) : DateTime.MinValue;
            set { ticks = value.Ticks; hasValue = true; }
        }

        public void Clear() { hasValue = false; ticks = 0; }

        public override string ToString() => hasValue ? Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : "";
    }

    // Limits on the dates that can be picked.
    [Serializable]
    public class DatePickerDateRangeConfig
    {
        public bool RestrictFromDate;
        public SerializableDate FromDate = new SerializableDate();
        public bool RestrictToDate;
        public SerializableDate ToDate = new SerializableDate();
    }

    // The picker's events. (The library's own DatePickerEventConfig struct is in src/UI/Dates, which the
    // stand-ins cannot reference, so the config holds this class with the same members.)
    [Serializable]
    public class DatePickerEvents
    {
        public DatePickerEvent OnDaySelected = new DatePickerEvent();
        public DatePickerEvent OnDayMouseOver = new DatePickerEvent();
    }

    [Serializable]
    public class DatePickerConfig
    {
        public DatePickerDateRangeConfig DateRange = new DatePickerDateRangeConfig();
        public DatePickerEvents Events = new DatePickerEvents();
    }

    // Picks a from-to range: the first day picked is the start, the next one on or after it the end.
    public class DatePicker_DateRange : MonoBehaviour
    {
        private DatePickerConfig config = new DatePickerConfig();
        private SerializableDate fromDate = new SerializableDate();
        private SerializableDate toDate = new SerializableDate();
        private DateTime shownMonth;
        private TMP_Text monthLabel;

        public DatePickerConfig Config { get => config; set => config = value ?? new DatePickerConfig(); }

        public SerializableDate FromDate { get => fromDate; set { fromDate = value ?? new SerializableDate(); UpdateDisplay(); } }
        public SerializableDate ToDate { get => toDate; set { toDate = value ?? new SerializableDate(); UpdateDisplay(); } }

        // What the picker shows: "dd/MM/yyyy - dd/MM/yyyy", a side left empty while unset.
        public string DisplayText { get; private set; } = " - ";

        // The text shown: a child "Display" text, made if missing.
        public TMP_Text DisplayLabel
        {
            get
            {
                var label = transform.Find("Display")?.GetComponent<TMP_Text>();
                if (label != null) return label;
                var go = new GameObject("Display");
                go.transform.SetParent(transform, false);
                return go.AddComponent<TextMeshProUGUI>();
            }
        }

        private void Awake()
        {
            monthLabel = NewChild(transform, "Month").AddComponent<TextMeshProUGUI>();
            NewChild(transform, "PreviousMonth").AddComponent<Button>().onClick.AddListener(() => ShowMonth(shownMonth.AddMonths(-1)));
            NewChild(transform, "NextMonth").AddComponent<Button>().onClick.AddListener(() => ShowMonth(shownMonth.AddMonths(1)));
            ShowMonth(DateTime.Today);
        }

        // Shows the date's month ("MM/yyyy") and its days as buttons under "Days", named by number.
        private void ShowMonth(DateTime date)
        {
            shownMonth = new DateTime(date.Year, date.Month, 1);
            monthLabel.text = shownMonth.ToString("MM/yyyy", CultureInfo.InvariantCulture);
            var days = transform.Find("Days");
            if (days != null) DestroyImmediate(days.gameObject);
            days = NewChild(transform, "Days").transform;
            for (var day = shownMonth; day.Month == shownMonth.Month; day = day.AddDays(1))
            {
                var picked = day;
                NewChild(days, day.Day.ToString()).AddComponent<Button>().onClick.AddListener(() => SelectDate(picked));
            }
        }

        private static GameObject NewChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        public void UpdateDisplay()
        {
            DisplayText = $"{fromDate} - {toDate}";
            DisplayLabel.text = DisplayText;
        }

        public bool IsSelectable(DateTime date)
        {
            var range = config.DateRange;
            if (range.RestrictFromDate && range.FromDate.HasValue && date.Date < range.FromDate.Date.Date) return false;
            if (range.RestrictToDate && range.ToDate.HasValue && date.Date > range.ToDate.Date.Date) return false;
            return true;
        }

        // A click on a day: starts a new range, or ends the open one when the day is not before its start.
        // Days outside the allowed range are refused (returns false).
        public bool SelectDate(DateTime date)
        {
            date = date.Date;
            if (!IsSelectable(date))
            {
                Debug.LogWarning($"DatePicker: {date:dd/MM/yyyy} is outside the allowed range");
                return false;
            }
            if (!fromDate.HasValue || toDate.HasValue || date < fromDate.Date)
            {
                fromDate = new SerializableDate(date);
                toDate = new SerializableDate();
            }
            else toDate = new SerializableDate(date);
            UpdateDisplay();
            config.Events.OnDaySelected.Invoke(date);
            return true;
        }
    }
}
