/*
 * Runs the in-game pause menu. Activating it pauses each active AudioSource and shows the panel's
 * parent object. Its resume, restart and exit buttons all set Time.timeScale back to 1 before
 * acting. Restart resets the game info on Globals and reloads the active scene, and exit loads
 * "MainMenu"; both go through a LoadingCanvasController when one exists and otherwise call
 * SceneManager directly. Resume and the back action share one path, which runs only after
 * OnActivate has set isPanelActive and which ends in GameController.OnGameResume.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PausePanelController : MonoBehaviour, IBackAction {

    public Button resumeButton;
    public Button restartButton;
    public Button exitButton;
    /// <summary>
    /// Set by OnActivate and cleared on resume, so a resume or back action before activation, or a
    /// second one after resuming, does nothing.
    /// </summary>
    protected bool isPanelActive = false;

    protected CanvasGroup canvasGroup;
    protected GameController gameController;
    protected string backButton = "Cancel";

    private AudioSource[] allAudioSources;

    // Use this for initialization
    void Awake () {
        canvasGroup = GetComponent<CanvasGroup>();
        gameController = FindObjectOfType<GameController>();
        
        if (resumeButton != null) {
            resumeButton.onClick.AddListener(OnResumeButtonPressed);
        }

        if (restartButton != null) {
            restartButton.onClick.AddListener(OnRestartButtonPressed);
        }

        if (exitButton != null) {
            exitButton.onClick.AddListener(OnExitButtonPressed);
        }

    }

    public void OnActivate()
    {

        allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];

        foreach (AudioSource audioS in allAudioSources)
        {
            audioS.Pause();    
        }

        isPanelActive = true;
        // The panel is shown by activating its parent, and Deactivate hides that same parent
        // object.
        transform.parent.gameObject.SetActive(true);
    }

    public void Deactivate()
    {

        transform.parent.gameObject.SetActive(false);
    }

    public void OnDeactivate()
    {

        // Only notifies the game controller; the panel's visibility, isPanelActive and timeScale
        // are left unchanged here.
        gameController.OnGameResume();
    }

    public void OnExitButtonPressed() {
        // timeScale persists across scene loads, so it is restored first to keep the next scene
        // from running at the paused scale.
        Time.timeScale = 1.0f;
        ChangeSceneOnExitButtonPressed();
    }

    protected void ChangeSceneOnExitButtonPressed() {
        LoadingCanvasController loadingCanvasController = FindObjectOfType(typeof(LoadingCanvasController)) as LoadingCanvasController;
        if (loadingCanvasController == null)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
        }

    }

    public void OnRestartButtonPressed()
    {
        AudioController audioController = FindObjectOfType<AudioController>();
        audioController.Play("snd_button", null, true, false);

        Time.timeScale = 1.0f;
        Globals globalObject = FindObjectOfType(typeof(Globals)) as Globals;
        // Game info is reset before the reload so the reloaded scene starts from a fresh state.
        globalObject.gameInfo.resetGame();
        ChangeSceneOnResetButtonPressed();
    }

    protected void ChangeSceneOnResetButtonPressed()
    {
        LoadingCanvasController loadingCanvasController = FindObjectOfType(typeof(LoadingCanvasController)) as LoadingCanvasController;
        if (loadingCanvasController == null)
        {
            Scene scene = SceneManager.GetActiveScene();
            SceneManager.LoadScene(scene.name);
        }
        else
        {
            loadingCanvasController.StartLoadingCanvasAnimation(SceneManager.GetActiveScene().name);
        }

    }

    public void OnResumeButtonPressed() {
        // Without this guard, a back action while the panel is hidden would also reset timeScale
        // and resume the game.
        if (!isPanelActive)
        {
            return;
        }

        Time.timeScale = 1.0f;
        isPanelActive = false;

        AudioController audioController = FindObjectOfType<AudioController>();
        audioController.Play("snd_button", null, true, false);

        gameController.OnGameResume();

    }

    public void OnBackAction()
    {
        OnResumeButtonPressed();
    }
}
