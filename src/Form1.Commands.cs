/*
 * Holds the main form's command handlers, a background monitor for the serial port, and helpers
 * that refresh the settings grids. Most toolbar and menu handlers check that the port is open and
 * ask for confirmation unless the program type is Autoput. They then reset `State`, show a
 * `DialogMessage` or `DialogLog` progress dialog, and raise a `State.b*` request flag; the handler
 * bodies send nothing to the port themselves. `Transmission` runs on its own thread, polls the
 * port every 500 ms and sets the COM port indicator to red, grey or green. It stops when `m_bStop`
 * is set under `lockerStop`, which `Form1_FormClosed` does. The grid mouse and state handlers
 * record the last cell in `m_RowIndex`/`m_ColumnIndex`, which the key-delete menu item then uses.
 */
namespace Программатор_ГМ2
{
    using Base;
    using BaseWinForm;
    using System;
    using System.IO;
    using System.IO.Ports;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Thread body that watches link activity. While the port is open, each pass with nothing
        /// in the receive buffer adds one to `nCountNotConnecting`, and any received data resets it
        /// to 0. Once the count passes 5, the indicator turns red and the toolbar is switched off.
        /// Example: starting at 0 with no incoming bytes, passes 1 to 6 raise the count to 6, so
        /// the seventh pass, about 3 seconds in, turns the light red.
        /// </summary>
        private static void Transmission(object form)
        {
            try
            {
                Form1 mainForm = (Form1) form;
                while (true)
                {
                    // Stop request from `Control`, read under its own lock so the flag is seen
                    // consistently across threads.
                    lock (mainForm.Control.lockerInterfice)
                    {
                        if (mainForm.Control.m_StopProramm)
                        {
                            break;
                        }
                    }
                    if ((mainForm.serialPort1 != null) && mainForm.serialPort1.IsOpen)
                    {
                        // This branch skips the sleep through `continue`. The count is back at 0,
                        // so the next pass goes straight to the polling step.
                        if (mainForm.nCountNotConnecting > 5)
                        {
                            mainForm.Control.LightListComPort(mainForm, mainForm.toolStripComboBox1, LightComPort.RED_LIGHT);
                            mainForm.Control.SetActionControlButton(mainForm.toolStrip1, TypWindows.STATUSSTRIP, false, null, TypeActionForControl.Empty, null, null, null);
                            mainForm.Light = LightComPort.RED_LIGHT;
                            mainForm.nCountNotConnecting = 0;
                            continue;
                        }
                        // `locker` is static and shared, so the counters and light are updated
                        // while no other holder of `locker` is touching the port state.
                        lock (locker)
                        {
                            if (mainForm.serialPort1.BytesToRead == 0)
                            {
                                mainForm.nCountNotConnecting++;
                            }
                            else
                            {
                                mainForm.nCountNotConnecting = 0;
                            }
                            // A zero `nCountConnecting` means no activity was recorded since the
                            // last pass. That shows grey, except that a red light stays red until
                            // activity is seen.
                            if (mainForm.nCountConnecting == 0)
                            {
                                mainForm.nCountConnecting = 0;
                                if (mainForm.Light != LightComPort.RED_LIGHT)
                                {
                                    mainForm.Control.LightListComPort(mainForm, mainForm.toolStripComboBox1, LightComPort.GREY_LIGHT);
                                    mainForm.Light = LightComPort.GREY_LIGHT;
                                }
                            }
                            else if (!mainForm.IsDisposed)
                            {
                                mainForm.Control.LightListComPort(mainForm, mainForm.toolStripComboBox1, LightComPort.GREN_LIGHT);
                                mainForm.Light = LightComPort.GREN_LIGHT;
                                mainForm.nCountConnecting = 0;
                            }
                        }
                    }
                    // The 500 ms sleep sets the polling rate and, with the threshold of 5, the
                    // roughly 3 second timeout to red.
                    Thread.Sleep(500);
                    // Ends the thread once the form is disposed and its port is closed, even
                    // without a stop request.
                    if (!mainForm.serialPort1.IsOpen && mainForm.IsDisposed)
                    {
                        break;
                    }
                    lock (lockerStop)
                    {
                        if (mainForm.m_bStop)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception ends the monitor thread after being written to the error file.
                CError.WriteErrorFile(exception, true);
            }
        }

        public void OpenPort()
        {
            this.serialPort1.Open();
        }

        /// <summary>
        /// Both buffers are discarded before closing, so stale bytes are not kept for the next
        /// open.
        /// </summary>
        public void ClosePort()
        {
            this.serialPort1.DiscardInBuffer();
            this.serialPort1.DiscardOutBuffer();
            this.serialPort1.Close();
        }

        /// <summary>
        /// Loads a device configuration from the ini file at `m_strSaveName` into `Data`,
        /// `ListData` and the grids in `ListDataGrid`. It then updates the device info and status
        /// bar to match. The version has to be read before the device section.
        /// </summary>
        public void ReadFile()
        {
            CReadAndSaveConfig config = new CReadAndSaveConfig();
            config.PathIniFile(this.m_strSaveName);
            config.ReadIniFileVersion();
            config.ReadIniFileConfigDevice(this.ListDataGrid, this.m_eManualTypeDeviceGM, ref this.Data, ref this.ListData);
            // GSM-capable models get the auto-call module nodes in the tree, using image 10, or 11
            // for Тлфон_ЭРА.
            if (this.Data.IsCheckGSMDevice(this.m_eManualTypeDeviceGM))
            {
                int nImageIndex = 10;
                if (this.m_eManualTypeDeviceGM == TypeDeviceGM.Тлфон_ЭРА)
                {
                    nImageIndex++;
                }
                this.Control.AddItemsModulAutoCall(this.treeView1, nImageIndex);
            }
            // The shared device info is fetched, changed and stored back, so the loop count from
            // `ListData[0]` reaches every later reader of `InfoAboutDevice`.
            InfoDevice allInfoAboutDevice = InfoAboutDevice.GetAllInfoAboutDevice();
            allInfoAboutDevice.nCounterSh = this.ListData[0];
            InfoAboutDevice.SetInfoDevice(allInfoAboutDevice);
            // Status text prefix is `NameDevice[0]`, or `NameDevice[5]` for Тлфон_ЭРА, followed by
            // the loop count.
            int nNameIndex = 0;
            if (this.m_eManualTypeDeviceGM == TypeDeviceGM.Тлфон_ЭРА)
            {
                nNameIndex = 5;
            }
            this.Control.SetTextToolStripStatus(Hwnd.m_StatusStrip, DescriptionTypDevice.NameDevice[nNameIndex] + InfoAboutDevice.GetCountSH().ToString(), this.m_eManualTypeDeviceGM);
            TreeNode topNode = this.treeView1.TopNode;
            // Selecting again shows the top node's grid also when it was selected already.
            this.treeView1.SelectedNode = null;
            this.treeView1.SelectedNode = topNode;
            this.treeView1.Select();
        }

        /// <summary>
        /// Shuts down on close. It stops the monitor thread first, shows red, closes the port on
        /// the UI thread and saves the window layout to Config.ini.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Setting `m_bStop` under `lockerStop` is what lets `Transmission` leave its loop.
            lock (lockerStop)
            {
                this.m_bStop = true;
            }
            this.toolStripButton1.Checked = false;
            this.Light = LightComPort.RED_LIGHT;
            this.Control.LightListComPort(this, this.toolStripComboBox1, LightComPort.RED_LIGHT);
            if ((this.serialPort1 != null) && this.serialPort1.IsOpen)
            {
                // `BeginInvoke` queues `ClosePort` instead of running it inline, so the discard
                // and close run later on the UI thread.
                base.BeginInvoke(new InvokeDelegate(this.ClosePort));
            }
            CReadAndSaveConfig config = new CReadAndSaveConfig();
            config.PathIniFile(this.m_strPath_Direct + "Config.ini");
            config.SaveSizeDialog(this);
            // The splitter is put back to `m_nSplitPixel` before saving, so that value, not the
            // user's current drag, is what gets stored.
            this.splitContainer1.SplitterDistance = this.m_nSplitPixel;
            config.SaveSizeSpliter(this.splitContainer1);
        }

        /// <summary>
        /// Reads settings from the device after a confirmation that unsaved settings will be lost
        /// (skipped in Autoput). It only works when the port is open, and all the work is done by
        /// `toolStripButton10_Click`.
        /// </summary>
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            if (this.serialPort1.IsOpen && ((CSettingProgramm.GetTypeProgram() == TypeProgramm.Autoput) || ("OK" == MessageBox.Show("                   Считать Настройки?\nВсе несохраненные настройки будут удалены", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation).ToString())))
            {
                try
                {
                    this.toolStripButton10_Click(null, null);
                }
                catch (Exception exception)
                {
                    CError.WriteErrorFile(exception, true);
                }
            }
        }

