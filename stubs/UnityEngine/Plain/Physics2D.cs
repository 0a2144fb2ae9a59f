// Stand-in for Unity's 2D physics (plain: bodies and colliders keep values, nothing is simulated; rays hit only the edges of active polygon colliders).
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

        /// <summary>
        /// A ray that starts inside a polygon hits that polygon's far edge here, while Unity by
        /// default reports the collider it starts in, at distance zero.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            direction = direction.normalized;
            foreach (PolygonCollider2D c in Object.FindObjectsOfType(typeof(PolygonCollider2D)))
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                for (int i = 0; i < c.points.Length; i++)
                {
                    Vector2 a = c.transform.TransformPoint(c.points[i]);
                    Vector2 edge = (Vector2)c.transform.TransformPoint(c.points[(i + 1) % c.points.Length]) - a;
                    Vector2 d = a - origin;
                    float den = direction.x * edge.y - direction.y * edge.x;
                    if (Mathf.Abs(den) < 1e-6f) continue;
                    float t = (d.x * edge.y - d.y * edge.x) / den, s = (d.x * direction.y - d.y * direction.x) / den;
                    if (t < 0f || t > distance || s < 0f || s > 1f || (hit.collider != null && t >= hit.distance)) continue;
                    hit = new RaycastHit2D { collider = c, point = origin + direction * t, distance = t };
                }
            }
            return hit;
        }
    }
}
