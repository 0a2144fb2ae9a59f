/*
 * Extension that finds a descendant by name through FindDeepChild and returns its component of
 * type T; any exception during the lookup yields default(T) instead of propagating.
 */
using UnityEngine;

public static class GetComponentFromChild 
{
    public static T GetComponentFromNamedChild<T>(this GameObject gameObject, string childName)
    {
        try
        {
            Transform parentTransofrm = gameObject.transform;
            Transform childTransfrom = parentTransofrm.FindDeepChild(childName);
            return childTransfrom.GetComponent<T>();
        }
        catch
        {
            return default(T);
        }
    }
}