        /// <summary>
        /// Saves settings to the device. It stops any running `ThDlgFrage` thread and commits
        /// pending grid edits, then resets `State` and prepares relay addresses and a 408-step
        /// (0x198) progress dialog. Finally it raises `State.bSaveConfig` and disables the toolbar
        /// while the save runs.
        /// </summary>
        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            if (this.serialPort1.IsOpen && ((CSettingProgramm.GetTypeProgram() == TypeProgramm.Autoput) || ("OK" == MessageBox.Show("    Сохранить Настройки", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information).ToString())))
            {
                try
                {
                    if ((this.ThDlgFrage != null) && this.ThDlgFrage.IsAlive)
                    {
                        this.ThDlgFrage.Abort();
                    }
                    this.EndEditDataGride();
                    State.ResetDefaultState(this.m_eManualTypeDeviceGM);
                    State.lShowRecord = 0L;
                    this.CheckAllowGSM();
                    // Скала_22 without GSM sets m_nMaxRowsSaveOrLoadConfig to 0x9f (159), any other
                    // configuration to 0xf7 (247).
                    if ((this.m_eManualTypeDeviceGM == TypeDeviceGM.Скала_22) && !this.Data.IsCheckGSMDevice(this.m_eManualTypeDeviceGM))
                    {
                        this.m_nMaxRowsSaveOrLoadConfig = 0x9f;
                    }
                    else
                    {
                        this.m_nMaxRowsSaveOrLoadConfig = 0xf7;
                    }
                    this.UpdateStatusRelay();
                    this.UpdateStatusKey();
                    this.ReadConfig = new DialogMessage();
                    this.ReadConfig.progressBar1.Step = 1;
                    this.ReadConfig.progressBar1.Maximum = 0x198;
                    this.ReadConfig.TopMost = true;
                    this.ReadConfig.Text = "Сохранение настроек";
                    this.ReadConfig.Show();
                    // Along with `bSetNumberSh`, this requests that the loop number be set to 40
                    // as part of the operation.
                    State.nNumberSh = 40;
                    State.bSetNumberSh = true;
                    this.GetAdressRelayOrKey(this.m_aAdressDeviceRelay, false);
                    // In Autoput the stored TM keys at both offsets are cleared before saving.
                    if (CSettingProgramm.GetTypeProgram() == TypeProgramm.Autoput)
                    {
                        this.ClearTm();
                    }
                    if ((CSettingProgramm.GetTypeProgram() == TypeProgramm.Autoput) && !State.bSaveFullConfig)
                    {
                        State.bSaveConfig = true;
                    }
                    else
                    {
                        State.bSaveConfig = true;
                    }
                    this.Control.SetActionControlButton(this.toolStrip1, TypWindows.Form1, false, null, TypeActionForControl.Empty, null, null, null);
                }
                catch (Exception exception)
                {
                    CError.WriteErrorFile(exception, true);
                }
            }
        }

        /// <summary>
        /// Requests a date and time sync with the computer. After confirmation (skipped in Autoput)
        /// it sets `bSetTimeDevice` and `bCloseDlgTime` and opens a progress dialog in start state
        /// with its range and caption set. It does the same as `toolStripButton11_Click`, but has
        /// no port-open check.
        /// </summary>
        private void toolStripStatusLabel5_Click(object sender, EventArgs e)
        {
            if ((CSettingProgramm.GetTypeProgram() == TypeProgramm.Autoput) || ("OK" == MessageBox.Show("Синхронизировать дату и время\r\n с компьютером?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information).ToString()))
            {
                State.bSetTimeDevice = true;
                State.bCloseDlgTime = true;
                this.ReadConfig = new DialogMessage();
                this.ReadConfig.Show();
                this.Control.DialogForm(this.ReadConfig, StatusDialog.Start_Show, "", this.ReadConfig.button1, null, null);
                this.Control.DialogForm(this.ReadConfig, StatusDialog.Max_Min, "", null, this.ReadConfig.progressBar1, null);
                this.Control.DialogForm(this.ReadConfig, StatusDialog.Text, "Синхронизация даты и времени", null, null, this.ReadConfig.label1);
            }
        }

        /// <summary>
        /// Factory reset. Outside Autoput the local data is reset to the defaults of the model
        /// m_eManualTypeDeviceGM holds.
        /// </summary>
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            // The factory reset needs an open port. The progress bar spans 0 to 25 (0x19), and
            // `TikcProgress` fills it on a timer.
            if (this.serialPort1.IsOpen && ((CSettingProgramm.GetTypeProgram() == TypeProgramm.Autoput) || ("OK" == MessageBox.Show("Сбросить на заводские\r\n настройки", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information).ToString())))
            {
                this.ReadConfig = new DialogMessage();
                State.lShowRecord = 0L;
                this.ReadConfig.progressBar1.Maximum = 0x19;
                this.ReadConfig.progressBar1.Step = 1;
                this.ReadConfig.TopMost = true;
                this.ReadConfig.Text = "";
                this.ReadConfig.Show();
                if (CSettingProgramm.GetTypeProgram() != TypeProgramm.Autoput)
                {
                    this.Data.DefaultDevice(ref this.Data, ref this.ListDataGrid, ref this.ListData, this.m_eManualTypeDeviceGM);
                }
                this.DeleteItemsModulAutoCall();
                this.treeView1.SelectedNode = this.treeView1.TopNode;
                this.treeView1.Select();
                // Only `bDefaultConfig` is left set among these request flags, so a save, load,
                // log read or key transfer still pending from before is dropped in favour of the
                // reset.
                State.bDefaultConfig = true;
                State.bSaveConfig = false;
                State.bSaveConfigReg = false;
                State.bSaveKeyTM = false;
                State.bReadLog = false;
                State.bLoadKeyTM = false;
                State.bLoadConfig = false;
                // A still-running progress thread from an earlier reset is aborted, so only one
                // thread drives `lShowRecord` and the bar.
                if ((this.Proces != null) && this.Proces.IsAlive)
                {
                    this.Proces.Abort();
                }
                this.Proces = new Thread(new ParameterizedThreadStart(Form1.TikcProgress));
                this.Proces.Start(this);
                this.Data.UpdateText(this.ReadConfig.label1, "Сброс настроек на заводские", TypWindows.DialogMessage, null);
            }
        }

        /// <summary>
        /// Timed progress animation for the factory reset, run on its own thread. Every 100 ms it
        /// pushes `State.lShowRecord` into the bar and increments it, stopping after the pass in
        /// which the value first exceeds the maximum. Example: with `lShowRecord` reset to 0 and a
        /// maximum of 25, it runs 27 passes (values 0 to 26), about 2.7 seconds. It then shows the
        /// finished text, and in Autoput it also closes the dialog.
        /// </summary>
        private static void TikcProgress(object form)
        {
            bool bRun = true;
            Form1 mainForm = (Form1) form;
            while (bRun)
            {
                // The check comes before the update, so the pass that clears `bRun` still pushes
                // its value, one past the maximum.
                if (State.lShowRecord > mainForm.ReadConfig.progressBar1.Maximum)
                {
                    bRun = false;
                }
                mainForm.Data.UpdateProgressBar(mainForm.ReadConfig.progressBar1, State.lShowRecord, TypeUpdateProgressBar.ControlMinMax);
                State.lShowRecord++;
                Thread.Sleep(100);
            }
            mainForm.Data.UpdateText(mainForm.ReadConfig.label1, "Настройки cброшены на заводские", TypWindows.Automatically, null);
            mainForm.Control.DialogForm(mainForm.ReadConfig, StatusDialog.Finish_Show, "", mainForm.ReadConfig.button1, null, null);
            if (CSettingProgramm.GetTypeProgram() == TypeProgramm.Autoput)
            {
                mainForm.Control.DialogForm(mainForm.ReadConfig, StatusDialog.Finish_Close, "", null, null, null);
            }
        }

        /// <summary>
        /// Fills the first seven bytes of `massiv` as a request frame for the factory-reset,
        /// device-reset or system-info command. The array is written in place and must hold at
        /// least 7 bytes; a shorter one throws, and the exception is only logged.
        /// </summary>
        private void SetDefaultReset(ref byte[] massiv)
        {
            try
            {
                massiv[0] = 170;
                // Bytes 1 and 2 are set to 0 and 50 only for the default-config or system-info
                // requests. In other cases they keep whatever the caller left there.
                if (State.bDefaultConfig)
                {
                    massiv[1] = 0;
                    massiv[2] = 50;
                }
                else if (State.bGetInfoSystem)
                {
                    massiv[1] = 0;
                    massiv[2] = 50;
                }
                // Byte 3 is a counter produced by `Data.IncCounter` from byte 3 of `Port.ArrayOk`.
                massiv[3] = (byte) this.Data.IncCounter(this.Port.ArrayOk[3]);
                massiv[4] = 1;
                // Byte 5 is taken from the first flag that is set, in the order `bDefaultConfig`,
                // `bResstDevice`, `bGetInfoSystem`: 0x92, 160 or 0x9f. If none is set, the byte is
                // left unchanged.
                if (State.bDefaultConfig)
                {
                    massiv[5] = 0x92;
                }
                else if (State.bResstDevice)
                {
                    massiv[5] = 160;
                }
                else if (State.bGetInfoSystem)
                {
                    massiv[5] = 0x9f;
                }
                massiv[6] = 0;
            }
            catch (Exception exception)
            {
                CError.WriteErrorFile(exception, true);
            }
        }

        /// <summary>
        /// Starts reading settings from the device. It stops `ThDlgFrage`, commits grid edits, and
        /// resets local data and `State` to the model defaults, so fields the device does not send
        /// show defaults. It then opens a 378-step (0x17a) progress dialog, raises `bLoadConfig`
        /// and disables the toolbar. It does not check the port itself; `toolStripButton5_Click`
        /// does that before calling it.
        /// </summary>
        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            if ((this.ThDlgFrage != null) && this.ThDlgFrage.IsAlive)
            {
                this.ThDlgFrage.Abort();
            }
            this.EndEditDataGride();
            this.Data.DefaultDevice(ref this.Data, ref this.ListDataGrid, ref this.ListData, this.m_eManualTypeDeviceGM);
            State.ResetDefaultState(this.m_eManualTypeDeviceGM);
            this.ReadConfig = new DialogMessage();
            this.ReadConfig.progressBar1.Step = 1;
            this.ReadConfig.progressBar1.Maximum = 0x17a;
            this.ReadConfig.TopMost = true;
            this.ReadConfig.Show();
            State.lShowRecord = 0L;
            State.bLoadConfig = true;
            State.nNumberSh = 40;
            // Marks the settings window as opened, which keeps `AutoStartDialogOrUpdate` from
            // starting a second load.
            State.bOpenWindow = true;
            this.Control.SetActionControlButton(this.toolStrip1, TypWindows.ToolStrip, false, null, TypeActionForControl.Empty, null, null, null);
        }

        /// <summary>
        /// Enables or disables the Config (`tabPage1`) or Log (`tabPage2`) tab, re-calling itself
        /// through `Invoke` when it is reached from a non-UI thread. Any other `state` value does
        /// nothing.
        /// </summary>
        private void SetVisibleTab(TabPage tabPage, Form1 form, EnabledWindows state, bool bEnable)
        {
            if (tabPage.InvokeRequired)
            {
                tabPage.Invoke(new OnVisibleTab(this.SetVisibleTab), new object[] { tabPage, form, state, bEnable });
            }
            else if (state == EnabledWindows.Config)
            {
                form.tabPage1.Enabled = bEnable;
            }
            else if (state == EnabledWindows.Log)
            {
                form.tabPage2.Enabled = bEnable;
                // Enabling the log tab moves to it only when `IsVisibleLogGM` allows it, but the
                // tab-click handler runs in both cases.
                if (bEnable)
                {
                    if (CSettingProgramm.IsVisibleLogGM())
                    {
                        form.tabControl1.SelectedTab = form.tabPage2;
                    }
                    this.tabControl1_MouseClick(null, null);
                }
            }
        }

        /// <summary>
        /// UI-thread entry for automatic actions, marshalled through `Invoke` like `SetVisibleTab`.
        /// `nIndex` 2, the default, starts a settings load unless one was already started
        /// (`bOpenWindow`); 10 refreshes grid visibility through `toolStripButton12_Click`. Other
        /// values do nothing.
        /// </summary>
        private void AutoStartDialogOrUpdate(ToolStrip toolStrip, string moreText, Form1 form, int nIndex = 2)
        {
            if (toolStrip.InvokeRequired)
            {
                toolStrip.Invoke(new OnToolStrip(this.AutoStartDialogOrUpdate), new object[] { toolStrip, moreText, form, nIndex });
            }
            else
            {
                try
                {
                    if (nIndex == 2)
                    {
                        if (!State.bOpenWindow)
                        {
                            this.toolStripButton10_Click(null, null);
                            State.bOpenWindow = true;
                        }
                    }
                    else if (nIndex == 10)
                    {
                        this.toolStripButton12_Click(null, null);
                    }
                }
                catch (Exception exception)
                {
                    CError.WriteErrorFile(exception, true);
                }
            }
        }

        /// <summary>
        /// Starts reading the device log. It resets the record counters and error flag, opens a
        /// `DialogLog` with a bar of 0 to 1023 (0x3ff), clears the log grid and `lCounter`, and
        /// raises `bReadLog` and `bTransledLog`.
        /// </summary>
        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.serialPort1.IsOpen)
                {
                    State.lAdrressRecord = 0L;
                    State.lShowRecord = 0L;
                    State.bMessageError = false;
                    this.LogDialog = new DialogLog();
                    this.LogDialog.progressBar1.Maximum = 0x3ff;
                    this.LogDialog.progressBar1.Step = 1;
                    this.LogDialog.TopMost = true;
                    this.LogDialog.Show();
                    State.bTransledLog = true;
                    this.dataGridView2.Rows.Clear();
                    this.lCounter = 0L;
                    State.bReadLog = true;
                    this.Control.SetActionControlButton(this.toolStrip1, TypWindows.Form2, false, null, TypeActionForControl.Empty, null, null, null);
                }
            }
            catch (Exception exception)
            {
                CError.WriteErrorFile(exception, true);
            }
        }

        /// <summary>
        /// Toggles the boolean cell under a click in the loop rows of `dataGridView9`. Those rows
        /// start at index 8, row 8 being ШС1, as set up in `toolStripButton12_Click`. Header clicks
        /// (-1) and rows 0 to 7 are ignored. A value that is not a bool throws on the cast, and the
        /// exception is only logged.
        /// </summary>
        private void dataGridView9_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if ((e.RowIndex != -1) && (e.ColumnIndex != -1))
            {
                try
                {
                    if (e.RowIndex > 7)
                    {
                        this.dataGridView9.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !((bool) this.dataGridView9.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                    }
                }
                catch (Exception exception)
                {
                    CError.WriteErrorFile(exception, true);
                }
            }
        }

        /// <summary>
        /// Rechecks the grid after a click on a loop row. It undoes that click when
        /// m_aCountTypeSH[1] exceeds 1, or when [2] or [3] is above 0.
        /// </summary>
        private void dataGridView9_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if ((e.RowIndex != -1) && (e.ColumnIndex != -1))
            {
                // The position is saved first, so the value reset below and the delete menu act on
                // this cell.
                this.m_ColumnIndex = e.ColumnIndex;
                this.m_RowIndex = e.RowIndex;
                try
                {
                    if (e.RowIndex > 7)
                    {
                        this.EndEditDataGride();
                        // `GetChekCountTyp` counts the checked loop types from row 8 on. The edit
                        // is committed first, so the count includes the click just made.
                        this.m_aCountTypeSH = this.GetChekCountTyp(this.dataGridView9, 8);
                        if (this.m_aCountTypeSH[1] > 1)
                        {
                            MessageBox.Show("Можно назначить только один охранный шлейф");
                            this.dataGridView9.Rows[this.m_RowIndex].Cells[this.m_ColumnIndex].Value = false;
                        }
                        else if ((this.m_aCountTypeSH[2] > 0) || (this.m_aCountTypeSH[3] > 0))
                        {
                            MessageBox.Show("Данный тип шлефа не назначается");
                            this.dataGridView9.Rows[this.m_RowIndex].Cells[this.m_ColumnIndex].Value = false;
                        }
                    }
                }
                catch (Exception exception)
                {
                    CError.WriteErrorFile(exception, true);
                }
            }
        }

        /// <summary>
        /// Records the pressed cell, including -1 for headers, which makes
        /// `удалитьКлючToolStripMenuItem_Click` do nothing.
        /// </summary>
        private void dataGridView9_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            this.m_ColumnIndex = e.ColumnIndex;
            this.m_RowIndex = e.RowIndex;
        }

        /// <summary>
        /// Clears the key in the last recorded cell of the TM key grid (`ListDataGrid[6]`) or extra
        /// TM key grid (`ListDataGrid[7]`), depending on the current form type. `UpdateCellValue`
        /// redraws the cell at once. For any other form type nothing happens.
        /// </summary>
        private void удалитьКлючToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((this.m_RowIndex != -1) && (this.m_ColumnIndex != -1))
            {
                this.EndEditDataGride();
                switch (this.Data.GetTypeForum())
                {
                    case TypeForums.KeyTM_GM:
                        this.ListDataGrid[6].Rows[this.m_RowIndex].Cells[this.m_ColumnIndex].Value = null;
                        this.ListDataGrid[6].UpdateCellValue(this.m_ColumnIndex, this.m_RowIndex);
                        break;

                    case TypeForums.DopolnitKeyTM_GM:
                        this.ListDataGrid[7].Rows[this.m_RowIndex].Cells[this.m_ColumnIndex].Value = null;
                        this.ListDataGrid[7].UpdateCellValue(this.m_ColumnIndex, this.m_RowIndex);
                        break;
                }
            }
        }

        /// <summary>
        /// `m_RowIndex`/`m_ColumnIndex` are shared by `dataGridView8` and `dataGridView9`, so the
        /// grid that changed state last decides which cell the delete uses.
        /// </summary>
        private void dataGridView8_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
        {
            this.m_ColumnIndex = e.Cell.ColumnIndex;
            this.m_RowIndex = e.Cell.RowIndex;
        }

        private void dataGridView9_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
        {
            this.m_ColumnIndex = e.Cell.ColumnIndex;
            this.m_RowIndex = e.Cell.RowIndex;
        }

        /// <summary>
        /// Exports the log grid as text, one line per row. Column 2 is left out, and every value is
        /// followed by a space.
        /// </summary>
        private void экспортTextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog {
                Filter = "txt files (*.txt)|*.txt"
            };
            if ((dialog.ShowDialog() == DialogResult.OK) && (dialog.FileName != ""))
            {
                StreamWriter writer = new StreamWriter(dialog.OpenFile());
                // The loop stops before the grid's last row.
                for (int i = 0; i < (this.dataGridView2.RowCount - 1); i++)
                {
                    string str = null;
                    for (int j = 0; j < this.dataGridView2.ColumnCount; j++)
                    {
                        if (j != 2)
                        {
                            str = str + this.dataGridView2.Rows[i].Cells[j].Value.ToString();
                            str = str + " ";
                        }
                    }
                    writer.WriteLine(str);
                }
                writer.Close();
            }
        }

        /// <summary>
        /// Copies the log grid into a new Excel workbook through COM interop, with worksheet cells
        /// numbered from 1. Column 2 is skipped but keeps its place, so sheet column C stays empty.
        /// Excel is then made visible and handed to the user.
        /// </summary>
        private void экспортExcelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Microsoft.Office.Interop.Excel.Application application = new Microsoft.Office.Interop.Excel.ApplicationClass();
            Microsoft.Office.Interop.Excel.Workbook workbook = application.Workbooks.Add(Missing.Value);
            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet) workbook.Sheets[1];
            for (int i = 0; i < (this.dataGridView2.RowCount - 1); i++)
            {
                for (int j = 0; j < this.dataGridView2.ColumnCount; j++)
                {
                    if (j != 2)
                    {
                        worksheet.Cells[i + 1, j + 1] = this.dataGridView2.Rows[i].Cells[j].Value.ToString();
                    }
                }
            }
            application.Visible = true;
            application.UserControl = true;
        }

        /// <summary>
        /// Same date and time sync request as `toolStripStatusLabel5_Click`, raised from the
        /// toolbar button, and likewise with no port-open check.
        /// </summary>
        private void toolStripButton11_Click(object sender, EventArgs e)
        {
            if ((CSettingProgramm.GetTypeProgram() == TypeProgramm.Autoput) || ("OK" == MessageBox.Show("Синхронизировать дату и время\r\n с компьютером?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information).ToString()))
            {
                State.bSetTimeDevice = true;
                State.bCloseDlgTime = true;
                this.ReadConfig = new DialogMessage();
                this.ReadConfig.Show();
                this.Control.DialogForm(this.ReadConfig, StatusDialog.Start_Show, "", this.ReadConfig.button1, null, null);
                this.Control.DialogForm(this.ReadConfig, StatusDialog.Max_Min, "", null, this.ReadConfig.progressBar1, null);
                this.Control.DialogForm(this.ReadConfig, StatusDialog.Text, "Синхронизация даты и времени", null, null, this.ReadConfig.label1);
            }
        }

        /// <summary>
        /// Updates the grid for the current form type to match the device. Only the first
        /// `ListData[0]` loops are shown, and headers read "ШС&lt;n&gt; &lt;type&gt;". Example:
        /// with `ListData[0]` = 8, loop entries 0 to 7 stay visible and 8 to 29 are hidden. Relay
        /// and key grids use `ListData[1]` and `ListData[4]` for their column counts and start
        /// their loop rows at `State.usOffsetForShReleayGM` / `usOffsetForShKeyGM`.
        /// </summary>
        private void toolStripButton12_Click(object sender, EventArgs e)
        {
            int i;
            switch (this.Data.GetTypeForum())
            {
                case TypeForums.BlockBPO_GM:
                    for (i = 0; i < 30; i++)
                    {
                        if (i < this.ListData[0])
                        {
                            this.dataGridView4.Columns[i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView4.Columns[i].Visible = false;
                        }
                    }
                    for (i = 0; i < 30; i++)
                    {
                        this.dataGridView4.Rows[0].Cells[i].Value = this.Data.GetTypeSHTextReduction(i);
                    }
                    break;

                case TypeForums.Shleif_GM:
                    for (i = 0; i < 30; i++)
                    {
                        if (i < this.ListData[0])
                        {
                            this.dataGridView5.Rows[i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView5.Rows[i].Visible = false;
                        }
                    }
                    for (i = 0; i < 30; i++)
                    {
                        this.dataGridView5.Rows[i].HeaderCell.Value = "ШС" + Convert.ToString(i + 1) + " " + this.Data.GetTypeSHText(i);
                    }
                    break;

                case TypeForums.ShRelay_GM:
                    // Up to 35 (0x23) relay columns; each one's short type text goes in row 0,
                    // whether or not the column is shown.
                    for (i = 0; i < 0x23; i++)
                    {
                        if (i < this.ListData[1])
                        {
                            this.dataGridView6.Columns[i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView6.Columns[i].Visible = false;
                        }
                        this.dataGridView6.Rows[0].Cells[i].Value = this.Data.GetTypeRelayTextReduction(i);
                    }
                    for (i = 0; i < 30; i++)
                    {
                        if (i < this.ListData[0])
                        {
                            this.dataGridView6.Rows[State.usOffsetForShReleayGM + i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView6.Rows[State.usOffsetForShReleayGM + i].Visible = false;
                        }
                    }
                    for (i = 0; i < 30; i++)
                    {
                        this.dataGridView6.Rows[State.usOffsetForShReleayGM + i].HeaderCell.Value = "ШС" + Convert.ToString(i + 1) + " " + this.Data.GetTypeSHText(i);
                    }
                    break;

                case TypeForums.ShKey_GM:
                    // Up to 36 (0x24) key columns, filled the same way as the relay columns above.
                    for (i = 0; i < 0x24; i++)
                    {
                        if (i < this.ListData[4])
                        {
                            this.dataGridView7.Columns[i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView7.Columns[i].Visible = false;
                        }
                        this.dataGridView7.Rows[0].Cells[i].Value = this.Data.GetTypeKeyTextReduction(i);
                    }
                    for (i = 0; i < 30; i++)
                    {
                        if (i < this.ListData[0])
                        {
                            this.dataGridView7.Rows[State.usOffsetForShKeyGM + i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView7.Rows[State.usOffsetForShKeyGM + i].Visible = false;
                        }
                    }
                    for (i = 0; i < 30; i++)
                    {
                        this.dataGridView7.Rows[State.usOffsetForShKeyGM + i].HeaderCell.Value = "ШС" + Convert.ToString(i + 1) + " " + this.Data.GetTypeSHText(i);
                    }
                    break;

                case TypeForums.KeyTM_GM:
                    for (i = 0; i < 30; i++)
                    {
                        if (i < this.ListData[0])
                        {
                            this.dataGridView8.Columns[i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView8.Columns[i].Visible = false;
                        }
                    }
                    break;

                case TypeForums.DopolnitKeyTM_GM:
                    for (i = 0; i < 30; i++)
                    {
                        if (i < this.ListData[0])
                        {
                            this.dataGridView9.Rows[i + 8].Visible = true;
                        }
                        else
                        {
                            this.dataGridView9.Rows[i + 8].Visible = false;
                        }
                    }
                    // Column i-1 of `dataGridView9` is shown only when row i (1 to 30) of
                    // `dataGridView1` names the "Порт Доступа" device type. Each such column
                    // belongs to one of those rows.
                    for (i = 1; i < 0x1f; i++)
                    {
                        if (this.dataGridView1.Rows[i].Cells[0].Value.ToString() == "Порт Доступа")
                        {
                            this.dataGridView9.Columns[i - 1].Visible = true;
                        }
                        else
                        {
                            this.dataGridView9.Columns[i - 1].Visible = false;
                        }
                    }
                    for (i = 0; i < 30; i++)
                    {
                        this.dataGridView9.Rows[i + 8].HeaderCell.Value = "ШС" + Convert.ToString(i + 1) + " " + this.Data.GetTypeSHText(i);
                    }
                    break;

                case TypeForums.Key_GM:
                    for (i = 0; i < 30; i++)
                    {
                        if (i < this.ListData[0])
                        {
                            this.dataGridView11.Rows[i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView11.Rows[i].Visible = false;
                        }
                    }
                    // Column i of `dataGridView11` is shown only when row i (0 to 30) of
                    // `dataGridView1` names "Блок клавиатуры".
                    for (i = 0; i < 0x1f; i++)
                    {
                        if (this.dataGridView1.Rows[i].Cells[0].Value.ToString() == "Блок клавиатуры")
                        {
                            this.dataGridView11.Columns[i].Visible = true;
                        }
                        else
                        {
                            this.dataGridView11.Columns[i].Visible = false;
                        }
                    }
                    for (i = 0; i < 30; i++)
                    {
                        this.dataGridView11.Rows[i].HeaderCell.Value = "ШС" + Convert.ToString(i + 1) + " " + this.Data.GetTypeSHText(i);
                    }
                    break;

                case TypeForums.ShGSM_GM:
                    for (i = 0; i < 30; i++)
                    {
                        if (i < this.ListData[0])
                        {
                            // Row 0 of the GSM grid is not a loop row, so loop i is row i+1.
                            this.dataGridView14.Rows[i + 1].Visible = true;
                        }
                        else
                        {
                            this.dataGridView14.Rows[i + 1].Visible = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Calls `ClearFindKeyTm` with `State.offsetForSaveKey` at 0 and again at 0x21 (33),
        /// covering both key blocks. It leaves the offset at 0 for the next reader.
        /// </summary>
        public void ClearTm()
        {
            State.offsetForSaveKey = 0;
            this.Data.ClearFindKeyTm();
            State.offsetForSaveKey = 0x21;
            this.Data.ClearFindKeyTm();
            State.offsetForSaveKey = 0;
        }

        /// <summary>
        /// Starts a save of the block-settings data. It opens a 129-step (0x81) progress dialog,
        /// clears the keys at offset 0 and requests loop number 40.
        /// </summary>
        private void toolStripButton13_Click(object sender, EventArgs e)
        {
            if (this.serialPort1.IsOpen)
            {
                try
                {
                    this.EndEditDataGride();
                    State.lShowRecord = 0L;
                    this.ReadConfig = new DialogMessage();
                    this.ReadConfig.progressBar1.Step = 1;
                    this.ReadConfig.progressBar1.Maximum = 0x81;
                    this.ReadConfig.TopMost = true;
                    this.ReadConfig.Text = "Сохранение настроек";
                    this.ReadConfig.Show();
                    State.offsetForSaveKey = 0;
                    this.Data.ClearFindKeyTm();
                    State.nNumberSh = 40;
                    State.bSetNumberSh = true;
                }
                catch (Exception exception)
                {
                    CError.WriteErrorFile(exception, true);
                }
                // `bSaveBPO` is set outside the try block, so the save is still requested when a
                // step above throws and is logged.
                State.bSaveBPO = true;
            }
        }

        /// <summary>
        /// Shows the device model name, loop count and software and hardware revision numbers in a
        /// modal dialog. It uses the cached `InfoAboutDevice` data, not a new query, and does
        /// nothing when the port is closed.
        /// </summary>
        private void информацияОСистемеToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.serialPort1.IsOpen)
            {
                DialogInfo info = new DialogInfo();
                InfoDevice allInfoAboutDevice = InfoAboutDevice.GetAllInfoAboutDevice();
                info.label7.Text = InfoAboutDevice.GetNameDeviceText();
                info.label8.Text = allInfoAboutDevice.nCounterSh.ToString();
                info.label9.Text = allInfoAboutDevice.nNumberRevisionProgramSoft.ToString();
                info.label10.Text = allInfoAboutDevice.nNumberProgramSoft.ToString();
                info.label11.Text = allInfoAboutDevice.nNumberRevisionDevice.ToString();
                info.label12.Text = allInfoAboutDevice.nNumberRevisionHardware.ToString();
                info.ShowDialog();
            }
        }
    }
}
