using System;
using System.Drawing;
using System.Windows.Forms;
using Base;

namespace BaseWinForm
{
    /// <summary>
    /// Updates of the main window's controls that the form, the receive state machine and the
    /// background threads share; every method is safe from any thread.
    /// </summary>
    public class CControlForm
    {
        public readonly object lockerInterfice = new object();
        public bool m_StopProramm;

        /// <summary>Colours the port list by the state of the link.</summary>
        public void LightListComPort(Form form, ToolStripComboBox combo, LightComPort light)
        {
            Color color = light == LightComPort.GREN_LIGHT ? Color.LightGreen : light == LightComPort.RED_LIGHT ? Color.Salmon
                : light == LightComPort.GREY_LIGHT || light == LightComPort.Connect ? Color.LightGray : SystemColors.Window;
            CData.RunOnUi(form, () => combo.BackColor = color);
        }

        /// <summary>Shows the device text in the first label of the status strip.</summary>
        public void SetTextToolStripStatus(StatusStrip strip, string text, TypeDeviceGM type)
        {
            CData.RunOnUi(strip, () => strip.Items["toolStripStatusLabel1"].Text = text);
        }

        /// <summary>
        /// The toolbar during an operation: when it starts (or the link falls silent) every button of
        /// a panel operation is disabled; when it ends (None, Generalplus, Log, WinRead, WinConnect)
        /// they come back.
        /// </summary>
        public void SetActionControlButton(ToolStrip strip, TypWindows window, bool bEnable, object more = null, TypeActionForControl action = TypeActionForControl.Empty, object more2 = null, object more3 = null, object more4 = null)
        {
            bool start = window == TypWindows.Form1 || window == TypWindows.Form2 || window == TypWindows.ToolStrip || window == TypWindows.STATUSSTRIP;
            CData.RunOnUi(strip, () =>
            {
                foreach (ToolStripItem item in strip.Items)
                {
                    if (item.Name == "toolStripButton1" || item.Name == "toolStripButton9" || item.Name == "toolStripComboBox1" || item is ToolStripSeparator)
                    {
                        continue;
                    }
                    item.Enabled = !start;
                }
            });
        }

        /// <summary>One step of a progress dialog.</summary>
        public void DialogForm(Form dialog, StatusDialog status, string text, Button button = null, ProgressBar bar = null, Label label = null)
        {
            CData.RunOnUi(dialog, () =>
            {
                switch (status)
                {
                    case StatusDialog.Start_Show:
                        button.Enabled = false;
                        break;
                    case StatusDialog.Max_Min:
                        bar.Style = ProgressBarStyle.Marquee;
                        break;
                    case StatusDialog.Text:
                        label.Text = text;
                        break;
                    case StatusDialog.Correct:
                    case StatusDialog.Finish_Show:
                        button.Enabled = true;
                        button.Text = "OK";
                        break;
                    case StatusDialog.OK:
                    case StatusDialog.Finish_Close:
                        dialog.DialogResult = DialogResult.OK;
                        dialog.Close();
                        break;
                }
            });
        }

        /// <summary>Adds the nodes of the auto-call block (GSM phones, SMS texts) unless they are there.</summary>
        public void AddItemsModulAutoCall(TreeView tree, int nImageIndex)
        {
            CData.RunOnUi(tree, () =>
            {
                foreach (TreeNode node in tree.Nodes)
                {
                    if (Equals(node.Tag, TypeForums.Telefon_GM))
                    {
                        return;
                    }
                }
                tree.Nodes.Add(new TreeNode("Телефоны GSM", nImageIndex, nImageIndex) { Tag = TypeForums.Telefon_GM });
                tree.Nodes.Add(new TreeNode("Тексты SMS", nImageIndex, nImageIndex) { Tag = TypeForums.Sms_GM });
            });
        }
    }
}
