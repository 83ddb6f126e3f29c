using System;
using System.Drawing;
using System.Windows.Forms;
using Base;

namespace BaseWinForm
{
    /// <summary>Progress of a panel operation: a text, a bar and a button that closes it when done.</summary>
    public class DialogMessage : Form
    {
        public Label label1 = new Label { Location = new Point(12, 12), Size = new Size(360, 40) };
        public ProgressBar progressBar1 = new ProgressBar { Location = new Point(12, 60), Size = new Size(360, 23) };
        public Button button1 = new Button { Location = new Point(150, 95), Size = new Size(90, 27), Text = "Закрыть" };

        public DialogMessage()
        {
            Text = "Программатор ГМ2";
            ClientSize = new Size(384, 134);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            Controls.AddRange(new Control[] { label1, progressBar1, button1 });
            button1.Click += (s, e) => Close();
        }
    }

    /// <summary>Progress of the log read; its button cancels the read, and closes the dialog once it has ended.</summary>
    public class DialogLog : DialogMessage
    {
        public bool m_bCansel;

        public DialogLog()
        {
            Text = "Чтение журнала";
            button1.Text = "Отмена";
            button1.Click += (s, e) => m_bCansel = true;
        }
    }

    /// <summary>The system information of the panel: captions in label1 to label6, values in label7 to label12.</summary>
    public class DialogInfo : Form
    {
        public Label label1, label2, label3, label4, label5, label6, label7, label8, label9, label10, label11, label12;

        public DialogInfo()
        {
            Text = "Информация о системе";
            ClientSize = new Size(420, 220);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            string[] captions = { "Прибор:", "Количество ШС:", "Ревизия ПО:", "Версия ПО:", "Ревизия аппаратной части:", "Версия аппаратной части:" };
            Label[] labels = new Label[12];
            for (int i = 0; i < 12; i++)
            {
                labels[i] = new Label { Location = new Point(i < 6 ? 12 : 240, 12 + 28 * (i % 6)), Size = new Size(i < 6 ? 220 : 170, 24), Text = i < 6 ? captions[i] : "" };
            }
            Controls.AddRange(labels);
            label1 = labels[0]; label2 = labels[1]; label3 = labels[2]; label4 = labels[3]; label5 = labels[4]; label6 = labels[5];
            label7 = labels[6]; label8 = labels[7]; label9 = labels[8]; label10 = labels[9]; label11 = labels[10]; label12 = labels[11];
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(165, 185) };
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }

    /// <summary>Information about the panel's lines; while it is open its grid takes the 164 answers.</summary>
    public class DialogInfAboutDevice : Form
    {
        public DataGridView dataGridView1 = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };

        public DialogInfAboutDevice()
        {
            ClientSize = new Size(553, 300);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(dataGridView1);
            Hwnd.m_GridInfAboutDevice = dataGridView1;
            FormClosed += (s, e) => Hwnd.m_GridInfAboutDevice = null;
        }
    }

    /// <summary>A question with OK and Cancel; its text is in label1.</summary>
    public class CDialogEinlesenKonfig : Form
    {
        public Label label1 = new Label { Location = new Point(12, 15), Size = new Size(320, 40), TextAlign = ContentAlignment.MiddleCenter };

        public CDialogEinlesenKonfig()
        {
            Text = "Программатор ГМ2";
            ClientSize = new Size(344, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(80, 70) };
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(190, 70) };
            Controls.AddRange(new Control[] { label1, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }

    /// <summary>The notice shown once after the program was updated.</summary>
    public class CDialogInformationUpdate : Form
    {
        public Label label1 = new Label { Location = new Point(12, 15), Size = new Size(320, 40), Text = "Программа обновлена." };

        public CDialogInformationUpdate()
        {
            Text = "Обновление программы";
            ClientSize = new Size(344, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(135, 70) };
            Controls.AddRange(new Control[] { label1, ok });
            AcceptButton = ok;
        }
    }
}
