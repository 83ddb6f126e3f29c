/*
 * Reads a connected panel's event log and checks the grid it fills, its text and CSV exports, a
 * repeated read and a cancelled read. A last test checks that two help requests leave one viewer
 * process. ReadLog starts a read through toolStripButton7 and waits for State.bTransledLog to
 * fall. The export checks compare file lines with the times the grid shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Base;
using BaseWinForm;
using Xunit;
using Программатор_ГМ2;

namespace Tests
{
    [Collection("ui")]
    public class LogTests : ConnectedForm
    {
        DataGridView Log()
        {
            return Ui.Control<DataGridView>(form, "dataGridView2");
        }

        void ReadLog()
        {
            Ui.Run(() => Ui.Call(form, "toolStripButton7_Click", null, EventArgs.Empty));
            Assert.True(Ui.WaitFor(() => !State.bTransledLog, 60));
        }

        [Fact]
        public void LogShowsThePanelsEventsAndExportsThem()
        {
            // The clock is set first, so the log must hold exactly a time-set event followed by a
            // power-on event, and the read must end at record 1024.
            Ui.Run(() => Ui.Call(form, "toolStripButton11_Click", null, EventArgs.Empty));
            Assert.True(Ui.WaitFor(() => !State.bSetTimeDevice && !State.bCloseDlgTime, 10));
            ReadLog();
            Assert.Equal(new[] { "Установка времени", "Включение питания" }, Ui.Run(() => Log().Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[3].Value.ToString()).ToArray()));
            Assert.Equal(1024, State.lShowRecord);

            string text = Path.Combine(Path.GetTempPath(), "log.txt");
            File.Delete(text);
            Ui.AnswerFileDialog(text);
            Ui.Run(() => Ui.Call(form, "экспортTextToolStripMenuItem_Click", null, EventArgs.Empty));
            // The text export writes one line per row: the number, time and event, then 0, each
            // followed by a space.
            string[] lines = File.ReadAllLines(text);
            string time = Ui.Run(() => Log().Rows[0].Cells[1].Value.ToString());
            Assert.Equal(new[] { "1 " + time + " Установка времени 0 ", "2 " + Ui.Run(() => Log().Rows[1].Cells[1].Value.ToString()) + " Включение питания 0 " }, lines);

            // Old Excel_*.csv files are deleted from the program folder so that Single below finds
            // only this export's file; its fields are ';'-separated, with an empty third field.
            foreach (string old in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Excel_*.csv"))
            {
                File.Delete(old);
            }
            Ui.Run(() => Ui.Call(form, "toolStripSplitButton1_ButtonClick", null, EventArgs.Empty));
            string csv = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Excel_*.csv").Single();
            Assert.Equal(new[] { "1;" + time + ";;Установка времени;0", "2;" + Ui.Run(() => Log().Rows[1].Cells[1].Value.ToString()) + ";;Включение питания;0" }, File.ReadAllLines(csv));
        }

        [Fact]
        public void SecondLogReadGivesTheSameEvents()
        {
            Func<string[]> events = () => Ui.Run(() => Log().Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[1].Value + " " + r.Cells[3].Value).ToArray());
            ReadLog();
            string[] first = events();
            ReadLog();
            Assert.Equal(first, events());
        }

        [Fact]
        public void CancelledLogReadStops()
        {
            Ui.Run(() =>
            {
                Ui.Call(form, "toolStripButton7_Click", null, EventArgs.Empty);
                // The cancel flag is set right after the read starts; the read must stop before
                // record 1023 and clear the flag again.
                form.LogDialog.m_bCansel = true;
            });
            Assert.True(Ui.WaitFor(() => !State.bTransledLog, 10));
            Assert.True(State.lShowRecord < 1023);
            Assert.False(form.LogDialog.m_bCansel);
        }

        [Fact]
        public void HelpOpensOneHelpWindow()
        {
            // Viewers left from earlier runs are killed; the /proc reads sit in try blocks because
            // a process can exit between the listing and the read.
            foreach (var old in System.Diagnostics.Process.GetProcesses().Where(p => { try { return p.ProcessName.Contains("mono") && File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("hh.exe"); } catch { return false; } }))
            {
                old.Kill();
            }
            Ui.Run(() => Ui.Call(form, "toolStripButton9_Click", null, EventArgs.Empty));
            // The hh.exe program opens a window titled "HH Parent", which the form must find
            // within 20 seconds.
            Assert.True(Ui.WaitFor(() => Descrip.FindDescription("HH Parent", null), 20));
            Ui.Run(() => Ui.Call(form, "помощьToolStripMenuItem_Click", null, EventArgs.Empty));
            System.Threading.Thread.Sleep(3000);
            var viewers = System.Diagnostics.Process.GetProcesses().Where(p => { try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("hh.exe"); } catch { return false; } }).ToList();
            // After the menu's help request and a 3-second pause, exactly one viewer process may
            // exist, so the second request must start no other viewer.
            Assert.Single(viewers);
            // The viewer is given the help file whole.
            Assert.EndsWith("Help\\GMV2.chm\0", File.ReadAllText("/proc/" + viewers[0].Id + "/cmdline"));
            viewers[0].Kill();
        }
    }
}
