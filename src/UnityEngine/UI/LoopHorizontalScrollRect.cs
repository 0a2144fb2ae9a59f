/*
 * Horizontal form of LoopScrollRect. It supplies each item's width, maps the base class's
 * single-axis values onto negative x, and adds or removes cells at either edge as the viewport
 * moves. UpdateItems compares the view and content bounds on x. Where the view reaches past an
 * edge, it creates items there until that gap is covered. Where the content reaches past the view
 * by more than threshold, it deletes items at that edge. Each loop stops as soon as a call returns
 * a size of 0, and the method reports whether anything changed.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Loop Horizontal Scroll Rect", 50)]
    [DisallowMultipleComponent]
    public class LoopHorizontalScrollRect : LoopScrollRect
    {
        protected override float GetSize(RectTransform item)
        {
            // The step per item is the spacing plus the width: with spacing 10 and a grid cell
            // width of 100, each item counts as 110.
            float size = contentSpacing;
            if (m_GridLayout != null)
            {
                size += m_GridLayout.cellSize.x ;
            }
            else
            {
                size += LayoutUtility.GetPreferredWidth(item);
            }
            return size;
        }

        protected override float GetDimension(Vector2 vector)
        {
            // GetDimension and GetVector are inverses along x: GetDimension((30, 5)) is -30, and
            // GetVector(-30) gives (30, 0), so y is dropped.
            return - vector.x;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(-value, 0);
        }

        protected override void Awake()
        {
            base.Awake();

            // Assigned after base.Awake, so this value is the one that remains once the base setup
            // has run.
            directionSign = +1;
            // content在高度（Y）不变， 宽度任意变化，变化的时候才不影响高度的布局
            // content's Height(Y) is unchanged, and the width changes arbitrarily

            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            // Only a fixed row count grid is supported; for any other constraint the error is
            // logged and setup carries on.
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedRowCount)
            {
                Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }

        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            if (viewBounds.max.x > contentBounds.max.x)
            {
                float size = NewItemAtEnd();
                float totalSize = size;
                // Example: view max 500, content max 300, and 110 per item. The first add gives a
                // total of 110; 500 > 410 adds a second item for 220; 500 > 520 fails, so two
                // items are added.
                while (size > 0 && viewBounds.max.x > contentBounds.max.x + totalSize)
                {
                    size = NewItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            else if (viewBounds.max.x < contentBounds.max.x - threshold)
            {
                // Deleting only once the overhang exceeds threshold leaves a margin, so a small
                // movement does not delete a cell that the next update would have to create again.
                float size = DeleteItemAtEnd();
                float totalSize = size;
                while (size > 0 && viewBounds.max.x < contentBounds.max.x - threshold - totalSize)
                {
                    size = DeleteItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }

            // The start edge is checked independently of the end edge, so one call can change both
            // sides.
            if (viewBounds.min.x < contentBounds.min.x)
            {
                float size = NewItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.min.x < contentBounds.min.x - totalSize)
                {
                    size = NewItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            else if (viewBounds.min.x > contentBounds.min.x + threshold)
            {
                float size = DeleteItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.min.x > contentBounds.min.x + threshold + totalSize)
                {
                    size = DeleteItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }

            return changed;
        }
    }
}
