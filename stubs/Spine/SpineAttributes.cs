// Stand-in for spine-unity's Inspector attributes [SpineBone] [SpineSlot] [SpineAnimation] [SpineAttachment] (markers only).
using System;

namespace Spine.Unity
{
	public class SpineBone : Attribute { }

	public class SpineSlot : Attribute { }

	public class SpineAnimation : Attribute { }

	public class SpineAttachment : Attribute { }
}
