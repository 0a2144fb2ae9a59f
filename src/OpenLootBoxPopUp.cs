/*
 * Popup behaviour that, on Awake, finds its open button time text and its time-left label and
 * value among its children by name.
 */
using UnityEngine;
using UnityEngine.UI;
public class OpenLootBoxPopUp : MonoBehaviour
{
    #region MonoBehaviour methods
    private Text timeToOpenTextComponent;
    private Text timeLeftText;
    private Text timeLeftValue;


    private void Awake() {
        DefineConnections();
    }

    #endregion
    #region Awake related methods

    #region Joint related methods

    /// <summary>
    /// Each text is found by the child's name, so renaming these children in the popup prefab
    /// breaks the lookup.
    /// </summary>
    private void DefineConnections() {
        timeToOpenTextComponent = this.transform.FindDeepChild("OpenButtonTime").GetComponent<Text>();
        timeLeftText = this.transform.FindDeepChild("LeftTimeCounter_Text").GetComponent<Text>();
        timeLeftValue = this.transform.FindDeepChild("LeftTimeCounter_Value").GetComponent<Text>();
    } 
    #endregion
    #endregion
    #region Other methods
    public void InitializePopUp(bool openingWithMoney, bool activeTimeCounter) {

    }

    public void OnLootBoxDetailsClick() {

    }

    public void OnOpenButtonClick() {

    }

    public void OnCloseButtonClick() {

    }
    #endregion
}
