/*
 * Places a chart marker at an anchored position and shows it only when that position is off the
 * baseline, that is, when y is not zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChartPoint : MonoBehaviour
{
    [SerializeField] private Image image = null;
    private int _index;

    public void Init(Vector2 anchoredPosition, int index)
    {
        gameObject.SetActive(anchoredPosition.y != 0);
        (transform as RectTransform).anchoredPosition = anchoredPosition;
        _index = index;
    }
}
