// Stand-in for Unity's UnityEngine.Camera (plain: keeps its settings; screen-to-world is the plain projection).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                        return camera;
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 origin = transform.position;
            // Ignores the camera's rotation and places the point along world axes, where Unity
            // uses the camera's orientation.
            return new Vector3(origin.x + (position.x * 2f - 1f) * halfHeight * aspect, origin.y + (position.y * 2f - 1f) * halfHeight, origin.z + position.z);
        }
    }
}
