/*
 * Reads and writes a line-based ini format in UTF-8, both for window and splitter sizes and for
 * whole device configurations. ReadValue and WriteValue reload the file on every call, find a
 * "[section]" line and then a "key=" line before the next header. WriteValue appends a missing
 * section, inserts a missing key at the section's end, and rewrites the whole file. Instance
 * methods use the path set by PathIniFile, so it must be called first. A configuration is saved by
 * rebuilding the file from scratch and read back in one pass that handles each key=value line by
 * its current section.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PassportEditControl;
using TelefonEditControl;

namespace Base
{
    /// <summary>
    /// Ini files: Config.ini (window size, splitter, settings) and the configuration files
    /// (.gmv2 / .gmv3), which keep every cell of the grids, the line types and ListData.
    /// </summary>
    public class CReadAndSaveConfig
    {
        /// <summary>
        /// The file every instance method reads or writes; null until PathIniFile is called.
        /// </summary>
        string m_strPath;

        public void PathIniFile(string path)
        {
            m_strPath = path;
        }

        #region Ini file

        static List<string> ReadLines(string path)
        {
            // A missing file reads as no lines, so reads return their defaults and the first write
            // creates the file.
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
        }

        static int FindSection(List<string> lines, string section)
        {
            // Only a whole trimmed line matches, and the first match wins, so a repeated section
            // further down is never read.
            return lines.FindIndex(l => l.Trim() == "[" + section + "]");
        }

        /// <summary>The line of a key in the section that starts at line section, or -1; end is the line after the section.</summary>
        static int FindKey(List<string> lines, int section, string key, out int end)
        {
            // The loop stops at the next line starting with "[", leaving end there (or at Count)
            // so WriteValue can insert a new key as the section's last line.
            for (end = section + 1; end < lines.Count && !lines[end].StartsWith("["); end++)
            {
                int equal = lines[end].IndexOf('=');
                // equal > 0 skips lines with no '=' or a leading '='; the key comparison is
                // case-sensitive after trimming.
                if (equal > 0 && lines[end].Substring(0, equal).Trim() == key)
                {
                    return end;
                }
            }
            return -1;
        }

        public static string ReadValue(string path, string section, string key, string value)
        {
            List<string> lines = ReadLines(path);
            int start = FindSection(lines, section), end;
            int line = start < 0 ? -1 : FindKey(lines, start, key, out end);
            // The value is everything after the first '=', trimmed, so "Width = 800" gives "800";
            // a missing section or key gives the default.
            return line < 0 ? value : lines[line].Substring(lines[line].IndexOf('=') + 1).Trim();
        }

        public static void WriteValue(string path, string section, string key, string value)
        {
            List<string> lines = ReadLines(path);
            int start = FindSection(lines, section), end;
            if (start < 0)
            {
                // With a new header as the last line, FindKey finds nothing and sets end to Count,
                // so the key is appended right after it.
                lines.Add("[" + section + "]");
                start = lines.Count - 1;
            }
            int line = FindKey(lines, start, key, out end);
            if (line < 0)
            {
                lines.Insert(end, key + "=" + value);
            }
            else
            {
                lines[line] = key + "=" + value;
            }
            // Every call rewrites the file, so two WriteValue calls read and write it twice.
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        #endregion

        #region Window

        public void SaveSizeDialog(Form form)
        {
            // When the form is maximized or minimized, RestoreBounds gives its normal size, so
            // only the normal size is saved.
            Size size = form.WindowState == FormWindowState.Normal ? form.Size : form.RestoreBounds.Size;
            WriteValue(m_strPath, "Size", "Width", size.Width.ToString());
            WriteValue(m_strPath, "Size", "Height", size.Height.ToString());
        }

        public void SaveSizeSpliter(SplitContainer split)
        {
            WriteValue(m_strPath, "Size", "Spliter", split.SplitterDistance.ToString());
        }

        /// <summary>Gives the form the size saved by SaveSizeDialog, when there is one.</summary>
        public void ReadSizeDialog(Form form)
        {
            int width, height;
            // Both values must parse, or the form keeps its current size.
            if (int.TryParse(ReadValue(m_strPath, "Size", "Width", ""), out width) && int.TryParse(ReadValue(m_strPath, "Size", "Height", ""), out height))
            {
                form.Size = new Size(width, height);
            }
        }

        /// <summary>The splitter position saved by SaveSizeSpliter, or -1.</summary>
        public int ReadSizeSpliter()
        {
            int distance;
            return int.TryParse(ReadValue(m_strPath, "Size", "Spliter", ""), out distance) ? distance : -1;
        }

        #endregion

        #region Configuration file

        public void SaveIniFileVersion(string version)
        {
            WriteValue(m_strPath, "Version", "Version", version);
        }

        public string ReadIniFileVersion()
        {
            return ReadValue(m_strPath, "Version", "Version", "");
        }

        static string Escape(string text)
        {
            // Backslashes are doubled first so the escapes added next are not doubled again; a
            // text "a" CR LF "b" becomes a\r\nb and stays on one line.
            return text.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // A backslash takes the next character: n gives LF, r gives CR, any other gives
                // itself, so \\ gives \; a lone trailing backslash is kept.
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    result.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
                }
                else
                {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }

        /// <summary>A cell value as type letter and text: b bool, i int, s string, t phone, p key.</summary>
        static string ToText(object value)
        {
            if (value is bool)
            {
                // bool.ToString writes "True" or "False", which FromText compares with
                // bool.TrueString.
                return "b:" + value;
            }
            if (value is int)
            {
                // The invariant culture here matches the int.Parse in FromText.
                return "i:" + ((int)value).ToString(CultureInfo.InvariantCulture);
            }
            if (value is Telefon)
            {
                return "t:" + Escape(((Telefon)value).Number);
            }
            if (value is Passport)
            {
                return "p:" + ((Passport)value).Number;
            }
            return "s:" + Escape(value.ToString());
        }

        static object FromText(string text)
        {
            // The first character picks the type and the text after "x:" is the value; "s:" reads
            // as an empty string.
            string value = text.Length > 2 ? text.Substring(2) : "";
            switch (text[0])
            {
                case 'b':
                    return value == bool.TrueString;
                case 'i':
                    return int.Parse(value, CultureInfo.InvariantCulture);
                case 't':
                    return new Telefon(Unescape(value));
                case 'p':
                    return new Passport(value);
                // 's' and any unknown letter are read as unescaped text.
                default:
                    return Unescape(value);
            }
        }

        /// <summary>Writes the whole configuration: the model, ListData, the line types and every grid cell.</summary>
        public void SaveIniFileConfigDevice(List<DataGridView> grids, TypeDeviceGM type, ref CData data)
        {
            // The file is rebuilt from these lines only, so sections already in it, such as [Size]
            // or [Version], are not kept; SaveIniFileVersion must run after this to keep a
            // version.
            List<string> lines = new List<string> { "[Device]", "Type=" + type, "[ListData]" };
            for (int i = 0; i < data.ListData.Length; i++)
            {
                lines.Add(i + "=" + data.ListData[i]);
            }
            lines.Add("[Line]");
            // All 33 line types, indices 0 to 32, are written whatever the model.
            for (int i = 0; i < 33; i++)
            {
                lines.Add(i + "=" + data.GetTypeDeviceInputLine(i));
            }
            for (int g = 0; g < grids.Count; g++)
            {
                lines.Add("[Grid" + g + "]");
                DataGridView grid = grids[g];
                for (int r = 0; r < grid.RowCount; r++)
                {
                    // The placeholder row for adding new rows has no data and is skipped.
                    if (grid.Rows[r].IsNewRow)
                    {
                        continue;
                    }
                    for (int c = 0; c < grid.ColumnCount; c++)
                    {
                        object value = grid.Rows[r].Cells[c].Value;
                        // Null cells are not written, so on reading they keep the grid's default.
                        if (value != null)
                        {
                            // The key is "row,column", for example "3,1=i:5" for an int 5 at row
                            // 3, column 1.
                            lines.Add(r + "," + c + "=" + ToText(value));
                        }
                    }
                }
            }
            File.WriteAllLines(m_strPath, lines, Encoding.UTF8);
        }

        /// <summary>Reads back what SaveIniFileConfigDevice wrote into grids already built with their defaults.</summary>
        public void ReadIniFileConfigDevice(List<DataGridView> grids, TypeDeviceGM type, ref CData data, ref int[] listData)
        {
            // Stays null until the first header, so lines before it match no section and are
            // ignored.
            string section = null;
            foreach (string line in ReadLines(m_strPath))
            {
                if (line.StartsWith("["))
                {
                    // "[Grid2]" becomes "Grid2".
                    section = line.Trim('[', ']', ' ');
                    continue;
                }
                int equal = line.IndexOf('=');
                // Blank lines and lines without a key are skipped.
                if (equal <= 0)
                {
                    continue;
                }
                // Split at the first '=', so an '=' inside a cell's text stays in the value, which
                // is not trimmed here.
                string key = line.Substring(0, equal), value = line.Substring(equal + 1);
                if (section == "ListData")
                {
                    int index = int.Parse(key);
                    // Entries past the end of the given listData array are dropped.
                    if (index < listData.Length)
                    {
                        listData[index] = int.Parse(value);
                    }
                }
                else if (section == "Line")
                {
                    int index = int.Parse(key);
                    // Parses the enum name written by the save.
                    TypeDeviceInputLineGMV2 typeLine = (TypeDeviceInputLineGMV2)Enum.Parse(typeof(TypeDeviceInputLineGMV2), value);
                    data.SetTypeDeviceInputLine(index, typeLine);
                    if (index > 0 && index < 32)
                    {
                        data.InitTypeKeyForDevice(index, typeLine);
                        data.InitTypeRelayForDevice(index, typeLine);
                    }
                }
                else if (section != null && section.StartsWith("Grid"))
                {
                    // "Grid2" gives grid index 2.
                    int g = int.Parse(section.Substring(4));
                    string[] cell = key.Split(',');
                    int r = int.Parse(cell[0]), c = int.Parse(cell[1]);
                    // Cells outside the current grids are skipped, so grids must already have
                    // their rows and columns before reading.
                    if (g < grids.Count && r < grids[g].RowCount && c < grids[g].ColumnCount)
                    {
                        grids[g].Rows[r].Cells[c].Value = FromText(value);
                    }
                }
            }
        }

        #endregion
    }
}
