// Stand-in for Unity's UnityEngine.Sprite (plain: keeps its rect and pivot, draws nothing).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        const float PixelsPerUnit = 100f;

        Vector2 normalizedPivot = new Vector2(0.5f, 0.5f);

        public Rect rect { get; private set; }
        public Rect textureRect => rect;

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / PixelsPerUnit, rect.height / PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - normalizedPivot.x) * size.x, (0.5f - normalizedPivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, normalizedPivot = pivot };
    }
}
