// Stand-in for Unity's UnityEngine.Texture and Texture2D (plain: keeps size and the bytes given, draws nothing).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] data;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public bool LoadImage(byte[] data) { this.data = data; return data != null && data.Length > 0; }
        public byte[] EncodeToPNG() => data ?? new byte[0];
    }
}
