// Stand-in for Unity's UnityEngine.UI Selectable, SpriteState, Button, Slider and InputField (plain: keep values; onClick is a UnityEvent).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct SpriteState
	{
		public Sprite pressedSprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public SpriteState spriteState { get; set; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		public float value { get; set; }
	}

	public class InputField : Selectable
	{
		string m_Text = "";

		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}
}
