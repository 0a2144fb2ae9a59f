// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (plain: keep values, draw nothing).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

        /// <summary>
        /// Empty here, while in Unity it brings all canvases up to date.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
