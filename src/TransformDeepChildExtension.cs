/*
 * Adds Transform extensions that search all descendants by name. Each level checks its direct
 * children first, then recurses into each child in order, and returns the first match or null.
 */
using UnityEngine;

public static class TransformDeepChildExtension {
	public static Transform FindDeepChild(this Transform aParent, string aName){
		var result = aParent.Find(aName);
		if (result != null)
			return result;
		foreach(Transform child in aParent){
			result = child.FindDeepChild(aName);
			if (result != null)
				return result;
		}
		return null;
	}

	public static GameObject FindDeepChildAsGameObject(this Transform aParent, string aName) {
		var result = aParent.FindDeepChild(aName);
		if (result != null)
			return result.gameObject;

		return null;
	}
}
