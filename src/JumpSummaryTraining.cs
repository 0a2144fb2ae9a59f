/*
 * Shows the result screen for training jumps. Start wires the Retry and LeaveTraining buttons.
 * SummarizeJump shows the canvas and fills only distance and points, with no place, stored travel
 * distance or emotions. Retry plays the Exit animation, resets the training through
 * TrainingController and hides the canvas shortly after; leaving loads the main menu through the
 * loading canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class JumpSummaryTraining : JumpSummary
{
    void Start()
    {
        GameObject resetButton = transform.FindDeepChildAsGameObject("Retry");
        GameObject exitButton = transform.FindDeepChildAsGameObject("LeaveTraining");

        resetButton.GetComponent<Button>().onClick.AddListener(OnResetButtonClicked);
        exitButton.GetComponent<Button>().onClick.AddListener(OnExitButtonClicked);
    }

    public void OnPauseButtonClicked()
    {
        TrainingController x = FindObjectOfType<TrainingController>();
        x.OnBackButtonPressed();
    }

    public override void SummarizeJump(float jumpQuality, float flightStability, LandType landType, int hillSize, int pointK, float jumpLength)
    {
        // Stops a DisableCanvas still waiting from an earlier retry, which would otherwise hide
        // the screen that is about to be shown.
        StopAllCoroutines();
        SetActiveElements(true, true);
        GetComponent<Canvas>().enabled = true;
        // Raycast blocking on the first CanvasGroup is turned back on so the screen receives
        // clicks again.
        GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;

        notes = GameObject.Find("UI_Notes_Group");
        info = GameObject.Find("PlayerInfo").GetComponentsInChildren<Text>();
        CalculateNotes cn = notes.GetComponentInChildren<CalculateNotes>();
        cn.calculateNotes(jumpQuality, flightStability, landType);

        info[1].text = jumpLength + " m";

        GetComponentsInChildren<CanvasGroup>()[0].alpha = 1.0f;
        GetComponentsInChildren<CanvasGroup>()[1].alpha = 0.0f;
        GetComponentsInChildren<CanvasGroup>()[2].alpha = 0.0f;

        float totalPoints = CalculateKPoints.getKPoints(hillSize, pointK, jumpLength) + cn.calculateNotes(jumpQuality, flightStability, landType);
        if (totalPoints <= 0)
        {
            totalPoints = 0;
        }

        info[3].text = totalPoints.ToString("F1");

        cn.showNotes();

        GetComponentInChildren<Animator>().SetTrigger("Enter");
    }

    public void OnExitButtonClicked()
    {
        Debug.Log("Exit");

        LoadingCanvasController loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");

    }

    public void OnResetButtonClicked()
    {
        GetComponentInChildren<Animator>().SetTrigger("Exit");
        StartCoroutine(DisableCanvas());

        TrainingController x = FindObjectOfType<TrainingController>();
        x.OnGameResumeWithStateReset();
    }

    protected IEnumerator DisableCanvas()
    {
        // A real-time wait, so it still ends when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(1.4f); //wait for animation to end
        GetComponent<Canvas>().enabled = false;
        // Hides the elements again at once, restoring their state before the next summary.
        SetActiveElements(false, true);
    }

  




}
