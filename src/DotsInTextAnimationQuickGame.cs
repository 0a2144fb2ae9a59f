/*
 * Shows one, two, then three dots in the attached Text, one step per second, and starts again at
 * one for as long as the object is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DotsInTextAnimationQuickGame : MonoBehaviour {
  Text textComponent;
  int dots = 1;

  void Start() {
    textComponent = GetComponent<Text>();
    textComponent.text = string.Empty;
    StartCoroutine(animateDots());
  }

  IEnumerator animateDots() {
    while(true) {
      string dotsSuffix = string.Empty;
      for(int i = 0; i < dots; i++) {
        dotsSuffix += ".";
      }
      textComponent.text = dotsSuffix;
      if(dots < 3) dots++;
      else if (dots == 3) dots = 1;
      yield return new WaitForSeconds(1);
    }
  }
}
