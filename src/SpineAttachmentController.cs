/*
 * Dresses a Spine skeleton in numbered skins. Each body part (helmet, torso, foot) has a list of
 * SlotData, and an attachment name is built from a two-digit skin folder plus the slot's suffix,
 * with a gender ending added for helmets. SetAttachment, SetSkinSet and SetCurrentPlayerSkin route
 * to SetHelmet, SetTorso and SetFoot, which switch only to attachments the skeleton actually has.
 * Helmets also recolour eyes and pupils from ItemsDataController data and pick gendered eyebrows;
 * genderToSet is shared state that must be set before those names are built. A black helmet tint
 * is reapplied every frame in LateUpdate.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SkeletonAnimation))]
public class SpineAttachmentController : MonoBehaviour
{
    /// <summary>
    /// Describes one skeleton slot: its name, the attachment suffix that follows the skin folder,
    /// and whether a missing helmet attachment empties the slot.
    /// </summary>
    public class SlotData
	{
        string slotName;
        string attachmentSuffix;
        bool nullable;
        public string SlotName => slotName;
        /// <summary>
        /// Falls back to the slot name when no suffix was given, e.g. SlotData("c_l_foot") has
        /// suffix "c_l_foot", while SlotData("ski", "c_l_ski") has "c_l_ski".
        /// </summary>
        public string Suffix => attachmentSuffix == string.Empty ? slotName : attachmentSuffix;
        public bool Nullable => nullable;

        public SlotData(string slotName, string attachmentSuffix = "", bool nullable = false)
		{
            this.slotName = slotName;
            this.attachmentSuffix = attachmentSuffix;
            this.nullable = nullable;
		}
	}

	[SpineSlot] public string testSlot;
    [SpineAttachment] public string testAttachment;

    protected Spine.Unity.SkeletonAnimation skeletonAnimation;
    protected ItemsDataController itemsDataController;
    protected UserPreferences userPreferences;
    /// <summary>
    /// Read by GetGenderName and GetGenderEyebrow; set by SetCurrentUserGender or by the public
    /// SetHelmet overload before each helmet change.
    /// </summary>
    Globals.GENDER genderToSet;

    protected List<SlotData> slotsDatas = new List<SlotData>() 
    {
        new SlotData(slotName: "a_head")
    };

    protected List<SlotData> helmetSlots = new List<SlotData>() 
    {
        new SlotData(slotName: "a_head"),
        new SlotData(slotName: "a_neck"),
        new SlotData(slotName: "a_head_accesory", nullable: true),
    };

    protected List<SlotData> eyesSlots = new List<SlotData>()
    {
        new SlotData(slotName: "r_eye_a"),
        new SlotData(slotName: "l_eye_a"),
    };

    protected List<SlotData> pupilSlots = new List<SlotData>()
    {
        new SlotData(slotName: "r_eye_b"),
        new SlotData(slotName: "l_eye_b"),
    };

    protected List<SlotData> eyeBrows = new List<SlotData>()
    {
        new SlotData(slotName: "l_eyebrow"),
        new SlotData(slotName: "r_eyebrow"),
    };

    protected List<SlotData> rest = new List<SlotData>()
    {
        new SlotData(slotName: "mouth")
    };

    protected List<SlotData> footSlots = new List<SlotData>()
    {
        new SlotData(slotName: "c_l_foot"),
        new SlotData(slotName: "c_r_foot"),
        new SlotData(slotName: "ski" ,attachmentSuffix: "c_l_ski" ),
        new SlotData(slotName: "c_l_ski"),
        new SlotData(slotName: "c_r_ski"),
    };

    protected List<SlotData> torsoSlots = new List<SlotData>()
    {
        new SlotData(slotName: "b_torso" ),
        new SlotData(slotName: "b_l_upper_arm"),
        new SlotData(slotName: "b_l_lower_arm"),
        new SlotData(slotName: "b_l_hand"),
        new SlotData(slotName: "b_r_upper_arm"),
        new SlotData(slotName: "b_r_lower_arm"),
        new SlotData(slotName: "b_r_hand"),
        new SlotData(slotName: "b_l_upper_leg"),
        new SlotData(slotName: "b_l_lower_leg"),
        new SlotData(slotName: "b_r_upper_leg"),
        new SlotData(slotName: "b_r_lower_leg")
    };

    protected List<SlotData> skisSlots = new List<SlotData>()
    {
        new SlotData(slotName: "c_l_ski"),
        new SlotData(slotName: "c_r_ski"),
    };

    /// <summary>
    /// ItemsDataController and UserPreferences may be absent; in that case helmet colouring and
    /// SetCurrentPlayerSkin return early, and the gender falls back to male.
    /// </summary>
    void Awake()
    {
        this.skeletonAnimation = GetComponent<SkeletonAnimation>();
        this.itemsDataController = FindObjectOfType<ItemsDataController>();

        this.userPreferences = GameObject.FindObjectOfType<UserPreferences>();
    }

    /// <summary>
    /// Set by SetSlotColour when the helmet colour is black, so that LateUpdate keeps eyes, pupils
    /// and eyebrows black over the item colours set by SetColoursAndEyebrowsForHelmetSlots.
    /// </summary>
    bool overrideColours = false;

    void LateUpdate()
    {
        if (overrideColours)
        {
            SetSlotsColour(eyesSlots, Color.black);
            SetSlotsColour(pupilSlots, Color.black);
            SetSlotsColour(eyeBrows, Color.black);
        }
    }

    /// <summary>
    /// Any other SkinParts value is ignored.
    /// </summary>
    public void SetAttachment(int skinId, SkinParts skinPart)
    {
        switch (skinPart)
        {
            case SkinParts.HELMET:
                SetHelmet(skinId);
                break;
            case SkinParts.TORSO:
                SetTorso(skinId);
                break;
            case SkinParts.FOOT:
                SetFoot(skinId);
                break;
        }
    }

    public void SetSlotColour(SkinParts skinPart, Color color)
    {
        switch (skinPart)
        {
            case SkinParts.HELMET:
                SetSlotsColour(this.helmetSlots, color);
                SetSlotsColour(this.eyesSlots, color);
                SetSlotsColour(this.pupilSlots, color);
                SetSlotsColour(this.eyeBrows, color);
                SetSlotsColour(this.rest, color);

                // Any non-black helmet colour, such as the white used by SetCurrentPlayerSkin,
                // turns the per-frame override off.
                this.overrideColours = color == Color.black;

                break;
            case SkinParts.TORSO:
                SetSlotsColour(this.torsoSlots, color);
                break;
            case SkinParts.FOOT:
                SetSlotsColour(this.footSlots, color);
                break;
        }
    }

    protected void SetHelmet(int skinId)
    {
        SetCurrentUserGender();

        this.SetHelmetAttachmentsFromList(skinId, this.helmetSlots);
        this.SetColoursAndEyebrowsForHelmetSlots(skinId);
    }

    /// <summary>
    /// Uses the given gender instead of reading it from UserPreferences.
    /// </summary>
    public void SetHelmet(int skinId, Globals.GENDER gender)
    {
        this.genderToSet = gender;

        this.SetHelmetAttachmentsFromList(skinId, this.helmetSlots);
        this.SetColoursAndEyebrowsForHelmetSlots(skinId);
    }

    protected void SetCurrentUserGender()
	{
        // Without preferences the gender defaults to male; any saved gender other than MALE maps
        // to FEMALE.
        if (this.userPreferences == null)
		{
            this.genderToSet = Globals.GENDER.MALE;
            return;
        }

        if (this.userPreferences.playerData.playerGender == Globals.GENDER.MALE)
		{
            this.genderToSet = Globals.GENDER.MALE;
        }
        else
		{
            this.genderToSet = Globals.GENDER.FEMALE;
        }
	}

    protected void SetColoursAndEyebrowsForHelmetSlots(int skinId)
	{
        if (itemsDataController == null)
        {
            return;
        }

        // A skin with no helmet data leaves eye colours and eyebrows as they were.
        var itemData = this.itemsDataController.GetHelmetData(skinId);
        if (itemData == null)
        {
            return;
        }

        for (int i = 0; i < eyesSlots.Count; i++)
        {
            var colour = itemData.a_colour;
            var slot = skeletonAnimation.skeleton.FindSlot(eyesSlots[i].Suffix);

            slot.SetColor(colour);
        }

        for (int i = 0; i < pupilSlots.Count; i++)
        {
            var colour = itemData.b_colour;
            var slot = skeletonAnimation.skeleton.FindSlot(pupilSlots[i].Suffix);

            slot.SetColor(colour);
        }

        for (int i = 0; i < eyeBrows.Count; i++)
        {
            var prefix = GetGenderEyebrow();
            // For a male, slot l_eyebrow gets attachment "face_elements/m_l_eyebrow"; the suffix
            // doubles as the slot name.
            var attachmentName = prefix + eyeBrows[i].Suffix;

            skeletonAnimation.skeleton.SetAttachment(eyeBrows[i].Suffix, attachmentName);
        }
    }

    protected void SetTorso(int skinId)
    {
        this.SetAttachmentsFromList(skinId, this.torsoSlots);
    }

    protected void SetFoot(int skinId)
    {
        this.SetAttachmentsFromList(skinId, this.footSlots);
    }

    /// <summary>
    /// Unlike SetAttachmentsFromList, this uses the suffix as the slot name and adds a gender
    /// ending, e.g. skin 3 for a female gives "03/a_head_female" in slot a_head.
    /// </summary>
    protected void SetHelmetAttachmentsFromList(int skinId, List<SlotData> slotNames)
    {
        string offset = GenerateOffset(skinId);
        int count = slotNames.Count;

        for (int i = 0; i < count; i++)
        {
            string slot = slotNames[i].Suffix;
            string name = offset + slot + GetGenderName();

            var attachment = skeletonAnimation.skeleton.GetAttachment(slot, name);

            // A missing attachment leaves the slot unchanged, unless the entry is nullable; then
            // the slot is emptied so an old accessory does not remain.
            if (attachment != null)
            {
                skeletonAnimation.skeleton.SetAttachment(slot, name);
            }
            else if (attachment == null && slotNames[i].Nullable)
            {
                skeletonAnimation.skeleton.SetAttachment(slot, null);
            }
        }
    }

    /// <summary>
    /// Looks slots up by SlotName and skips names the skeleton lacks.
    /// </summary>
    protected void SetSlotsColour(List<SlotData> slots, Color colour)
    {
        foreach (var slot in slots)
        {
            var slotReference = skeletonAnimation.skeleton.FindSlot(slot.SlotName);
            if (slotReference != null)
            {
                slotReference.SetColor(colour);
            }
        }
    }

    protected string GetGenderName()
    {
        if (genderToSet == Globals.GENDER.MALE)
        {
            return "_male";
        }

        return "_female";
    }

    protected string GetGenderEyebrow()
    {
        string prefix = "face_elements/";

        if (genderToSet == Globals.GENDER.MALE)
        {
            prefix += "m_";
        }
        else
        {
            prefix += "f_";
        }

        return prefix;
    }

    /// <summary>
    /// The attachment name is folder plus suffix, e.g. skin 12 and slot b_torso give "12/b_torso";
    /// names the skeleton lacks are skipped, so the slot keeps its current attachment.
    /// </summary>
    protected void SetAttachmentsFromList(int skinId, List<SlotData> slotNames)
    {
        string offset = GenerateOffset(skinId);
        int count = slotNames.Count;

        for (int i = 0; i < count; i++)
        {
            string slot = slotNames[i].SlotName;
            string name = offset + slotNames[i].Suffix;

            if (skeletonAnimation.skeleton.GetAttachment(slot, name) != null)
            {
                skeletonAnimation.skeleton.SetAttachment(slot, name);
            }
        }
    }

    protected void SetSlotsState(List<string> slotsNames, bool state)
    {
        foreach (var slotName in slotsNames)
        {
            var slot = skeletonAnimation.skeleton.FindSlot(slotName);
        }
    }

    /// <summary>
    /// Pads ids below 10 to two digits: 5 gives "05/", while 10 gives "10/".
    /// </summary>
    protected string GenerateOffset(int skinId)
    {
        if (skinId < 10)
        {
            return "0" + skinId.ToString() + "/";
        }
        else
        {
            return skinId.ToString() + "/";
        }
    }

    /// <summary>
    /// Empties the slots listed in skisSlots; AttachSkisAttachments reapplies the saved foot skin.
    /// </summary>
    public void DetachSkisAttachments()
    {
        for (int i = 0; i < skisSlots.Count; ++i)
        {
            this.DetachAttachment(skisSlots[i].Suffix);
        }
    }

    public void AttachSkisAttachments()
    {
        // Reads UserPreferences without a null check, so it needs preferences to be present,
        // unlike SetCurrentPlayerSkin.
        var skiId = this.userPreferences.playerData.jumperData.foot;
        this.SetFoot(skiId);
    }

    protected void DetachAttachment(string slotName)
    {
        skeletonAnimation.skeleton.SetAttachment(slotName, null);
    }

    /// <summary>
    /// Gives all three parts the same skin id; the helmet gender comes from the current user.
    /// </summary>
    public void SetSkinSet(int skinId)
    {
        Debug.Log("IN SetSkinSet(" + skinId.ToString() + ")");

        SetFoot(skinId);
        SetTorso(skinId);
        SetHelmet(skinId);
    }

    public void SetCurrentPlayerSkin()
    {
        if (this.userPreferences == null)
        {
            return;
        }

        // Resets all tints to white first, which also turns off the black helmet override, before
        // applying the saved foot, torso and helmet ids.
        this.SetSlotColour(SkinParts.HELMET, Color.white);
        this.SetSlotColour(SkinParts.FOOT, Color.white);
        this.SetSlotColour(SkinParts.TORSO, Color.white);

        this.SetFoot(this.userPreferences.playerData.jumperData.foot);
        this.SetTorso(this.userPreferences.playerData.jumperData.torso);
        this.SetHelmet(this.userPreferences.playerData.jumperData.head);
    }
}
