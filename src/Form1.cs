/*
 * Lets the user build a device configuration in a grid and move it to and from files and a
 * serial-connected device. Grid cell events record the row and column being edited, and the combo
 * handler then uses them to give that input line a device type, enforce per-type limits and
 * refresh the totals kept in ListData. The toolbar handlers show and enable buttons for the
 * selected tab while no load, save or log job is running, and they save or load configuration
 * files through short-lived threads. The connect toggle opens or closes the serial port and
 * restarts a worker thread that waits for State.bSchowDlgFrage before asking whether to load the
 * device's configuration.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Base;
using BaseWinForm;

namespace Программатор_ГМ2
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Applies the type picked in a row's combo to input line m_RowIndex. It relies on
		/// m_RowIndex and m_ColumnIndex having been set by the grid cell handlers, and it acts only
		/// while m_bUpdateAccess is set, which it clears at the end. Each branch either keeps the
		/// new type or rolls the row back to "Не используется" and Empty, and the totals in
		/// ListData are then recomputed from the result.
		/// </summary>
		private void cmb_DropDownClosed1(object sender, EventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			try
			{
				// Counts are taken before the row is reset, with the line being edited counted as
				// the type just chosen in its combo, so the limit checks below compare against
				// totals that already include this choice.
				m_aCountDevice = GetChekCountDevice(isCounInputLine: true);
				// Only entries 0, 2 and 3 of the count array are read here; entry 1 is not used by
				// this handler.
				int countKeyBlocks = m_aCountDevice[0];
				int countKeyboards = m_aCountDevice[2];
				int countAccessPorts = m_aCountDevice[3];
				if (!m_bUpdateAccess)
				{
					return;
				}
				// The previous type is kept so the auto-call tree items can be removed when the
				// line stops being GM, and so it can be passed to UpdateCountRelay at the end.
				TypeDeviceInputLineGMV2 typeDeviceInputLine = Data.GetTypeDeviceInputLine(m_RowIndex);
				// The line is cleared before the branches run, so a rejected choice leaves it
				// Empty rather than at its old type. Row 0 keeps its relay and key initialisation.
				Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
				if (m_RowIndex != 0)
				{
					Data.InitTypeRelayForDevice(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
					Data.InitTypeKeyForDevice(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
				}
				if (comboBox.Text == "Блок Ключей")
				{
					Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Key);
					Data.InitTypeKeyForDevice(m_RowIndex, TypeDeviceInputLineGMV2.Key);
					// The count already includes this line, so four key blocks are allowed. For
					// example, four other key-block rows plus this one give 5, and the choice is
					// undone.
					if (4 < countKeyBlocks)
					{
						MessageBox.Show("Установленно максимальное количество блоков ключей");
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Не используется";
						comboBox.Text = "Не используется";
						Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
						Data.InitTypeKeyForDevice(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
					}
					else
					{
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Блок Ключей";
					}
				}
				else if (comboBox.Text == "Блок клавиатуры")
				{
					Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.TM);
					// As above, but up to five keyboards are allowed; a total of 6 is rejected.
					if (5 < countKeyboards)
					{
						MessageBox.Show("Установленно максимальное количество клавиатур");
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Не используется";
						comboBox.Text = "Не используется";
						Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
					}
					else
					{
						// Column m_RowIndex of dataGridView11 belongs to this input line. Its
						// first 30 rows are unticked, and then the first ListData[0] rows are
						// ticked.
						for (int i = 0; i < 30; i++)
						{
							dataGridView11.Rows[i].Cells[m_RowIndex].Value = false;
						}
						for (int j = 0; j < ListData[0]; j++)
						{
							dataGridView11.Rows[j].Cells[m_RowIndex].Value = true;
						}
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Блок клавиатуры";
					}
				}
				else if (comboBox.Text == "Порт Доступа")
				{
					Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Reader);
					// Up to 31 access ports are allowed; a total of 32 is rejected.
					if (31 < countAccessPorts)
					{
						MessageBox.Show("Установленно максимальное количество портов доступа");
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Не используется";
						comboBox.Text = "Не используется";
						Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
					}
					else
					{
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Порт Доступа";
					}
				}
				else if (comboBox.Text == "Блок Автодозвона")
				{
					// Only one auto-call block may exist. The tree nodes are added only when none
					// is found for the current model.
					if (!Data.IsCheckGSMDevice(m_eManualTypeDeviceGM))
					{
						// Tree image 10 is used for the auto-call nodes, 11 for GMV3.
						int nImageIndex = 10;
						if (m_eManualTypeDeviceGM == TypeDeviceGM.GMV3)
						{
							nImageIndex++;
						}
						Control.AddItemsModulAutoCall(treeView1, nImageIndex);
						Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.GM);
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Блок Автодозвона";
					}
					else
					{
						MessageBox.Show("Максимальное количество 'Блоков Автодозвона' в системе один");
						Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Не используется";
						comboBox.Text = "Не используется";
					}
				}
				else if (comboBox.Text == "CA+LAN")
				{
					if (!Data.IsCheckCALANDevice(m_eManualTypeDeviceGM))
					{
						Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.CA_LAN);
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "CA+LAN";
					}
					else
					{
						MessageBox.Show("Максимальное количество 'CA+LAN' в системе один");
						Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Не используется";
						comboBox.Text = "Не используется";
					}
				}
				else if (comboBox.Text == "Не используется")
				{
					Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
					dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Не используется";
				}
				// Removes the auto-call tree items when this line was GM and has just become any
				// other type, including when a rejected choice left it Empty.
				if (typeDeviceInputLine == TypeDeviceInputLineGMV2.GM && Data.GetTypeDeviceInputLine(m_RowIndex) != TypeDeviceInputLineGMV2.GM)
				{
					DeleteItemsModulAutoCall();
				}
				// The recount no longer counts the line being edited as the chosen type. It
				// reflects the stored types after the branches above.
				m_aCountDevice = GetChekCountDevice(isCounInputLine: false);
				countKeyBlocks = m_aCountDevice[0];
				countKeyboards = m_aCountDevice[2];
				countAccessPorts = m_aCountDevice[3];
				// Each key block adds 8 to a base of 4. For example, 2 key blocks give 4 + 16 =
				// 20.
				ListData[4] = 4 + countKeyBlocks * 8;
				ListData[5] = countKeyboards;
				ListData[6] = countAccessPorts;
				m_CountMainRelay = ListData[2];
				// Relays left out of 35, rounded to the nearest whole block of 8. For example, 12
				// free gives 1.5 + 0.5 = 2 blocks, 3 free gives 0.875, which truncates to 0, and
				// -5 free gives -0.125, which also truncates to 0.
				int freeRelays = 35 - ListData[1];
				int countRelayBlocks = (int)(freeRelays / 8.0 + 0.5);
				// The relay choice is handled outside the chain above, after the recount. No
				// earlier branch matched it, so the line stays Empty until it reaches this point.
				if (comboBox.Text == "Блок Реле")
				{
					Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Rele);
					Data.InitTypeRelayForDevice(m_RowIndex, TypeDeviceInputLineGMV2.Rele);
					// With no free relays the choice is undone. With 1 to 3 free relays the type
					// is kept, but only a notice is shown and the cell text is not rewritten. With
					// 4 or more free relays the cell shows "Блок Реле".
					if (countRelayBlocks == 0 && freeRelays <= 0)
					{
						MessageBox.Show("Установленно максимальное количество блоков Реле");
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Не используется";
						comboBox.Text = "Не используется";
						Data.SetTypeDeviceInputLine(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
						Data.InitTypeRelayForDevice(m_RowIndex, TypeDeviceInputLineGMV2.Empty);
					}
					else if (countRelayBlocks == 0 && freeRelays > 0)
					{
						MessageBox.Show("В блоке Реле будут зайдействованы первые" + freeRelays);
					}
					else
					{
						dataGridView1.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = "Блок Реле";
					}
					m_aCountDevice = GetChekCountDevice(isCounInputLine: false);
				}
				// Relay totals are updated from the line's previous type. ListData[1] is then
				// capped at 35, so freeRelays never exceeds 35 on the next pass.
				UpdateCountRelay(typeDeviceInputLine, null, bAddDevice: true, TypeDeviceInputLineGMV2.Empty, -1);
				if (ListData[1] > 35)
				{
					ListData[1] = 35;
				}
				m_bUpdateAccess = false;
			}
			catch (Exception e2)
			{
				// Errors are logged and not rethrown. An exception before the flag is cleared
				// leaves m_bUpdateAccess set.
				CError.WriteErrorFile(e2, isAddSTackTrace: true);
			}
		}

		private void cmbSkrol_SelectionChangeCommitted1(object sender, EventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			try
			{
				// Writes the combo's current text back to it. Any exception is logged instead of
				// being raised.
				comboBox.Text = comboBox.Text;
			}
			catch (Exception e2)
			{
				CError.WriteErrorFile(e2, isAddSTackTrace: true);
			}
		}

		/// <summary>
		/// Records the cell that changed state, for use by the combo handler as the line and column
		/// to update.
		/// </summary>
		private void dataGridView1_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
		{
			m_ColumnIndex = e.Cell.ColumnIndex;
			m_RowIndex = e.Cell.RowIndex;
		}

		/// <summary>
		/// Same as above on mouse down. A click on a header gives -1 for the row.
		/// </summary>
		private void dataGridView1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			m_ColumnIndex = e.ColumnIndex;
			m_RowIndex = e.RowIndex;
		}

		/// <summary>
		/// Saves the configuration to a chosen file. When the log tab is hidden, tab 1 is forced as
		/// the selected tab.
		/// </summary>
		private void toolStripButton4_Click(object sender, EventArgs e)
		{
			int tabIndex = 0;
			EndEditDataGride();
			tabIndex = ((!CSettingProgramm.IsVisibleLogGM()) ? (tabControl1.SelectedIndex = 1) : tabControl1.SelectedIndex);
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			CReadAndSaveConfig cReadAndSaveConfig = new CReadAndSaveConfig();
			// The device file filter is set only on tab 1, and only tab 1 starts the save. The
			// extension follows the manually chosen model.
			if (tabIndex == 1)
			{
				if (m_eManualTypeDeviceGM == TypeDeviceGM.GMV3)
				{
					saveFileDialog.Filter = "gm files (*.gmv3)|*.gmv3";
				}
				else
				{
					saveFileDialog.Filter = "gm files (*.gmv2)|*.gmv2";
				}
			}
			if (saveFileDialog.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(saveFileDialog.FileName))
			{
				return;
			}
			// Pending grid edits are committed again after the dialog closes, so the save thread
			// reads the final values.
			EndEditDataGride();
			cReadAndSaveConfig.PathIniFile(saveFileDialog.FileName);
			if (tabIndex == 1)
			{
				// The file is written on a separate thread. It reads ListDataGrid, Data and
				// m_eManualTypeDeviceGM from this form while the UI keeps running.
				ThSaveConfig = new Thread(SaveConfigFile);
				ThSaveConfig.Start(cReadAndSaveConfig);
			}
		}

		/// <summary>
		/// Worker-thread body that writes the device configuration and then the version into the
		/// file set by PathIniFile. A failure is logged.
		/// </summary>
		private void SaveConfigFile(object config)
		{
			try
			{
				CReadAndSaveConfig cReadAndSaveConfig = (CReadAndSaveConfig)config;
				cReadAndSaveConfig.SaveIniFileConfigDevice(ListDataGrid, m_eManualTypeDeviceGM, ref Data);
				cReadAndSaveConfig.SaveIniFileVersion(m_strVersion);
			}
			catch (Exception e)
			{
				CError.WriteErrorFile(e, isAddSTackTrace: true);
			}
		}

		/// <summary>
		/// Rebuilds the toolbar for the selected tab. Every button is first hidden and disabled,
		/// then only the ones for that tab are turned back on.
		/// </summary>
		private void tabControl1_MouseClick(object sender, MouseEventArgs e)
		{
			int tabIndex = 0;
			// The form counts as idle when no save, load, log read, log translation or key
			// transfer is in progress. Buttons that start such work are enabled only while idle.
			bool isIdle = !(State.bSaveConfig || State.bLoadConfig || State.bReadLog || State.bTransledLog || State.bLoadKeyTM || State.bGetKeyFromBPODevice || State.bSaveKeyTM);
			tabIndex = tabControl1.SelectedIndex;
			if (!CSettingProgramm.IsVisibleLogGM())
			{
				tabIndex = (tabControl1.SelectedIndex = 1);
			}
			toolStripButton2.Visible = false;
			toolStripButton3.Visible = false;
			toolStripButton4.Visible = false;
			toolStripButton5.Visible = false;
			toolStripButton6.Visible = false;
			toolStripButton7.Visible = false;
			toolStripButton8.Visible = false;
			toolStripButton13.Visible = false;
			toolStripButton14.Visible = false;
			toolStripButton15.Visible = false;
			toolStripSeparator1.Visible = false;
			toolStripSeparator2.Visible = false;
			toolStripSplitButton1.Visible = false;
			toolStripButton2.Enabled = false;
			toolStripButton3.Enabled = false;
			toolStripButton4.Enabled = false;
			toolStripButton5.Enabled = false;
			toolStripButton6.Enabled = false;
			toolStripButton7.Enabled = false;
			toolStripButton8.Enabled = false;
			toolStripButton9.Visible = true;
			toolStripButton11.Visible = false;
			toolStripSplitButton1.Enabled = false;
			// Tab 0: button 7 and the split button are enabled only while idle. For the GM
			// program, the MenuLog flags decide them instead. Button 7 also needs an open port.
			if (tabIndex == 0)
			{
				toolStripButton7.Visible = true;
				toolStripSplitButton1.Visible = true;
				if (isIdle)
				{
					toolStripButton7.Enabled = true;
					toolStripSplitButton1.Enabled = true;
				}
				if (CSettingProgramm.GetTypeProgram() == TypeProgramm.GM)
				{
					toolStripButton7.Visible = MenuLog.bReadingLog;
					toolStripButton9.Visible = MenuLog.bHelp;
					toolStripSplitButton1.Visible = MenuLog.bExport;
					toolStripButton7.Enabled = MenuLog.bReadingLog;
					toolStripSplitButton1.Enabled = MenuLog.bExport;
				}
				if (!serialPort1.IsOpen)
				{
					toolStripButton7.Enabled = false;
				}
			}
			else
			{
				// Any tab other than 0 and 1 keeps everything hidden except button 9.
				if (tabIndex != 1)
				{
					return;
				}
				// Gives the tree a selected node so the configuration tab always has a current
				// node.
				if (treeView1.SelectedNode == null)
				{
					treeView1.SelectedNode = treeView1.TopNode;
					treeView1.Select();
				}
				toolStripButton2.Visible = true;
				toolStripButton3.Visible = true;
				toolStripButton4.Visible = true;
				toolStripButton5.Visible = true;
				toolStripButton6.Visible = true;
				toolStripButton8.Visible = true;
				toolStripButton14.Visible = false;
				toolStripSeparator1.Visible = true;
				toolStripSeparator2.Visible = true;
				if (isIdle)
				{
					toolStripButton2.Enabled = true;
					toolStripButton3.Enabled = true;
					toolStripButton4.Enabled = true;
				}
				if (CSettingProgramm.GetTypeProgram() == TypeProgramm.GM)
				{
					toolStripButton11.Visible = MenuProg.bSetTime;
					toolStripButton13.Visible = true;
					toolStripButton8.Visible = false;
					toolStripButton15.Visible = true;
				}
				// Buttons 5, 6, 8, 13 and 14 need an open port and idle state. For the GM program,
				// button 8 is kept disabled and button 15 is enabled once the port is open.
				if (serialPort1.IsOpen)
				{
					if (isIdle)
					{
						toolStripButton5.Enabled = true;
						toolStripButton6.Enabled = true;
						toolStripButton8.Enabled = true;
						toolStripButton13.Enabled = true;
						toolStripButton14.Enabled = true;
					}
					if (CSettingProgramm.GetTypeProgram() == TypeProgramm.GM)
					{
						toolStripButton8.Enabled = false;
						toolStripButton15.Enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Loads a configuration file chosen by the user and shows only dataGridView3 while it is
		/// read.
		/// </summary>
		private void toolStripButton3_Click(object sender, EventArgs e)
		{
			int tabIndex = 0;
			tabIndex = ((!CSettingProgramm.IsVisibleLogGM()) ? (tabControl1.SelectedIndex = 1) : tabControl1.SelectedIndex);
			OpenFileDialog openFileDialog = new OpenFileDialog();
			if (tabIndex == 1)
			{
				if (m_eManualTypeDeviceGM == TypeDeviceGM.GMV3)
				{
					openFileDialog.Filter = "gm files (*.gmv3)|*.gmv3";
				}
				else
				{
					openFileDialog.Filter = "gm files (*.gmv2)|*.gmv2";
				}
			}
			if (openFileDialog.ShowDialog() != DialogResult.OK || openFileDialog.FileName == "")
			{
				return;
			}
			// The current configuration is reset to defaults before the file is read, so nothing
			// from the old configuration stays. The path is stored in m_strSaveName, and the
			// thread is started with null.
			DefaultConfig();
			m_strSaveName = openFileDialog.FileName;
			if (tabIndex == 1)
			{
				EndEditDataGride();
				dataGridView1.Visible = false;
				dataGridView3.Visible = true;
				dataGridView4.Visible = false;
				dataGridView5.Visible = false;
				dataGridView6.Visible = false;
				dataGridView7.Visible = false;
				dataGridView8.Visible = false;
				dataGridView9.Visible = false;
				dataGridView10.Visible = false;
				dataGridView11.Visible = false;
				dataGridView12.Visible = false;
				dataGridView13.Visible = false;
				dataGridView14.Visible = false;
				ClearTm();
				Data.SetTypeForum(TypeForums.GMMAIN);
				// The read itself is queued back to the UI thread by ReadConfigFile.
				ThReadConfig = new Thread(ReadConfigFile);
				ThReadConfig.Start(null);
				if (CSettingProgramm.GetTypeProgram() == TypeProgramm.GM)
				{
					State.bSaveFullConfig = true;
				}
			}
		}

		/// <summary>The configuration of a new file: no auto-call block and the model's defaults.</summary>
		private void DefaultConfig()
		{
			EndEditDataGride();
			DeleteItemsModulAutoCall();
			Data.DefaultDevice(ref Data, ref ListDataGrid, ref ListData, m_eManualTypeDeviceGM);
		}

		/// <summary>
		/// Worker-thread body whose only work is to queue ReadFile on the UI thread with
		/// BeginInvoke. The file is therefore read on the UI thread, and this thread ends at once.
		/// </summary>
		private void ReadConfigFile(object form)
		{
			try
			{
				BeginInvoke(new InvokeDelegate(ReadFile));
			}
			catch (Exception e)
			{
				CError.WriteErrorFile(e, isAddSTackTrace: true);
			}
		}

		/// <summary>
		/// Toggles the device connection. When checked, it connects only if a listed port with a
		/// name is selected; when unchecked, it resets state and closes the port.
		/// </summary>
		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			try
			{
				if (toolStripButton1.Checked)
				{
					if (toolStripComboBox1.SelectedIndex != -1 && Port.GetNameComPort(toolStripComboBox1.SelectedIndex) != null)
					{
						// Outside the GM program, connecting drops unsaved settings. Cancelling
						// the prompt resets state and unchecks the button.
						if (CSettingProgramm.GetTypeProgram() != TypeProgramm.GM && "OK" != MessageBox.Show("При подключении программы к прибору\nвсе несохраненные настройки будут удалены.\nПодключится к прибору?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation).ToString())
						{
							State.ResetDefaultState(m_eManualTypeDeviceGM);
							toolStripButton1.Checked = false;
							Light = LightComPort.Error;
							Control.LightListComPort(this, toolStripComboBox1, LightComPort.Error);
						}
						else
						{
							// A new port is created for each connection, at the speed that
							// State.nIndexSpedPorta selects from the speed table.
							serialPort1 = new SerialPort(Port.GetNameComPort(toolStripComboBox1.SelectedIndex), DescriptionTypDevice.SpedComPort[State.nIndexSpedPorta]);
							if (serialPort1 != null && !serialPort1.IsOpen)
							{
								// The receive handler is attached before the open is queued on the
								// UI thread, so no incoming data is missed.
								serialPort1.DataReceived += serialPort1_DataReceived;
								BeginInvoke(new InvokeDelegate(OpenPort));
								Light = LightComPort.Connect;
								toolStripComboBox1.Enabled = false;
								toolStripStatusLabel5.Enabled = true;
								// Any earlier question thread is stopped before a new one starts
								// waiting for this connection.
								if (ThDlgFrage != null && ThDlgFrage.IsAlive)
								{
									ThDlgFrage.Abort();
								}
								ThDlgFrage = new Thread(OnDlgFrage);
								ThDlgFrage.Start(this);
								if (CSettingProgramm.GetTypeProgram() == TypeProgramm.GM)
								{
									toolStripButton5.Enabled = true;
									toolStripButton6.Enabled = true;
									toolStripButton7.Enabled = true;
									toolStripButton13.Enabled = true;
									toolStripButton14.Enabled = true;
									toolStripButton8.Enabled = false;
									toolStripButton15.Enabled = true;
								}
								toolStripButton1.Image = imageList1.Images[1];
								EndEditDataGride();
								ClearTm();
								// Sets State.bGetInfoSystem, which is checked outside these
								// handlers, after clearing the key data for the new connection.
								State.bGetInfoSystem = true;
								if (CSettingProgramm.GetTypeProgram() != TypeProgramm.GM)
								{
									Control.SetActionControlButton(toolStrip1, TypWindows.WinConnect, false, null, TypeActionForControl.ModifiButton, null, null, null);
								}
							}
						}
					}
					else
					{
						State.ResetDefaultState(m_eManualTypeDeviceGM);
						toolStripButton1.Checked = false;
						Light = LightComPort.Error;
						Control.LightListComPort(this, toolStripComboBox1, LightComPort.Error);
						Control.SetTextToolStripStatus(Hwnd.m_StatusStrip, "", m_eManualTypeDeviceGM);
						if (ThDlgFrage != null && ThDlgFrage.IsAlive)
						{
							ThDlgFrage.Abort();
						}
					}
				}
				else
				{
					State.ResetDefaultState(m_eManualTypeDeviceGM);
					toolStripComboBox1.Enabled = true;
					toolStripButton5.Enabled = false;
					toolStripButton6.Enabled = false;
					toolStripButton7.Enabled = false;
					toolStripButton8.Enabled = false;
					toolStripButton13.Enabled = false;
					toolStripButton14.Enabled = false;
					toolStripButton15.Enabled = false;
					toolStripStatusLabel5.Enabled = false;
					toolStripButton1.Image = imageList1.Images[0];
					Light = LightComPort.Error;
					Control.LightListComPort(this, toolStripComboBox1, LightComPort.Error);
					Control.SetTextToolStripStatus(Hwnd.m_StatusStrip, "", m_eManualTypeDeviceGM);
					if (ThDlgFrage != null && ThDlgFrage.IsAlive)
					{
						ThDlgFrage.Abort();
					}
					ClearTm();
					// The port is closed only if it is open, and the close is queued on the UI
					// thread.
					if (serialPort1.IsOpen)
					{
						BeginInvoke(new InvokeDelegate(ClosePort));
					}
				}
			}
			catch (Exception e2)
			{
				CError.WriteErrorFile(e2, isAddSTackTrace: true);
			}
		}

		/// <summary>
		/// Runs on a worker thread. It polls State.bSchowDlgFrage every 100 ms and clears the flag
		/// once it is set, so the question is asked once per wait. The connect and disconnect
		/// handlers can abort the thread while it waits.
		/// </summary>
		private static void OnDlgFrage(object form)
		{
			try
			{
				Form1 mainForm = (Form1)form;
				while (!State.bSchowDlgFrage)
				{
					Thread.Sleep(100);
				}
				State.bSchowDlgFrage = false;
				CDialogEinlesenKonfig dialog = new CDialogEinlesenKonfig();
				dialog.TopMost = true;
				mainForm.Data.UpdateText(dialog.label1, "Загрузить конфигурацию из прибора?", TypWindows.WinMain, null);
				dialog.ShowDialog();
				// OK requests a load from the device by setting State.bLoadConfig and
				// State.nNumberSh. Any other answer passes the WinRead action to the toolbar
				// instead.
				if (dialog.DialogResult == DialogResult.OK)
				{
					State.bLoadConfig = true;
					State.nNumberSh = 40;
				}
				else
				{
					mainForm.Control.SetActionControlButton(mainForm.toolStrip1, TypWindows.WinRead, false, null, TypeActionForControl.ModifiButton, null, null, null);
				}
			}
			catch (Exception e)
			{
				CError.WriteErrorFile(e, isAddSTackTrace: true);
			}
		}
	}
}
