/*
 * Positions a panel and its grid elements for one UIBiasGrid alignment, and sizes the panel by row
 * count.
 */
using UnityEngine;

internal interface IBiasAligner {
	void SetPanelAligment(RectTransform panelTransform);
	Vector2 ElementAnchoredPosition(int row, int coll);
	void SetElementAligment(RectTransform elementTransform);
	UIBiasGrid.Alignment Alignment();
	void SetPanelSize (RectTransform transform, int rowsCount);
}
