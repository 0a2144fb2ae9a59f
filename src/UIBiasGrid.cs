/*
 * Lays out the panel's child RectTransforms as a slanted grid: rows of horizontalCells items, each
 * row shifted sideways by rowsOffsetX times its row index. UpdateLayout builds a right or left
 * aligner through the factory; the aligner anchors the panel and every child to the matching top
 * corner, positions each child, and sizes the panel from the row count. LateUpdate reruns the
 * layout whenever the child count changes. It also slides the panel horizontally in proportion to
 * its vertical position. The component runs in edit mode too, and the layout can be started from
 * the inspector context menu.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIBiasGrid : MonoBehaviour
{
    public enum Alignment
    {
        Right, Left
    }

    [SerializeField]
    private Alignment aligment;

    /// <summary>
    /// Count of cells per row
    /// </summary>
    public int horizontalCells;

    /// <summary>
    /// Offset between current row and next 
    /// </summary>
    public float rowsOffsetX;
    public float topOffset;
    public float rightOffset;
    public float leftOffset;
    public float bottomOffset;


    public float spacingX;
    public float spacingY;
    public Vector2 itemSize = Vector2.zero;

    /// <summary>
    /// Holds the zero-based row index during layout and the row count after it; LateUpdate uses it
    /// for the slide.
    /// </summary>
    private int rows = -1;

    /// <summary>
    /// Child count seen at the last layout; a mismatch in LateUpdate triggers a new layout.
    /// </summary>
    private int childsTransformsCount;

    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    [ContextMenu("Update")]
    void UpdateLayout()
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        // A new aligner is built on every layout, so inspector changes to offsets, spacing or item
        // size apply on the next run.
        IBiasAligner alignerComponent = BiassAlignerFactory.CreateBiasAligner(aligment, this.itemSize, new BiasAligmentData(horizontalCells, rowsOffsetX,
            topOffset, rightOffset, leftOffset, bottomOffset, new Vector2(spacingX, spacingY)));
        alignerComponent.SetPanelAligment(rectTransform);
        // The count is stored before the empty check, so an empty panel is not laid out again
        // until a child is added.
        childsTransformsCount = transform.childCount;
        if (childsTransformsCount == 0)
        {
            return;
        }
        // Cells per row index
        rows = -1;
        int cellIndex = 0;
        for (int i = 0; i < childsTransformsCount; i++)
        {
            var elementTransform = transform.GetChild(i).GetComponent<RectTransform>();
            alignerComponent.SetElementAligment(elementTransform);
            // A new row starts when the current row is full or the item is wider than two cells.
            // With horizontalCells 3 and five normal items, row 0 gets columns 0 to 2 and row 1
            // gets columns 0 and 1.
            if ((cellIndex % horizontalCells == 0) || elementTransform.sizeDelta.x > 2 * this.itemSize.x)
            {
                rows++;
                cellIndex = 0;
            }
            elementTransform.anchoredPosition = alignerComponent.ElementAnchoredPosition(rows, cellIndex);
            cellIndex++;
            if (elementTransform.sizeDelta.x > 2 * this.itemSize.x)
            {
                // A wide item takes a row to itself: setting cellIndex to the row width makes the
                // next item start a new row.
                cellIndex = horizontalCells;
            }
        }
        // Turns the last row index into a row count: five items in rows of 3 end at index 1, which
        // gives 2 rows.
        rows++;
        alignerComponent.SetPanelSize(GetComponent<RectTransform>(), rows);
    }

    private void SetPanelAligment()
    {
        var gridRectTransform = GetComponent<RectTransform>();
        switch (aligment)
        {
            case Alignment.Right:
                gridRectTransform.anchorMax = Vector2.one;
                gridRectTransform.anchorMin = Vector2.one;
                gridRectTransform.pivot = Vector2.one;
                break;

            case Alignment.Left:
                gridRectTransform.anchorMax = new Vector2(0, 1);
                gridRectTransform.anchorMin = new Vector2(0, 1);
                gridRectTransform.pivot = new Vector2(0, 1);
                break;

        }
    }

    private void LateUpdate()
    {
        if (childsTransformsCount != transform.childCount)
        {
            UpdateLayout();
        }

        var rect = GetComponent<RectTransform>();
        // Expresses bottomOffset as a number of rows, so the slide span also covers the bottom
        // padding.
        float denominator = this.bottomOffset / (this.itemSize.y + this.spacingY);
        
        float x = 0;
        // The horizontal slide follows the vertical position. With rows 2, bottomOffset 0,
        // rowsOffsetX 30 and a height of 120, an anchored y of 60 gives x = 0.5 * (-30 * 2) = -30.
        x = rect.anchoredPosition.y / rect.sizeDelta.y * (((-1) * this.rowsOffsetX) * (this.rows + denominator));
        rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
    }
}

/// <summary>
/// Layout settings passed from UIBiasGrid into each aligner.
/// </summary>
internal struct BiasAligmentData
{
    public int horizontalCells;
    public float rowsOffsetX;
    public float topOffset;
    public float rightOffset;
    public float leftOffset;
    public float bottomOffset;
    public Vector2 spacing;

    public BiasAligmentData(int hCells, float rowsOffsetX, float topOffset, float rightOffset, float leftOffset,
        float bottomOffset, Vector2 spacing)
    {
        this.horizontalCells = hCells;
        this.rowsOffsetX = rowsOffsetX;
        this.topOffset = topOffset;
        this.rightOffset = rightOffset;
        this.leftOffset = leftOffset;
        this.bottomOffset = bottomOffset;
        this.spacing = spacing;
    }
}

/// <summary>
/// Aligns items to the right
/// </summary>
internal class RightBiasAligner : IBiasAligner
{
    private Vector2 itemSize;
    private BiasAligmentData data;

    public RightBiasAligner(Vector2 elementSize, BiasAligmentData aligmentData)
    {
        this.itemSize = elementSize;
        this.data = aligmentData;
    }

    public UIBiasGrid.Alignment Alignment()
    {
        return UIBiasGrid.Alignment.Right;
    }

    public Vector2 ElementAnchoredPosition(int row, int coll)
    {
        // Columns step leftward and each row shifts by rowsOffsetX, while rows step down from
        // topOffset. With item (100,50), spacing (10,10), rightOffset 20, topOffset 0 and
        // rowsOffsetX -30, row 1 column 2 lands at (-230, -60).
        return new Vector2(data.rightOffset + this.data.rowsOffsetX * row - coll * (data.spacing.x + this.itemSize.x), data.topOffset - (this.itemSize.y + data.spacing.y) * row);
    }

    public void SetElementAligment(RectTransform elementTransform)
    {
        elementTransform.anchorMax = Vector2.one;
        elementTransform.anchorMin = Vector2.one;
        elementTransform.pivot = Vector2.one;
    }

    public void SetPanelAligment(RectTransform panelTransform)
    {
        panelTransform.anchorMax = Vector2.one;
        panelTransform.anchorMin = Vector2.one;
        panelTransform.pivot = Vector2.one;
    }

    public void SetPanelSize(RectTransform transform, int rowsCount)
    {
        float width = data.rightOffset + data.leftOffset + data.horizontalCells * (itemSize.x + data.spacing.x);
        float height = rowsCount * (itemSize.y + data.spacing.y) + data.topOffset + data.bottomOffset;
        // The width adds one row shift per row so the slanted rows fit. Three cells of 100 with
        // spacing 10, no padding, rowsOffsetX 30 and 2 rows give a width of 330 + 60 = 390 and a
        // height of 2 * 60 = 120.
        transform.sizeDelta = new Vector2(width + Mathf.Abs(data.rowsOffsetX) * rowsCount, height);
        Debug.Log(transform.sizeDelta);
    }


}

/// <summary>
/// Aligns items to the left
/// </summary>
internal class LeftBiasAligner : IBiasAligner
{
    private Vector2 itemSize;
    private BiasAligmentData data;

    public LeftBiasAligner(Vector2 elementSize, BiasAligmentData aligmentData)
    {
        this.itemSize = elementSize;
        this.data = aligmentData;
    }

    public UIBiasGrid.Alignment Alignment()
    {
        return UIBiasGrid.Alignment.Left;
    }

    public Vector2 ElementAnchoredPosition(int row, int coll)
    {
        // Columns step rightward from the same base offset plus row shift that the right aligner
        // uses.
        return new Vector2(data.rightOffset + this.data.rowsOffsetX * row + coll * (data.spacing.x + this.itemSize.x), data.topOffset - (this.itemSize.y + data.spacing.y) * row);
    }

    public void SetElementAligment(RectTransform elementTransform)
    {
        elementTransform.anchorMax = new Vector2(0, 1);
        elementTransform.anchorMin = new Vector2(0, 1);
        elementTransform.pivot = new Vector2(0, 1);
    }

    public void SetPanelAligment(RectTransform panelTransform)
    {
        panelTransform.anchorMax = new Vector2(0, 1);
        panelTransform.anchorMin = new Vector2(0, 1);
        panelTransform.pivot = new Vector2(0, 1);
    }

    public void SetPanelSize(RectTransform transform, int rowsCount)
    {
        float width = data.rightOffset + data.leftOffset + data.horizontalCells * (itemSize.x + data.spacing.x);
        float height = rowsCount * (itemSize.y + data.spacing.y) + data.topOffset + data.bottomOffset;
        // Reserves one more row shift than the right aligner; the earlier example gives 420
        // instead of 390.
        transform.sizeDelta = new Vector2(width + Mathf.Abs(data.rowsOffsetX) * (rowsCount+ 1), height);
    }
}

internal class BiassAlignerFactory
{
    public static IBiasAligner CreateBiasAligner(UIBiasGrid.Alignment alignment, Vector2 elementSize, BiasAligmentData aligmentData)
    {
        // Returns the aligner for the enum value, and null for any value other than Right and
        // Left.
        switch (alignment)
        {
            case UIBiasGrid.Alignment.Left:
                return new LeftBiasAligner(elementSize, aligmentData);
            case UIBiasGrid.Alignment.Right:
                return new RightBiasAligner(elementSize, aligmentData);
        }

        return null;
    }
}
