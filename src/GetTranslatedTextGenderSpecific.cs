/*
 * Chooses between a male and a female translation section by the player's gender.
 */
using UnityEngine;

public class GetTranslatedTextGenderSpecific : GetTranslatedText {

    UserPreferences userPreferences;

    public string sectionNameFemale = string.Empty;
    private bool isMale = true;

    private void Awake() {
        userPreferences = GameObject.FindObjectOfType<UserPreferences>();
    }

    protected override void Start () {
        // isMale must be set before base.Start, because base.Start calls the override below.
        isMale = userPreferences.playerData.playerGender == Globals.GENDER.MALE ? true : false;
        base.Start();
	}

    public override void SetPanelText(string sectionNameToSet) {
        // The argument is replaced, so callers cannot pick any section other than these two.
        sectionNameToSet = isMale ? this.sectionName : this.sectionNameFemale;
        base.SetPanelText(sectionNameToSet);
    }
}
