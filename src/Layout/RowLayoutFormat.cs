/*
 * RowLayoutFormat: one ROW of a TableLayoutFormat, its cells left to right.
 */
using System.Collections.Generic;

public class RowLayoutFormat
{
    private List<CellLayoutFormat> cells_ = new List<CellLayoutFormat>();

    public List<CellLayoutFormat> Cells { get { return cells_; } }
}
