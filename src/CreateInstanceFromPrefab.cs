/*
 * Creates a new instance of the assigned object on every OnClick call.
 */
using UnityEngine;

public class CreateInstanceFromPrefab : MonoBehaviour {

	public Object prefabToInstantiate;	

	public void OnClick() 
	{
		Instantiate(prefabToInstantiate);	
	}
}
