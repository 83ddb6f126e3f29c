// A stand-in for Excel, for machines that do not have it. It offers only the few members the
// program uses: cells are kept in memory, and when the application is made visible the
// workbook's first sheet is written as a CSV file (Excel_<yyyyMMdd_HHmmss_fff>.csv, UTF-8,
// ';'-separated) next to the running program, where the user can open it.
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class Application
    {
        private bool visible;

        public Application() { Workbooks = new Workbooks(); }

        public Workbooks Workbooks { get; private set; }

        /// <summary>Whether the user is in control; kept but has no effect.</summary>
        public bool UserControl { get; set; }

        /// <summary>Setting true writes the newest workbook's first sheet as CSV.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (value && Workbooks.Count > 0) Workbooks.Last.Save();
            }
        }
    }

    public class ApplicationClass : Application { }

    public class Workbooks
    {
        private readonly List<Workbook> books = new List<Workbook>();

        public int Count { get { return books.Count; } }

        internal Workbook Last { get { return books[books.Count - 1]; } }

        /// <summary>Adds an empty workbook with one sheet; the template argument is ignored.</summary>
        public Workbook Add(object template)
        {
            Workbook book = new Workbook();
            books.Add(book);
            return book;
        }
    }

    public class Workbook
    {
        public Workbook() { Sheets = new Sheets(); }

        public Sheets Sheets { get; private set; }

        internal string Save()
        {
            string name = "Excel_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".csv";
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            File.WriteAllText(path, ((Worksheet)Sheets[1]).Cells.ToCsv(), new UTF8Encoding(true));
            return path;
        }
    }

    public class Sheets
    {
        private readonly Worksheet sheet = new Worksheet();

        /// <summary>Sheet by 1-based index; only sheet 1 exists.</summary>
        public object this[object index]
        {
            get
            {
                if (Convert.ToInt32(index) != 1) throw new ArgumentOutOfRangeException("index");
                return sheet;
            }
        }
    }

    public class Worksheet
    {
        public Worksheet() { Cells = new Range(); }

        public Range Cells { get; private set; }
    }

    /// <summary>All cells of a sheet, addressed by 1-based row and column.</summary>
    public class Range
    {
        private readonly Dictionary<long, object> cells = new Dictionary<long, object>();
        private int rows, cols;

        public object this[object row, object column]
        {
            get { object v; cells.TryGetValue(Key(row, column), out v); return v; }
            set
            {
                int r = Convert.ToInt32(row), c = Convert.ToInt32(column);
                cells[Key(r, c)] = value;
                rows = Math.Max(rows, r);
                cols = Math.Max(cols, c);
            }
        }

        private static long Key(object row, object column)
        {
            int r = Convert.ToInt32(row), c = Convert.ToInt32(column);
            if (r < 1 || c < 1) throw new ArgumentOutOfRangeException(r < 1 ? "row" : "column");
            return ((long)r << 32) | (uint)c;
        }

        internal string ToCsv()
        {
            StringBuilder sb = new StringBuilder();
            for (int r = 1; r <= rows; r++)
            {
                for (int c = 1; c <= cols; c++)
                {
                    if (c > 1) sb.Append(';');
                    object v = this[r, c];
                    string s = v == null ? "" : Convert.ToString(v);
                    if (s.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0)
                        s = "\"" + s.Replace("\"", "\"\"") + "\"";
                    sb.Append(s);
                }
                sb.Append("\r\n");
            }
            return sb.ToString();
        }
    }
}
