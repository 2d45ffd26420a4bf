/*
 * Displays one step of a numbered tooltip sequence and reports button presses to its owner through
 * OnNext and OnBack, each passing this item's index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class TooltipItemView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tooltipText;
    [SerializeField] private TextMeshProUGUI tooltipNumber;
    [SerializeField] private TextMeshProUGUI tooltipTotalNumber;
    [SerializeField] private Button nextButton;
    [SerializeField] private Button backButton;
    [SerializeField] private GameObject controlsContainer;
    
    public Action<int> OnNext;
    public Action<int> OnBack;

    private int tooltipIndex;
    private CanvasGroup canvasGroup;
    
    public CanvasGroup TooltipCanvasGroup => canvasGroup;
    public GameObject ControlsContainer => controlsContainer;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        
        // The lambdas read tooltipIndex when clicked, so they pass the index set by the latest
        // Initialize call, not its value at Awake.
        nextButton.onClick.AddListener(() => OnNext?.Invoke(tooltipIndex));
        backButton.onClick.AddListener(() => OnBack?.Invoke(tooltipIndex));
    }

    public void Initialize(int index,  int totalTooltips)
    {
        tooltipIndex = index;
        // The index is zero-based but shown one-based: index 0 with 5 tooltips reads 1 and 5.
        tooltipNumber.text = $"{index + 1}";
        tooltipTotalNumber.text = totalTooltips.ToString();
    }
}
