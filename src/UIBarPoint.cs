/*
 * On Start, fades the shine image's alpha from 1 to 0 over animationTime through iTween, then
 * destroys the shine image's GameObject while the bar point itself stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBarPoint : MonoBehaviour {

	public Image shineImage;
	public float animationTime;

	// Use this for initialization
	void Start () {
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"time", animationTime,
			"onupdate", "OnAppearUpdate",
			"oncomplete", "OnAppearComplete"
			));
	}

	void OnAppearUpdate(float value) {
		Color c = shineImage.color;
		c.a = value;
		shineImage.color = c;
	}

	void OnAppearComplete() {
		Destroy(shineImage.gameObject);
	}
}
