/*
 * Binds to SudokuTipView and carries no further data.
 */
using Hawk;

public class SudokuTipContext:BaseContext {
    public SudokuTipContext():base(UIType.SudokuTipView) { }
}
