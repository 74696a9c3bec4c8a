/*
 * CellLayoutFormat: one CELL of a TableLayoutFormat row. The attributes are described in
 * TableLayoutFormat.cs; an attribute the cell does not have is null.
 */
public class CellLayoutFormat
{
    public string Name { get; set; }
    public string Type { get; set; }
    public string Text { get; set; }
    public string Member { get; set; }
    public string Style { get; set; }
    public string Query { get; set; }
    public string Display { get; set; }

    /// <summary>
    /// The nested table of the cell, or null.
    /// </summary>
    public TableLayoutFormat Table { get; set; }
}
