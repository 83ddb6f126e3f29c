using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Base;
using BaseWinForm;

namespace Программатор_ГМ2
{
    public partial class Form1 : Form
    {
        public CData Data = new CData();
        public CControlForm Control = new CControlForm();
        public Port Port = new Port();
        /// <summary>The grids that the data class fills and reads (see the layout in CData.DefaultDevice).</summary>
        public List<DataGridView> ListDataGrid = new List<DataGridView>();
        /// <summary>Zones, relays, main relays, line relays, keys, keyboards, access ports.</summary>
        public int[] ListData = new int[7];
        public TypeDeviceGM m_eManualTypeDeviceGM;
        public LightComPort Light = LightComPort.Error;
        public DialogMessage ReadConfig = new DialogMessage();
        public DialogLog LogDialog = new DialogLog();

        int m_RowIndex = -1, m_ColumnIndex = -1;
        bool m_bUpdateAccess, m_bNextFrame, m_bStop, m_bResizeUser;
        int[] m_aCountDevice, m_aCountTypeSH;
        int m_CountMainRelay;
        Thread ThSaveConfig, ThReadConfig, ThDlgFrage, Proces, ThTransmission;
        string m_strVersion = "2.0", m_strSaveName;
        string m_strPath_Direct = AppDomain.CurrentDomain.BaseDirectory;
        List<byte> ReadInfo = new List<byte>();
        int nCountNotConnecting, nCountConnecting;
        long lCounter;
        DataGridView m_Grid;
        /// <summary>The zone grid's flag rows are m_OffsetForSh + 1 to + 8; the re-ask and fixation flags among them.</summary>
        int m_OffsetForSh = CData.RowFlagSH - 1, m_IndexHSReboot = 2, m_IndexHSfixation = 3;
        int[] m_aAdressDeviceRelay = new int[72];
        int m_nMaxRowsSaveOrLoadConfig = 247;
        int m_nSplitPixel = 200;

        public Form1()
        {
            if (!m_strPath_Direct.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                m_strPath_Direct += Path.DirectorySeparatorChar;
            }
            State.strPath_Direct = m_strPath_Direct;
            CSettingProgramm.ReadSetting();
            m_eManualTypeDeviceGM = CSettingProgramm.GetTypeDevice();
            State.ResetDefaultState(m_eManualTypeDeviceGM);
            InitializeComponent();
            for (int i = 0; i < 12; i++)
            {
                Bitmap image = new Bitmap(16, 16);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.FromArgb(255, 40 + 17 * i, 90, 200 - 12 * i));
                }
                imageList1.Images.Add(image);
            }
            toolStripButton1.Image = imageList1.Images[0];
            Hwnd.m_StatusStrip = statusStrip1;
            toolStripComboBox1.Items.AddRange(Port.GetPortNames());

            ListDataGrid.AddRange(new[] { dataGridView1, dataGridView3, dataGridView4, dataGridView5, dataGridView6, dataGridView7, dataGridView8, dataGridView9, dataGridView10, dataGridView11, dataGridView12, dataGridView13, dataGridView14 });
            if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
            {
                ListDataGrid.Add(dataGridView15);
            }
            Data.DefaultDevice(ref Data, ref ListDataGrid, ref ListData, m_eManualTypeDeviceGM);
            Data.DefaultLog(dataGridView2);

            string[] nodes = { "Линии связи", "Параметры ШС", "Разделы", "Реле", "Электронные ключи", "Ключи Touch Memory", "Порты доступа", "Задержки", "Клавиатуры" };
            // The nodes follow TypeForums, GMMAIN to Key_GM.
            for (int i = 0; i < nodes.Length; i++)
            {
                treeView1.Nodes.Add(new TreeNode(nodes[i], i + 1, i + 1) { Tag = (TypeForums)i });
            }
            // KUSTAR_11 has a tenth base node (DeleteItemsModulAutoCall counts 10 + 2 there).
            if (m_eManualTypeDeviceGM == TypeDeviceGM.KUSTAR_11)
            {
                treeView1.Nodes.Add(new TreeNode("Зоны GSM", 10, 10) { Tag = TypeForums.ShGSM_GM });
            }

