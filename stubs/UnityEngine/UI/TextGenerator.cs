// Stand-in for Unity's UnityEngine.TextGenerator and HorizontalWrapMode as Text reports them (nothing is laid out).
namespace UnityEngine
{
	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

	public class TextGenerator
	{
		public int characterCount { get; internal set; }
		public int fontSizeUsedForBestFit { get; internal set; }
	}
}
