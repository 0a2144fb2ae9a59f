// Stand-in for Unity's UnityEngine.UI ScrollRect, Mask and CanvasScaler (plain: keep values, scroll nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public Vector2 normalizedPosition { get; set; }
		public Vector2 velocity { get; set; }

		public float verticalNormalizedPosition
		{
			get => normalizedPosition.y;
			set => normalizedPosition = new Vector2(normalizedPosition.x, value);
		}

		public void StopMovement() => velocity = Vector2.zero;
	}

	public class Mask : UIBehaviour { }

	public class CanvasScaler : UIBehaviour
	{
		public float matchWidthOrHeight { get; set; }
	}
}
