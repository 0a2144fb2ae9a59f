/*
 * Keeps a stack of back-button handlers. When Escape is pressed on Android or in the Windows
 * editor, it calls only the most recently registered handler that still exists. Objects register
 * and unregister themselves; registration ignores duplicates and returns whether the list changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackManager : MonoBehaviour
{
    public List<IBackAction> backObjects = new List<IBackAction>();

    public bool RegisterObject(IBackAction backObject)
    {
        bool objectRegistered = false;
        for(int i=0; i<backObjects.Count; i++)
        {
            if (backObjects[i] == backObject)
            {
                objectRegistered = true;
                break;
            }
        }

        if (!objectRegistered)
        {
            backObjects.Add(backObject);
            return true;
        }
        return false;
    }

    public bool UnregisterObject(IBackAction backObject)
    {
        for(int i=0; i<backObjects.Count; i++)
        {
            if(backObjects[i] == backObject)
            {
                backObjects.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                InvokeBackAction();
            }
        }
    }

    public void InvokeBackAction()
    {
        // Walks from the newest entry down. The cast to UnityEngine.Object makes Unity's
        // destroyed-object null check apply, so destroyed handlers are removed and the next older
        // one is tried.
        for(int i= backObjects.Count-1; i>=0; i--)
        {
            if ((Object)backObjects[i] == null)
            {
                backObjects.RemoveAt(i);
            }
            else
            {
                backObjects[i].OnBackAction();
                break;
            }
        }
    }
}
