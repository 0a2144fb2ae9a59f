using UnityEngine;

public class PickCharacterController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        DefineConnections();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void DefineConnections()
    {
       
    }
}
