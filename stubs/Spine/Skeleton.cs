// Stand-in for Spine's Skeleton, Bone, Slot and Attachment (plain: bones and slots made on first look-up, slots keep attachment and colour).
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
		readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

		public Bone FindBone(string boneName)
		{
			// An unknown name adds a new bone here, as FindSlot adds a slot. Spine returns null.
			if (!bones.TryGetValue(boneName, out var bone)) bones[boneName] = bone = new Bone();
			return bone;
		}

		public Slot FindSlot(string slotName)
		{
			if (!slots.TryGetValue(slotName, out var slot)) slots[slotName] = slot = new Slot();
			return slot;
		}

		public Attachment GetAttachment(string slotName, string attachmentName) => new Attachment(attachmentName);

		public void SetAttachment(string slotName, string attachmentName)
		{
			FindSlot(slotName).Attachment = attachmentName == null ? null : new Attachment(attachmentName);
		}

		/// <summary>
		/// Does nothing here. Spine computes world transforms.
		/// </summary>
		public void UpdateWorldTransform() { }
	}

	public class Bone
	{
		public float worldX, worldY, rotation;

		public float WorldToLocalRotation(float worldRotation) => worldRotation;
	}

	public class Slot
	{
		public Attachment Attachment { get; set; }
		public float R { get; set; } = 1f;
		public float G { get; set; } = 1f;
		public float B { get; set; } = 1f;
		public float A { get; set; } = 1f;
	}

	public class Attachment
	{
		public string Name { get; }

		public Attachment(string name) { Name = name; }
	}
}
