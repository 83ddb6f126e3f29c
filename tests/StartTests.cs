/*
 * Checks the main window started from a Config.ini holding only an empty [Setting] section: its
 * default tree and grids, the grid a tree node brings up, and that size and splitter position
 * saved on close are restored by a new window. Each test writes the config, creates the form on
 * the shared UI thread, runs its checks inside Ui.Run and closes the form in finally. The "ui"
 * collection and disabled parallelization keep tests apart, since all of them share one
 * Config.ini.
 */
using System.IO;
using System.Windows.Forms;
using Base;
using Xunit;

namespace Tests
{
    [Collection("ui")]
    public class StartTests
    {
        [Fact]
        public void WindowStartsWithItsDefaultConfiguration()
        {
            // With no arguments only the section header is written, so every setting falls back to
            // the form's defaults.
            Ui.WriteConfig();
            var form = Ui.NewForm();
            try
            {
                // Controls are read through Ui.Run because they belong to the pump thread; a
                // failed assert throws back through Invoke into the test.
                Ui.Run(() =>
                {
                    TreeView tree = Ui.Control<TreeView>(form, "treeView1");
                    Assert.Equal(9, tree.Nodes.Count);
                    DataGridView lines = Ui.Control<DataGridView>(form, "dataGridView1");
                    Assert.Equal(31, lines.RowCount);
                    Assert.Equal("Не используется", lines.Rows[5].Cells[0].Value);
                    DataGridView zones = Ui.Control<DataGridView>(form, "dataGridView4");
                    Assert.Equal(30, zones.ColumnCount);
                    Assert.Equal("Охр.", zones.Rows[0].Cells[0].Value);
                    Assert.Equal(new[] { 30, 3, 3, 0, 4, 0, 0 }, form.ListData);
                    Assert.Equal(TypeDeviceGM.Скала_22, form.m_eManualTypeDeviceGM);
                });
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void NodeOfTheTreeShowsItsGrid()
        {
            Ui.WriteConfig();
            var form = Ui.NewForm();
            try
            {
                Ui.Run(() =>
                {
                    Ui.Control<TabControl>(form, "tabControl1").SelectedIndex = 1;
                    TreeView tree = Ui.Control<TreeView>(form, "treeView1");
                    // Selecting the fourth node is expected to hide dataGridView1, show
                    // dataGridView6 and switch the form's data to the ShRelay_GM forum type.
                    tree.SelectedNode = tree.Nodes[3];
                    Assert.True(Ui.Control<DataGridView>(form, "dataGridView6").Visible);
                    Assert.False(Ui.Control<DataGridView>(form, "dataGridView1").Visible);
                    Assert.Equal(TypeForums.ShRelay_GM, form.Data.GetTypeForum());
                    // Only the panel's own three relays are shown.
                    Assert.True(Ui.Control<DataGridView>(form, "dataGridView6").Columns[2].Visible);
                    Assert.False(Ui.Control<DataGridView>(form, "dataGridView6").Columns[3].Visible);
                });
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void SizeAndSplitterSurviveARestart()
        {
            string path = Ui.WriteConfig();
            var form = Ui.NewForm();
            Ui.Run(() =>
            {
                // The state is set to Normal first, so the given size is the window's own rather
                // than a maximized one.
                form.WindowState = FormWindowState.Normal;
                form.Size = new System.Drawing.Size(900, 600);
                Ui.Control<SplitContainer>(form, "splitContainer1").SplitterDistance = 260;
            });
            // This close is outside any try because closing is what writes Spliter=260 into the
            // file checked next.
            Ui.Close(form);
            Assert.Contains("Spliter=260", File.ReadAllText(path));
            // WriteConfig is not called again, so the new form reads the values the first one
            // saved.
            var again = Ui.NewForm();
            try
            {
                Ui.Run(() =>
                {
                    Assert.Equal(new System.Drawing.Size(900, 600), again.Size);
                    Assert.Equal(260, Ui.Control<SplitContainer>(again, "splitContainer1").SplitterDistance);
                });
            }
            finally
            {
                Ui.Close(again);
            }
        }
    }
}
