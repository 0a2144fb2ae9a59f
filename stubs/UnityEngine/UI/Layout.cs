// Stand-in for Unity's UI layout types: RectOffset, layout groups, LayoutElement, ContentSizeFitter, LayoutRebuilder, LayoutUtility (plain: keep values, lay out nothing).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}
}

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public Constraint constraint { get; set; }
	}

	public class LayoutElement : UIBehaviour
	{
		public float minHeight { get; set; } = -1f;
	}

	public class ContentSizeFitter : UIBehaviour { }

	public class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect) { }
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	public static class LayoutUtility
	{
		/// <summary>
		/// Gives the rect's current size, while Unity asks the layout components for a preferred
		/// size.
		/// </summary>
		public static float GetPreferredWidth(RectTransform rect) => rect.rect.width;
		public static float GetPreferredHeight(RectTransform rect) => rect.rect.height;
	}
}
