using UnityEngine;

internal enum DifficultyLevel // Do not change the enumeration order
{
	/// <summary>
	/// VERY_EASY is 0, so a default-valued field reads as VERY_EASY.
	/// </summary>
	VERY_EASY,
	EASY,
	NORMAL,
	HARD
};
