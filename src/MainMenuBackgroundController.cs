/*
 * Shows one of the first four sprites in backgroundSprites, chosen at random, and pans it
 * endlessly back and forth between two x positions with iTween. It also fades the image's alpha
 * and toggles the parent canvas. Start measures how far the scaled image overhangs the screen and
 * places the image 90% of the way along that span. It then starts a tween whose oncomplete
 * callback chains into the opposite tween, and that chain repeats forever. Start must run before
 * FadeIn or FadeOut, because it caches the canvas and the image they use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBackgroundController : MonoBehaviour
{
	public List<Sprite> backgroundSprites;

	private Image backgroundImage;
	private float animationTime = 40;
	private float initialBackgroundPositionX;
	private float finalBackgroundPositionX;

	public bool hiddenOnStart = true;

	private Canvas canvas;

	/// <summary>
	/// The final x is the initial x minus the overhang. For example, a 2000-wide image at scale 1
	/// on a 1280-pixel screen gives an offset of 720, so the image travels 720 to the left.
	/// </summary>
	public void SetInitialAndFinalBackgroundPosition(float finalOffsetX)
	{
		initialBackgroundPositionX = backgroundImage.transform.position.x;
		finalBackgroundPositionX = initialBackgroundPositionX - finalOffsetX;
	}

	private void Start()
	{
		canvas = transform.GetComponentInParent<Canvas>();
		// The canvas stays hidden until FadeIn enables it.
		canvas.enabled = false;

		backgroundImage = transform.FindDeepChild("BackgroundImage").GetComponent<Image>();
		float scale = GetComponentInParent<Canvas>().scaleFactor;
		float scaledBackgroundWidth = backgroundImage.GetComponent<RectTransform>().sizeDelta.x * scale;
		float backgroundWidthOffset = scaledBackgroundWidth - Screen.width;
		SetInitialAndFinalBackgroundPosition(backgroundWidthOffset);

		UserPreferences uprefs = FindObjectOfType<UserPreferences>();
		// Range with int arguments excludes the upper bound, so the index is 0 to 3 and
		// backgroundSprites must hold at least four entries.
		int background = UnityEngine.Random.Range(0, 4);
		backgroundImage.sprite = backgroundSprites[background];

		float animationSplitsNumber = 0.9f;
		// The image starts 90% of the way toward the final position; with a 720 offset it moves
		// 648 left. It then either finishes the last 10% (0.1 × 40 = 4 s) or returns the 90% (36
		// s), so its speed matches a full 40 s pass.
		backgroundImage.transform.position += Vector3.right * animationSplitsNumber * (finalBackgroundPositionX - initialBackgroundPositionX);
		if (UnityEngine.Random.Range(0, 2) == 1)
		{
			MoveToFinalPositionInTime(1 - animationSplitsNumber);
		}
		else
		{
			MoveToInitialPositionInTime(animationSplitsNumber);
		}

		if (hiddenOnStart) {
			SetBackgroundImageAlpha(0);
		} else {
			FadeIn(true);
		}
	}

	public void ReplaceBackgroundSprite(Sprite newSprite)
	{
		if (newSprite != null) {
			backgroundImage.sprite = newSprite;
		}
	}

	public void FadeIn(bool immediately)
	{
		canvas.enabled = true;

		if (immediately) {
			SetBackgroundImageAlpha(1);
		} else {
			StartCoroutine(FadingIn());
		}
	}

	public void FadeOut(bool immediately)
	{
		if (immediately) {
			canvas.enabled = false;
			SetBackgroundImageAlpha(0);
		} else {
			StartCoroutine(FadingOut());
		}
	}

	private IEnumerator FadingIn()
	{
		float alpha = 0;
		while (alpha < 1) {
			// At 5 alpha per second of fixed time, the fade takes about 0.2 s.
			alpha += 5 * Time.fixedDeltaTime;
			SetBackgroundImageAlpha(alpha);
			yield return new WaitForFixedUpdate();
		}
	}

	private IEnumerator FadingOut()
	{
		float alpha = 1;
		while (alpha > 0) {
			alpha -= 5 * Time.fixedDeltaTime;
			SetBackgroundImageAlpha(alpha);
			yield return new WaitForFixedUpdate();
		}
		// The canvas is disabled only after the alpha reaches zero, so the fade stays visible.
		canvas.enabled = false;
	}

	private void SetBackgroundImageAlpha(float alpha)
	{
		Color tmp = backgroundImage.color;
		tmp.a = alpha;
		backgroundImage.color = tmp;
	}

	/*---iTween functions---*/

	private void MoveToFinalPositionInTime(float timeMultiplier)
	{
		// oncomplete names the opposite method, and oncompletetarget makes iTween call it on this
		// object. The partial first move therefore hands over to the full-length back-and-forth
		// below.
		iTween.MoveTo(backgroundImage.gameObject, iTween.Hash("x", finalBackgroundPositionX, "time", animationTime * timeMultiplier, "oncomplete", "MoveToInitialPosition", "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", gameObject));
	}

	private void MoveToInitialPositionInTime(float timeMultiplier)
	{
		iTween.MoveTo(backgroundImage.gameObject, iTween.Hash("x", initialBackgroundPositionX, "time", animationTime * timeMultiplier, "oncomplete", "MoveToFinalPosition", "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", gameObject));
	}

	private void MoveToFinalPosition()
	{
		iTween.MoveTo(backgroundImage.gameObject, iTween.Hash("x", finalBackgroundPositionX, "time", animationTime, "oncomplete", "MoveToInitialPosition", "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", gameObject));
	}

	private void MoveToInitialPosition()
	{
		iTween.MoveTo(backgroundImage.gameObject, iTween.Hash("x", initialBackgroundPositionX, "time", animationTime, "oncomplete", "MoveToFinalPosition", "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", gameObject));
	}
}
