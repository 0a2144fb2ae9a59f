/*
 * Builds UI reward tiles for items and loot boxes. It picks a background sprite by item category,
 * loads an item icon from Resources, and instantiates a tile prefab with or without a count text.
 * It then scales, flips and offsets the icon. CreateTile puts the background on the tile root's
 * own Image and the icon on every child Image, and the AdjustSpriteToTile overloads change only
 * those child Images. XP, money and diamonds get their own backgrounds. Cards and elite random
 * items get the elite background, while normal random items and constant skins get the normal one.
 * Icons for constant and normal random items come from SkinsManager by the given id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemTypeTile : MonoBehaviour {

	[Header ("Prefabs")]
	public GameObject TileNoText;
	public GameObject TileWithText;
	[Header ("Tiles")]
	public Sprite tileNormal;
	public Sprite tileElite;
	public Sprite tileMoney;
	public Sprite tileDiamonds;
	public Sprite tileXP;


	SkinsManager skinsManager;
	UserPreferences userPreferences;

	void Awake () {
		// Both references are used only by GetItemSprite, so tiles for skins must not be built
		// before Awake has run.
		skinsManager = Singleton<SkinsManager>.instance;
		userPreferences = FindObjectOfType<UserPreferences> ();
	}

	/// <summary>
	/// The split rests on the numeric order of the ItemType members: any type whose underlying
	/// value is 8 or lower, negatives included, counts as a tile with text.
	/// </summary>
	public bool IsTileWithText (ItemType itemType) {
		if ((int) itemType <= 8)
			return true;

		return false;
	}

	public Sprite GetTileSprite (ItemType itemType) {
		switch (itemType) {
			case ItemType.XP :
				return tileXP;
			case ItemType.MONEY :
				return tileMoney;
			case ItemType.DIAMONDS :
				return tileDiamonds;

			case ItemType.CARD_FOOT :
				return tileElite;
			case ItemType.CARD_TRAIL :
				return tileElite;
			case ItemType.CARD_TORSO :
				return tileElite;
			case ItemType.CARD_HELMET :
				return tileElite;
			case ItemType.CARD_SET :
				return tileElite;

			case ItemType.RANDOM_NORMAL_FOOT :
				return tileNormal;
			case ItemType.RANDOM_NORMAL_TRAIL :
				return tileNormal;
			case ItemType.RANDOM_NORMAL_TORSO :
				return tileNormal;
			case ItemType.RANDOM_NORMAL_HELMET :
				return tileNormal;
			case ItemType.RANDOM_NORMAL_SET :
				return tileNormal;

			case ItemType.RANDOM_ELITE_FOOT :
				return tileElite;
			case ItemType.RANDOM_ELITE_TRAIL :
				return tileElite;
			case ItemType.RANDOM_ELITE_TORSO :
				return tileElite;
			case ItemType.RANDOM_ELITE_HELMET :
				return tileElite;
			case ItemType.RANDOM_ELITE_SET :
				return tileElite;

			case ItemType.CONST_FOOT :
				return tileNormal;
			case ItemType.CONST_TRAIL :
				return tileNormal;
			case ItemType.CONST_TORSO :
				return tileNormal;
			case ItemType.CONST_HELMET :
				return tileNormal;
			case ItemType.CONST_SET :
				return tileNormal;
		}

		// Any type not listed above falls back to the normal background.
		return tileNormal;
	}


	public Sprite GetItemSprite (ItemType itemType, int value) {
		switch (itemType) {
			case ItemType.XP :
				return Resources.Load <Sprite> ("xp");
			case ItemType.MONEY :
				return Resources.Load <Sprite> ("coin_new");
			case ItemType.DIAMONDS :
				return Resources.Load <Sprite> ("gem");

			case ItemType.CARD_FOOT :
				return Resources.Load <Sprite> ("Cards/card_skis");
			case ItemType.CARD_TRAIL :
				return Resources.Load <Sprite> ("Cards/card_tracer");
			case ItemType.CARD_TORSO :
				return Resources.Load <Sprite> ("Cards/card_overalls");
			case ItemType.CARD_HELMET :
				return Resources.Load <Sprite> ("Cards/card_helmet");
			case ItemType.CARD_SET :
				return Resources.Load <Sprite> ("Cards/card_set");

			case ItemType.RANDOM_ELITE_FOOT :
				return Resources.Load <Sprite> ("icon_skis");
			case ItemType.RANDOM_ELITE_TRAIL :
				return Resources.Load <Sprite> ("icon_tracer");
			case ItemType.RANDOM_ELITE_TORSO :
				return Resources.Load <Sprite> ("icon_overalls");
			case ItemType.RANDOM_ELITE_HELMET :
				return Resources.Load <Sprite> ("icon_helmet");
			case ItemType.RANDOM_ELITE_SET :
				return Resources.Load <Sprite> ("icon_set");

			// Here value is the skin id passed to SkinsManager; constant and normal random items
			// of the same body part look up their icons the same way.
			case ItemType.CONST_FOOT :
				FootSkin footSkin = skinsManager.GetFootSkin (value);
				return Resources.Load <Sprite> (footSkin.shopImage);
			case ItemType.CONST_TRAIL :
				TrailSkin trailSkin = skinsManager.GetTrailSkin (value);
				return Resources.Load <Sprite> (trailSkin.shopImage);
			case ItemType.CONST_TORSO :
				TorsoSkin torsoSkin = skinsManager.GetTorsoSkin (value);
				return Resources.Load <Sprite> (torsoSkin.shopImage);
			case ItemType.CONST_HELMET :
				HelmetSkin helmetSkin = skinsManager.GetHelmetSkin (value);
				// Helmet icons also depend on the player gender stored in UserPreferences.
				return Resources.Load <Sprite> (helmetSkin.GetShopImage (userPreferences.playerData.playerGender));
			case ItemType.CONST_SET :
				return Resources.Load <Sprite> (skinsManager.GetSetSkin (value).shopImage);
			
			case ItemType.RANDOM_NORMAL_FOOT :
				FootSkin footSkin2 = skinsManager.GetFootSkin (value);
				return Resources.Load <Sprite> (footSkin2.shopImage);
			case ItemType.RANDOM_NORMAL_TRAIL :
				TrailSkin trailSkin2 = skinsManager.GetTrailSkin (value);
				return Resources.Load <Sprite> (trailSkin2.shopImage);
			case ItemType.RANDOM_NORMAL_TORSO :
				TorsoSkin torsoSkin2 = skinsManager.GetTorsoSkin (value);
				return Resources.Load <Sprite> (torsoSkin2.shopImage);
			case ItemType.RANDOM_NORMAL_HELMET :
				HelmetSkin helmetSkin2 = skinsManager.GetHelmetSkin (value);
				return Resources.Load <Sprite> (helmetSkin2.GetShopImage (userPreferences.playerData.playerGender));
			case ItemType.RANDOM_NORMAL_SET :
				return Resources.Load <Sprite> (skinsManager.GetSetSkin (value).shopImage);
		}

		// Unlisted types return null, and CreateTile then assigns that null to the icon Images.
		return null;
	}



	public GameObject CreateTileNoText (Sprite tileSprite, Sprite itemSprite, ItemType itemType, Transform parent) {
		GameObject tile = CreateTile (tileSprite, itemSprite, TileNoText, parent);
		AdjustSpriteToTile (itemType, tile);

		return tile;
	}

	public GameObject CreateTileWithText (Sprite tileSprite, Sprite itemSprite, int itemCount, ItemType itemType, Transform parent) {
		GameObject tile = CreateTile (tileSprite, itemSprite, TileWithText, parent);
		// GetComponentInChildren returns the first active Text found on the tile or its children,
		// so the count lands in that one.
		tile.GetComponentInChildren <Text> ().text = itemCount.ToString ();
		AdjustSpriteToTile (itemType, tile);

		return tile;
	}


	/// <summary>
	/// Same tile as the ItemType overload, but the icon placement comes from the LootBoxType table.
	/// </summary>
	public GameObject CreateTileWithText (Sprite tileSprite, Sprite itemSprite, int itemCount, LootBoxType lootBoxType, Transform parent) {
		GameObject tile = CreateTile (tileSprite, itemSprite, TileWithText, parent);
		tile.GetComponentInChildren <Text> ().text = itemCount.ToString ();
		AdjustSpriteToTile (lootBoxType, tile);

		return tile;
	}


	GameObject CreateTile (Sprite tileSprite, Sprite itemSprite, GameObject prefabToCreate, Transform parent) {
		GameObject tile = GameObject.Instantiate (prefabToCreate, parent); 
		// The root Image is told apart by comparing GameObjects. Every other Image gets the item
		// sprite and SetNativeSize, so it starts at the sprite's pixel size before
		// AdjustSpriteToTile scales it.
		Image[] images = tile.GetComponentsInChildren <Image> ();
		foreach (Image image in images) {
			if (image.gameObject == tile.gameObject)
				image.sprite = tileSprite;
			else {
				image.sprite = itemSprite;
				image.SetNativeSize ();
			}
		}

		return tile;
	}


	/// <summary>
	/// With isTile true the tile table is used; otherwise a second table with mostly smaller scales
	/// applies. Types missing from the chosen table, such as MONEY in tile mode, keep scale 1 and
	/// no offset.
	/// </summary>
	public void AdjustSpriteToTile (ItemType itemType, GameObject tile, bool isTile = true) {
		float scale = 1f;
		float flipX = 1f;
		float posX = 0f;
		float posY = 0f;

		if (isTile) {
			switch (itemType) {
				case ItemType.CARD_FOOT :
				case ItemType.CARD_TRAIL :
				case ItemType.CARD_TORSO :
				case ItemType.CARD_HELMET :
				case ItemType.CARD_SET :
					scale = 0.3f;
					break;

				case ItemType.RANDOM_NORMAL_FOOT :
				case ItemType.RANDOM_ELITE_FOOT :
				case ItemType.CONST_FOOT :
					// Foot icons are mirrored through a negative x scale, moved 10 units left and
					// lowered by 1.
					posX = -10f;
					flipX = -1f;
					posY = -1f;
					break;
				case ItemType.RANDOM_NORMAL_TRAIL :
				case ItemType.RANDOM_ELITE_TRAIL :
				case ItemType.CONST_TRAIL :
					scale = 0.8f;
					break;
				case ItemType.RANDOM_NORMAL_TORSO :
				case ItemType.RANDOM_ELITE_TORSO :
				case ItemType.CONST_TORSO :
					scale = 1f;
					posY = -1f;
					break;
				case ItemType.RANDOM_NORMAL_HELMET :
				case ItemType.RANDOM_ELITE_HELMET :
				case ItemType.CONST_HELMET :
					scale = 0.9f;
					posY = -0.5f;
					break;
				case ItemType.RANDOM_NORMAL_SET :
				case ItemType.RANDOM_ELITE_SET :
				case ItemType.CONST_SET :
					posY = 8f;
					break;


				case ItemType.XP :
					scale = 1f;
					posY = -10f;
					break;
			}
		} else {
			switch (itemType) {
				case ItemType.XP :
					scale = 0.8f;
					posY = -5f;
					break;
				case ItemType.MONEY :
				case ItemType.DIAMONDS :
					scale = 0.7f;
					posY = -4f;
					break;

				case ItemType.CARD_FOOT :
				case ItemType.CARD_TRAIL :
				case ItemType.CARD_TORSO :
				case ItemType.CARD_HELMET :
				case ItemType.CARD_SET :
					scale = 0.2f;
					posY = -3f;
					break;

				case ItemType.RANDOM_ELITE_FOOT :
					scale = 0.7f;
					posY = -3f;
					break;
				case ItemType.RANDOM_ELITE_TRAIL :
					scale = 0.7f;
					break;
				case ItemType.RANDOM_ELITE_TORSO :
					scale = 0.65f;
					break;
				case ItemType.RANDOM_ELITE_HELMET :
					scale = 0.7f;
					break;
				case ItemType.RANDOM_ELITE_SET :
					scale = 0.63f;
					posY = -5f;
					break;

				case ItemType.CONST_FOOT :
					scale = 0.4f;
					break;
				case ItemType.CONST_TRAIL :
					scale = 0.6f;
					break;
				case ItemType.CONST_TORSO :
					scale = 0.6f;
					posY = -1f;
					break;
				case ItemType.CONST_HELMET :
					scale = 0.55f;
					break;
				case ItemType.CONST_SET :
					scale = 0.5f;
					posY = -1f;
					break;

				case ItemType.RANDOM_NORMAL_FOOT :
					scale = 0.4f;
					break;
				case ItemType.RANDOM_NORMAL_TRAIL :
					scale = 0.6f;
					break;
				case ItemType.RANDOM_NORMAL_TORSO :
					scale = 0.6f;
					posY = -1f;
					break;
				case ItemType.RANDOM_NORMAL_HELMET :
					scale = 0.55f;
					break;
				case ItemType.RANDOM_NORMAL_SET :
					scale = 0.52f;
					posY = -1f;
					break;
			}
		}

		Image[] images = tile.GetComponentsInChildren <Image> ();
		foreach (Image image in images) {
			if (image.gameObject != tile.gameObject) {
				// Example: CONST_FOOT in tile mode gives localScale (-1, 1) and x position -10.
				// The y offset is added to the current y while x is set outright, so a second call
				// on the same tile shifts y again but leaves x at -10.
				image.rectTransform.localScale = new Vector2 (scale * flipX, scale);
				image.rectTransform.anchoredPosition = new Vector2 (posX, image.rectTransform.anchoredPosition.y + posY);
			}
		}
	}


	/// <summary>
	/// Works like the ItemType overload but never flips. Types not listed keep scale 1, and x is
	/// always reset to 0.
	/// </summary>
	public void AdjustSpriteToTile (LootBoxType lootBoxType, GameObject tile) {
		float scale = 1f;
		float posX = 0f;
		float posY = 0f;

		switch (lootBoxType) {
		case LootBoxType.COMMON:
			scale = 0.4f;
			posY = -10f;
			break;
		case LootBoxType.EPIC:
			scale = 0.35f;
			posY = -12f;
			break;
		case LootBoxType.LEGENDARY:
			scale = 0.35f;
			posY = -15f;
			break;
		}


		// Only child Images are changed, so the tile background keeps its size and position.
		Image[] images = tile.GetComponentsInChildren <Image> ();
		foreach (Image image in images) {
			if (image.gameObject != tile.gameObject) {
				image.rectTransform.localScale = new Vector2 (scale, scale);
				image.rectTransform.anchoredPosition = new Vector2 (posX, image.rectTransform.anchoredPosition.y + posY);
			}
		}
	}
}
