/*
 * Builds the WinForms grids that hold a panel's configuration, then moves that configuration
 * between the grids and the serial frames in both directions. DefaultDevice lays out the grids for
 * a model and keeps their list, so it must run before any reader or writer here; DefaultLog does
 * the same for the event log. Per-line device types and key and relay counts are filled as
 * input-line records are decoded, and they decide which columns of the key and relay grids belong
 * to which device. Encoding helpers turn grid cells into bit strings and bytes for outgoing
 * records. GetData checks incoming frames, decodes records, key slots, log entries and device info
 * into the grids, and advances the shared State counters and flags, while RunOnUi carries control
 * updates over from other threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PassportEditControl;
using TelefonEditControl;

namespace Base
{
    /// <summary>
    /// The configuration behind the grids: the grid layouts and defaults of a model, the line, zone,
    /// key and relay types, the frame helpers of the serial protocol and the decoding of the panel's
    /// answers. Zone, key and relay types and settings live in the grids themselves; this class reads
    /// and writes them there.
    /// </summary>
    public class CData
    {
        /// <summary>Rows of the zone grid: the flags (bits 0 to 7), the type choices and the three numbers.</summary>
        public const int RowFlagSH = 1, RowTypeSH = 9, RowTypeKey = 1, RowFlagKey = 11, RowTypeRelay = 1, RowLevelRelay = 8;

        /// <summary>
        /// The grids handed to DefaultDevice, in the order it builds them. Every reader and writer
        /// below finds its grid by position (2 zones, 4 relays, 5 keys and so on), so none of them
        /// works before DefaultDevice has run.
        /// </summary>
        List<DataGridView> m_Grids = new List<DataGridView>();
        /// <summary>
        /// Set by DefaultLog; log answers add their rows here, so DefaultLog has to run before a
        /// log is read.
        /// </summary>
        DataGridView m_GridLog;
        TypeDeviceInputLineGMV2[] m_TypeLine = new TypeDeviceInputLineGMV2[33];
        /// <summary>
        /// Keys and relays each device brings, indexed by the device number of GetTypeKeyForDevice.
        /// Their running sums place a device's keys and relays in the columns of the key and relay
        /// grids.
        /// </summary>
        int[] m_KeyCount = new int[33], m_RelayCount = new int[33];
        TypeForums m_TypeForum = TypeForums.GMMAIN;
        /// <summary>
        /// Last state byte from a command 1 answer, shown by GetTime next to the panel clock; 0
        /// shows as the normal state.
        /// </summary>
        int m_StateDevice;
        // What the panel holds in its key slots (bank 0: zones, bank 1: access ports) and the keys
        // met so far in one pass of a key save.
        string[][,] m_KeyTM = { new string[8, 30], new string[8, 30] };
        /// <summary>
        /// Per bank, the first slot (zone * 8 + index) in which each key was met; FindKeyTM fills
        /// it and ClearFindKeyTm empties the current bank.
        /// </summary>
        Dictionary<string, int>[] m_FindKeyTM = { new Dictionary<string, int>(), new Dictionary<string, int>() };

        /// <summary>The counts of Form1.ListData: zones, relays, main relays, line relays, keys, keyboards, access ports.</summary>
        public int[] ListData { get; private set; }

        #region Layout and types

        /// <summary>Builds every grid of ListDataGrid with its rows, columns and defaults for the model.</summary>
        public void DefaultDevice(ref CData data, ref List<DataGridView> grids, ref int[] listData, TypeDeviceGM type)
        {
            // Only the reference to the list is stored, so later changes to the caller's grid list
            // are seen here.
            m_Grids = grids;
            // Every device starts empty with no keys or relays, so building again drops the counts
            // that an earlier decode gave the lines.
            for (int i = 0; i < 33; i++)
            {
                m_TypeLine[i] = TypeDeviceInputLineGMV2.Empty;
                m_KeyCount[i] = m_RelayCount[i] = 0;
            }
            // Index 32 is the panel itself, with its own 4 keys and 3 relays.
            m_TypeLine[32] = TypeDeviceInputLineGMV2.LINE_10;
            // Entry 0 of the count arrays is the panel: its 4 keys take key columns 0 to 3 and its
            // 3 relays take relay columns 0 to 2, ahead of any line's.
            m_KeyCount[0] = 4;
            m_RelayCount[0] = 3;
            // Defaults in ListData order: 30 zones, 3 relays (all 3 on the panel, none on lines),
            // 4 keys, and no keyboards or access ports. ListData and the caller's variable now
            // refer to the same array.
            listData = new int[] { 30, 3, 3, 0, 4, 0, 0 };
            ListData = listData;
            // Headers "ШС1" to "ШС30", reused by every grid that lists zones.
            string[] zones = Names("ШС", 30);

            Build(grids[0], new[] { "Тип устройства", "Адрес", "Значение" }, Names("Линия ", 31, 0), (r, c) =>
                c == 0 ? Combo(DescriptionTypDevice.NameInputLine, DescriptionTypDevice.NameInputLine[0])
                : new DataGridViewTextBoxCell { Value = c == 1 ? (object)(51 + r) : "0" });
            // The address column is made read-only here because Build marks single cells only,
            // through the Tag that Text and Check set.
            grids[0].Columns[1].ReadOnly = true;

            // Relay module per line, rows "Линия 1" to "Линия 30", each combo starting at the
            // fourth module name.
            Build(grids[1], new[] { "Модуль реле" }, Names("Линия ", 30), (r, c) => Combo(DescriptionTypDevice.NameRelayModule, DescriptionTypDevice.NameRelayModule[3]));
            grids[1].Columns[0].Width = 160;

            // 22 rows: row 0 holds the short type name, rows 1 to 8 the flags, rows 9 to 18 the
            // ten type choices, and rows 19 to 21 the arming delay, alarm delay and integration
            // time.
            string[] rowsSH = new string[22];
            for (int r = 0; r < 22; r++)
            {
                rowsSH[r] = r == 0 ? "Тип" : r < RowTypeSH ? DescriptionTypDevice.NameFlagSH[r - RowFlagSH]
                    : r < 19 ? DescriptionTypDevice.NameTypeSH[r - RowTypeSH]
                    : new[] { "Задержка взятия, с", "Задержка тревоги, с", "Время интегрирования, мс" }[r - 19];
            }
            // A new zone starts as DELETE. Its read-only row 0 shows DELETE's short name, only the
            // DELETE box among rows 9 to 18 is checked, and the three numbers start at 0.
            Build(grids[2], zones, rowsSH, (r, c) => r == 0 ? Text(DescriptionTypDevice.NameTypeSHReduction[(int)TypeShDevice.DELETE], true)
                : r < 19 ? Check(r == RowTypeSH + (int)TypeShDevice.DELETE) : Text(0, false));

            // Sections: one column per section 1 to 4 and one row per zone; record 32 + k fills
            // column k.
            Build(grids[3], Names("Раздел ", 4), zones, (r, c) => Check(false));

            // Relay rows: row 0 is the short type, rows 1 to 7 the type choices, row 8 inversion,
            // and rows 9 and 10 the delay and working time as numbers, followed by the 30 zones
            // from State.usOffsetForShReleayGM.
            string[] rowsRelay = new string[State.usOffsetForShReleayGM + 30];
            rowsRelay[0] = "Тип";
            Array.Copy(DescriptionTypDevice.NameTypeRelay, 0, rowsRelay, RowTypeRelay, 7);
            rowsRelay[RowLevelRelay] = "Инверсия";
            rowsRelay[9] = "Задержка, с";
            rowsRelay[10] = "Время работы, с";
            Array.Copy(zones, 0, rowsRelay, State.usOffsetForShReleayGM, 30);
            // 35 relay columns. Each starts at type 0 (row 1 checked), so GetCodeTypeRelay reads 0
            // for a fresh column.
            Build(grids[4], Names("Реле ", 35), rowsRelay, (r, c) => r == 0 ? Text(DescriptionTypDevice.NameTypeRelayReduction[0], true)
                : r == 9 || r == 10 ? Text(0, false) : Check(r == RowTypeRelay));

            // Key rows: row 0 is the short type, rows 1 to 10 the choices and row 11 the
            // relay-access flag, followed by the 30 zones from State.usOffsetForShKeyGM. The 36
            // key columns start at type 0.
            string[] rowsKey = new string[State.usOffsetForShKeyGM + 30];
            rowsKey[0] = "Тип";
            Array.Copy(DescriptionTypDevice.NameTypeKey, 0, rowsKey, RowTypeKey, 10);
            rowsKey[RowFlagKey] = "Доступ к реле";
            Array.Copy(zones, 0, rowsKey, State.usOffsetForShKeyGM, 30);
            Build(grids[5], Names("Ключ ", 36), rowsKey, (r, c) => r == 0 ? Text(DescriptionTypDevice.NameTypeKeyReduction[0], true) : Check(r == RowTypeKey));

            // Key slots of the zones: the column is the zone and the row is the slot, so cell
            // [index, zone] matches bank 0 of m_KeyTM, and TakeKey writes there while the zone
            // bank is read.
            Build(grids[6], zones, Names("Ключ ", 8), (r, c) => new PassportCell());

            string[] rowsPort = new string[38];
            Array.Copy(Names("Ключ ", 8), rowsPort, 8);
            Array.Copy(zones, 0, rowsPort, 8, 30);
            // Access ports: rows 0 to 7 hold the port's key slots in the same way as grids[6], and
            // rows 8 to 37 hold its zones as read-only boxes, which the record of an access-port
            // line fills.
            Build(grids[7], Names("Порт ", 30), rowsPort, (r, c) => r < 8 ? new PassportCell() : Check(false, true));

            // Entry and exit delays in ms; record 41 writes them as its byte times 100.
            Build(grids[8], new[] { "Задержка на вход, мс", "Задержка на выход, мс" }, new[] { "Задержка" }, (r, c) => Text(0, false));

            // Zones per input line for monoblock lines, one column per line index 0 to 30.
            Build(grids[9], Names("Линия ", 31, 0), zones, (r, c) => Check(false));

            // GM6 holds an extra flag in row 35 + 7, so its second zone group moves down by two.
            int offset = State.m_nOffsetCountSettingGSMV3 = type == TypeDeviceGM.GM6 ? 2 : 0;
            // Phone rows: row 0 the number, rows 1 to 3 the channels, row 4 the all-zones notice,
            // rows 5 to 34 the notice zones, rows 35 to 40 the SMS flags, then the all-zones
            // control row at 41 + offset and the control zones from 42 + offset. On GM6 this gives
            // 74 rows, with row 41 left without a header.
            string[] rowsPhone = new string[72 + offset];
            rowsPhone[0] = "Телефон";
            for (int i = 1; i < 4; i++)
            {
                rowsPhone[i] = "Канал " + i;
            }
            rowsPhone[4] = "Все ШС: извещение";
            Array.Copy(zones, 0, rowsPhone, 5, 30);
            Array.Copy(DescriptionTypDevice.NameFlagSMS, 0, rowsPhone, 35, 6);
            rowsPhone[41 + offset] = "Все ШС: управление";
            Array.Copy(zones, 0, rowsPhone, 42 + offset, 30);
            if (offset > 0)
            {
                rowsPhone[35 + 7] = "Доп. функция канала";
            }
            // The last channel name is the default here and also GetKanal's fallback for a value
            // it cannot find.
            string noKanal = DescriptionTypDevice.NameKanalDeviceAutamaticCall[DescriptionTypDevice.NameKanalDeviceAutamaticCall.Length - 1];
            // Each of the 8 phone columns has a phone cell, three channel combos at the no-channel
            // default, and checkboxes in the remaining rows.
            Build(grids[10], Names("Телефон ", 8), rowsPhone, (r, c) => r == 0 ? new TelefonCell()
                : r < 4 ? Combo(DescriptionTypDevice.NameKanalDeviceAutamaticCall, noKanal) : Check(false, r != 0));
            // Row 41 of GM6 lies between the SMS flags and the extra flag, and nothing reads it.
            grids[10].Rows[41].Visible = offset == 0;

            // Row 2 is a number on GM6 (its texts are in grids[13]) and on KUSTAR_11 (0 to 30).
            int firstText = type == TypeDeviceGM.GM6 || type == TypeDeviceGM.KUSTAR_11 ? 3 : 2;
            // GM6 gets 3 rows, because its texts live in grids[13]; every other model gets 33.
            string[] rowsSms = new string[type == TypeDeviceGM.GM6 ? 3 : 33];
            rowsSms[0] = "Текст SMS лимита";
            rowsSms[1] = "Порог лимита";
            rowsSms[2] = type == TypeDeviceGM.GM6 ? "Сброс количества всех SMS" : "Число (0-30)";
            // For GM6 the copy length is 0. KUSTAR_11 copies texts 1 to 30 into rows 3 to 32.
            // Other models copy texts 1 to 31 into rows 2 to 32, which replaces the header of row
            // 2; record 217 then lands in that row.
            Array.Copy(Names("Текст SMS ", 33 - firstText), 0, rowsSms, firstText, rowsSms.Length - firstText);
            // Row 2 starts at "0" only where it holds a number, and texts start empty. Input is
            // capped at 14 characters on the next line.
            Build(grids[11], new[] { "Значение" }, rowsSms, (r, c) => Text(r == 2 && firstText == 3 ? "0" : string.Empty, false));
            ((DataGridViewTextBoxColumn)grids[11].Columns[0]).MaxInputLength = 14;
            // grids[13] exists only when the caller passes more than 13 grids; DecodeRecord writes
            // there for GM6.
            if (grids.Count > 13)
            {
                Build(grids[13], new[] { "Значение" }, Names("Текст SMS ", 31), (r, c) => Text(string.Empty, false));
                ((DataGridViewTextBoxColumn)grids[13].Columns[0]).MaxInputLength = 14;
            }

            // 31 control boxes, with rows named "0" to "30" because the prefix is empty.
            Build(grids[12], new[] { "Управление" }, Names("", 31, 0), (r, c) => Check(false));
        }

        /// <summary>Builds the event log grid, where the records of the panel's log go.</summary>
        public void DefaultLog(DataGridView grid)
        {
            // Kept for AddLogRow.
            m_GridLog = grid;
            // No rows are built, so the null cell factory is never called.
            Build(grid, new[] { "№", "Дата и время", "Код", "Событие", "ШС / линия" }, new string[0], null);
            // Turned on after Build has turned it off. The empty new row this adds makes RowCount
            // start at 1, and AddLogRow uses RowCount as the record number.
            grid.AllowUserToAddRows = true;
            grid.Columns[1].Width = 130;
            grid.Columns[3].Width = 220;
            foreach (DataGridViewColumn column in grid.Columns)
            {
                column.ReadOnly = true;
            }
        }

        /// <summary>
        /// Numbered names starting from first: Names("Линия ", 31, 0) gives "Линия 0" to "Линия
        /// 30", and a count of 0 gives an empty array.
        /// </summary>
        static string[] Names(string prefix, int count, int first = 1)
        {
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
            {
                names[i] = prefix + (first + i);
            }
            return names;
        }

        /// <summary>
        /// The read-only wish rides in Tag until Build applies it to the cell once the cell sits in
        /// the grid.
        /// </summary>
        static DataGridViewCell Text(object value, bool readOnly)
        {
            DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell { Value = value };
            cell.Tag = readOnly;
            return cell;
        }

        static DataGridViewCell Check(bool value, bool readOnly = false)
        {
            DataGridViewCheckBoxCell cell = new DataGridViewCheckBoxCell { Value = value };
            cell.Tag = readOnly;
            return cell;
        }

        static DataGridViewCell Combo(string[] items, string value)
        {
            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell { FlatStyle = FlatStyle.Flat };
            cell.Items.AddRange(items);
            cell.Value = value;
            return cell;
        }

        /// <summary>
        /// Clears the grid and rebuilds it with one unsortable text column per name and one row per
        /// name, with the row header set and each cell made by cell(row, column). Users can neither
        /// add nor delete rows.
        /// </summary>
        static void Build(DataGridView grid, string[] columns, string[] rows, Func<int, int, DataGridViewCell> cell)
        {
            grid.Rows.Clear();
            grid.Columns.Clear();
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersWidth = 190;
            foreach (string name in columns)
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = name, Name = name, SortMode = DataGridViewColumnSortMode.NotSortable });
            }
            for (int r = 0; r < rows.Length; r++)
            {
                DataGridViewRow row = new DataGridViewRow();
                row.HeaderCell.Value = rows[r];
                for (int c = 0; c < columns.Length; c++)
                {
                    row.Cells.Add(cell(r, c));
                }
                grid.Rows.Add(row);
                for (int c = 0; c < columns.Length; c++)
                {
                    // A Tag of true marks a cell from Text or Check as read-only. The flag is set
                    // through grid.Rows[r], that is, on the row as it now sits in the grid.
                    if (Equals(grid.Rows[r].Cells[c].Tag, true))
                    {
                        grid.Rows[r].Cells[c].ReadOnly = true;
                    }
                }
            }
        }

        public TypeDeviceInputLineGMV2 GetTypeDeviceInputLine(int index)
        {
            return m_TypeLine[index];
        }

        public void SetTypeDeviceInputLine(int index, TypeDeviceInputLineGMV2 type)
        {
            m_TypeLine[index] = type;
        }

        /// <summary>A relay block brings 8 relays; anything else on the line none.</summary>
        public void InitTypeRelayForDevice(int index, TypeDeviceInputLineGMV2 type)
        {
            m_RelayCount[index] = type == TypeDeviceInputLineGMV2.Rele ? 8 : 0;
        }

        /// <summary>A key block brings 8 keys; anything else on the line none.</summary>
        public void InitTypeKeyForDevice(int index, TypeDeviceInputLineGMV2 type)
        {
            m_KeyCount[index] = type == TypeDeviceInputLineGMV2.Key ? 8 : 0;
        }

        static int FirstColumn(int[] counts, int device)
        {
            int first = 0;
            for (int i = 0; i < device; i++)
            {
                first += counts[i];
            }
            return first;
        }

        /// <summary>The keys of one device (0: the panel, n: input line n) as the key grid holds them.</summary>
        public CInfoAboutKey GetTypeKeyForDevice(int index)
        {
            CInfoAboutKey info = new CInfoAboutKey();
            int first = FirstColumn(m_KeyCount, index);
            // A key past column 35 still gets an entry, with type 0, no flag and no zones, so
            // Count always equals the device's key count.
            for (int j = 0; j < m_KeyCount[index]; j++)
            {
                ParameterKey param = new ParameterKey();
                if (first + j < 36)
                {
                    param.Key = GetCodeTypeKey(first + j);
                    param.bUpLevel = IsChecked(m_Grids[5], RowFlagKey, first + j);
                    // The key's 30 zone boxes, read from State.usOffsetForShKeyGM on.
                    param.CheckZone = ReadZones(m_Grids[5], State.usOffsetForShKeyGM, first + j);
                }
                info.Add(param);
            }
            return info;
        }

        /// <summary>The relays of one device (0: the panel, n: input line n) as the relay grid holds them.</summary>
        public CInfoAboutRelay GetTypeRelayForDevice(int index)
        {
            CInfoAboutRelay info = new CInfoAboutRelay();
            int first = FirstColumn(m_RelayCount, index);
            // Uses the same layout as the keys, over the 35 relay columns; a relay past them is
            // added with default values.
            for (int j = 0; j < m_RelayCount[index]; j++)
            {
                ParameterRelay param = new ParameterRelay();
                if (first + j < 35)
                {
                    DataGridView grid = m_Grids[4];
                    param.Relay = GetCodeTypeRelay(first + j);
                    param.bUpLevel = IsChecked(grid, RowLevelRelay, first + j);
                    // Delay and working time are read as integers, and a blank or non-numeric cell
                    // gives 0.
                    param.uDelay = ToInt(grid.Rows[9].Cells[first + j].Value);
                    param.uValue = ToInt(grid.Rows[10].Cells[first + j].Value);
                    param.CheckZone = ReadZones(grid, State.usOffsetForShReleayGM, first + j);
                }
                info.Add(param);
            }
            return info;
        }

        /// <summary>
        /// Zone z of the column is row firstRow + z, for z from 0 to 29.
        /// </summary>
        static bool[] ReadZones(DataGridView grid, int firstRow, int column)
        {
            bool[] zones = new bool[30];
            for (int z = 0; z < 30; z++)
            {
                zones[z] = IsChecked(grid, firstRow + z, column);
            }
            return zones;
        }

        static bool IsChecked(DataGridView grid, int row, int column)
        {
            // Gives false for a missing grid, a row or column out of range, or a cell that holds
            // no bool (null included), so callers need no range checks.
            return grid != null && row < grid.RowCount && column < grid.ColumnCount && grid.Rows[row].Cells[column].Value is bool && (bool)grid.Rows[row].Cells[column].Value;
        }

        static int ToInt(object value)
        {
            int result;
            // Trims before parsing: " 12 " gives 12, while null, "" and "abc" give 0.
            return value != null && int.TryParse(value.ToString().Trim(), out result) ? result : 0;
        }

        /// <summary>Index of the first checked row of a radio group, or 0.</summary>
        static int GetOption(DataGridView grid, int firstRow, int count, int column)
        {
            for (int i = 0; i < count; i++)
            {
                if (IsChecked(grid, firstRow + i, column))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Checks row firstRow + option and clears the other count - 1 rows of the group. An option
        /// outside 0 to count - 1 clears them all, and a column past the grid is ignored.
        /// </summary>
        static void SetOption(DataGridView grid, int firstRow, int count, int column, int option)
        {
            if (column >= grid.ColumnCount)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                grid.Rows[firstRow + i].Cells[column].Value = i == option;
            }
        }

        public bool IsCheckGSMDevice(TypeDeviceGM type)
        {
            // Searches entries 0 to 31 only, so entry 32 never counts.
            return Array.IndexOf(m_TypeLine, TypeDeviceInputLineGMV2.GM, 0, 32) >= 0;
        }

        public bool IsCheckCALANDevice(TypeDeviceGM type)
        {
            return Array.IndexOf(m_TypeLine, TypeDeviceInputLineGMV2.CA_LAN, 0, 32) >= 0;
        }

        public TypeShDevice GetTypeSH(int zone)
        {
            // The type is the position of the first checked box among rows 9 to 18, so it is
            // always 0 to 9, and 0 when none is checked.
            return (TypeShDevice)GetOption(m_Grids[2], RowTypeSH, 10, zone);
        }

        public string GetTypeSHText(int zone)
        {
            return DescriptionTypDevice.NameTypeSH[(int)GetTypeSH(zone)];
        }

        public string GetTypeSHTextReduction(int zone)
        {
            return DescriptionTypDevice.NameTypeSHReduction[(int)GetTypeSH(zone)];
        }

        public int GetCodeTypeSH(int zone)
        {
            return (int)GetTypeSH(zone);
        }

        /// <summary>The sound of a zone follows its type: 2 for a fire zone, 1 for the alarm types, 0 otherwise.</summary>
        public int GetCodeTypeBeep(int zone)
        {
            switch (GetTypeSH(zone))
            {
                case TypeShDevice.FIRE:
                    return 2;
                case TypeShDevice.NOT_USED:
                case TypeShDevice.TECHNOLOGY:
                case TypeShDevice.SILENT:
                case TypeShDevice.FAULT:
                    return 0;
                default:
                    return 1;
            }
        }

        public int GetCodeTypeKey(int key)
        {
            // Key type: the first checked of rows 1 to 10, or 0 if none is checked.
            return GetOption(m_Grids[5], RowTypeKey, 10, key);
        }

        public string GetTypeKeyTextReduction(int key)
        {
            return DescriptionTypDevice.NameTypeKeyReduction[GetCodeTypeKey(key)];
        }

        public void SetTypeKey(int key, int type)
        {
            SetOption(m_Grids[5], RowTypeKey, 10, key, type);
        }

        public int GetCodeTypeRelay(int relay)
        {
            // Relay type: the first checked of rows 1 to 7, or 0 if none is checked.
            return GetOption(m_Grids[4], RowTypeRelay, 7, relay);
        }

        public string GetTypeRelayTextReduction(int relay)
        {
            return DescriptionTypDevice.NameTypeRelayReduction[GetCodeTypeRelay(relay)];
        }

        public void SetTypeRelay(int relay, int type)
        {
            SetOption(m_Grids[4], RowTypeRelay, 7, relay, type);
        }

        public int GetCodeTypeDeviceInputLine(int index)
        {
            return (int)m_TypeLine[index];
        }

        /// <summary>Leaves one type choice checked in each key column, the first one checked.</summary>
        public void UpdateStateKey(DataGridView grid, TypeDeviceGM type)
        {
            for (int k = 0; k < grid.ColumnCount; k++)
            {
                // Example: a column with types 2 and 5 checked keeps only 2, and a column with
                // none checked gets type 0 checked.
                SetTypeKey(k, GetCodeTypeKey(k));
            }
        }

        /// <summary>Leaves one type choice checked in each relay column, the first one checked.</summary>
        public void UpdateStateRelay(DataGridView grid, TypeDeviceGM type)
        {
            for (int r = 0; r < grid.ColumnCount; r++)
            {
                SetTypeRelay(r, GetCodeTypeRelay(r));
            }
        }

        public void SetTypeForum(TypeForums type)
        {
            m_TypeForum = type;
        }

        public TypeForums GetTypeForum()
        {
            return m_TypeForum;
        }

        #endregion

        #region Encoding helpers

        /// <summary>
        /// Eight group bits of one record, most significant first: the zones (group - 1) * 8 to
        /// group * 8 - 1 of column State.nNumberSh - nOffset, zone z in row nIndex + z. A cell that
        /// holds no flag sets iError to 1, and once it is 1 the groups that follow are sent empty.
        /// </summary>
        public string CheckGroup(DataGridView grid, int nGroup, ref int iError, int nOffset, int nIndex = 0, int nFirstZone = 0)
        {
            // Group g covers the zones from nFirstZone + (g - 1) * 8 on. Zone i of the group sets
            // character 7 - i, so the group's first zone is the lowest bit: group 1 with zones 0
            // and 2 checked gives "00000101".
            StringBuilder bits = new StringBuilder("00000000");
            // The column follows the record being sent, State.nNumberSh, less nOffset.
            int column = State.nNumberSh - nOffset;
            if (grid == null || iError == 1 || column < 0 || column >= grid.ColumnCount)
            {
                return bits.ToString();
            }
            for (int i = 0; i < 8; i++)
            {
                int zone = nFirstZone + (nGroup - 1) * 8 + i;
                int row = nIndex + zone;
                // Zones 30 and 31 of group 4, and rows past the grid, stay 0.
                if (zone >= 30 || row >= grid.RowCount)
                {
                    continue;
                }
                object value = grid.Rows[row].Cells[column].Value;
                if (!(value is bool))
                {
                    // A cell without a bool zeroes this group and, through iError, every later
                    // group of the record.
                    iError = 1;
                    return "00000000";
                }
                if ((bool)value)
                {
                    bits[7 - i] = '1';
                }
            }
            return bits.ToString();
        }

        /// <summary>The SMS flags of a phone (rows nOffset to nOffset + 5), as eight bits.</summary>
        public string GetSettngSMS(TypeDeviceGM type, DataGridView grid, int nOffset, int phone)
        {
            // Row nOffset + i sets bit i: rows nOffset and nOffset + 2 checked give 5, "00000101".
            // DecodeRecord reads b[0] back the same way into rows 35 to 40.
            int bits = 0;
            for (int i = 0; i < 6; i++)
            {
                if (IsChecked(grid, nOffset + i, phone))
                {
                    bits |= 1 << i;
                }
            }
            return Convert.ToString(bits, 2).PadLeft(8, '0');
        }

        /// <summary>The three channels of a phone (rows nFirstRow to nFirstRow + 2), two bits each.</summary>
        public string GetKanal(TypeDeviceGM type, DataGridView grid, int nFirstRow, int phone)
        {
            // Each row's channel is its index in the name table, and row nFirstRow + i takes bits
            // 2i and 2i + 1. Indexes 1, 0 and 3 give 1 + 0 + 48 = 49, "00110001"; DecodeRecord
            // reads them back with a 2-bit mask.
            int bits = 0;
            for (int i = 0; i < 3; i++)
            {
                object value = grid.Rows[nFirstRow + i].Cells[phone].Value;
                int kanal = Array.IndexOf(DescriptionTypDevice.NameKanalDeviceAutamaticCall, value == null ? null : value.ToString());
                if (kanal < 0)
                {
                    // A value that is not in the table, null included, counts as the last name,
                    // the no-channel default.
                    kanal = DescriptionTypDevice.NameKanalDeviceAutamaticCall.Length - 1;
                }
                bits |= kanal << (2 * i);
            }
            return Convert.ToString(bits, 2).PadLeft(8, '0');
        }

        public ItemsLog ConvertLimitTextToByte(string text)
        {
            // Parses the text, keeps 16 bits and splits them: "300" is 0x012C, so low is 44 and
            // higt is 1. DecodeRecord rebuilds the number as b[0] + b[1] * 256.
            int value = ToInt(text) & 0xFFFF;
            return new ItemsLog { low = value & 0xFF, higt = value >> 8 };
        }

        public ItemsLog IncItemLog(int address)
        {
            // Splits a log address into the two bytes that frame bytes 6 and 7 of a 135 answer
            // must carry: 1023 gives low 255 and higt 3.
            return new ItemsLog { low = address & 0xFF, higt = (address >> 8) & 0xFF };
        }

        /// <summary>A key of 12 hex digits as its 6 bytes, the first two digits in key[0].</summary>
        public bool KeyToInt(string strKey, ref byte[] key)
        {
            // The length must equal Passport.Length; a null string or a wrong length gives false
            // and leaves key untouched. key must hold at least 6 bytes, and a bad digit pair
            // returns false after the earlier pairs have been written.
            if (string.IsNullOrEmpty(strKey) || strKey.Length != Passport.Length)
            {
                return false;
            }
            for (int i = 0; i < 6; i++)
            {
                // Pair i is digits 2i and 2i + 1. TakeKey builds its string from frame bytes 14
                // down to 9, so key[0] gets the value of frame byte 14.
                if (!byte.TryParse(strKey.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out key[i]))
                {
                    return false;
                }
            }
            return true;
        }

        static int Bank()
        {
            // Bank 1 whenever State.offsetForSaveKey is nonzero. Every key-slot method below works
            // on the bank picked at the time of the call, so the offset has to be set before a
            // pass starts.
            return State.offsetForSaveKey == 0 ? 0 : 1;
        }

        /// <summary>True when the key already stands in another slot of this pass; otherwise the slot is noted.</summary>
        public bool FindKeyTM(string strKey, int index, int zone)
        {
            // Empty keys are never noted, so blank slots never clash.
            if (string.IsNullOrEmpty(strKey))
            {
                return false;
            }
            // Slot number: zone 3, index 2 is 26. A key met first at slot 26 and later at slot 9
            // gives true, while meeting it again at 26 gives false.
            int slot = zone * 8 + index, found;
            if (m_FindKeyTM[Bank()].TryGetValue(strKey, out found))
            {
                return found != slot;
            }
            m_FindKeyTM[Bank()][strKey] = slot;
            return false;
        }

        public void ClearFindKeyTm()
        {
            // Only the current bank is cleared; the other bank keeps its keys.
            m_FindKeyTM[Bank()].Clear();
        }

        /// <summary>The key the panel holds in a slot, as last read or written.</summary>
        public string GetKeyTM(int index, int zone)
        {
            return m_KeyTM[Bank()][index, zone];
        }

        public void SetKeyTM(int index, int zone, string strKey)
        {
            // An empty string is stored as null, so GetKeyTM returns null for every empty slot,
            // whether read or written.
            m_KeyTM[Bank()][index, zone] = string.IsNullOrEmpty(strKey) ? null : strKey;
        }

        #endregion

        #region Frames

        /// <summary>Low byte of the sum of the frame's bytes, its last byte counted as 0.</summary>
        public int GetCrc(byte[] frame)
        {
            // Sums every byte but the last and keeps the low byte: 170 and 50 give 220, while 170
            // and 255 give 425, which is kept as 169.
            int sum = 0;
            for (int i = 0; i < frame.Length - 1; i++)
            {
                sum += frame[i];
            }
            return sum & 0xFF;
        }

        public int IncCounter(int counter)
        {
            // Wraps 255 to 0.
            return (counter + 1) & 0xFF;
        }

        public void CrcOk(ref byte[] frame)
        {
            // Writes the checksum over the frame as it stands, so every other byte must be final
            // first.
            frame[frame.Length - 1] = (byte)GetCrc(frame);
        }

        static readonly DateTime Epoch = new DateTime(2000, 1, 1);

        /// <summary>The computer's time as the panel counts it: seconds since 2000, little endian in bytes 6 to 9.</summary>
        public void SetDateTime(ref byte[] frame)
        {
            // Local time in whole seconds: one minute past midnight on 1 January 2000 is 60,
            // written as 60, 0, 0, 0. The frame needs at least 10 bytes.
            uint seconds = (uint)(DateTime.Now - Epoch).TotalSeconds;
            for (int i = 0; i < 4; i++)
            {
                frame[6 + i] = (byte)(seconds >> (8 * i));
            }
        }

        static DateTime GetDateTime(byte[] frame, int first)
        {
            // BitConverter reads in the host's byte order, which on little-endian hosts matches
            // the order SetDateTime writes.
            return Epoch.AddSeconds(BitConverter.ToUInt32(frame, first));
        }

        bool IsFrame(byte[] frame)
        {
            // Byte 4 is the payload length, and the whole frame is that plus 6 bytes: frame[4] = 5
            // means an 11-byte frame. The last byte must equal GetCrc.
            return frame.Length >= 7 && frame.Length == frame[4] + 6 && frame[frame.Length - 1] == GetCrc(frame);
        }

        /// <summary>True for a good clock frame (170, 255, 0, …).</summary>
        public bool GetData(byte[] frame, TypeDeviceGM type)
        {
            // At least 11 bytes, so that GetTime can read the clock from bytes 6 to 9.
            return IsFrame(frame) && frame[1] == 255 && frame.Length >= 11;
        }

        /// <summary>Shows the panel clock of a clock frame and the last state the panel sent.</summary>
        public void GetTime(StatusStrip strip, byte[] frame, ToolStrip toolStrip, TypeDeviceGM type)
        {
            // Uses the state of the last command 1 answer, which may have come in an earlier
            // frame.
            string text = GetDateTime(frame, 6).ToString("dd.MM.yyyy HH:mm:ss") + "  " + (m_StateDevice == 0 ? "Норма" : "Состояние " + m_StateDevice);
            // A strip without this item gives null, and UpdateText then does nothing.
            UpdateText(strip.Items["toolStripStatusLabel2"], text, TypWindows.STATUSSTRIP);
        }

        /// <summary>
        /// Checks a data frame from the panel (170, 50, 0, …) and takes in its answer. Answers are
        /// taken once: one that does not match the record, key slot or log address being waited
        /// for changes nothing, so the repeated requests of the state machine do no harm.
        /// </summary>
        public bool GetData(byte[] frame, TypeDeviceGM type, List<DataGridView> grids, int[] listData)
        {
            // Only whole, checksummed frames with 50 in byte 1 are taken. Any such frame returns
            // true, even when byte 5 names no answer handled here.
            if (!IsFrame(frame) || frame[1] != 50)
            {
                return false;
            }
            // Byte 5 is the answer's command.
            switch (frame[5])
            {
                case 1:
                    m_StateDevice = frame[6];
                    break;
                case 141:
                case 140:
                    // Byte 6 must be the record being waited for. A 141 is taken only during a
                    // config load and a 140 only during a save; other answers leave the counters
                    // as they are.
                    if (frame[6] == State.nNumberSh && (frame[5] == 141 ? State.bLoadConfig || State.bLoadConfigDelay : State.bSaveConfig || State.bSaveConfigDelay || State.bSaveBPO))
                    {
                        if (frame[5] == 141)
                        {
                            byte[] record = new byte[16];
                            Array.Copy(frame, 7, record, 0, 16);
                            DecodeRecord(frame[6], record, grids, listData, type);
                        }
                        // Next record: 40 goes to 0, 39 skips to 41, and any other n goes to n +
                        // 1. The order thus runs …, 38, 39, 41, 42, …, and 40 is followed by 0.
                        State.nNumberSh = frame[6] == 40 ? 0 : frame[6] == 39 ? 41 : frame[6] + 1;
                        State.lShowRecord++;
                    }
                    break;
                case 155:
                    TakeKey(frame, grids);
                    break;
                case 135:
                    ItemsLog item = IncItemLog((int)State.lAdrressRecord);
                    if (State.bTransledLog && !State.bMessageError && frame[6] == item.low && frame[7] == item.higt)
                    {
                        // The read asks for 1025 addresses (0, 1023 to 1, 1023 again): the log's
                        // 1024 records are taken once.
                        if (frame[4] >= 9 && State.lShowRecord <= 1023)
                        {
                            // A frame[4] of 9 or more means at least 15 bytes, so bytes 8 to 13,
                            // which AddLogRow reads, are there.
                            AddLogRow(m_GridLog, frame);
                        }
                        // bMessageError marks this address as taken, so repeats of the same answer
                        // are dropped until it is cleared; bReadLog is raised for the state
                        // machine.
                        State.bMessageError = true;
                        State.bReadLog = true;
                    }
                    break;
                case 159:
                    // Device info is taken from bytes 6 to 11, whether or not it was asked for.
                    InfoDevice info = new InfoDevice { nCodeDevice = frame[6], nCounterSh = frame[7], nNumberRevisionProgramSoft = frame[8], nNumberProgramSoft = frame[9], nNumberRevisionDevice = frame[10], nNumberRevisionHardware = frame[11] };
                    InfoAboutDevice.SetInfoDevice(info);
                    if (State.bGetInfoSystem || State.bGetInfoSystemDelay)
                    {
                        // A pending system-info request ends here and raises State.bSchowDlgFrage.
                        State.bGetInfoSystem = State.bGetInfoSystemDelay = false;
                        State.bSchowDlgFrage = true;
                    }
                    break;
                case 164:
                    // Line n of the request is row n - 1 of the input-line grid.
                    if (State.bLoadInfoAboutAllD && frame[6] == State.nNumberSh)
                    {
                        DataGridView grid = Hwnd.m_GridInfAboutDevice;
                        // A type of 0 adds no row. Rows are added on the grid's own thread with
                        // BeginInvoke.
                        if (frame[7] != 0 && grid != null && !grid.IsDisposed)
                        {
                            object[] row = { InfoAboutDevice.GetName(DescriptionTypDevice.NameInputLine, frame[7]) + ", линия " + (frame[6] - 1), frame[8], frame[9], frame[10], frame[11] };
                            grid.BeginInvoke(new Action(() => grid.Rows.Add(row)));
                        }
                        // The next line is asked for whether or not this one added a row.
                        State.nNumberSh = frame[6] + 1;
                    }
                    break;
                case 133:
                    // The answer to the clock setting clears State.bSetTimeDevice.
                    State.bSetTimeDevice = false;
                    break;
                case 160:
                    // The answer clears State.bResstDevice.
                    State.bResstDevice = false;
                    break;
            }
            return true;
        }

        /// <summary>A 155 answer: the key the panel holds in the slot being read, then the next slot.</summary>
        void TakeKey(byte[] frame, List<DataGridView> grids)
        {
            // Byte 6 must be the zone counter plus the bank offset, and byte 7 the slot, 1 to 8,
            // being read; any other answer is dropped.
            if (frame[6] != State.nNumberSh + State.offsetForSaveKey || frame[7] != State.nNumberImemTM)
            {
                return;
            }
            // Only a load writes the grids. The one-shot reads before a save only note the slot in
            // m_KeyTM.
            bool load = State.bLoadKeyTM || State.bLoadKeyTMDelay;
            if (!load && !State.bGetKeyFromDevice && !State.bGetKeyFromBPODevice)
            {
                return;
            }
            string strKey = null;
            // A byte 8 of 1 means the slot holds a key, and bytes 14 down to 9 become 12 hex
            // digits, byte 14 first. Any other value leaves strKey null, an empty slot.
            if (frame[8] == 1)
            {
                strKey = string.Empty;
                for (int i = 14; i >= 9; i--)
                {
                    strKey += frame[i].ToString("X2");
                }
            }
            // The counters are 1-based. A zone counter above 30 still advances but stores nothing,
            // since m_KeyTM and the grids have 30 zone columns.
            int zone = State.nNumberSh - 1, index = State.nNumberImemTM - 1;
            if (zone < 30)
            {
                SetKeyTM(index, zone, strKey);
                if (load)
                {
                    // Bank 0 goes to the zone key grid and bank 1 to the port grid, cell [slot,
                    // zone].
                    grids[State.offsetForSaveKey == 0 ? 6 : 7].Rows[index].Cells[zone].Value = strKey == null ? null : new Passport(strKey);
                }
            }
            // After slot 8 comes slot 1 of the next zone: zone 3 slot 8 is followed by zone 4 slot
            // 1.
            State.nNumberImemTM++;
            if (State.nNumberImemTM > 8)
            {
                State.nNumberImemTM = 1;
                State.nNumberSh++;
            }
            State.lShowRecord++;
            // A one-shot read before a save hands over to the save. The read clears its own flag
            // and the delete flag and raises bSaveKeyTM; the port variant raises bSaveBPOTM.
            if (State.bGetKeyFromDevice)
            {
                State.bGetKeyFromDevice = State.bDeleteKeyTM = false;
                State.bSaveKeyTM = true;
            }
            if (State.bGetKeyFromBPODevice)
            {
                State.bGetKeyFromBPODevice = false;
                State.bSaveBPOTM = true;
            }
        }

        void AddLogRow(DataGridView grid, byte[] frame)
        {
            // Record layout: the time in bytes 8 to 11, the event code in byte 12, and the zone or
            // line in byte 13. The number is RowCount, which includes the new row, so the first
            // record is numbered 1.
            int code = frame[12];
            object[] row = {
                (grid.RowCount).ToString(), GetDateTime(frame, 8).ToString("dd.MM.yyyy HH:mm:ss"), code.ToString(),
                code < DescriptionTypDevice.NameEvent.Length ? DescriptionTypDevice.NameEvent[code] : "Событие " + code, frame[13].ToString() };
            // Invoke waits for the UI thread, so rows land in the order the answers arrive.
            if (grid.InvokeRequired)
            {
                grid.Invoke(new Action(() => grid.Rows.Add(row)));
            }
            else
            {
                grid.Rows.Add(row);
            }
        }

        /// <summary>
        /// Zone z is bit z % 8 of byte first + z / 8, so zone 10 is bit 2 of byte first + 1 and 30
        /// zones use 4 bytes, the same order CheckGroup writes. A column outside the grid is
        /// ignored, and rows past its end are skipped.
        /// </summary>
        static void SetGroups(DataGridView grid, int column, int firstRow, byte[] record, int first)
        {
            if (column < 0 || column >= grid.ColumnCount)
            {
                return;
            }
            for (int z = 0; z < 30 && firstRow + z < grid.RowCount; z++)
            {
                grid.Rows[firstRow + z].Cells[column].Value = (record[first + z / 8] & (1 << (z % 8))) != 0;
            }
        }

        /// <summary>
        /// Reads from first up to a zero byte or the record's end: 'A', 'B', 0 gives "AB", and a
        /// zero at first gives an empty string.
        /// </summary>
        static string GetText(byte[] record, int first, Encoding encoding)
        {
            int end = first;
            while (end < record.Length && record[end] != 0)
            {
                end++;
            }
            return encoding.GetString(record, first, end - first);
        }

        /// <summary>
        /// Puts one record (the 16 bytes that frame bytes 7 to 22 of its 140 write carry) back into
        /// the grids: the inverse of the record encoding of the save.
        /// </summary>
        void DecodeRecord(int n, byte[] b, List<DataGridView> grids, int[] listData, TypeDeviceGM type)
        {
            if (n == 127)
            {
                // Record 127 carries one value, written to row 0 of the input-line grid.
                grids[0].Rows[0].Cells[2].Value = b[0].ToString();
            }
            else if (n >= 0 && n < listData[0] && n < 30)
            {
                // Zone records 0 to 29 are taken only below the zone count from record 40. b[0] is
                // the type (10 or more reads as 0), b[2] the eight flags, b[3] and b[4] the
                // delays, and b[5] the integration time in tens of ms, so 5 gives 50.
                DataGridView grid = grids[2];
                SetOption(grid, RowTypeSH, 10, n, b[0] < 10 ? b[0] : 0);
                // Row 0 is refreshed from the type just set.
                grid.Rows[0].Cells[n].Value = GetTypeSHTextReduction(n);
                for (int i = 0; i < 8; i++)
                {
                    grid.Rows[RowFlagSH + i].Cells[n].Value = (b[2] & (1 << i)) != 0;
                }
                // The save forces the first flag of a fire zone that is re-asked.
                if (GetTypeSH(n) == TypeShDevice.FIRE && IsChecked(grid, RowFlagSH + 1, n))
                {
                    grid.Rows[RowFlagSH].Cells[n].Value = false;
                }
                grid.Rows[19].Cells[n].Value = (int)b[3];
                grid.Rows[20].Cells[n].Value = (int)b[4];
                grid.Rows[21].Cells[n].Value = b[5] * 10;
            }
            else if (n >= 32 && n < 36)
            {
                // Records 32 to 35 are sections 1 to 4; their zones come from bytes 4 to 7 into
                // the section's column.
                SetGroups(grids[3], n - 32, 0, b, 4);
            }
            else if (n == 40)
            {
                // Counts: zones are capped at 30; keys are b[3] plus the panel's 4, so 8 gives 12;
                // relays are the main plus the line relays. Zone, key and relay records check
                // against these counts, so they are dropped unless this record was taken first.
                listData[0] = Math.Min((int)b[0], 30);
                listData[4] = b[3] + 4;
                listData[2] = b[4];
                listData[3] = b[5];
                listData[1] = listData[2] + listData[3];
            }
            else if (n == 41)
            {
                // Delays in hundreds of ms: 3 gives 300.
                grids[8].Rows[0].Cells[0].Value = b[0] * 100;
                grids[8].Rows[0].Cells[1].Value = b[1] * 100;
            }
            else if (n >= 42 && n < 42 + listData[4] && n < 78)
            {
                // Keys 0 to 35 come from records 42 to 77, within the key count. The type reads as
                // 0 when it is 10 or more, bit 0x20 of b[3] is the relay-access flag, and the
                // zones come from bytes 4 to 7.
                SetTypeKey(n - 42, b[0] < 10 ? b[0] : 0);
                grids[5].Rows[RowFlagKey].Cells[n - 42].Value = (b[3] & 0x20) != 0;
                SetGroups(grids[5], n - 42, State.usOffsetForShKeyGM, b, 4);
            }
            else if (n >= 78 && n < 78 + listData[1] && n < 113)
            {
                // Relays 0 to 34 come from records 78 to 112, within the relay count. The type
                // reads as 0 when it is 7 or more; b[1] is the delay, b[2] the working time, bit
                // 0x20 of b[3] the inversion, and bytes 4 to 7 the zones.
                DataGridView grid = grids[4];
                SetTypeRelay(n - 78, b[0] < 7 ? b[0] : 0);
                grid.Rows[9].Cells[n - 78].Value = (int)b[1];
                grid.Rows[10].Cells[n - 78].Value = (int)b[2];
                grid.Rows[RowLevelRelay].Cells[n - 78].Value = (b[3] & 0x20) != 0;
                SetGroups(grid, n - 78, State.usOffsetForShReleayGM, b, 4);
            }
            else if (n >= 129 && n < 160)
            {
                int line = n - 129;
                TypeDeviceInputLineGMV2 typeLine = b[0] < DescriptionTypDevice.NameInputLine.Length ? (TypeDeviceInputLineGMV2)b[0] : TypeDeviceInputLineGMV2.Empty;
                SetTypeDeviceInputLine(line, typeLine);
                grids[0].Rows[line].Cells[0].Value = DescriptionTypDevice.NameInputLine[(int)typeLine];
                if (line != 0)
                {
                    InitTypeKeyForDevice(line, typeLine);
                    InitTypeRelayForDevice(line, typeLine);
                }
                // The zone bits go to the grid of the line's kind: column line of grids[9] or
                // grids[4], or column line - 1 of the port grid.
                if (typeLine == TypeDeviceInputLineGMV2.Monoblock)
                {
                    SetGroups(grids[9], line, 0, b, 4);
                }
                else if (typeLine == TypeDeviceInputLineGMV2.OutRele)
                {
                    SetGroups(grids[4], line, State.usOffsetForShReleayGM, b, 4);
                }
                else if (typeLine == TypeDeviceInputLineGMV2.PortAccess)
                {
                    SetGroups(grids[7], line - 1, 8, b, 4);
                }
                // Entries 5 and 6 are recounted from all 31 lines as the TM and Reader lines, so
                // every line record leaves them current.
                listData[5] = listData[6] = 0;
                for (int i = 0; i < 31; i++)
                {
                    listData[5] += m_TypeLine[i] == TypeDeviceInputLineGMV2.TM ? 1 : 0;
                    listData[6] += m_TypeLine[i] == TypeDeviceInputLineGMV2.Reader ? 1 : 0;
                }
            }
            else if (n >= 200 && n < 208)
            {
                // Records 200 to 207 are phone numbers as ASCII text; an empty number clears the
                // cell.
                string number = GetText(b, 0, Encoding.ASCII);
                grids[10].Rows[0].Cells[n - 200].Value = number.Length == 0 ? null : new Telefon(number);
            }
            else if (n >= 208 && n < 216)
            {
                DataGridView grid = grids[10];
                // Records 208 to 215 set phone n - 208: b[0] holds the SMS flags for rows 35 to 40
                // and b[1] the three channels, bytes 4 to 7 the notice zones and bytes 8 to 11 the
                // control zones.
                int phone = n - 208;
                for (int i = 0; i < 6; i++)
                {
                    grid.Rows[35 + i].Cells[phone].Value = (b[0] & (1 << i)) != 0;
                }
                for (int i = 0; i < 3; i++)
                {
                    grid.Rows[1 + i].Cells[phone].Value = DescriptionTypDevice.NameKanalDeviceAutamaticCall[(b[1] >> (2 * i)) & 3];
                }
                SetGroups(grid, phone, 5, b, 4);
                int second = 42 + State.m_nOffsetCountSettingGSMV3;
                SetGroups(grid, phone, second, b, 8);
                // An all-zones row is checked when all 30 zone bits are set: three full bytes plus
                // the low six bits of the fourth.
                grid.Rows[4].Cells[phone].Value = b[4] == 255 && b[5] == 255 && b[6] == 255 && (b[7] & 0x3F) == 0x3F;
                grid.Rows[second - 1].Cells[phone].Value = b[8] == 255 && b[9] == 255 && b[10] == 255 && (b[11] & 0x3F) == 0x3F;
                if (type == TypeDeviceGM.GM6)
                {
                    // GM6's extra flag is bit 0x80 of b[12].
                    grid.Rows[35 + 7].Cells[phone].Value = (b[12] & 0x80) != 0;
                }
            }
            else if (n == 216)
            {
                // Record 216 carries the limit threshold as b[0] + b[1] * 256, the inverse of
                // ConvertLimitTextToByte.
                grids[11].Rows[1].Cells[0].Value = (b[0] + b[1] * 256).ToString();
                // On GM6 the reset count of all SMS takes the text's third byte.
                if (type == TypeDeviceGM.GM6)
                {
                    grids[11].Rows[2].Cells[0].Value = b[4].ToString();
                    // Zeroing b[4] ends the text there, so on GM6 the limit text is at most bytes
                    // 2 and 3.
                    b[4] = 0;
                }
                // Code page 1251 text from byte 2.
                grids[11].Rows[0].Cells[0].Value = GetText(b, 2, Encoding.GetEncoding(1251));
            }
            else if (n >= 217 && n < 248)
            {
                // GM6 keeps its special SMS texts in grids[13], from row 0.
                bool gm6 = type == TypeDeviceGM.GM6;
                // Record 217 goes to row 0 of grids[13] on GM6 and to row 2 of grids[11]
                // otherwise; record 247 goes to row 30 or row 32.
                grids[gm6 ? 13 : 11].Rows[n - (gm6 ? 217 : 215)].Cells[0].Value = GetText(b, 0, Encoding.GetEncoding(1251));
            }
        }

        #endregion

        #region Thread-safe updates of controls

        /// <summary>
        /// Sets the text of a label, a status-strip item or any control from any thread. A log
        /// dialog's text is the count of records read; a reboot keeps the message of the save it ends.
        /// </summary>
        public void UpdateText(object control, string text, TypWindows window, object more = null)
        {
            // A null text changes nothing.
            if (text == null)
            {
                return;
            }
            if (window == TypWindows.Log)
            {
                text = "Прочитано записей: " + text;
            }
            ToolStripItem item = control as ToolStripItem;
            // A strip item has no thread of its own, so the update runs on its Owner's thread.
            // Anything that is neither an item nor a control gives null, and nothing happens.
            RunOnUi(item != null ? item.Owner : control as Control, () =>
            {
                // A Reboot update keeps the first line of the control's current text and replaces
                // the rest with the reboot line; the text passed in is not shown.
                if (item != null)
                {
                    item.Text = text;
                }
                else if (window == TypWindows.Reboot)
                {
                    ((Control)control).Text = ((Control)control).Text.Split('\n')[0] + "\nПерезагрузка прибора";
                }
                else
                {
                    ((Control)control).Text = text;
                }
            });
        }

        /// <summary>Moves a progress bar to a value within its range, from any thread.</summary>
        public void UpdateProgressBar(ProgressBar bar, long value, TypeUpdateProgressBar type = TypeUpdateProgressBar.Config)
        {
            // The value is clamped into the bar's range before the cast: 150 on a 0 to 100 bar
            // shows 100, and -5 shows 0.
            RunOnUi(bar, () => bar.Value = (int)Math.Max(bar.Minimum, Math.Min(bar.Maximum, value)));
        }

        /// <summary>Runs an update of a control on its thread: at once there, queued from any other.</summary>
        internal static void RunOnUi(Control control, Action action)
        {
            // Null or disposed controls are skipped, so updates that arrive after a window has
            // closed are dropped.
            if (control == null || control.IsDisposed)
            {
                return;
            }
            if (control.InvokeRequired)
            {
                // BeginInvoke queues the update and returns at once; updates queued from one
                // thread run in the order they were queued.
                control.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        #endregion
    }

    /// <summary>Settings of one key of a device.</summary>
    public class ParameterKey
    {
        /// <summary>
        /// Key type 0 to 9, as GetCodeTypeKey reads it.
        /// </summary>
        public int Key;
        /// <summary>
        /// The relay-access flag from row 11.
        /// </summary>
        public bool bUpLevel;
        /// <summary>
        /// One flag per zone, indexed by zone 0 to 29.
        /// </summary>
        public bool[] CheckZone = new bool[30];
    }

    /// <summary>Settings of one relay of a device.</summary>
    public class ParameterRelay
    {
        /// <summary>
        /// Relay type 0 to 6, as GetCodeTypeRelay reads it.
        /// </summary>
        public int Relay;
        /// <summary>
        /// The inversion flag from row 8.
        /// </summary>
        public bool bUpLevel;
        /// <summary>
        /// Delay and working time from rows 9 and 10, as whole numbers.
        /// </summary>
        public int uDelay, uValue;
        public bool[] CheckZone = new bool[30];
    }

    /// <summary>The keys of one device.</summary>
    public class CInfoAboutKey
    {
        /// <summary>
        /// Kept in the device's column order.
        /// </summary>
        readonly List<ParameterKey> m_Keys = new List<ParameterKey>();

        public void Add(ParameterKey key) { m_Keys.Add(key); }

        public int Count() { return m_Keys.Count; }

        /// <summary>
        /// Uses the list indexer, so an index out of range throws ArgumentOutOfRangeException.
        /// </summary>
        public ParameterKey Get(int index) { return m_Keys[index]; }
    }

    /// <summary>The relays of one device.</summary>
    public class CInfoAboutRelay
    {
        /// <summary>
        /// Kept in the device's column order.
        /// </summary>
        readonly List<ParameterRelay> m_Relays = new List<ParameterRelay>();

        public void Add(ParameterRelay relay) { m_Relays.Add(relay); }

        public int Count() { return m_Relays.Count; }

        public ParameterRelay Get(int index) { return m_Relays[index]; }
    }
}
