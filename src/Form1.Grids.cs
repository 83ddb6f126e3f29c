/*
 * Implements part of the main form's event handling: toolbar and menu actions, the help launcher,
 * splitter-position keeping, editing rules for the auto-dial grids (dataGridView12 and
 * dataGridView13), relay and key counting, and the rebuild of the key grid (dataGridView7) and
 * relay grid (dataGridView6). The cell-event handlers write the current cell into the shared
 * m_RowIndex and m_ColumnIndex fields. checkDataGried12, the text-box key handlers and
 * UpdateCountRelay then read that cursor instead of taking a cell argument, so each of them acts
 * on whichever cell was last selected. The relay and key counts live in ListData: slot 1 always
 * ends up as slot 2 plus slot 3, and slots 0, 1 and 4 decide how many rows and columns the grid
 * rebuilds show.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Windows.Forms;
using Base;
using BaseWinForm;
using TelefonEditControl;
using TextBox = System.Windows.Forms.TextBox;
using System.IO;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Программатор_ГМ2 {
    public partial class Form1 : Form {
        static object locker = new object();
        static object lockerStop = new object();

        private delegate void InvokeDelegate();

        private delegate void OnToolStrip(ToolStrip toolStrip, string moreText, Form1 form, int nIndex);

        private delegate void OnVisibleTab(TabPage tabPage, Form1 form, EnabledWindows state, bool bEnable);

        private void информацияОБлокахToolStripMenuItem_Click(object sender, EventArgs e) {
            // The dialog opens only with the serial port open, except when the program type is
            // SIMULATION, which skips the port check.
            if (!serialPort1.IsOpen && CSettingProgramm.GetTypeProgram() != TypeProgramm.SIMULATION) {
                return;
            }
            DialogInfAboutDevice Dialog = new DialogInfAboutDevice();
            // The five columns are built in a loop and told apart by index. The Name values are
            // the keys other code uses to find a column; the HeaderText values are only what the
            // user sees.
            DataGridViewTextBoxColumn[] column = new DataGridViewTextBoxColumn[5];
            for (int i = 0; i < 5; i++) {
                column[i] = new DataGridViewTextBoxColumn();
                if (i == 0) {
                    column[i].HeaderText = "Имя Прибора";
                    column[i].Name = "NameDevice";
                } else if (i == 1) {
                    column[i].HeaderText = "Номер ревизии ПО прибора";
                    column[i].Name = "RevisionProgramSoft";
                } else if (i == 2) {
                    column[i].HeaderText = "Номер версии ПО прибора";
                    column[i].Name = "NumberProgramSoft";
                } else if (i == 3) {
                    column[i].HeaderText = "Номер ревизии аппаратной части прибора";
                    column[i].Name = "NumberRevisionDevice";
                } else if (i == 4) {
                    column[i].HeaderText = "Номер версии аппаратной части прибора";
                    column[i].Name = "NumberRevisionHardware";
                }
            }
            Dialog.dataGridView1.Columns.AddRange(column);
            Dialog.Width = 553;
            Dialog.Text = "Информация о приборах";
            // Both State values are set before ShowDialog, because ShowDialog blocks until the
            // dialog closes and anything that runs while it is open sees these values.
            State.bLoadInfoAboutAllD = true;
            State.nNumberSh = 2;
            Dialog.ShowDialog();
        }

        private void toolStripButton15_Click(object sender, EventArgs e) {
            // Runs the same action as toolStripButton8, with no sender or event arguments.
            toolStripButton8_Click(null, null);
        }

        /// <summary>
        /// Returns the 1-based number of the first of the 30 SH slots whose type is DELETE and
        /// whose check box in ListDataGrid[7] is set, or 0 if none qualifies. The check box sits in
        /// row 8 + i and column State.nNumberSh - 130, so State.nNumberSh must be at least 130.
        /// Example: nNumberSh = 131 reads column 1, and a match at i = 4 returns 5.
        /// </summary>
        private int GetIndexAlarmShPortAccess() {
            int nAdress = 0;
            for (int i = 0; i < 30; i++) {
                if (Data.GetTypeSH(i) == TypeShDevice.DELETE) {
                    // The cast to bool throws if the cell holds null or a non-bool value.
                    if ((bool)ListDataGrid[7].Rows[8 + i].Cells[State.nNumberSh - 130].Value)
                    {
                        nAdress = i + 1;
                        break;
                    }
                }
            }
            return nAdress;
        }

        private void dataGridView9_KeyDown(object sender, KeyEventArgs e) {
            dataGridView9.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = sender;
        }

        private void Form1_Shown(object sender, EventArgs e) {
            // The update flag is cleared before the dialog is shown, so the notice appears once
            // for each time the flag is set.
            if (CSettingProgramm.GetUpdateSoft()) {
                CSettingProgramm.SetUpdateSoft(false);
                CDialogInformationUpdate Information = new CDialogInformationUpdate();
                Information.ShowDialog();
            }
        }

        private void Form1_ResizeBegin(object sender, EventArgs e) {
            // m_bResizeUser is true only between ResizeBegin and ResizeEnd, that is, while the
            // user drags the form border. splitContainer1_SplitterMoved uses it to tell a user's
            // resize from any other resize.
            m_bResizeUser = true;
        }

        private void Form1_ResizeEnd(object sender, EventArgs e) {
            m_bResizeUser = false;
        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e) {
            SplitContainer sp = (SplitContainer)sender;
            // SplitContainer does not expose resizeCalled, so it is read by reflection. Mono's
            // SplitContainer has no such field: GetField returns null, and the move is stored as
            // the user's (its Panel1 is fixed, so resizing the form does not move the splitter).
            object resizeCalled = sp.GetType().GetField("resizeCalled", System.Reflection.BindingFlags.Instance
              | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public
              | System.Reflection.BindingFlags.NonPublic)?.GetValue(sp);
            // If resizeCalled is false or missing, the splitter was moved directly, so its
            // position is stored. If it is true, the move came from a resize: a resize the user
            // did not drag puts the stored distance back, and a user drag keeps the new position.
            if (!Convert.ToBoolean(resizeCalled)) {
                m_nSplitPixel = e.SplitX;
            } else {
                if (!m_bResizeUser) {
                    sp.SplitterDistance = m_nSplitPixel;
                } else {
                    m_nSplitPixel = e.SplitX;
                }
            }
        }

        private void toolStripButton9_Click(object sender, EventArgs e) {
            // When FindDescription returns true, nothing is launched.
            if (Descrip.FindDescription("HH Parent", null)) {
                return;
            }
            // Both hh.exe and GMV2.chm must exist under State.strPath_Direct + "Help\\". The path
            // is joined with no separator of its own, so strPath_Direct must already end with one.
            if (!File.Exists(State.strPath_Direct + "Help\\hh.exe") ||
                !File.Exists(State.strPath_Direct + "Help\\GMV2.chm")) {
                return;
            }
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            myProcess.StartInfo.FileName = State.strPath_Direct + "Help\\hh.exe";
            // The .chm path is wrapped in quotes, so a folder name with spaces reaches hh.exe as a
            // single argument.
            myProcess.StartInfo.Arguments = "\"" + State.strPath_Direct + "Help\\GMV2.chm\"";
            myProcess.Start();
        }

        private void помощьToolStripMenuItem_Click(object sender, EventArgs e) {
            toolStripButton9_Click(null, null);
        }

        /// <summary>
        /// Вызывается при отключении конфигурирования.
        /// Удаляем пункты меню, Модуля автодозвона.
        /// </summary>
        private void DeleteItemsModulAutoCall() {
            // Eleven tree nodes are expected, twelve for KUSTAR_11. A tree with fewer nodes means
            // the two auto-dial nodes are already gone. The early return makes a second call do
            // nothing, so the reset and the node removal can't run twice.
            int nMinNodeCount = 11;
            if (m_eManualTypeDeviceGM == TypeDeviceGM.KUSTAR_11) {
                nMinNodeCount++;
            }
            if (treeView1.Nodes.Count < nMinNodeCount) {
                return;
            }

            dataGridView3.Visible = true;
            dataGridView12.Visible = false;
            dataGridView13.Visible = false;
            int ri, gi;
            // Resets every column of the auto-dial grid. Row 0 (the phone) becomes null, rows 1–3
            // get the last name in NameKanalDeviceAutamaticCall, and all later rows become false.
            // Column 0 of dataGridView13 is cleared for each row index that also exists there.
            for (ri = 0; ri < dataGridView12.RowCount; ri++) {
                for (gi = 0; gi < 8; gi++) {
                    if (ri == 0) {
                        dataGridView12.Rows[ri].Cells[gi].Value = null;
                    } else if (ri > 0 && ri < 4) {
                        dataGridView12.Rows[ri].Cells[gi].Value = DescriptionTypDevice.NameKanalDeviceAutamaticCall[DescriptionTypDevice.NameKanalDeviceAutamaticCall.Length - 1];
                    } else {
                        dataGridView12.Rows[ri].Cells[gi].Value = false;
                    }

                }
                if (dataGridView13.Rows.Count > ri) {
                    dataGridView13.Rows[ri].Cells[0].Value = string.Empty;
                }
            }

            // The two nodes removed are the last two in the tree, so the auto-dial nodes must stay
            // at the end of the node list.
            treeView1.Nodes.RemoveAt(treeView1.Nodes.Count - 1);
            treeView1.Nodes.RemoveAt(treeView1.Nodes.Count - 1);
            treeView1.SelectedNode = treeView1.TopNode;
            treeView1.Select();
        }

        /// <summary>
        /// Проверка введенного телефона и обработка нажатия ячейки.
        /// </summary>
        private void checkDataGried12() {
            try {
                // The phone is read from row 0 of the current column, so each of the 8 columns is
                // an independent auto-dial entry. Any other row of a column with no Telefon is
                // rejected and reset to its default.
                Telefon telefon = dataGridView12.Rows[0].Cells[m_ColumnIndex].Value as Telefon;
                if (telefon == null && m_RowIndex > 0) {
                    MessageBox.Show("Не задан номер телефона", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    EndEditDataGride();
                    // Rows 1–3 fall back to the last channel name and the check-box rows fall back
                    // to false. These are the same defaults DeleteItemsModulAutoCall writes.
                    if (m_RowIndex > 0 && m_RowIndex < 4) {
                        dataGridView12.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = DescriptionTypDevice.NameKanalDeviceAutamaticCall[DescriptionTypDevice.NameKanalDeviceAutamaticCall.Length - 1];
                    } else {
                        dataGridView12.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = false;
                    }
                    return;
                }

                if (m_RowIndex == 0) {
                    // On row 0 the phone number is rebuilt through the active TelefontEdit. If no
                    // such editor is open, or the cell holds no Telefon, nothing changes.
                    TelefontEdit edit = dataGridView12.EditingControl as TelefontEdit;
                    if (edit == null) {
                        return;
                    }
                    if (telefon == null) {
                        return;
                    }
                    edit.SetupControls(telefon);
                    edit.ResetHyphen();
                    telefon.Number = edit.GetUpdateText();
                } else if (m_RowIndex > 3) {
                    // nRowHide sets where the propagation loop at the end starts. It is 30 for an
                    // ordinary row, so the loop runs zero times. It is 0 for the two master rows
                    // (4 and 41 + offset), so the loop copies the master's new value to the 30
                    // rows under it.
                    int nRowHide = 30;
                    if (m_RowIndex == 4 || m_RowIndex == 41 + State.m_nOffsetCountSettingGSMV3) {
                        nRowHide = 0;
                    }

                    bool bOk = false, bFixationChet = false;
                    int nCountAll = 0, nCount = 0;
                    int rid, rii;
                    // Both master values are read before the clicked cell is flipped, so they hold
                    // the state before the click.
                    bFixationChet = (bool)dataGridView12.Rows[41 + State.m_nOffsetCountSettingGSMV3].Cells[m_ColumnIndex].Value;
                    bool cVisibleChet = (bool)dataGridView12.Rows[4].Cells[m_ColumnIndex].Value;
                    // The click is handled here by flipping the bool by hand. cValue keeps the new
                    // value, and the counting loops below already see it.
                    var cValue = dataGridView12.Rows[m_RowIndex].Cells[m_ColumnIndex].Value = !(bool)dataGridView12.Rows[m_RowIndex].Cells[m_ColumnIndex].Value;
                    // Rows 5–34 belong to master row 4, and rows 42 + offset to 71 + offset belong
                    // to master row 41 + offset. Only the group that holds the clicked row is
                    // scanned. bOk becomes true if any row in it is unchecked, nCountAll counts
                    // the visible rows, and nCount counts the checked rows.
                    if (m_RowIndex > 4 && m_RowIndex < 35) {
                        for (rid = 0; rid < 30; rid++) {
                            if (!bOk) {
                                if (!(bool)dataGridView12.Rows[4 + rid + 1].Cells[m_ColumnIndex].Value) {
                                    bOk = true;
                                }
                            }
                            if (dataGridView12.Rows[4 + rid + 1].Cells[m_ColumnIndex].Visible) {
                                nCountAll++;
                            }
                            if ((bool)dataGridView12.Rows[4 + rid + 1].Cells[m_ColumnIndex].Value) {
                                nCount++;
                            }
                        }
                    }

                    if (m_RowIndex > 41 + State.m_nOffsetCountSettingGSMV3) {
                        for (rii = 0; rii < 30; rii++) {
                            if (!bOk) {
                                if (!(bool)dataGridView12.Rows[41 + rii + 1 + 
                                    State.m_nOffsetCountSettingGSMV3].Cells[m_ColumnIndex].Value) {
                                    bOk = true;
                                }
                            }
                            if (dataGridView12.Rows[41 + rii + 1 +
                                State.m_nOffsetCountSettingGSMV3].Cells[m_ColumnIndex].Visible) {
                                nCountAll++;
                            }
                            if ((bool)dataGridView12.Rows[41 + rii + 1 + 
                                State.m_nOffsetCountSettingGSMV3].Cells[m_ColumnIndex].Value) {
                                nCount++;
                            }
                        }
                    }

                    // If any row in the group is unchecked, the group's master is cleared.
                    if (bOk) {
                        if ((bFixationChet) && (m_RowIndex >
                            40 + State.m_nOffsetCountSettingGSMV3)) {
                            dataGridView12.Rows[41 + State.m_nOffsetCountSettingGSMV3].Cells[m_ColumnIndex].Value = false;
                        }
                    }
                    if (bOk) {
                        if ((cVisibleChet) && (m_RowIndex > 3) &&
                            (m_RowIndex < 35)) {
                            dataGridView12.Rows[4].Cells[m_ColumnIndex].Value = false;
                        }
                    }

                    // If the checked count equals the visible count, the master is set. Example:
                    // 10 visible rows, all now checked, gives nCount = nCountAll = 10, so the
                    // master is ticked. A click on a master row scans no group, gives 0 = 0, and
                    // leaves the master as the flip set it.
                    if (nCountAll == nCount) {
                        if ((!bFixationChet) && (m_RowIndex >
                            40 + State.m_nOffsetCountSettingGSMV3)) {
                            dataGridView12.Rows[41 + State.m_nOffsetCountSettingGSMV3].Cells[m_ColumnIndex].Value = true;
                        }
                        if (m_RowIndex > 3 &&
                            (m_RowIndex < 35) &&
                            (!cVisibleChet)) {
                            dataGridView12.Rows[4].Cells[m_ColumnIndex].Value = true;
                        }
                    }

                    // Propagation: a master row that becomes true sets each visible row below it
                    // to true and each hidden row to false. A master that becomes false clears all
                    // 30 rows.
                    for (rii = nRowHide; rii < 30; rii++) {
                        if ((bool)cValue && dataGridView12.Rows[m_RowIndex + rii + 1].Cells[m_ColumnIndex].Visible) {
                            dataGridView12.Rows[m_RowIndex + rii + 1].Cells[m_ColumnIndex].Value = true;
                        } else {
                            dataGridView12.Rows[m_RowIndex + rii + 1].Cells[m_ColumnIndex].Value = false;
                        }
                    }

                    this.EndEditDataGride();
                }
            } catch (Exception ex) {
                // Any exception in this handling, such as a bad cast from a non-bool cell, is
                // written to the error file and not rethrown, so the grid stays usable.
                CError.WriteErrorFile(ex, true);
            }
        }

        private void dataGridView12_KeyPress(object sender, KeyPressEventArgs e) {
            // Rows 0–2 and a missing cell (-1) are skipped. Row 0 is checked only through a mouse
            // click.
            if (m_RowIndex == -1 || m_ColumnIndex == -1 ||
                m_RowIndex < 3) {
                return;
            }
            checkDataGried12();
        }

        private void dataGridView12_CellMouseClick(object sender,
            DataGridViewCellMouseEventArgs e) {
            // The cursor is stored before the -1 check, so a click on a header also leaves -1 in
            // the shared fields, and the later KeyPress handlers then ignore the key.
            m_RowIndex = e.RowIndex;
            m_ColumnIndex = e.ColumnIndex;
            if (e.RowIndex == -1 || e.ColumnIndex == -1) {
                return;
            }
            checkDataGried12();
        }

        private void dataGridView12_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e) {
            // Keyboard navigation moves the shared cursor too, not only mouse clicks.
            m_ColumnIndex = e.Cell.ColumnIndex;
            m_RowIndex = e.Cell.RowIndex;
        }

        private void dataGridView12_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e) {
            m_RowIndex = e.RowIndex;
            m_ColumnIndex = e.ColumnIndex;
        }

        private void dataGridView13_EditingControlShowing(object sender,
            DataGridViewEditingControlShowingEventArgs e) {
            if (!(e.Control is TextBox)) {
                return;
            }
            TextBox tb = (TextBox)e.Control;
            // The grid reuses one editing TextBox for many edits. The handler is removed before it
            // is added, so it is attached once and never stacks up.
            tb.KeyPress -= tbRModulGsm_KeyPress;
            tb.KeyPress += tbRModulGsm_KeyPress;
            // The 0–30 clamp on row 2 is attached only for KUSTAR_11, which matches the device
            // check inside tbupGSMExt_KeyUp.
            if (m_eManualTypeDeviceGM == TypeDeviceGM.KUSTAR_11) {
                tb.KeyUp -= tbupGSMExt_KeyUp;
                tb.KeyUp += tbupGSMExt_KeyUp;
            }
        }

        private void tbupGSMExt_KeyUp(object sender, KeyEventArgs e) {
            if (m_RowIndex == -1 || m_RowIndex != 2
                || m_eManualTypeDeviceGM != TypeDeviceGM.KUSTAR_11) {
                return;
            }
            TextBox textBox = (TextBox)sender;
            // Row 2 is clamped after every key: empty text becomes "0", and any value above 30
            // becomes "30". Example: typing "45" leaves "30". tbRModulGsm_KeyPress lets only
            // digits into this row, so Convert.ToInt32 gets numeric text from typing.
            if (string.IsNullOrEmpty(textBox.Text)) {
                textBox.Text = "0";
            } else if (Convert.ToInt32(textBox.Text) > 30) {
                textBox.Text = "30";
            }
        }

        private void tbRModulGsm_KeyPress(object sender, KeyPressEventArgs e) {
            // Row 1 always takes digits only, and row 2 takes digits only for KUSTAR_11. Backspace
            // still passes so the user can delete. Setting Handled stops the TextBox from
            // receiving the character.
            if (!char.IsDigit(e.KeyChar) && m_RowIndex == 1) {
                if (e.KeyChar != (Char)Keys.Back) {
                    e.Handled = true;
                }
            } else if (!char.IsDigit(e.KeyChar) && m_RowIndex == 2
                && m_eManualTypeDeviceGM == TypeDeviceGM.KUSTAR_11) {
                if (e.KeyChar != (Char)Keys.Back) {
                    e.Handled = true;
                }
            }
        }

        private void dataGridView13_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            m_RowIndex = e.RowIndex;
            m_ColumnIndex = e.ColumnIndex;
        }

        private void dataGridView13_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e) {
            m_RowIndex = e.RowIndex;
            m_ColumnIndex = e.ColumnIndex;
        }

        private void dataGridView13_CellStateChanged(object sender,
            DataGridViewCellStateChangedEventArgs e) {
            m_ColumnIndex = e.Cell.ColumnIndex;
            m_RowIndex = e.Cell.RowIndex;
        }

        private void dataGridView13_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e) {
            m_RowIndex = e.RowIndex;
            m_ColumnIndex = e.ColumnIndex;
        }

        /// <summary>
        /// For each of the first 8 columns, GSM control is allowed when any of rows 42–71,
        /// shifted by m_nOffsetCountSettingGSMV3, is checked.
        /// </summary>
        private void CheckAllowGSM() {
            for (int i = 0; i < 8; i++) {
                bool bAllow = false;
                for (int ri = 0; ri < 30; ri++) {
                    // The row index skips master row 41 + offset itself and starts at the first
                    // row below it. With offset 0 it covers rows 42–71, and it stops at the first
                    // checked row.
                    if ((bool)dataGridView12.Rows[41 + State.m_nOffsetCountSettingGSMV3 + ri + 1].Cells[i].Value) {
                        bAllow = true;
                        break;
                    }
                }
                State.bAllowManagementThroughGSM[i] = bAllow;
            }
        }

        private void toolStripButton16_Click(object sender, EventArgs e) {
            // Pending cell edits are committed first, so the grid values read below are up to
            // date.
            EndEditDataGride();
            State.ResetDefaultState(this.m_eManualTypeDeviceGM);
            // Fills m_aAdressDeviceRelay, which the relay-address bytes in the loop read.
            GetAdressRelayOrKey(m_aAdressDeviceRelay, false);
            string strSum;
            byte[] uiArrayWantSend = new byte[24];
            uiArrayWantSend[0] = 170;
            uiArrayWantSend[1] = 0;
            uiArrayWantSend[2] = 50;
            // Byte 3 is taken from Data.IncCounter applied to Port.ArrayOk[3].
            uiArrayWantSend[3] = (byte)(Data.IncCounter(Port.ArrayOk[3]));
            uiArrayWantSend[4] = 18;
            uiArrayWantSend[5] = 140;
            uiArrayWantSend[6] = (byte)State.nNumberSh;
            uiArrayWantSend[8] = 0;
            uiArrayWantSend[9] = 0;
            uiArrayWantSend[15] = 0;
            uiArrayWantSend[16] = 0;
            uiArrayWantSend[17] = 0;
            uiArrayWantSend[19] = 0;
            // One record is built for each key, using nNumberSh as a running key number from 42 to
            // 41 + ListData[4]. After the loop nNumberSh equals 42 + ListData[4]. If ListData[4]
            // is 0, the loop does not run at all.
            State.nNumberSh = 42;
            while (State.nNumberSh >= 42 &&
                State.nNumberSh < 42 + ListData[4]) {
                uiArrayWantSend[7] = (byte)Data.GetCodeTypeKey(
                    State.nNumberSh - 42);
                // Bytes 8, 9 and 17 are cleared on every pass, so values from the previous key
                // don't carry into the next record.
                uiArrayWantSend[8] = 0;
                uiArrayWantSend[9] = 0;
                uiArrayWantSend[17] = 0;
                // Byte 10 is 32 when the key's flag cell in row CData.RowFlagKey is checked, and 0
                // otherwise.
                uiArrayWantSend[10] = (byte)((bool)ListDataGrid[5].Rows[CData.RowFlagKey].Cells[State.nNumberSh - 42].Value ? 32 : 0);
                int count = 0;
                // Each of the four CheckGroup calls returns a binary string that
                // Convert.ToInt32(…, 2) turns into a number. Example: "00000101" gives 5. The byte
                // cast keeps the low 8 bits. count is passed by ref, so it carries through all
                // four calls.
                strSum = Data.CheckGroup(ListDataGrid[5],
                    1, ref count, 42,
                    State.usOffsetForShKeyGM, 0);
                uiArrayWantSend[11] = (byte)Convert.ToInt32(strSum, 2);
                strSum = Data.CheckGroup(ListDataGrid[5],
                    2, ref count, 42,
                    State.usOffsetForShKeyGM, 0);
                uiArrayWantSend[12] = (byte)Convert.ToInt32(strSum, 2);
                strSum = Data.CheckGroup(ListDataGrid[5],
                    3, ref count, 42,
                    State.usOffsetForShKeyGM, 0);
                uiArrayWantSend[13] = (byte)Convert.ToInt32(strSum, 2);
                strSum = Data.CheckGroup(ListDataGrid[5],
                    4, ref count, 42,
                    State.usOffsetForShKeyGM, 0);
                uiArrayWantSend[14] = (byte)Convert.ToInt32(strSum, 2);
                // Relay addresses are stored in pairs: key k uses m_aAdressDeviceRelay[2k] and [2k
                // + 1], so the array needs 2 × ListData[4] entries. Byte 17 is the key's record
                // number only when both addresses are non-zero, and 0 otherwise.
                uiArrayWantSend[15] =
                    (byte)m_aAdressDeviceRelay[(State.nNumberSh - 42) * 2];
                uiArrayWantSend[16] =
                    (byte)m_aAdressDeviceRelay[(State.nNumberSh - 42) * 2 + 1];
                if (uiArrayWantSend[15] != 0 &&
                    uiArrayWantSend[16] != 0) {
                    uiArrayWantSend[17] = (byte)State.nNumberSh;
                }
                State.nNumberSh++;
            }
        }

        /// <summary>
        /// Обновление кол-ва реле.
        /// </summary>
        /// <param name="Type">Тип устройтва ввода 1-линии.</param>
        /// <param name="strText">Тип реле.</param>
        /// <param name="bAddDevice">Первый запуск.</param>
        private void UpdateCountRelay(TypeDeviceInputLineGMV2 Type = TypeDeviceInputLineGMV2.NOT_DEFINED, 
            string strText = null, bool bAddDevice = false, 
            TypeDeviceInputLineGMV2 OldType = TypeDeviceInputLineGMV2.NOT_DEFINED, int RowIndex = -1) {
            // With no relay-module text and no add-device request there is nothing to count, so
            // the method returns. If RowIndex is left at -1, the shared m_RowIndex is used
            // instead.
            if (string.IsNullOrEmpty(strText) && !bAddDevice) {
                return;
            }
            if (RowIndex == -1) {
                RowIndex = m_RowIndex;
            }

            if (string.IsNullOrEmpty(strText)) {
                // Adding a device whose line type equals the stored type changes nothing.
                if (bAddDevice && Data.GetTypeDeviceInputLine(RowIndex) == Type) {
                    return;
                }
            }

            int count = 0;
            // Add-device mode changes only ListData[3]. It subtracts the relay count of the new
            // Type when the stored type differs, then adds the relay count of the type stored now
            // for RowIndex. Relay counts per type: LINE_10 3, LINE_8 7, LINE_12 11, LINE_20 19,
            // LINE_6 8. Example: Type LINE_12 with stored LINE_8 gives -11 + 7, a net change of
            // -4.
            if (bAddDevice) {
                if (Type == TypeDeviceInputLineGMV2.LINE_8) {
                    if (Data.GetTypeDeviceInputLine(RowIndex) != TypeDeviceInputLineGMV2.LINE_8) {
                        count = 7;
                    }
                } else if (Type == TypeDeviceInputLineGMV2.LINE_12) {
                    if (Data.GetTypeDeviceInputLine(RowIndex) != TypeDeviceInputLineGMV2.LINE_12) {
                        count = 11;
                    }
                } else if (Type == TypeDeviceInputLineGMV2.LINE_20) {
                    if (Data.GetTypeDeviceInputLine(RowIndex) != TypeDeviceInputLineGMV2.LINE_20) {
                        count = 19;
                    }
                }

                if (count > 0) {
                    // When the type changes to LINE_8, LINE_12 or LINE_20, a relay-module name
                    // from entries 0–2 in the device's row (RowIndex - 1) of dataGridView3 is
                    // replaced by entry 3. Value.ToString() needs that cell to be non-null.
                    if (dataGridView3.Rows[RowIndex - 1].Cells[0].Value.ToString() == DescriptionTypDevice.NameRelayModule[0] ||
                        dataGridView3.Rows[RowIndex - 1].Cells[0].Value.ToString() == DescriptionTypDevice.NameRelayModule[1] ||
                        dataGridView3.Rows[RowIndex - 1].Cells[0].Value.ToString() == DescriptionTypDevice.NameRelayModule[2]) {
                        dataGridView3.Rows[RowIndex - 1].Cells[0].Value = DescriptionTypDevice.NameRelayModule[3];
                    }
                }

                if (Type == TypeDeviceInputLineGMV2.LINE_10) {
                    if (Data.GetTypeDeviceInputLine(RowIndex) != TypeDeviceInputLineGMV2.LINE_10) {
                        count = 3;
                    }
                } else if (Type == TypeDeviceInputLineGMV2.LINE_6) {
                    if (Data.GetTypeDeviceInputLine(RowIndex) != TypeDeviceInputLineGMV2.LINE_6)
                    {
                        count = 8;
                    }
                }
                ListData[3] = ListData[3] - count;

                count = 0;
                if (Data.GetTypeDeviceInputLine(RowIndex) == TypeDeviceInputLineGMV2.LINE_10) {
                    count = 3;
                } else if (Data.GetTypeDeviceInputLine(RowIndex) == TypeDeviceInputLineGMV2.LINE_8) {
                    count = 7;
                } else if (Data.GetTypeDeviceInputLine(RowIndex) == TypeDeviceInputLineGMV2.LINE_12) {
                    count = 11;
                } else if (Data.GetTypeDeviceInputLine(RowIndex) == TypeDeviceInputLineGMV2.LINE_20) {
                    count = 19;
                } else if (Data.GetTypeDeviceInputLine(RowIndex) == TypeDeviceInputLineGMV2.LINE_6) {
                    count = 8;
                }
                ListData[3] = ListData[3] + count;
            } else {
                // Module mode changes only ListData[2], by a difference. Entries 0, 1 and 2 of
                // NameRelayModule give 4, 8 and 16, and OldType LINE_8, LINE_12 and LINE_20 take
                // away 4, 8 and 16. Entry 3 gives 0 minus the old amount. Example: entry 2 with
                // OldType LINE_8 gives 16 - 4 = 12, and entry 0 with OldType LINE_20 gives 4 - 16
                // = -12.
                if (strText == DescriptionTypDevice.NameRelayModule[0]) {
                    count = 4;
                    if (OldType == TypeDeviceInputLineGMV2.LINE_8) {
                        count = 0;
                    }else if (OldType == TypeDeviceInputLineGMV2.LINE_12) {
                        count -= 8;
                    } else if (OldType == TypeDeviceInputLineGMV2.LINE_20) {
                        count -= 16;
                    }
                } else if (strText == DescriptionTypDevice.NameRelayModule[1]) {
                    count = 8;
                    if (OldType == TypeDeviceInputLineGMV2.LINE_12) {
                        count = 0;
                    } else if (OldType == TypeDeviceInputLineGMV2.LINE_8) {
                        count -= 4;
                    }else if (OldType == TypeDeviceInputLineGMV2.LINE_20) {
                        count -= 16;
                    }
                } else if (strText == DescriptionTypDevice.NameRelayModule[2]) {
                    count = 16;
                    if (OldType == TypeDeviceInputLineGMV2.LINE_20) {
                        count = 0;
                    } else if (OldType == TypeDeviceInputLineGMV2.LINE_8) {
                        count -= 4;
                    }else if (OldType == TypeDeviceInputLineGMV2.LINE_12) {
                        count -= 8;
                    }
                } else if (strText == DescriptionTypDevice.NameRelayModule[3]) {
                    if (OldType == TypeDeviceInputLineGMV2.LINE_8) {
                        count = -4;
                    } else if (OldType == TypeDeviceInputLineGMV2.LINE_12) {
                        count = -8;
                    } else if (OldType == TypeDeviceInputLineGMV2.LINE_20) {
                        count = -16;
                    }
                }
                ListData[2] = ListData[2] + count;
                // The cell is in the current column m_ColumnIndex, not a fixed column. Its name is
                // chosen from the computed difference: 16, 8 and 4 map to entries 2, 1 and 0, and
                // any other value maps to entry 3. With OldType NOT_DEFINED the difference equals
                // the module size, so the cell gets the selected name.
                DataGridViewCell view = dataGridView3.Rows[RowIndex - 1].Cells[m_ColumnIndex];
                switch (count) {
                    case 16:
                        view.Value = DescriptionTypDevice.NameRelayModule[2];
                        break;
                    case 8:
                        view.Value = DescriptionTypDevice.NameRelayModule[1];
                        break;
                    case 4:
                        view.Value = DescriptionTypDevice.NameRelayModule[0];
                        break;
                    default:
                        view.Value = DescriptionTypDevice.NameRelayModule[3];
                        break;
                }
            }
            // Every path that gets past the early returns sets the total (ListData[1]) to the
            // module relays (ListData[2]) plus the input-line relays (ListData[3]).
            // UpdateStatusRelay uses this total to decide how many relay columns to show.
            ListData[1] = ListData[2] + ListData[3];
        }


        private void UpdateStatusKey() {
            // The rows and columns are shown or hidden before any values are written, because the
            // cell Visible checks below depend on them. The first ListData[4] of the 36 key
            // columns and the first ListData[0] of the 30 SH rows are shown.
            for (int i = 0; i < 36; i++) {
                if (i < ListData[4]) {
                    dataGridView7.Columns[i].Visible = true;
                } else {
                    dataGridView7.Columns[i].Visible = false;
                }
            }

            for (int ri = 0; ri < 30; ri++) {
                if (ri < ListData[0]) {
                    dataGridView7.Rows[State.usOffsetForShKeyGM + ri].Visible = true;
                } else {
                    dataGridView7.Rows[State.usOffsetForShKeyGM + ri].Visible = false;
                }
            }

            int nCountAllKeyForDevice = 0, nOffsetKeyBack = 0;
            // Device 0 takes its line type from Data slot 32, and devices 1–31 use their own
            // index. LINE_10, LINE_8, LINE_12 and LINE_20 add 4 keys each, and LINE_KEY_8 adds 8.
            // Each device labels its range of the running column number, up to column 35.
            for (int i = 0; i < 32; i++) {
                TypeDeviceInputLineGMV2 eTypeDeviceInputLine;
                if (i == 0) {
                    eTypeDeviceInputLine = Data.GetTypeDeviceInputLine(32);
                } else {
                    eTypeDeviceInputLine = Data.GetTypeDeviceInputLine(i);
                }
                if (eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_10 ||
                    eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_8 ||
                    eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_12 ||
                    eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_20) {
                    nCountAllKeyForDevice += 4;
                } else if (eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_KEY_8) {
                    nCountAllKeyForDevice += 8;
                }

                for (int ji = nOffsetKeyBack; ji < nCountAllKeyForDevice; ji++) {
                    if (ji < 36) {
                        if (i == 0) {
                            // Example: device 0 is LINE_8, so columns 0–3 read "Ключ 1"–"Ключ 4".
                            // Device 1 is LINE_KEY_8, so columns 4–11 read "Блок 2\nКлюч 5" to
                            // "Блок 2\nКлюч 12". Key numbers run across all devices and don't
                            // restart for each device.
                            dataGridView7.Columns[ji].HeaderCell.Value = "Ключ " + (ji + 1).ToString();
                        } else {
                            dataGridView7.Columns[ji].HeaderCell.Value = "Блок " + (i + 1).ToString() +
                                "\nКлюч " + (ji + 1).ToString();
                        }
                    } else {
                        break;
                    }
                }
                nOffsetKeyBack = nCountAllKeyForDevice;
            }

            CInfoAboutKey InfoAboutKey;
            int nOffsetKey = 0;
            nCountAllKeyForDevice = 0;
            // Second pass: each device's key parameters are written into its run of columns, with
            // j as the key's index inside the device and mj as its global column. Columns past 35
            // are dropped.
            for (int i = 0; i < 32; i++) {
                InfoAboutKey = Data.GetTypeKeyForDevice(i);
                nCountAllKeyForDevice += InfoAboutKey.Count();

                for (int j = 0, mj = nOffsetKey; mj < nCountAllKeyForDevice; mj++, j++) {
                    ParameterKey param = InfoAboutKey.Get(j);
                    if (mj < 36) {
                        Data.SetTypeKey(mj, param.Key);
                        dataGridView7.Rows[13].Cells[mj].Value = param.bUpLevel;
                        for (int ri = 0; ri < 30; ri++) {
                            // An SH cell that is hidden is forced to false, so a check left from
                            // earlier can't stay in rows that are not in use.
                            if (dataGridView7.Rows[State.usOffsetForShKeyGM + ri].Cells[mj].Visible) {
                                dataGridView7.Rows[State.usOffsetForShKeyGM + ri].Cells[mj].Value = Convert.ToBoolean(param.CheckZone[ri]);
                            } else {
                                dataGridView7.Rows[State.usOffsetForShKeyGM + ri].Cells[mj].Value = false;
                            }
                        }
                    } else {
                        break;
                    }
                }
                nOffsetKey = nCountAllKeyForDevice;
            }
            // Data.UpdateStateKey runs after the grid is filled, and then row 0 of all 36 columns
            // is refreshed with the key-type abbreviations, which by then are set through
            // SetTypeKey.
            Data.UpdateStateKey(dataGridView7, this.m_eManualTypeDeviceGM);
            for (int i = 0; i < 36; i++) {
                dataGridView7.Rows[0].Cells[i].Value =
                    Data.GetTypeKeyTextReduction(i);
            }
        }

        private void UpdateStatusRelay() {
            // Works like UpdateStatusKey but for relays: 35 columns, with the visible count taken
            // from the total in ListData[1], and the SH rows starting at usOffsetForShReleayGM.
            for (int i = 0; i < 35; i++) {
                if (i < ListData[1]) {
                    dataGridView6.Columns[i].Visible = true;
                } else {
                    dataGridView6.Columns[i].Visible = false;
                }
            }

            for (int ri = 0; ri < 30; ri++) {
                if (ri < ListData[0]) {
                    dataGridView6.Rows[State.usOffsetForShReleayGM + ri].Visible = true;
                } else {
                    dataGridView6.Rows[State.usOffsetForShReleayGM + ri].Visible = false;
                }
            }

            int nCountAllRelayForDevice = 0, nOffsetRelayBack = 0;
            for (int i = 0; i < 32; i++) {
                TypeDeviceInputLineGMV2 eTypeDeviceInputLine;
                if (i == 0) {
                    eTypeDeviceInputLine = Data.GetTypeDeviceInputLine(32);
                } else {
                    eTypeDeviceInputLine = Data.GetTypeDeviceInputLine(i);
                }

                // Relays per device, counted the same way as in UpdateCountRelay: LINE_10 3,
                // LINE_8 7, LINE_12 11, LINE_20 19, LINE_6 8. Device 0 again reads slot 32.
                // Example: device 0 is LINE_10 and device 1 is LINE_6, so columns 0–2 read "Реле
                // 1"–"Реле 3" and columns 3–10 read "Блок 2\nРеле 4" to "Блок 2\nРеле 11".
                if (eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_10) {
                    nCountAllRelayForDevice += 3;
                } else if (eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_8) {
                    nCountAllRelayForDevice += 7;
                } else if (eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_12) {
                    nCountAllRelayForDevice += 11;
                } else if (eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_20) {
                    nCountAllRelayForDevice += 19;
                } else if (eTypeDeviceInputLine == TypeDeviceInputLineGMV2.LINE_6) {
                    nCountAllRelayForDevice += 8;
                }

                for (int shj = nOffsetRelayBack; shj < nCountAllRelayForDevice; shj++) {
                    if (shj < 35) {
                        if (i == 0) {
                            dataGridView6.Columns[shj].HeaderCell.Value = "Реле " + (shj + 1).ToString();
                        } else {
                            dataGridView6.Columns[shj].HeaderCell.Value = "Блок " + (i + 1).ToString() +
                                "\nРеле " + (shj + 1).ToString();
                        }
                    } else {
                        break;
                    }
                }
                nOffsetRelayBack = nCountAllRelayForDevice;
            }

            CInfoAboutRelay InfoRele;
            int nOffsetRele = 0;
            nCountAllRelayForDevice = 0;
            for (int i = 0; i < 32; i++) {
                InfoRele = Data.GetTypeRelayForDevice(i);
                nCountAllRelayForDevice += InfoRele.Count();

                for (int j = 0, shj = nOffsetRele; shj < nCountAllRelayForDevice; shj++, j++) {
                    ParameterRelay param = InfoRele.Get(j);
                    if (shj < 35) {
                        Data.SetTypeRelay(shj, param.Relay);
                        // For each relay, the level goes to row CData.RowLevelRelay, the delay to
                        // row 9 and the value to row 10. The SH rows get the CheckZone flags, and
                        // hidden cells are forced to false as for keys.
                        dataGridView6.Rows[CData.RowLevelRelay].Cells[shj].Value = param.bUpLevel;
                        dataGridView6.Rows[9].Cells[shj].Value = param.uDelay;
                        dataGridView6.Rows[10].Cells[shj].Value = param.uValue;
                        for (int ri = 0; ri < 30; ri++) {
                            if (dataGridView6.Rows[State.usOffsetForShReleayGM + ri].Cells[shj].Visible) {
                                dataGridView6.Rows[State.usOffsetForShReleayGM + ri].Cells[shj].Value = Convert.ToBoolean(param.CheckZone[ri]);
                            } else {
                                dataGridView6.Rows[State.usOffsetForShReleayGM + ri].Cells[shj].Value = false;
                            }
                        }
                    } else {
                        break;
                    }
                }
                nOffsetRele = nCountAllRelayForDevice;
            }
            Data.UpdateStateRelay(dataGridView6, this.m_eManualTypeDeviceGM);
            for (int i = 0; i < 35; i++) {
                dataGridView6.Rows[0].Cells[i].Value =
                    Data.GetTypeRelayTextReduction(i);
            }
        }
        private void toolStripSplitButton1_ButtonClick(object sender, EventArgs e) {
            // The split button's main part runs the same action as the Excel export menu item.
            экспортExcelToolStripMenuItem_Click(null, null);
        }
    }
}
