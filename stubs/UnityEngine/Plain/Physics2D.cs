// Stand-in for Unity's 2D physics (plain: bodies and colliders keep values, nothing is simulated, rays hit nothing).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }

        public void AddForce(Vector2 force) { }
    }

    public class Collider2D : Behaviour
    {
        public float friction { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D();
    }
}
