/*
 * Shows the result screen for the tutorial jump. Like the training variant, it shows distance and
 * points with no place or emotions, but it also makes the third CanvasGroup visible and offers
 * only an exit button. Exit goes to the main menu through the loading canvas, or loads the scene
 * directly when no loading canvas exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class JumpSummaryTutorial : JumpSummary
{
    void Start()
    {
        GameObject exitButton = transform.FindDeepChildAsGameObject("LeaveTraining");

        exitButton.GetComponent<Button>().onClick.AddListener(OnExitButtonClicked);
    }

    public override void SummarizeJump(float jumpQuality, float flightStability, LandType landType, int hillSize, int pointK, float jumpLength)
    {
        SetActiveElements(true, true);
        GetComponent<Canvas>().enabled = true;
        GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;

        notes = GameObject.Find("UI_Notes_Group");
        info = GameObject.Find("PlayerInfo").GetComponentsInChildren<Text>();
        CalculateNotes cn = notes.GetComponentInChildren<CalculateNotes>();
        cn.calculateNotes(jumpQuality, flightStability, landType);

        info[1].text = jumpLength + " m";

        GetComponentsInChildren<CanvasGroup>()[0].alpha = 1.0f;
        GetComponentsInChildren<CanvasGroup>()[1].alpha = 0.0f;
        // Unlike training, the third CanvasGroup stays visible here.
        GetComponentsInChildren<CanvasGroup>()[2].alpha = 1.0f;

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
        LoadingCanvasController loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        if (loadingCanvasController == null)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
        }
    }
}
