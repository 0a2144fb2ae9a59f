// Stand-in for Unity's renderers and meshes (plain: keep values, draw nothing).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Kept as set, not derived from sprite, mesh and transform as in Unity.
        /// </summary>
        public Bounds bounds { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }
}
