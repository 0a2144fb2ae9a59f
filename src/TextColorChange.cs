using UnityEngine;
using UnityEngine.UI;

public class TextColorChange : MonoBehaviour {

    // Used to change text colors, as far as I know can be connected to Unity iTween.
    private void OnTextColorTweenUpdate(Color value) {
        GetComponent<Text>().color = value;
    }

    /// <summary>
    /// Moves only the x coordinate; y keeps its current value.
    /// </summary>
    private void OnTextMoveUpdate(float value) {
        GetComponent<RectTransform>().localPosition = new Vector2(value, GetComponent<RectTransform>().localPosition.y);
    }

}
