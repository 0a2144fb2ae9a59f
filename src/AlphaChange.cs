/*
 * Coroutines that fade a SpriteRenderer's alpha by a fixed step each frame until it reaches 0 or
 * 1.
 */
using UnityEngine;
using System.Collections;

public class AlphaChange : MonoBehaviour {
	private Color tmpAlpha;

	public IEnumerator Vanish(float speed)
	{
		tmpAlpha = this.GetComponent<SpriteRenderer>().color;
		
		// The loop checks the renderer's colour, which lags the decremented copy by one frame, so
		// the last written alpha is at or below 0; speed zero never ends.
		while(this.GetComponent<SpriteRenderer>().color.a > 0)
		{
			this.GetComponent<SpriteRenderer>().color = tmpAlpha;
			yield return null;
			tmpAlpha.a -= speed;
		}
	}

	public IEnumerator Appear(float speed)
	{
		tmpAlpha = this.GetComponent<SpriteRenderer>().color;
		
		while(this.GetComponent<SpriteRenderer>().color.a < 1)
		{
			this.GetComponent<SpriteRenderer>().color = tmpAlpha;
			yield return null;
			tmpAlpha.a += speed;
		}
	}
}
