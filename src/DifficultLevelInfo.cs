/// <summary>
/// Plain serializable data holders: a start/end pair, a min/max pair clamped in its constructor,
/// and a global multiplier with six zone multipliers, all 1 by default.
/// </summary>
[System.Serializable]
public class ZoneInfo
{
	public float start;
	public float end;

	public ZoneInfo(float start, float end)
	{
		this.start = start;
		this.end = end;
	}
}

[System.Serializable]
public class JudgesInfo
{
	public float min;
	public float max;

	public JudgesInfo(float min, float max)
	{
		this.min = min;
		this.max = max;

		// Clamping happens only in this constructor, and min is never compared with max; for
		// example (-3, 25) becomes (0, 20).
		if (this.min <= 0.0f)
		{
			this.min = 0.0f;
		}

		if (this.max >= 20.0f)
		{
			this.max = 20.0f;
		}
	}
}

public class DifficultLevelInfo
{
	public float global = 1.0f;
	public float[] zones = { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
}
