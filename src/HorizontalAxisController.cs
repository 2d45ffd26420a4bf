/*
 * Lays out a pool of horizontal-axis buttons, one per visible-plus-buffer index, and recycles them
 * as a ring when the chart scrolls. Init rebuilds the pool, and UpdateVisibleItems gives each slot
 * a new data index. Clicks toggle a single selected button and raise OnHorizontalButtonClicked
 * with the data index before the visuals change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HorizontalAxisController : MonoBehaviour
{
    [SerializeField] private HorizontalButton buttonPrefab = null;
    [SerializeField] private RectTransform container = null;

    private ChartData _data;
    private List<HorizontalButton> _horizontalButtonsList = new List<HorizontalButton>();
    private int _horizontalStep;
    private int _poolSize;
    /// <summary>
    /// Selection is kept by data index, so a recycled slot that takes on the selected index is
    /// highlighted again in UpdateItemByIndex.
    /// </summary>
    private int _lastSelectedIndex = -1;

    private HorizontalButton _lastSelectedButton = null;

    public void Init(ChartData data, int xStep, int poolSize)
    {
        _data = data;
        _horizontalStep = xStep;
        // The pool never exceeds the label count, and UpdateVisibleItems needs at least one label,
        // since it takes the index modulo this size.
        _poolSize = Mathf.Min(data.Horizontal.Count, poolSize);

        if (_horizontalButtonsList.Count > 0)
        {
            _horizontalButtonsList.ForEach(button => Destroy(button.gameObject));
            _horizontalButtonsList.Clear();
        }
        
        for (var i = 0; i < _poolSize; i++)
        {
            AddItem(i);
        }
    }

    private void AddItem(int index)
    {
        var newObject = Instantiate(buttonPrefab, container);
        // A button counts as having a value only when a matching entry exists and is non-zero.
        var hasValue = index < _data.Vertical.Count && _data.Vertical[index] != 0;
        newObject.Init(_data.Horizontal[index], new Vector2(index * _horizontalStep, 0), index, hasValue);
        newObject.ButtonClicked += OnButtonClicked;
        _horizontalButtonsList.Add(newObject);
    }
    
    private void UpdateItemByIndex(int i, int newIndex)
    {
        var hasValue = newIndex < _data.Vertical.Count && _data.Vertical[newIndex] != 0;
        _horizontalButtonsList[i].Init(_data.Horizontal[newIndex], new Vector2(newIndex * _horizontalStep, 0), newIndex, hasValue);
        // Init has just cleared the highlight, so the selection is re-applied when this slot now
        // shows the selected index.
        if (_lastSelectedIndex == newIndex)
        {
            _lastSelectedButton = _horizontalButtonsList[i];
            _lastSelectedButton.SetSelected(true);
        }
    }

    public void UpdateVisibleItems(int newIndex)
    {
        // Slot i always holds an index equal to i modulo the pool size, as AddItem set up.
        // Example: pool 6 and newIndex 8 make slots 2..5 take 8..11, then slots 0..1 take 12 and
        // 13.
        int start = newIndex % _poolSize;

        for (var i = start; i < _poolSize; i++)
        {
            UpdateItemByIndex(i, newIndex);
            newIndex++;
        }

        for (var i = 0; i < start; i++)
        {
            UpdateItemByIndex(i, newIndex);
            newIndex++;
        }
    }


    private void OnButtonClicked(HorizontalButton selectedButton)
    {
        OnHorizontalButtonClicked?.Invoke(selectedButton.Index);

        if (_lastSelectedIndex == selectedButton.Index)
        {
            selectedButton.SetSelected(false);
            _lastSelectedIndex = -1;
            _lastSelectedButton = null;
            return;
        }

        _lastSelectedButton?.SetSelected(false);
        selectedButton.SetSelected(true);
        _lastSelectedButton = selectedButton;
        _lastSelectedIndex = selectedButton.Index;
    }

    public event Action<int> OnHorizontalButtonClicked;
}
