/*
 * Builds a horizontally scrolling line chart that stays light through pooling: the axis, point and
 * line controllers each get only visible-plus-buffer items, and scroll changes tell them which
 * data index to start from. GenerateChart creates ChartData, widens the scroll content to fit
 * every index and computes point positions. It then initialises all controllers, scrolls to a
 * baseline point and clears any selection. Clicks on horizontal-axis buttons arrive through
 * HorizontalAxisController, toggle a marker over the clicked point and are raised again as
 * PointClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GraphController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private RectTransform rectTransform = null;
    [SerializeField] private RectTransform contentContainer = null;
    [SerializeField] private RectTransform graphContainer = null;
    [SerializeField] private ChartLineRenderer lineRenderer = null;
    [SerializeField] private HorizontalAxisController horizontalController = null;
    [SerializeField] private VerticalAxisController verticalController = null;
    [SerializeField] private ChartPointsController chartPointsController = null;
    [SerializeField] private ChartSelectionController selectionController = null;
    [SerializeField] private ScrollRect scrollRect = null;

    [Header("Parameters")]
    [SerializeField] private int horizontalStep = 100;
    [SerializeField] private float margin = 50f;

    private ChartData _data;
    private List<Vector2> _points;
    /// <summary>
    /// PrepareLayout sets _numVisible from the graph width; every pool holds _numVisible +
    /// _numBuffer items.
    /// </summary>
    private int _numVisible = 1;
    private int _numBuffer = 5;
    /// <summary>
    /// -1 means no start index has been applied, so the next scroll change always refreshes the
    /// pools.
    /// </summary>
    private int _prevStartIndex = -1;
    private int _dataCount;
    private int _lastSelectedIndex = -1;

    public event Action<int> PointClicked;

    public void GenerateChart(List<string> horizontalValues, List<int> verticalValues)
    {
        _data = new ChartData(horizontalValues, verticalValues);
        _dataCount = Mathf.Max(horizontalValues.Count, verticalValues.Count);

        // Must run before the controller Init calls below, since it sets the _numVisible that
        // their pool size uses.
        PrepareLayout();
        _points = _data.GetPoints(horizontalStep, (graphContainer.rect.height - margin));

        verticalController.Init(_data.Vertical, margin);
        horizontalController.Init(_data, horizontalStep, _numVisible + _numBuffer);
        chartPointsController.Init(_points, _numVisible + _numBuffer);
        lineRenderer.Init(_points, _numVisible + _numBuffer);

        // Reset after centring so that the next scroll event re-applies a start index to the
        // freshly built pools, and any selection from an earlier chart is dropped.
        CenterLastPoint();
        _prevStartIndex = -1;
        _lastSelectedIndex = -1;
        selectionController.Hide();
    }

    public void ClearScroll()
    {
        scrollRect.horizontalNormalizedPosition = 0;
    }

    public void PointToWorldSpace(out Vector2 result, int index)
    {
        // Point x comes from the index alone and y is fixed at 0, so the result is the baseline
        // under that index, in world space.
        result = graphContainer.TransformPoint(new Vector2(index * horizontalStep, 0));
    }


    private void Start()
    {
        horizontalController.OnHorizontalButtonClicked += OnHorizontalButtonClicked;
        scrollRect.onValueChanged.AddListener(OnScrollChanged);
        selectionController.gameObject.SetActive(false);
    }

    private void CenterLastPoint()
    {
        float contentWidth = contentContainer.rect.width;
        float graphWidth = graphContainer.rect.width;

        // Picks the first point at y 0, the baseline; with none, FirstOrDefault yields (0,0) and
        // the view scrolls to the start. Example: content 1200, graph 600 and point x 900 give
        // 900-300=600, clamped to 600, normalised to 1.
        var lastPoint = _points.Where(point => point.y == 0).FirstOrDefault();
        float scrollCenterX = Mathf.Clamp(lastPoint.x - (graphWidth / 2f), 0f, contentWidth - graphWidth);
        var normalizedPos = contentWidth - graphWidth > 0f ? scrollCenterX / (contentWidth - graphWidth) : 0f;

        scrollRect.horizontalNormalizedPosition = normalizedPos;
    }

    private void OnHorizontalButtonClicked(int index)
    {
        // Clicking the selected index again clears it. An index with no point, because there are
        // more labels than values, only hides the marker, and PointClicked fires in every case.
        var isDeselected = _lastSelectedIndex == index;
        _lastSelectedIndex = isDeselected ? -1 : index;

        if (isDeselected || index >= _points.Count)
        {
            selectionController.Hide();
        }
        else
        {
            selectionController.ShowAt(_points[index], _data.Vertical[index]);
        }

        PointClicked?.Invoke(index);
    }



    private void PrepareLayout()
    {
        var maxPoints = Mathf.Max(_data.Vertical.Count, _data.Horizontal.Count);
        // Example: 12 points, step 100, margin 50 and graph width 600 give content width max(600,
        // 11*100+100)=1200 and _numVisible ceil(600/100)=6.
        var contentWidth = Mathf.Max(graphContainer.rect.width, (Mathf.Max(0, maxPoints - 1) * horizontalStep) + (margin * 2f));
        _numVisible = Mathf.CeilToInt(graphContainer.rect.width / horizontalStep);

        contentContainer.sizeDelta = new Vector2(contentWidth, contentContainer.rect.height);
    }

    private void OnScrollChanged(Vector2 value)
    {
        // Maps the normalised scroll to the first pooled index, shifted back by the buffer. With
        // 12 items, 6 visible and 5 buffer, x=1 gives 6-5=1, and x=0.5 gives 3-5, clamped to 0.
        int newStartIndex = Mathf.Clamp(
            Mathf.CeilToInt(value.x * (_dataCount - _numVisible)) - _numBuffer,
            0,
            _dataCount - (_numVisible + _numBuffer)
        );

        // The controllers are rebuilt only when the start index changes, not on every scroll
        // event.
        if (_prevStartIndex != newStartIndex)
        {
            _prevStartIndex = newStartIndex;
            horizontalController.UpdateVisibleItems(newStartIndex);
            chartPointsController.UpdateVisibleItems(newStartIndex);
            lineRenderer.UpdateVisibleItems(newStartIndex);
        }
    }

    private void OnDestroy()
    {
        horizontalController.OnHorizontalButtonClicked -= OnHorizontalButtonClicked;
        scrollRect.onValueChanged.RemoveListener(OnScrollChanged);
    }

}
