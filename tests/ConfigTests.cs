/*
 * Drives Form1's configuration editor through its grids, tree and handlers with no panel
 * connected. It checks the limits on input-line blocks, relay and key counts, phone zones, the
 * defaults and a save-and-load round trip through a file. Each test gets a fresh form built after
 * a default config is written. ChooseLine, Pick and Click feed it user actions by calling the
 * form's handlers or the combo's protected event methods. Results are read back through form.Data,
 * the ListData counters, the tree's node count and the Cells snapshot, and refusals through the
 * messages Ui collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Base;
using PassportEditControl;
using TelefonEditControl;
using Xunit;
using Программатор_ГМ2;

namespace Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one at a time, which these classes need because
    /// they drive forms and share static values such as State and InfoAboutDevice.
    /// </summary>
    [Collection("ui")]
    public class ConfigTests : IDisposable
    {
        readonly Form1 form;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a freshly written
        /// default config and its own form, and Dispose closes that form afterwards.
        /// </summary>
        public ConfigTests()
        {
            Ui.WriteConfig();
            form = Ui.NewForm();
        }

        public void Dispose()
        {
            Ui.Close(form);
        }

        void ChooseLine(int row, string text)
        {
            Ui.ChooseLine(form, row, text);
        }

        /// <summary>
        /// Grids are found by their control name, which is not their position in form.ListDataGrid:
        /// Gm6Tests finds dataGridView15's cell under index 13 in the Cells snapshot.
        /// </summary>
        DataGridView Grid(int n)
        {
            return Ui.Control<DataGridView>(form, "dataGridView" + n);
        }

        /// <summary>
        /// Picks an item in a grid's cell combo as the user does: the editing combo, its list opened
        /// (and first closed without a choice when asked), its choice, its closing.
        /// </summary>
        void Pick(int grid, int row, string text, bool closedOnceBefore = false)
        {
            Ui.Control<TabControl>(form, "tabControl1").SelectedIndex = 1;
            Grid(grid).CurrentCell = Grid(grid).Rows[row].Cells[0];
            // BeginEdit creates the editing control, so the cast below needs column 0 of that grid
            // to be a combo cell; any other editor makes the cast throw InvalidCastException.
            Grid(grid).BeginEdit(true);
            ComboBox combo = (ComboBox)Grid(grid).EditingControl;
            if (closedOnceBefore)
            {
                Ui.Call(combo, "OnDropDown", EventArgs.Empty);
                Ui.Call(combo, "OnDropDownClosed", EventArgs.Empty);
            }
            Ui.Call(combo, "OnDropDown", EventArgs.Empty);
            combo.SelectedItem = text;
            // The commit comes before the close, the order a user's click produces, and EndEdit
            // then puts the chosen value into the cell.
            Ui.Call(combo, "OnSelectionChangeCommitted", EventArgs.Empty);
            Ui.Call(combo, "OnDropDownClosed", EventArgs.Empty);
            Grid(grid).EndEdit();
        }

        void Click(int grid, string handler, int row, int column)
        {
            // The event args take the column before the row, so Click's (row, column) order is
            // swapped here; the handler gets the grid as sender and one left click at local point
            // (1, 1).
            Ui.Call(form, handler, Grid(grid), new DataGridViewCellMouseEventArgs(column, row, 1, 1, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
        }

        [Fact]
        public void InputLineRulesAddBlocksAndRejectASecondAutoCallBlock()
        {
            Ui.Run(() =>
            {
                TreeView tree = Ui.Control<TreeView>(form, "treeView1");
                ChooseLine(1, "Блок Ключей");
                ChooseLine(2, "Блок клавиатуры");
                ChooseLine(3, "Блок Автодозвона");
                // A key block, the keyboard and the auto-call block give ListData[4] = 12 and
                // ListData[5] = 1, and only the auto-call block adds tree nodes: 9 + 2 = 11, the
                // two that go again when it is removed below.
                Assert.Equal(new[] { 12, 1 }, new[] { form.ListData[4], form.ListData[5] });
                Assert.Equal(11, tree.Nodes.Count);
                Assert.Equal(TypeDeviceInputLineGMV2.GM, form.Data.GetTypeDeviceInputLine(3));
                // The keyboard watches the first ListData[0] zones.
                Assert.True((bool)Grid(11).Rows[29].Cells[2].Value);

                // Clearing here means the check after Ui.Run can only match a message raised from
                // this point on, by the second auto-call block.
                Ui.Messages.Clear();
                ChooseLine(4, "Блок Автодозвона");
                // The refused choice is undone in the grid as well as in form.Data, and the tree
                // keeps its 11 nodes.
                Assert.Equal("Не используется", Grid(1).Rows[4].Cells[0].Value);
                Assert.Equal(TypeDeviceInputLineGMV2.Empty, form.Data.GetTypeDeviceInputLine(4));
                Assert.Equal(11, tree.Nodes.Count);

                // The auto-call block replaced: its nodes go.
                ChooseLine(3, "Не используется");
                Assert.Equal(9, tree.Nodes.Count);
            });
            Assert.Contains(Ui.Messages, m => m.Contains("Максимальное количество 'Блоков Автодозвона'"));
        }

        [Fact]
        public void Kustar11AutoCallBlockGoesWithItsNodesAndPhone()
        {
            // A KUSTAR_11 config is written before a second form is made beside the one the
            // constructor made, and that form is closed in finally even when an assertion fails.
            Ui.WriteConfig("TypeDevice=KUSTAR_11");
            Form1 kustar = Ui.NewForm();
            try
            {
                Ui.Run(() =>
                {
                    TreeView tree = Ui.Control<TreeView>(kustar, "treeView1");
                    Ui.ChooseLine(kustar, 3, "Блок Автодозвона");
                    // This device starts with 10 nodes, so the block again adds two (10 to 12);
                    // removing it gives back 10, with the node tagged ShGSM_GM still at index 9,
                    // and clears the phone typed into dataGridView12.
                    Assert.Equal(12, tree.Nodes.Count);
                    Ui.Control<DataGridView>(kustar, "dataGridView12").Rows[0].Cells[0].Value = new Telefon("89001234567");
                    Ui.ChooseLine(kustar, 3, "Не используется");
                    Assert.Equal(10, tree.Nodes.Count);
                    Assert.Equal(TypeForums.ShGSM_GM, tree.Nodes[9].Tag);
                    Assert.Null(Ui.Control<DataGridView>(kustar, "dataGridView12").Rows[0].Cells[0].Value);
                });
            }
            finally
            {
                Ui.Close(kustar);
            }
        }

        [Fact]
        public void RelayBlockAddsEightRelaysToTheCountsAndTheRelayGrid()
        {
            Ui.Run(() =>
            {
                ChooseLine(5, "Блок Реле");
                // One relay block sets ListData[3] to 8 and raises ListData[1] from 3 to 11 (3 +
                // 8), the values that the removal below takes back to 0 and 3.
                Assert.Equal(8, form.ListData[3]);
                Assert.Equal(11, form.ListData[1]);
                Ui.Call(form, "UpdateStatusRelay");
                DataGridView relays = Grid(6);
                // With 11 relays, column 10, the eleventh, shows and column 11 does not.
                Assert.True(relays.Columns[10].Visible);
                Assert.False(relays.Columns[11].Visible);
                // Relay 3 is one of the three present without a block, so its header is plain,
                // while relay 4, the block's first, has the block named on a line above.
                Assert.Equal("Реле 3", relays.Columns[2].HeaderCell.Value);
                Assert.Equal("Блок 6\nРеле 4", relays.Columns[3].HeaderCell.Value);

                ChooseLine(5, "Не используется");
                Assert.Equal(new[] { 0, 3 }, new[] { form.ListData[3], form.ListData[1] });
            });
        }

        [Fact]
        public void FifthKeyBlockIsRefused()
        {
            Ui.Run(() =>
            {
                for (int row = 1; row < 5; row++)
                {
                    ChooseLine(row, "Блок Ключей");
                }
                Pick(1, 5, "Блок Ключей");
                Assert.Equal(TypeDeviceInputLineGMV2.Empty, form.Data.GetTypeDeviceInputLine(5));
                Assert.Equal(36, form.ListData[4]);
            });
            Assert.Contains(Ui.Messages, m => m.Contains("Установленно максимальное количество блоков ключей"));
        }

        [Fact]
        public void LineTypeChosenAfterTheListWasClosedOnceIsApplied()
        {
            Ui.Run(() =>
            {
                // The list is opened and closed once without a choice before the real pick, and
                // that choice must still reach form.Data and add the two nodes.
                Pick(1, 1, "Блок Автодозвона", closedOnceBefore: true);
                Assert.Equal(TypeDeviceInputLineGMV2.GM, form.Data.GetTypeDeviceInputLine(1));
                Assert.Equal(11, Ui.Control<TreeView>(form, "treeView1").Nodes.Count);
            });
        }

        [Fact]
        public void RefusedRelayBlockLeavesTheLineUnused()
        {
            Ui.Run(() =>
            {
                for (int row = 1; row < 6; row++)
                {
                    ChooseLine(row, "Блок Реле");
                }
                Assert.Equal(TypeDeviceInputLineGMV2.Empty, form.Data.GetTypeDeviceInputLine(5));
                Assert.Equal(0, form.Data.GetTypeRelayForDevice(5).Count());
                Assert.Equal(35, form.ListData[1]);
            });
        }

        [Fact]
        public void RelayModuleOfALineChangesTheRelayCount()
        {
            Ui.Run(() =>
            {
                // An 8-relay module on row 4 of dataGridView3 gives 3 + 8 = 11 for both
                // ListData[1] and ListData[2], and swapping it for a 4-relay module gives 3 + 4 =
                // 7 rather than adding to it.
                Pick(3, 4, "Модуль 8 реле");
                Assert.Equal(new[] { 11, 11 }, new[] { form.ListData[1], form.ListData[2] });
                Pick(3, 4, "Модуль 4 реле");
                Assert.Equal(7, form.ListData[1]);
                Assert.Equal("Модуль 4 реле", Grid(3).Rows[4].Cells[0].Value);
                Assert.Equal("Нет", Grid(3).Rows[0].Cells[0].Value);
                TreeView tree = Ui.Control<TreeView>(form, "treeView1");
                // Once tree node 3 is selected, the relay grid shows column 6 and hides column 7,
                // matching the 7 relays.
                tree.SelectedNode = tree.Nodes[3];
                Assert.True(Grid(6).Columns[6].Visible);
                Assert.False(Grid(6).Columns[7].Visible);
            });
        }

        [Fact]
        public void RelayModulesKeepTheRelayTotalAtMost35()
        {
            Ui.Run(() =>
            {
                for (int row = 1; row < 4; row++)
                {
                    // Three 16-relay modules would make 3 + 48 = 51, but the total is expected to
                    // stop at 35.
                    Pick(3, row, "Модуль 16 реле");
                }
                Assert.Equal(35, form.ListData[1]);
            });
        }

        [Fact]
        public void NewConfigurationBringsBackTheDefaults()
        {
            Ui.Run(() =>
            {
                // The snapshot is taken before any change, so after the new-configuration handler
                // every cell, the 9 tree nodes and the visible first grid must be as at the start.
                List<string> defaults = Cells(form);
                Ui.Control<TabControl>(form, "tabControl1").SelectedIndex = 1;
                ChooseLine(3, "Блок Автодозвона");
                Grid(4).Rows[20].Cells[2].Value = 15;
                Ui.Control<TreeView>(form, "treeView1").SelectedNode = Ui.Control<TreeView>(form, "treeView1").Nodes[1];
                Ui.Call(form, "toolStripButton2_Click", null, EventArgs.Empty);
                Assert.Equal(defaults, Cells(form));
                Assert.Equal(9, Ui.Control<TreeView>(form, "treeView1").Nodes.Count);
                Assert.True(Grid(1).Visible);
            });
        }

        [Fact]
        public void PhoneZonesNeedANumberAndFollowTheirGroupHeader()
        {
            Ui.Run(() =>
            {
                DataGridView phones = Grid(12);
                // With no number in row 0, a click on zone row 6 is refused with the phone-number
                // message and the box stays unchecked.
                Click(12, "dataGridView12_CellMouseClick", 6, 1);
                Assert.False((bool)phones.Rows[6].Cells[1].Value);

                phones.Rows[0].Cells[1].Value = new Telefon("89001234567");
                // Row 4 is a group header: clicking it checks rows 5 to 34 (Enumerable.Range(5,
                // 30)), clearing row 7 also clears the header, and checking row 7 again sets the
                // header back.
                Click(12, "dataGridView12_CellMouseClick", 4, 1);
                Assert.True(Enumerable.Range(5, 30).All(r => (bool)phones.Rows[r].Cells[1].Value));
                Click(12, "dataGridView12_CellMouseClick", 7, 1);
                Assert.False((bool)phones.Rows[7].Cells[1].Value);
                Assert.False((bool)phones.Rows[4].Cells[1].Value);
                Click(12, "dataGridView12_CellMouseClick", 7, 1);
                Assert.True((bool)phones.Rows[4].Cells[1].Value);
            });
            Assert.Contains(Ui.Messages, m => m.Contains("Не задан номер телефона"));
        }

        [Fact]
        public void AccessPortTakesOneGuardZoneOnly()
        {
            Ui.Run(() =>
            {
                DataGridView ports = Grid(9);
                // Each choice is a click then a mouse-up on column 0; once row 8 holds the port's
                // guard zone, the same gesture on row 9 must leave that row unchecked.
                Click(9, "dataGridView9_CellMouseClick", 8, 0);
                Click(9, "dataGridView9_CellMouseUp", 8, 0);
                Assert.True((bool)ports.Rows[8].Cells[0].Value);
                Click(9, "dataGridView9_CellMouseClick", 9, 0);
                Click(9, "dataGridView9_CellMouseUp", 9, 0);
                Assert.False((bool)ports.Rows[9].Cells[0].Value);
            });
        }

        /// <summary>A left click on a cell, as the grid gets it from the mouse.</summary>
        static void Press(DataGridView grid, int row, int column)
        {
            // GetCellDisplayRectangle gives an empty rectangle for a cell not on screen, which
            // would put the press at (5, 5), so the cell has to be shown for the press to reach
            // it.
            System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(column, row, false);
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0);
            foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
            {
                // OnMouseDown and OnMouseUp are protected virtual methods of Control, so invoking
                // them by reflection runs the grid's own overrides, which move the current cell as
                // a real click would.
                typeof(Control).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { e });
            }
        }

        [Fact]
        public void DeleteKeyClearsTheSelectedKeyCell()
        {
            Ui.Run(() =>
            {
                TreeView tree = Ui.Control<TreeView>(form, "treeView1");
                Ui.Control<TabControl>(form, "tabControl1").SelectedIndex = 1;
                tree.SelectedNode = tree.Nodes[5];
                DataGridView keys = Grid(8);
                keys.Rows[0].Cells[0].Value = new Passport("A1B2C3D4E5F6");
                keys.Rows[2].Cells[1].Value = new Passport("0000000000FF");
                // Cell (2, 1) is pressed first and (0, 0) last, so only the cell pressed last is
                // cleared by the delete-key handler.
                Press(keys, 2, 1);
                Press(keys, 0, 0);
                Ui.Call(form, "удалитьКлючToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.Null(keys.Rows[0].Cells[0].Value);
                Assert.NotNull(keys.Rows[2].Cells[1].Value);
            });
        }

        static List<string> Cells(Form1 form)
        {
            // Each cell becomes "grid:row:column=value", where grid is the position in
            // ListDataGrid and a null value leaves nothing after '='; the order is fixed, so two
            // snapshots compare directly with Assert.Equal.
            return form.ListDataGrid.SelectMany((g, i) => g.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()
                .Select(c => i + ":" + c.RowIndex + ":" + c.ColumnIndex + "=" + c.Value))).ToList();
        }

        [Fact]
        public void ConfigurationFileGivesBackTheSameGrids()
        {
            // The file is deleted first, so File.Exists below can only see the file that this save
            // writes.
            string path = Path.Combine(Path.GetTempPath(), "roundtrip.gmv2");
            File.Delete(path);
            List<string> before = null;
            Ui.Run(() =>
            {
                Ui.Control<TabControl>(form, "tabControl1").SelectedIndex = 1;
                ChooseLine(2, "Блок Автодозвона");
                ChooseLine(3, "Порт Доступа");
                form.Data.SetTypeKey(1, 4);
                Grid(3).Rows[6].Cells[0].Value = "Модуль 16 реле";
                Grid(4).Rows[CData.RowTypeSH].Cells[2].Value = false;
                Grid(4).Rows[CData.RowTypeSH + 2].Cells[2].Value = true;
                Grid(4).Rows[20].Cells[2].Value = 15;
                Grid(5).Rows[4].Cells[1].Value = true;
                Grid(6).Rows[9].Cells[0].Value = "7";
                Grid(8).Rows[2].Cells[4].Value = new Passport("0011223344AA");
                Grid(12).Rows[0].Cells[0].Value = new Telefon("8-900-123");
                Grid(13).Rows[3].Cells[0].Value = "Тревога ШС2";
                before = Cells(form);
                // The file dialog is answered before the save handler runs; the save runs on the
                // ThSaveConfig thread, so the test waits for both the file and the end of that
                // thread.
                Ui.AnswerFileDialog(path);
                Ui.Call(form, "toolStripButton4_Click", null, EventArgs.Empty);
            });
            Assert.True(Ui.WaitFor(() => File.Exists(path) && !((System.Threading.Thread)Ui.Field(form, "ThSaveConfig")).IsAlive, 10));
            Ui.AnswerFileDialog(path);
            Ui.Run(() => Ui.Call(form, "toolStripButton3_Click", null, EventArgs.Empty));
            // Loading uses the same path, and dataGridView1 becoming visible marks the end of the
            // load.
            Assert.True(Ui.WaitFor(() => Grid(1).Visible, 10));
            Ui.Run(() =>
            {
                Assert.Equal(before, Cells(form));
                Assert.Equal(TypeDeviceInputLineGMV2.Reader, form.Data.GetTypeDeviceInputLine(3));
                Assert.Equal(11, Ui.Control<TreeView>(form, "treeView1").Nodes.Count);
                Assert.Equal("ГМ2, ШС: 30", Ui.Control<StatusStrip>(form, "statusStrip1").Items["toolStripStatusLabel1"].Text);
            });
        }
    }
}
