/*
 * Writes configurations to a connected panel, reads them back and compares every grid cell, for
 * the default device type and for GM6. It also covers key deletion, the toolStripButton13 save,
 * factory reset and setting the clock. Writes go through toolStripButton6, reads through
 * toolStripButton10 and the reset through toolStripButton8, and Finished waits on form.ReadConfig
 * and yields its final text. Before some reads the local data is put back to defaults with
 * DefaultDevice, so the compared values come from the panel and not from what the grids still
 * held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Base;
using BaseWinForm;
using PassportEditControl;
using TelefonEditControl;
using Xunit;
using Программатор_ГМ2;

namespace Tests
{
    [Collection("ui")]
    public class PanelConfigTests : ConnectedForm
    {
        void SetZoneType(int zone, TypeShDevice type)
        {
            // The ten rows from CData.RowTypeSH are one-hot for the zone's column: only the row at
            // (int)type is true, so a type outside 0..9 leaves all ten false. Row 0 then gets the
            // short text that form.Data derives for the zone.
            for (int i = 0; i < 10; i++)
            {
                Grid(4).Rows[CData.RowTypeSH + i].Cells[zone].Value = i == (int)type;
            }
            Grid(4).Rows[0].Cells[zone].Value = form.Data.GetTypeSHTextReduction(zone);
        }

        [Fact]
        public void ConfigurationWrittenToThePanelComesBackTheSame()
        {
            Ui.Run(() =>
            {
                ChooseLine(2, "Блок Ключей");
                ChooseLine(3, "Блок Реле");
                ChooseLine(4, "Блок Автодозвона");
                SetZoneType(0, TypeShDevice.DELETE);
                SetZoneType(1, TypeShDevice.TECHNOLOGY);
                Grid(4).Rows[CData.RowFlagSH + 2].Cells[1].Value = true;
                Grid(4).Rows[19].Cells[0].Value = "12";
                Grid(4).Rows[21].Cells[1].Value = "1234";
                Grid(5).Rows[1].Cells[2].Value = true;
                form.Data.SetTypeRelay(4, 2);
                Grid(6).Rows[9].Cells[4].Value = "5";
                Grid(6).Rows[State.usOffsetForShReleayGM + 1].Cells[4].Value = true;
                form.Data.SetTypeKey(6, 3);
                Grid(7).Rows[State.usOffsetForShKeyGM].Cells[6].Value = true;
                Grid(8).Rows[0].Cells[0].Value = new Passport("0102030405A6");
                Grid(8).Rows[3].Cells[1].Value = new Passport("FFEE00112233");
                Grid(9).Rows[0].Cells[2].Value = new Passport("123456789ABC");
                Grid(10).Rows[0].Cells[1].Value = 300;
                Grid(12).Rows[0].Cells[0].Value = new Telefon("89001234567");
                Grid(12).Rows[1].Cells[0].Value = "SMS";
                Grid(12).Rows[6].Cells[0].Value = true;
                Grid(13).Rows[1].Cells[0].Value = "250";
                Grid(13).Rows[4].Cells[0].Value = "Пожар ШС3";
                // The write must end within 120 seconds with the saved-and-restarting text.
                Ui.Call(form, "toolStripButton6_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Настройки сохранены\nПерезагрузка прибора", Finished(form.ReadConfig, 120));
            List<string> written = Cells();
            // Position 2 in the snapshot is dataGridView4, so this is row 21, column 1, typed as
            // "1234" above; the test expects 1240 there after the write.
            Assert.Contains("2:21:1=1240", written);

            Ui.Run(() => Ui.Call(form, "toolStripButton10_Click", null, EventArgs.Empty));
            Assert.Equal("Настройки прочитаны", Finished(form.ReadConfig, 60));
            // The read-back must match every written cell, and one key block gives ListData[4] =
            // 12, as in ConfigTests.
            Assert.Equal(written, Cells());
            Assert.Equal(12, form.ListData[4]);
            Assert.Equal(TypeDeviceInputLineGMV2.Rele, form.Data.GetTypeDeviceInputLine(3));

            // Information about blocks lists the panel's lines from its 164 answers.
            Ui.Run(() => form.BeginInvoke(new Action(() => Ui.Call(form, "информацияОБлокахToolStripMenuItem_Click", null, EventArgs.Empty))));
            Assert.True(Ui.WaitFor(() => !State.bLoadInfoAboutAllD && Hwnd.m_GridInfAboutDevice != null, 20));
            string[] blocks = Ui.Run(() => Hwnd.m_GridInfAboutDevice.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()).ToArray());
            // One line per block chosen above, in line order.
            Assert.Equal(new[] { "Блок Ключей, линия 2", "Блок Реле, линия 3", "Блок Автодозвона, линия 4" }, blocks);
            Ui.AnswerForm<DialogInfAboutDevice>(DialogResult.OK, 5);
        }

        [Fact]
        public void AutoCallBlockWrittenAfterAConfigurationWithoutItComesBack()
        {
            // A first write without the auto-call block sets up the case under test.
            Ui.Run(() => Ui.Call(form, "toolStripButton6_Click", null, EventArgs.Empty));
            Finished(form.ReadConfig, 120);
            Ui.Run(() =>
            {
                ChooseLine(4, "Блок Автодозвона");
                Grid(12).Rows[0].Cells[0].Value = new Telefon("89001234567");
                Grid(13).Rows[4].Cells[0].Value = "Пожар";
                Ui.Call(form, "toolStripButton6_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Настройки сохранены\nПерезагрузка прибора", Finished(form.ReadConfig, 120));
            Ui.Run(() =>
            {
                // Resetting to defaults before the read means the phone and text checked below can
                // only come from the panel.
                form.Data.DefaultDevice(ref form.Data, ref form.ListDataGrid, ref form.ListData, form.m_eManualTypeDeviceGM);
                Ui.Call(form, "toolStripButton10_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Настройки прочитаны", Finished(form.ReadConfig, 60));
            Assert.Equal("89001234567", Ui.Run(() => Grid(12).Rows[0].Cells[0].Value.ToString()));
            Assert.Equal("Пожар", Ui.Run(() => Grid(13).Rows[4].Cells[0].Value));
        }

        [Fact]
        public void KeyRemovedFromTheGridIsDeletedFromThePanel()
        {
            Ui.Run(() =>
            {
                Grid(8).Rows[1].Cells[11].Value = new Passport("A1A2A3A4A5A6");
                Ui.Call(form, "toolStripButton6_Click", null, EventArgs.Empty);
            });
            Finished(form.ReadConfig, 120);
            Ui.Run(() =>
            {
                form.Data.SetTypeForum(TypeForums.KeyTM_GM);
                // The delete handler acts on the cell held in m_RowIndex and m_ColumnIndex under
                // the KeyTM_GM forum type, so these are set to row 1, column 11 here instead of by
                // clicking.
                Ui.SetField(form, "m_RowIndex", 1);
                Ui.SetField(form, "m_ColumnIndex", 11);
                Ui.Call(form, "удалитьКлючToolStripMenuItem_Click", null, EventArgs.Empty);
                Ui.Call(form, "toolStripButton6_Click", null, EventArgs.Empty);
            });
            Finished(form.ReadConfig, 120);
            Ui.Run(() =>
            {
                // A different key is put in the cell before the read, so a null after it shows the
                // panel no longer holds a key there.
                Grid(8).Rows[1].Cells[11].Value = new Passport("FFFFFFFFFFFF");
                Ui.Call(form, "toolStripButton10_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Настройки прочитаны", Finished(form.ReadConfig, 60));
            Assert.Null(Ui.Run(() => Grid(8).Rows[1].Cells[11].Value));
        }

        [Fact]
        public void BpoSaveAfterAReadThenFactoryResetPutsThePanelBackAtItsDefaults()
        {
            Ui.Run(() => Ui.Call(form, "toolStripButton10_Click", null, EventArgs.Empty));
            Finished(form.ReadConfig, 60);
            Ui.Run(() =>
            {
                // After a read, the zone 5 type and the first key written through
                // toolStripButton13 must survive a local reset and another read.
                SetZoneType(5, TypeShDevice.FIRE);
                Grid(8).Rows[0].Cells[0].Value = new Passport("00000000BEEF");
                Ui.Call(form, "toolStripButton13_Click", null, EventArgs.Empty);
            });
            Finished(form.ReadConfig, 60);
            Ui.Run(() =>
            {
                form.Data.DefaultDevice(ref form.Data, ref form.ListDataGrid, ref form.ListData, form.m_eManualTypeDeviceGM);
                Ui.Call(form, "toolStripButton10_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Настройки прочитаны", Finished(form.ReadConfig, 60));
            Assert.Equal(TypeShDevice.FIRE, Ui.Run(() => form.Data.GetTypeSH(5)));
            Assert.Equal("00000000BEEF", Ui.Run(() => Grid(8).Rows[0].Cells[0].Value.ToString()));

            // The factory reset must leave zone 5 NOT_USED and the key cell empty after the next
            // read.
            Ui.Run(() => Ui.Call(form, "toolStripButton8_Click", null, EventArgs.Empty));
            Assert.True(Ui.WaitFor(() => form.ReadConfig.label1.Text == "Настройки cброшены на заводские", 10));
            Ui.Run(() => Ui.Call(form, "toolStripButton10_Click", null, EventArgs.Empty));
            Assert.Equal("Настройки прочитаны", Finished(form.ReadConfig, 60));
            Assert.Equal(TypeShDevice.NOT_USED, Ui.Run(() => form.Data.GetTypeSH(5)));
            Assert.Null(Ui.Run(() => Grid(8).Rows[0].Cells[0].Value));
        }

        [Fact]
        public void ClockIsSetFromTheComputer()
        {
            Ui.Run(() => Ui.Call(form, "toolStripButton11_Click", null, EventArgs.Empty));
            Assert.True(Ui.WaitFor(() => !State.bSetTimeDevice && !State.bCloseDlgTime && !form.ReadConfig.Visible, 10));
            // The status label must start with the computer's current date and time to the minute.
            Assert.True(Ui.WaitFor(() => Ui.Control<StatusStrip>(form, "statusStrip1").Items["toolStripStatusLabel2"].Text.StartsWith(DateTime.Now.ToString("dd.MM.yyyy HH:mm")), 5));
        }
    }

    [Collection("ui")]
    public class Gm6Tests : ConnectedForm
    {
        /// <summary>
        /// The base constructor is given "TypeDevice=GM6", the same form of line that the Kustar
        /// test hands to Ui.WriteConfig.
        /// </summary>
        public Gm6Tests() : base("TypeDevice=GM6")
        {
        }

        [Fact]
        public void Gm6ConfigurationWrittenToThePanelComesBackTheSame()
        {
            Ui.Run(() =>
            {
                ChooseLine(4, "Блок Автодозвона");
                Grid(12).Rows[0].Cells[0].Value = new Telefon("89001234567");
                Grid(12).Rows[35 + 7].Cells[0].Value = true;
                Grid(12).Rows[44 + 1].Cells[0].Value = true;
                Grid(12).Rows[35 + 7].Cells[1].Value = true;
                Grid(13).Rows[0].Cells[0].Value = "ОК";
                Grid(13).Rows[1].Cells[0].Value = "250";
                Grid(13).Rows[2].Cells[0].Value = "7";
                Grid(15).Rows[0].Cells[0].Value = "Пожар ШС1";
                Grid(15).Rows[30].Cells[0].Value = "Тест";
                Ui.Call(form, "toolStripButton6_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Настройки сохранены\nПерезагрузка прибора", Finished(form.ReadConfig, 120));
            // Control through GSM comes from the phone's zone rows below the extra flag, not from that flag.
            Assert.Equal(new[] { true, false }, State.bAllowManagementThroughGSM.Take(2));
            List<string> written = Cells();
            Ui.Run(() => Ui.Call(form, "toolStripButton10_Click", null, EventArgs.Empty));
            Assert.Equal("Настройки прочитаны", Finished(form.ReadConfig, 120));
            Assert.Equal(written, Cells());
            // "13:30:0=Тест" is dataGridView15's row 30 set above, so that row also comes back
            // unchanged.
            Assert.Contains("13:30:0=Тест", written);
        }

        [Fact]
        public void Gm6EmptyResetCountIsWrittenAsZeroAndAFactoryResetKeepsTheGm6Layout()
        {
            Ui.Run(() =>
            {
                // The emptied cell must read "0" after the write.
                Grid(13).Rows[2].Cells[0].Value = null;
                Ui.Call(form, "toolStripButton6_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Настройки сохранены\nПерезагрузка прибора", Finished(form.ReadConfig, 60));
            Assert.Equal("0", Ui.Run(() => Grid(13).Rows[2].Cells[0].Value.ToString()));

            Ui.Run(() => Ui.Call(form, "toolStripButton8_Click", null, EventArgs.Empty));
            Assert.True(Ui.WaitFor(() => form.ReadConfig.label1.Text == "Настройки cброшены на заводские", 10));
            // After the factory reset the GM6 grids keep their layout: 74 rows in dataGridView12
            // and 3 in dataGridView13.
            Assert.Equal(new[] { 74, 3 }, Ui.Run(() => new[] { Grid(12).RowCount, Grid(13).RowCount }));
        }
    }
}
