/*
 * Chooses one of three square cell sizes for the GridLayoutGroup on this object's parent, based on
 * how many children the grid holds compared with its constraint count, then marks the grid's
 * layout for rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdaptGridCellSize : MonoBehaviour
{
    private GridLayoutGroup grid;
    private float largeCellsize = 180;
    private float regularCellsize = 140;
    private float smallCellsize = 120;

    // Start is called before the first frame update
    void Start()
    {
        if (transform.parent.GetComponent<GridLayoutGroup>() != null)
        {
            grid = transform.parent.GetComponent<GridLayoutGroup>();
            // The automatic resize runs only when the grid is the sole child of its own parent.
            if (grid.transform.parent.childCount == 1)
            {
                ResizeCells();
            }
        }
    }

    /// <summary>
    /// This relies on grid having been found in Start. Worked example with constraintCount 3: at
    /// most 7 children gives 180, 8 to 10 children gives 140, and 11 or more gives 120.
    /// </summary>
    public void ResizeCells()
    {
        // One child is left out of the count before comparing.
        if (grid.transform.childCount - 1<= grid.constraintCount * 2)
        {
            grid.cellSize = new Vector3(largeCellsize, largeCellsize, 0);
        }
        else if (grid.transform.childCount - 1 > grid.constraintCount * 3)
        {
            grid.cellSize = new Vector3(smallCellsize, smallCellsize, 0);
        }
        else
        {
            grid.cellSize = new Vector3(regularCellsize, regularCellsize, 0);
        }

        LayoutRebuilder.MarkLayoutForRebuild(grid.transform.GetComponent<RectTransform>());
    }
}