            CReadAndSaveConfig config = new CReadAndSaveConfig();
            config.PathIniFile(m_strPath_Direct + "Config.ini");
            config.ReadSizeDialog(this);
            int distance = config.ReadSizeSpliter();
            if (distance > 0)
            {
                m_nSplitPixel = distance;
            }
            // Mono sizes a tab page only once it is shown; the splitter needs its real width.
            PerformLayout();
            tabPage1.Bounds = tabControl1.DisplayRectangle;
            splitContainer1.SplitterDistance = m_nSplitPixel;
            tabControl1.SelectedIndex = CSettingProgramm.IsVisibleLogGM() ? 0 : 1;
            tabControl1_MouseClick(null, null);

            ThTransmission = new Thread(Transmission) { IsBackground = true };
            ThTransmission.Start(this);
        }

        /// <summary>Shows the grid of the selected node and makes its form type current.</summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null || !(e.Node.Tag is TypeForums))
            {
                return;
            }
            EndEditDataGride();
            TypeForums forum = (TypeForums)e.Node.Tag;
            DataGridView[] grids = { dataGridView1, dataGridView4, dataGridView5, dataGridView6, dataGridView7, dataGridView8, dataGridView9, dataGridView10, dataGridView11, dataGridView12, dataGridView13, dataGridView14 };
            for (int i = 0; i < grids.Length; i++)
            {
                grids[i].Visible = i == (int)forum;
            }
            dataGridView3.Visible = forum == TypeForums.GMMAIN;
            dataGridView15.Visible = forum == TypeForums.Sms_GM && ListDataGrid.Contains(dataGridView15);
            Data.SetTypeForum(forum);
            toolStripButton12_Click(null, null);
        }

        /// <summary>Hooks the type combo of an input line to the line rules, for one edit.</summary>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox combo = e.Control as ComboBox;
            if (combo == null)
            {
                return;
            }
            combo.DropDown -= cmb_DropDown1;
            combo.DropDownClosed -= cmb_DropDownClosed1;
            combo.SelectionChangeCommitted -= cmbSkrol_SelectionChangeCommitted1;
            combo.DropDown += cmb_DropDown1;
            combo.DropDownClosed += cmb_DropDownClosed1;
            combo.SelectionChangeCommitted += cmbSkrol_SelectionChangeCommitted1;
            m_bUpdateAccess = true;
        }

        /// <summary>Each opening of the type list begins a choice, which its closing applies once.</summary>
        private void cmb_DropDown1(object sender, EventArgs e)
        {
            m_bUpdateAccess = true;
        }

        /// <summary>Hooks the module combo of a line's relay module to the relay counts, for one edit.</summary>
        private void dataGridView3_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox combo = e.Control as ComboBox;
            if (combo != null)
            {
                combo.SelectionChangeCommitted -= cmbModul_SelectionChangeCommitted;
                combo.SelectionChangeCommitted += cmbModul_SelectionChangeCommitted;
            }
        }

        /// <summary>
        /// A relay module chosen for a line: the relay counts lose the module it replaces (named by
        /// the line type with as many relays: LINE_8 4, LINE_12 8, LINE_20 16) and gain the new one.
        /// </summary>
        private void cmbModul_SelectionChangeCommitted(object sender, EventArgs e)
        {
            DataGridViewCell cell = dataGridView3.CurrentCell;
            TypeDeviceInputLineGMV2[] replaced = { TypeDeviceInputLineGMV2.LINE_8, TypeDeviceInputLineGMV2.LINE_12, TypeDeviceInputLineGMV2.LINE_20, TypeDeviceInputLineGMV2.NOT_DEFINED };
            TypeDeviceInputLineGMV2 oldType = replaced[Array.IndexOf(DescriptionTypDevice.NameRelayModule, cell.Value)];
            string text = Convert.ToString(((ComboBox)sender).SelectedItem);
            m_ColumnIndex = cell.ColumnIndex;
            UpdateCountRelay(TypeDeviceInputLineGMV2.NOT_DEFINED, text, false, oldType, cell.RowIndex + 1);
            if (ListData[1] > 35)
            {
                ListData[1] = 35;
            }
            cell.Value = text;
        }

        /// <summary>"Новая конфигурация": the model's defaults, as an open starts from them before it reads a file.</summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            DefaultConfig();
            ClearTm();
            treeView1.SelectedNode = null;
            treeView1.SelectedNode = treeView1.TopNode;
        }

        /// <summary>Commits the edit of every grid.</summary>
        public void EndEditDataGride()
        {
            foreach (DataGridView grid in ListDataGrid)
            {
                grid.EndEdit();
            }
        }

        /// <summary>
        /// Counts the input lines by device: [0] key blocks, [1] relay blocks, [2] keyboards, [3] access
        /// ports; from the line grid's texts (the line being edited by its combo's), or from the line types.
        /// </summary>
        private int[] GetChekCountDevice(bool isCounInputLine)
        {
            int[] count = new int[4];
            TypeDeviceInputLineGMV2[] types = { TypeDeviceInputLineGMV2.Key, TypeDeviceInputLineGMV2.Rele, TypeDeviceInputLineGMV2.TM, TypeDeviceInputLineGMV2.Reader };
            for (int row = 0; row < dataGridView1.RowCount; row++)
            {
                TypeDeviceInputLineGMV2 type = Data.GetTypeDeviceInputLine(row);
                if (isCounInputLine)
                {
                    // The line being edited counts as the type its combo shows.
                    System.Windows.Forms.Control edit = row == dataGridView1.CurrentCellAddress.Y ? dataGridView1.EditingControl : null;
                    int index = Array.IndexOf(DescriptionTypDevice.NameInputLine, edit != null ? edit.Text : Convert.ToString(dataGridView1.Rows[row].Cells[0].Value));
                    type = index < 0 ? TypeDeviceInputLineGMV2.Empty : (TypeDeviceInputLineGMV2)index;
                }
                int device = Array.IndexOf(types, type);
                if (device >= 0)
                {
                    count[device]++;
                }
            }
            return count;
        }

        /// <summary>Counts the checked zones of the current column by zone type; zone z is in row nFirstRow + z.</summary>
        private int[] GetChekCountTyp(DataGridView grid, int nFirstRow)
        {
            int[] count = new int[DescriptionTypDevice.NameTypeSH.Length];
            for (int z = 0; z < 30 && nFirstRow + z < grid.RowCount; z++)
            {
                object value = grid.Rows[nFirstRow + z].Cells[m_ColumnIndex].Value;
                if (value is bool && (bool)value)
                {
                    count[(int)Data.GetTypeSH(z)]++;
                }
            }
            return count;
        }

        /// <summary>
        /// The two address bytes of each key (or relay): the input line of its block and its number in
        /// the block; the panel's own keys have none.
        /// </summary>
        private void GetAdressRelayOrKey(int[] aAdress, bool bRelay)
        {
            Array.Clear(aAdress, 0, aAdress.Length);
            int column = 0;
            for (int device = 0; device < 32; device++)
            {
                int count = bRelay ? Data.GetTypeRelayForDevice(device).Count() : Data.GetTypeKeyForDevice(device).Count();
                for (int j = 0; j < count && 2 * column + 1 < aAdress.Length; j++, column++)
                {
                    if (device != 0)
                    {
                        aAdress[2 * column] = device;
                        aAdress[2 * column + 1] = j + 1;
                    }
                }
            }
        }
    }
}
