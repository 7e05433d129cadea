/*
 * Shared state between a slot scroll view and its cells: the selected index and the cell-click
 * callback.
 */
using System;

public class SlotScrollContext
{
    public int SelectedIndex;
    public Action<SlotCell> OnPressedCell;
}
