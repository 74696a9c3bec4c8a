/*
 * TableLayoutFormat: the layout of an edit form, read from an XML layout file and built into
 * controls by DateFieldTable.
 *
 * The layout file format (element and attribute names are not case-sensitive):
 *
 *   <TABLE name="...">                      a table; name (optional) names its TableLayoutPanel
 *     <ROW>                                 one row of the table, its cells left to right
 *       <CELL name="..." type="..." text="..." member="..." style="..." query="..." display="..."/>
 *       <CELL type="group" text="Address">  a cell may hold one nested TABLE
 *         <TABLE name="legalAddress"> ... </TABLE>
 *       </CELL>
 *     </ROW>
 *   </TABLE>
 *
 * The table has as many columns as its longest row; shorter rows leave the last columns empty.
 * CELL attributes, all optional:
 *   name     the name the form looks the control up by (DateFieldTable.get / this[name]).
 *   type     label (the default), text, memo (several lines), date (MM/dd/yyyy), button, check,
 *            radio, combo, list, idlist (a checked list of ids), group (a GroupBox around the
 *            nested TABLE). A cell with a nested TABLE and no type is the bare nested panel.
 *            A cell with no type, text, member or name is left empty.
 *   text     the caption of a label, button, check, radio or group.
 *   member   the owner's member the control shows and edits, through DateFieldTable's events.
 *   style    "readonly": shown but not editable.
 *   query    combo and idlist: SQL run once by Make; each row is an id (first column) and the
 *            text shown for it (second column).
 *   display  combo, idlist and list: the property of the items shown, for items the owner supplies.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class TableLayoutFormat
{
    private List<RowLayoutFormat> rows_ = new List<RowLayoutFormat>();

    /// <summary>
    /// The name attribute of the TABLE element; names the panel the table is built into.
    /// </summary>
    public string Name { get; set; }

    public List<RowLayoutFormat> Rows { get { return rows_; } }

    /// <summary>
    /// Reads the TABLE element the reader stands on, with its rows, cells and nested tables,
    /// replacing what this format held. The reader is left on the end of that element. False
    /// when the reader is not on a TABLE element or the element is not well-formed XML.
    /// </summary>
    public bool LoadXml(XmlReader reader)
    {
        if (reader == null || reader.NodeType != XmlNodeType.Element || !IsElement(reader.Name, "TABLE"))
            return false;

        XmlDocument doc = new XmlDocument();
        try
        {
            using (XmlReader table = reader.ReadSubtree())
            {
                doc.Load(table);
            }
        }
        catch (XmlException)
        {
            return false;
        }

        Load(doc.DocumentElement);
        return true;
    }

    /// <summary>
    /// The cell with this name, searched in the nested tables too; null when there is none.
    /// </summary>
    public CellLayoutFormat GetCell(string name)
    {
        foreach (RowLayoutFormat row in rows_)
        {
            foreach (CellLayoutFormat cell in row.Cells)
            {
                if (cell.Name == name)
                    return cell;

                if (cell.Table != null)
                {
                    CellLayoutFormat found = cell.Table.GetCell(name);
                    if (found != null)
                        return found;
                }
            }
        }
        return null;
    }

    private void Load(XmlElement table)
    {
        Name = Attribute(table, "name");
        rows_.Clear();

        foreach (XmlElement rowElement in Children(table, "ROW"))
        {
            RowLayoutFormat row = new RowLayoutFormat();
            foreach (XmlElement cellElement in Children(rowElement, "CELL"))
            {
                CellLayoutFormat cell = new CellLayoutFormat();
                cell.Name = Attribute(cellElement, "name");
                cell.Type = Attribute(cellElement, "type");
                cell.Text = Attribute(cellElement, "text");
                cell.Member = Attribute(cellElement, "member");
                cell.Style = Attribute(cellElement, "style");
                cell.Query = Attribute(cellElement, "query");
                cell.Display = Attribute(cellElement, "display");

                // Only the first nested TABLE of a cell is used.
                foreach (XmlElement nested in Children(cellElement, "TABLE"))
                {
                    cell.Table = new TableLayoutFormat();
                    cell.Table.Load(nested);
                    break;
                }
                row.Cells.Add(cell);
            }
            rows_.Add(row);
        }
    }

    private static bool IsElement(string name, string expected)
    {
        return string.Equals(name, expected, StringComparison.OrdinalIgnoreCase);
    }

    private static List<XmlElement> Children(XmlElement parent, string name)
    {
        List<XmlElement> children = new List<XmlElement>();
        foreach (XmlNode node in parent.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if (element != null && IsElement(element.Name, name))
                children.Add(element);
        }
        return children;
    }

    /// <summary>
    /// The attribute's value, or null when the element does not have it.
    /// </summary>
    private static string Attribute(XmlElement element, string name)
    {
        foreach (XmlAttribute attribute in element.Attributes)
        {
            if (IsElement(attribute.Name, name))
                return attribute.Value;
        }
        return null;
    }
}
