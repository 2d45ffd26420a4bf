/*
 * Serializable pair of date picker events for selecting a day and hovering over one.
 */
using System;
using UnityEngine;

namespace UI.Dates
{
	[Serializable]
	public struct DatePickerEventConfig
	{
		[SerializeField] public DatePickerEvent OnDaySelected;
		[SerializeField] public DatePickerEvent OnDayMouseOver;
	}
}
