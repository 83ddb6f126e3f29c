// Test helpers: one UI thread with a message loop for the forms under test, reflection into
// Form1's members, and answers to the modal message boxes the handlers show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Base;
using BaseWinForm;
using Программатор_ГМ2;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Ui
    {
        static Control s_Pump;
        static readonly object s_Lock = new object();
        /// <summary>Texts of the message boxes closed by Answer.</summary>
        public static readonly List<string> Messages = new List<string>();
        public static DialogResult Answer = DialogResult.OK;

        static Control Pump()
        {
            lock (s_Lock)
            {
                if (s_Pump == null)
                {
                    ManualResetEvent ready = new ManualResetEvent(false);
                    Thread thread = new Thread(() =>
                    {
                        s_Pump = new Control();
                        s_Pump.CreateControl();
                        IntPtr handle = s_Pump.Handle;
                        ready.Set();
                        // libgdiplus now and then fails a paint under Xvfb. Without a handler Mono
                        // prints the exception and ends this loop, and every later Invoke waits forever.
                        Application.ThreadException += (sender, e) => Console.WriteLine(e.Exception);
                        Application.Run();
                    }) { IsBackground = true };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    ready.WaitOne();
                    new Thread(CloseMessageBoxes) { IsBackground = true }.Start();
                }
                return s_Pump;
            }
        }

        /// <summary>Closes every modal message box with Answer, keeping its text.</summary>
        static void CloseMessageBoxes()
        {
            while (true)
            {
                Thread.Sleep(100);
                try
                {
                    s_Pump.BeginInvoke(new Action(() =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            if (form.GetType().Name.Contains("MessageBox") && form.Visible)
                            {
                                lock (Messages)
                                {
                                    // Mono's message box draws its text itself: it is in one of its string fields.
                                    Messages.Add(string.Join(" ", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))));
                                }
                                form.DialogResult = Answer;
                            }
                        }
                    }));
                }
                catch (Exception)
                {
                }
            }
        }

        public static T Run<T>(Func<T> action)
        {
            return (T)Pump().Invoke(action);
        }

        public static void Run(Action action)
        {
            Pump().Invoke(action);
        }

        /// <summary>Waits, without holding the UI thread, until the condition holds on the UI thread.</summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (Run(condition))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public static Form1 NewForm()
        {
            return Run(() =>
            {
                Form1 form = new Form1();
                form.Show();
                return form;
            });
        }

        public static void Close(Form1 form)
        {
            Run(() => form.Close());
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        public static T Control<T>(Form1 form, string name)
        {
            return (T)Field(form, name);
        }

        /// <summary>Runs stubs/device/start with an argument: "" a fresh panel, "pause", "resume".</summary>
        public static void Panel(string argument)
        {
            string start = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/device/start"));
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("bash", "\"" + start + "\" " + argument) { UseShellExecute = false });
            process.WaitForExit();
        }

        /// <summary>Picks the panel's port and presses the connect button.</summary>
        public static void Connect(Form1 form)
        {
            Run(() =>
            {
                ToolStripComboBox ports = Control<ToolStripComboBox>(form, "toolStripComboBox1");
                ports.SelectedIndex = ports.Items.IndexOf("/dev/ttyUSB9");
                ToolStripButton connect = Control<ToolStripButton>(form, "toolStripButton1");
                connect.Checked = true;
                Call(form, "toolStripButton1_Click", connect, EventArgs.Empty);
            });
        }

        public static void Disconnect(Form1 form)
        {
            Run(() =>
            {
                ToolStripButton connect = Control<ToolStripButton>(form, "toolStripButton1");
                connect.Checked = false;
                Call(form, "toolStripButton1_Click", connect, EventArgs.Empty);
            });
            WaitFor(() => !((System.IO.Ports.SerialPort)Field(form, "serialPort1")).IsOpen, 5);
        }

        /// <summary>Waits for an open form of type T (shown by any thread) and answers it.</summary>
        public static T AnswerForm<T>(DialogResult result, int seconds) where T : Form
        {
            T found = null;
            WaitFor(() => (found = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null, seconds);
            if (found != null)
            {
                found.Invoke(new Action(() => found.DialogResult = result));
            }
            return found;
        }

        /// <summary>Answers the next file dialog with a file name, from another thread, while the caller shows it.</summary>
        public static void AnswerFileDialog(string path)
        {
            new Thread(() =>
            {
                Form dialog = null;
                WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm")) != null, 10);
                Run(() =>
                {
                    ComboBox name = All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    name.Text = path;
                    All(dialog).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                });
            }) { IsBackground = true }.Start();
        }

        static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>Chooses a type in the combo of an input line, as the grid's editing combo does.</summary>
        public static void ChooseLine(Form1 form, int row, string text)
        {
            SetField(form, "m_RowIndex", row);
            SetField(form, "m_ColumnIndex", 0);
            SetField(form, "m_bUpdateAccess", true);
            Call(form, "cmb_DropDownClosed1", new ComboBox { Text = text }, EventArgs.Empty);
        }

        /// <summary>Config.ini beside the program under test, with the given [Setting] lines.</summary>
        public static string WriteConfig(params string[] settings)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini");
            File.WriteAllLines(path, new[] { "[Setting]" }.Concat(settings));
            return path;
        }
    }

    /// <summary>A main window connected to a fresh panel stand-in, its load prompt declined.</summary>
    public abstract class ConnectedForm : IDisposable
    {
        protected readonly Form1 form;

        protected ConnectedForm(params string[] settings)
        {
            Ui.WriteConfig(settings);
            Ui.Panel("");
            form = Ui.NewForm();
            Ui.Connect(form);
            Ui.AnswerForm<BaseWinForm.CDialogEinlesenKonfig>(DialogResult.Cancel, 10);
        }

        protected DataGridView Grid(int n)
        {
            return Ui.Control<DataGridView>(form, "dataGridView" + n);
        }

        /// <summary>Every cell of the grids that the panel keeps (not the relay modules, nor the GSM zones).</summary>
        protected List<string> Cells()
        {
            return Ui.Run(() => form.ListDataGrid.SelectMany((g, i) => i == 1 || i == 12 ? Enumerable.Empty<string>() : g.Rows.Cast<DataGridViewRow>()
                .SelectMany(r => r.Cells.Cast<DataGridViewCell>().Select(c => i + ":" + c.RowIndex + ":" + c.ColumnIndex + "=" + c.Value))).ToList());
        }

        protected void ChooseLine(int row, string text)
        {
            Ui.ChooseLine(form, row, text);
        }

        /// <summary>Waits for the operation to end and gives the last text of its dialog.</summary>
        protected string Finished(Form dialog, int seconds)
        {
            Ui.WaitFor(() => !State.bSaveConfig && !State.bSaveConfigDelay && !State.bSaveKeyTM && !State.bGetKeyFromDevice && !State.bResstDevice
                && !State.bLoadConfig && !State.bLoadConfigDelay && !State.bLoadKeyTM && !State.bLoadKeyTMDelay && !State.bSaveBPO && !State.bSaveBPOTM && !State.bGetKeyFromBPODevice, seconds);
            return Ui.Run(() => ((DialogMessage)dialog).label1.Text);
        }

        public void Dispose()
        {
            Ui.Disconnect(form);
            Ui.Close(form);
        }
    }
}
