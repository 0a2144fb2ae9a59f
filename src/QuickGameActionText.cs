/*
 * Switches the lobby message from searching to waiting, then plays a three-second countdown with a
 * loading circle and calls actionAfterTimerEnd. The caller sets actionAfterTimerEnd before it
 * calls ShowWaitingToStartGameMessage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QuickGameActionText : MonoBehaviour
{
    private Sprite[] circleSprites;
    public CanvasGroup searchingForPlayersCanvasGroup;
    public CanvasGroup waitingToStartGameCanvasGroup;
    public Image circleImage;
    public Text secondsNumber;
    public UnityEngine.Events.UnityAction actionAfterTimerEnd;
    private Coroutine changingMessageCoroutine;
    private string path = "QuickGameLobby/LoadingCircle/";

    private void Awake()
    {
        LoadCircleImages();
    }

    /// <summary>
    /// Shows 39 sprites over 3 seconds, about 0.077 s each, with the seconds left rounded up, which
    /// reads 3, 2 and then 1.
    /// </summary>
    IEnumerator Timer()
    {
        float seconds = 3;
        float oneImageTime = seconds / circleSprites.Length;
        int spriteCounter = 0;
        float startTime = Time.time;

        while (spriteCounter < circleSprites.Length)
        {
            circleImage.sprite = circleSprites[spriteCounter];
            spriteCounter += 1;
            secondsNumber.text = Mathf.CeilToInt(seconds - (Time.time - startTime)).ToString();
            yield return new WaitForSeconds(oneImageTime);
        }
        if (actionAfterTimerEnd != null)
            actionAfterTimerEnd();
    }

    /// <summary>
    /// The coroutine field is never cleared, so only the first call on this object starts the
    /// sequence.
    /// </summary>
    public void ShowWaitingToStartGameMessage()
    {
        if (changingMessageCoroutine == null)
            changingMessageCoroutine = StartCoroutine(ChangeActiveMessage());
    }

    /// <summary>
    /// Fades the searching group out and then the waiting group in, each by 6 * fixedDeltaTime per
    /// physics step, and then starts the countdown.
    /// </summary>
    IEnumerator ChangeActiveMessage()
    {
        while (searchingForPlayersCanvasGroup.alpha > 0)
        {
            searchingForPlayersCanvasGroup.alpha -= 6 * Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        while (waitingToStartGameCanvasGroup.alpha < 1)
        {
            waitingToStartGameCanvasGroup.alpha += 6 * Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        StartCoroutine(Timer());
    }

    private void LoadCircleImages()
    {
        circleSprites = new Sprite[39];
        for (int i = 0; i < circleSprites.Length; i++)
        {
            string spriteName = string.Empty;
            // Indices 0 to 9 get a leading zero, so the names run from loading_circle00 to
            // loading_circle38.
            if (i <= 9)
            {
                spriteName = "loading_circle0" + i.ToString();
            }
            else
            {
                spriteName = "loading_circle" + i.ToString();
            }
            circleSprites[i] = Resources.Load<Sprite>(path + spriteName);
        }
    }
}
