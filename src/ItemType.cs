/// <summary>
/// Item codes: XP is -1, currencies 1 to 2, cards 3 to 8, then random normal, random elite and
/// constant gear in five-slot blocks ordered foot, trail, torso, helmet, set.
/// </summary>
public enum ItemType {

	XP			= -1,
	MONEY 		= 1,
	DIAMONDS	= 2,

	CARD_FOOT		= 3,
	CARD_TRAIL		= 4,
	CARD_TORSO		= 5,
	CARD_HELMET		= 6,
	CARD_SET		= 7,
	CARD_GOLD_HILL	= 8,

	RANDOM_NORMAL_FOOT		= 9,
	RANDOM_NORMAL_TRAIL		= 10,
	RANDOM_NORMAL_TORSO		= 11,
	RANDOM_NORMAL_HELMET	= 12,
	RANDOM_NORMAL_SET		= 13,

	RANDOM_ELITE_FOOT	= 14,
	RANDOM_ELITE_TRAIL	= 15,
	RANDOM_ELITE_TORSO	= 16,
	RANDOM_ELITE_HELMET	= 17,
	RANDOM_ELITE_SET	= 18,

	CONST_FOOT		= 19,
	CONST_TRAIL		= 20,
	CONST_TORSO		= 21,
	CONST_HELMET	= 22,
	CONST_SET		= 23,

}
