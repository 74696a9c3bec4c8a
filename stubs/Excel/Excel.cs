/*
 * Stand-in for Microsoft Excel (the Microsoft.Office.Interop.Excel COM interop), which these
 * machines lack. It has only the members the program's exports call (ClientsByCM, ClientsExcel):
 * it keeps the cells written, and once the application is made visible it writes the active sheet
 * to a CSV file in the temp folder after every change, and prints that file's path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Both corner cells are ignored in this stub, unlike Excel, where the range covers only the
    /// cells between them.
    /// </summary>
    public class Application
    {
        private bool visible_;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; private set; }

        public bool Visible
        {
            get { return visible_; }
            set
            {
                visible_ = value;
                foreach (Workbook b in Workbooks.List) b.Save();
            }
        }
    }

    public class Workbooks
    {
        private static int count_ = 0;
        private readonly Application app_;
        internal readonly List<Workbook> List = new List<Workbook>();

        internal Workbooks(Application app)
        {
            app_ = app;
        }

        /// <summary>
        /// The template argument is ignored in this stub, whereas Excel uses it to decide what the
        /// new workbook is created from.
        /// </summary>
        public Workbook Add(object template)
        {
            Workbook b = new Workbook(app_, Path.Combine(Path.GetTempPath(),
                string.Format("Book{0}_{1:yyyyMMdd_HHmmss}.csv", ++count_, DateTime.Now)));
            List.Add(b);
            b.Save();
            return b;
        }
    }

    public class Workbook
    {
        private readonly Application app_;
        private readonly string path_;
        private bool printed_;

        internal Workbook(Application app, string path)
        {
            app_ = app;
            path_ = path;
            ActiveSheet = new Worksheet(this);
        }

        public object ActiveSheet { get; private set; }

        // The sheet as CSV, while the application is visible.
        internal void Save()
        {
            if (!app_.Visible) return;
            Dictionary<int, Dictionary<int, object>> cells = ((Worksheet)ActiveSheet).Values;
            StringBuilder sb = new StringBuilder();
            int rows = cells.Count == 0 ? 0 : cells.Keys.Max();
            int cols = cells.Count == 0 ? 0 : cells.Values.Max(r => r.Count == 0 ? 0 : r.Keys.Max());
            for (int r = 1; r <= rows; r++)
            {
                List<string> line = new List<string>();
                for (int c = 1; c <= cols; c++)
                {
                    object v = null;
                    if (cells.ContainsKey(r)) cells[r].TryGetValue(c, out v);
                    string s = Convert.ToString(v) ?? "";
                    line.Add(s.IndexOfAny(new char[] { ',', '"', '\n' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s);
                }
                sb.Append(string.Join(",", line)).Append("\r\n");
            }
            File.WriteAllText(path_, sb.ToString());
            if (!printed_) Console.WriteLine("Excel workbook saved to " + path_);
            printed_ = true;
        }
    }

    public class Worksheet
    {
        private readonly Workbook book_;
        internal readonly Dictionary<int, Dictionary<int, object>> Values = new Dictionary<int, Dictionary<int, object>>();

        internal Worksheet(Workbook book)
        {
            book_ = book;
            Cells = new Range(this);
        }

        public Range Cells { get; private set; }

        public Range get_Range(object cell1, object cell2)
        {
            return new Range(this);
        }

        internal void Set(int row, int col, object value)
        {
            if (!Values.ContainsKey(row)) Values[row] = new Dictionary<int, object>();
            Values[row][col] = value;
            book_.Save();
        }
    }

    public class Range
    {
        private readonly Worksheet sheet_;

        internal Range(Worksheet sheet)
        {
            sheet_ = sheet;
            Font = new Font();
        }

        public object this[object row, object col]
        {
            // Reading a cell gives null in this stub, where Excel gives a Range for that cell.
            get { return null; }
            set { sheet_.Set(Convert.ToInt32(row), Convert.ToInt32(col), value); }
        }

        public Font Font { get; private set; }
        public object NumberFormat { get; set; }
        public Range EntireColumn { get { return this; } }

        /// <summary>
        /// No column width changes in this stub, while Excel fits each column to its contents.
        /// </summary>
        public object AutoFit()
        {
            return true;
        }
    }

    public class Font
    {
        public object Bold { get; set; }
    }
}
