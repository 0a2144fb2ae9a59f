using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a single pop-up reporting how many cards of a given type are missing, fading it in and out
/// by animating its CanvasGroup alpha. CreateInstance builds it from a prefab only if none exists.
/// Awake, which runs during instantiation, caches the child widgets and hides the panel before Init
/// fills in the text and picture. Both fades share one completion handler: reaching full opacity
/// enables input, and anything else destroys the pop-up, so FadeOut always ends in removal.
/// </summary>
public class PopUpNoCards : MonoBehaviour
{
	private CanvasGroup canvasGroup;
	private Image cardImage;
	private Text cardType;
	private Text value;
	private LanguageController lang;
	private const string imagesDir = "ShopPopUpNoCards/";
	private const string prefabPath = "UI/" + "PopUpNoCards";
	private float fadingAnimationTime = 0.3f;

	/// <summary>
	/// Returns null, and creates nothing, while another instance is present.
	/// </summary>
	public static GameObject CreateInstance(ItemType cardTypeEnum, int missingValue)
	{
		if (FindObjectOfType<PopUpNoCards>() == null)
		{
			GameObject UI_PopUpNoCards = Resources.Load<GameObject>(prefabPath);
			GameObject UI_PopUpNoCards_GO = Instantiate<GameObject>(UI_PopUpNoCards);
			UI_PopUpNoCards_GO.GetComponent<PopUpNoCards>().Init(cardTypeEnum, missingValue);
			return UI_PopUpNoCards_GO;
		}

		return null;
	}

	private void Awake()
	{
		lang = Singleton<LanguageController>.instance;
		cardImage = base.transform.FindDeepChild("Card_Image").GetComponent<Image>();
		cardType = base.transform.FindDeepChild("CardType_Text").GetComponent<Text>();
		value = base.transform.FindDeepChild("Value_Text").GetComponent<Text>();
		canvasGroup = GetComponent<CanvasGroup>();
		// Hidden and non-interactive until the fade-in completes.
		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
	}

	private void Init(ItemType cardTypeEnum, int missingValue)
	{
		// Shows the localized prefix followed by the count, e.g. a prefix plus "3" for three
		// missing cards.
		value.text = lang.GetStringWithSpaces("ShopPopUpNoCards_PrefixX") + missingValue.ToString();

		// Card types not listed keep the prefab's default label and image.
		switch (cardTypeEnum)
		{
			case ItemType.CARD_FOOT:
				cardType.text = lang.GetStringWithSpaces("ShopPopUpNoCards_CardTypeFoot");
				cardImage.sprite = Resources.Load<Sprite>(imagesDir + "card_skis_big");
				break;
			case ItemType.CARD_TRAIL:
				cardType.text = lang.GetStringWithSpaces("ShopPopUpNoCards_CardTypeTrail");
				cardImage.sprite = Resources.Load<Sprite>(imagesDir + "card_tracer_big");
				break;
			case ItemType.CARD_TORSO:
				cardType.text = lang.GetStringWithSpaces("ShopPopUpNoCards_CardTypeTorso");
				cardImage.sprite = Resources.Load<Sprite>(imagesDir + "card_overalls_big");
				break;
			case ItemType.CARD_HELMET:
				cardType.text = lang.GetStringWithSpaces("ShopPopUpNoCards_CardTypeHelmet");
				cardImage.sprite = Resources.Load<Sprite>(imagesDir + "card_helmet_big");
				break;
			case ItemType.CARD_SET:
				cardType.text = lang.GetStringWithSpaces("ShopPopUpNoCards_CardTypeSet");
				cardImage.sprite = Resources.Load<Sprite>(imagesDir + "card_set_big");
				break;
		}

		FadeIn();
	}

	public void FadeIn()
	{
		// Stopping any running tween first prevents two fades from fighting over the alpha.
		iTween.Stop(gameObject);

		iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0,
				"to", 1,
				"time", fadingAnimationTime,
				"onupdate", "OnFadingAnimationUpdate",
				"oncomplete", "OnFadingAnimationCompleted"));
	}

	public void FadeOut()
	{
		iTween.Stop(gameObject);

		iTween.ValueTo(gameObject, iTween.Hash(
				"from", 1,
				"to", 0,
				"time", fadingAnimationTime,
				"onupdate", "OnFadingAnimationUpdate",
				"oncomplete", "OnFadingAnimationCompleted"));
	}

	private void OnFadingAnimationUpdate(float value)
	{
		canvasGroup.alpha = value;
	}

	private void OnFadingAnimationCompleted()
	{
		// Only a fade that ends at exactly 1 counts as shown; every other completion value removes
		// the object.
		if (canvasGroup.alpha == 1)
		{
			canvasGroup.interactable = true;
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
