// Stand-in for Unity's UnityEngine.UI Graphic, MaskableGraphic, Image and Text (plain: keep values, draw nothing).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultGraphicMaterial;
		Material m_Material;

		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform;

		public Material material
		{
			get => m_Material != null ? m_Material : (defaultGraphicMaterial ??= new Material());
			set => m_Material = value;
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		float m_FillAmount = 1f;

		public Sprite sprite { get; set; }
		public bool preserveAspect { get; set; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }

		/// <summary>
		/// Leaves the size unchanged; Unity sizes the RectTransform to the sprite.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public string text { get => m_Text; set => m_Text = value ?? ""; }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;

		/// <summary>
		/// Made fresh on each read from the text length and font settings; Unity reports what its
		/// last layout produced.
		/// </summary>
		public TextGenerator cachedTextGenerator => new TextGenerator
		{
			characterCount = m_Text.Length,
			fontSizeUsedForBestFit = resizeTextForBestFit ? resizeTextMaxSize : fontSize
		};
	}
}
