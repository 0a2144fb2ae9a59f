/// <summary>
/// Ribbon ranks start at 1, so FIRST_PLACE is 1 and OTHER_PLACE is 4.
/// </summary>
public enum GeneralClassificationMinatureRibbon {
	FIRST_PLACE = 1,
	SECOND_PLACE,
	THIRD_PLACE,
	OTHER_PLACE
}
