// Stand-in for Unity's UnityEngine.KeyCode (the keys the game reads, with Unity's values).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32
    }
}
