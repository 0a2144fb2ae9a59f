// Stand-in for Unity's text types in UnityEngine (Font, CharacterInfo, TextAnchor, FontStyle; plain: no glyphs, so sizes read 0).
namespace UnityEngine
{
    public class Font : Object
    {
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style = FontStyle.Normal)
        {
            info = default(CharacterInfo);
            return false;
        }
    }

    public struct CharacterInfo
    {
        public int advance { get; set; }
        public int glyphHeight { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }
}
