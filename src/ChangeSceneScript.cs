/*
 * Saves user preferences, then passes a scene name to the loading canvas controller cached in
 * Start, which runs the scene transition.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChangeSceneScript : MonoBehaviour {
    private LoadingCanvasController loadingCanvasController;
    
     // Get objects.
    public void Start() {
        loadingCanvasController = GameObject.Find ("LoadingCanvas").GetComponent<LoadingCanvasController>();
    }

	public void ChangeScene (string sceneName)
	{
        // Saving comes before loading so the current player data is stored before the scene
        // changes.
        UserPreferences userPreferences = GameObject.Find("Utilities").GetComponent<UserPreferences>();
        userPreferences.Save(false);

        loadingCanvasController.StartLoadingCanvasAnimation(sceneName);
	}
}
