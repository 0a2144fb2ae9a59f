// Stand-in for the LoopScrollRect base (UnityEngine.UI): fills content with a prefab clone per index and sends it "ScrollCellIndex".
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LoopScrollRect : UIBehaviour
	{
		public GameObject prefab;
		public int totalCount;
		public RectTransform content;
		public float verticalNormalizedPosition { get; set; }

		protected float threshold;
		protected int directionSign;
		protected float contentSpacing;
		protected GridLayoutGroup m_GridLayout;

		private int itemTypeStart;
		private int itemTypeEnd;

		protected abstract float GetSize(RectTransform item);
		protected abstract float GetDimension(Vector2 vector);
		protected abstract Vector2 GetVector(float value);
		protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

		protected override void Awake()
		{
			base.Awake();
			if (content == null)
			{
				return;
			}
			m_GridLayout = content.GetComponent<GridLayoutGroup>();
			HorizontalOrVerticalLayoutGroup group = content.GetComponent<HorizontalOrVerticalLayoutGroup>();
			if (m_GridLayout != null)
			{
				contentSpacing = Mathf.Abs(GetDimension(m_GridLayout.spacing));
			}
			else if (group != null)
			{
				contentSpacing = group.spacing;
			}
		}

		public void RefillCells(int offset = 0)
		{
			StopMovement();
			ClearCells();
			itemTypeStart = itemTypeEnd = Mathf.Clamp(offset, 0, Mathf.Max(totalCount, 0));
			// Every index from offset up to totalCount gets a cell here. The real LoopScrollRect
			// adds cells only until the viewport is filled.
			while (itemTypeEnd < totalCount)
			{
				AddCell(itemTypeEnd++, false);
			}
		}

		public void RefillCellsFromEnd(int offset = 0)
		{
			StopMovement();
			ClearCells();
			itemTypeStart = itemTypeEnd = Mathf.Clamp(totalCount - offset, 0, Mathf.Max(totalCount, 0));
			while (itemTypeStart > 0)
			{
				AddCell(--itemTypeStart, true);
			}
		}

		/// <summary>
		/// Does nothing here. The real LoopScrollRect sets the scroll velocity to zero.
		/// </summary>
		public void StopMovement()
		{
		}

		protected float NewItemAtStart()
		{
			if (itemTypeStart <= 0)
			{
				return 0f;
			}
			return GetSize(AddCell(--itemTypeStart, true));
		}

		protected float NewItemAtEnd()
		{
			if (itemTypeEnd >= totalCount)
			{
				return 0f;
			}
			return GetSize(AddCell(itemTypeEnd++, false));
		}

		protected float DeleteItemAtStart()
		{
			if (itemTypeStart >= itemTypeEnd || content.childCount == 0)
			{
				return 0f;
			}
			itemTypeStart++;
			return RemoveCell(content.GetChild(0));
		}

		protected float DeleteItemAtEnd()
		{
			if (itemTypeStart >= itemTypeEnd || content.childCount == 0)
			{
				return 0f;
			}
			itemTypeEnd--;
			return RemoveCell(content.GetChild(content.childCount - 1));
		}

		private RectTransform AddCell(int index, bool atStart)
		{
			GameObject cell = Instantiate(prefab);
			cell.transform.SetParent(content, false);
			if (atStart)
			{
				cell.transform.SetAsFirstSibling();
			}
			cell.SendMessage("ScrollCellIndex", index);
			return cell.transform as RectTransform;
		}

		private float RemoveCell(Transform cell)
		{
			float size = GetSize(cell as RectTransform);
			Discard(cell);
			return size;
		}

		private static void Discard(Transform cell)
		{
			cell.SetParent(null, false);
			Destroy(cell.gameObject);
		}

		private void ClearCells()
		{
			for (int i = content.childCount - 1; i >= 0; i--)
			{
				Discard(content.GetChild(i));
			}
		}
	}
}
