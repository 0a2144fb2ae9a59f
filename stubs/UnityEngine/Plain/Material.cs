// Stand-in for Unity's UnityEngine.Material (plain: a named copyable asset; shader properties are ignored).
namespace UnityEngine
{
    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source.name; }

        public void SetFloat(string name, float value) { }
    }
}
