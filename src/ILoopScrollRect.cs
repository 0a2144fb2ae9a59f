/*
 * Lets a looped scroll cell be returned, told its index, or given content.
 */
using System;

public interface ILoopScrollRect {

	void ScrollCellReturn();
	void ScrollCellIndex(int idx);
	void ScrollCellContent(System.Object obj);
}
