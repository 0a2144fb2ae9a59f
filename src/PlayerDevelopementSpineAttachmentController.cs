/*
 * Replaces the inherited slot lists in Start, so the base class defaults apply only to calls made
 * before Start runs. The lists match the base ones except footSlots, which here leaves out the
 * separate c_l_ski and c_r_ski entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerDevelopementSpineAttachmentController : SpineAttachmentController
{
    void Start()
    {
        this.slotsDatas = new List<SlotData>()
        {
            new SlotData(slotName: "a_head")
        };

        // a_head_accesory is nullable, so a helmet skin without that attachment empties the slot
        // instead of keeping the previous accessory.
        helmetSlots = new List<SlotData>()
        {
            new SlotData(slotName: "a_head"),
            new SlotData(slotName: "a_neck"),
            new SlotData(slotName: "a_head_accesory", nullable: true),
        };

        this.eyesSlots = new List<SlotData>()
        {
            new SlotData(slotName: "r_eye_a"),
            new SlotData(slotName: "l_eye_a"),
        };

        this.pupilSlots = new List<SlotData>()
        {
            new SlotData(slotName: "r_eye_b"),
            new SlotData(slotName: "l_eye_b"),
        };

        this.eyeBrows = new List<SlotData>()
        {
            new SlotData(slotName: "l_eyebrow"),
            new SlotData(slotName: "r_eyebrow"),
        };

        this.rest = new List<SlotData>()
        {
            new SlotData(slotName: "mouth")
        };

        // Setting a foot skin here changes the two feet and the "ski" slot, whose attachment name
        // ends in c_l_ski, but not the c_l_ski and c_r_ski slots listed in skisSlots.
        this.footSlots = new List<SlotData>()
        {
            new SlotData(slotName: "c_l_foot"),
            new SlotData(slotName: "c_r_foot"),
            new SlotData(slotName: "ski" ,attachmentSuffix: "c_l_ski" ),
        };

        this.torsoSlots = new List<SlotData>()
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

        this.skisSlots = new List<SlotData>()
        {
            new SlotData(slotName: "c_l_ski"),
            new SlotData(slotName: "c_r_ski"),
        };
    }
}
