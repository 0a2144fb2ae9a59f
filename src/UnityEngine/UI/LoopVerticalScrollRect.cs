/*
 * Specializes the looping scroll rect for vertical scrolling: sizes, vectors and dimensions use
 * the y axis, and directionSign is set to -1. UpdateItems compares the view bounds with the
 * content bounds at the bottom and at the top. It adds cells where the view reaches past the
 * content and removes them where the content overhangs by more than threshold. Each loop repeats
 * until the gap is covered or a call returns size 0, and the result tells the base class whether
 * anything changed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Loop Vertical Scroll Rect", 51)]
    [DisallowMultipleComponent()]
    public class LoopVerticalScrollRect : LoopScrollRect
    {
        /// <summary>
        /// An item's extent is the spacing plus the grid cell height when a GridLayoutGroup is set,
        /// otherwise the item's preferred layout height; spacing 10 with a 100-high cell gives 110.
        /// </summary>
        protected override float GetSize(RectTransform item)
        {
            float size = contentSpacing;
            if (m_GridLayout != null)
            {
                size += m_GridLayout.cellSize.y;
            }
            else
            {
                size += LayoutUtility.GetPreferredHeight(item);
            }
            return size;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return vector.y;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(0, value);
        }

        protected override void Awake()
        {
            base.Awake();

            // Other GridLayoutGroup constraints only log an error; Awake still completes.
            directionSign = -1;
            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
            {
                Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }

        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            if (viewBounds.min.y < contentBounds.min.y)
            {
                // add cell at end
                float size = NewItemAtEnd();
                float totalSize = size;
                // totalSize accumulates, so each pass checks the gap left after the cells already
                // added; a returned size of 0 ends the loop.
                while (size > 0 && viewBounds.min.y < contentBounds.min.y - totalSize)
                {
                    size = NewItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                    changed = true;
            }
            else if (viewBounds.min.y > contentBounds.min.y + threshold)
            {
                // remove cell at end
                float size = DeleteItemAtEnd();
                float totalSize = size;
                // Removal starts only beyond threshold, which leaves a band where cells are
                // neither added nor removed.
                while (size > 0 && viewBounds.min.y > contentBounds.min.y + threshold + totalSize)
                {
                    size = DeleteItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                    changed = true;
            }

            // The top edge is checked independently of the bottom, so one call can change both
            // ends.
            if (viewBounds.max.y > contentBounds.max.y)
            {
                // add cell at start
                float size = NewItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.max.y > contentBounds.max.y + totalSize)
                {
                    size = NewItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                    changed = true;
            }
            else if (viewBounds.max.y < contentBounds.max.y - threshold)
            {
                // remove cell at start
                float size = DeleteItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.max.y < contentBounds.max.y - threshold - totalSize)
                {
                    size = DeleteItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                    changed = true;
            }
            return changed;
        }
    }
}
