// TelefontEdit: the TextBox that edits a TelefonCell (digits, '+', '-' only; hyphens regrouped on demand).
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace TelefonEditControl
{
    public class TelefontEdit : TextBox, IDataGridViewEditingControl
    {
        // Sizes of the digit groups from the left: 8-900-123-45-67. Extra digits go on in pairs.
        private static readonly int[] s_Groups = { 1, 3, 3, 2, 2 };

        private DataGridView m_Grid;
        private int m_RowIndex;
        private bool m_ValueChanged;
        private Telefon m_Telefon;

        /// <summary>Set by the cell while it loads the editor, so the load is not taken as a change.</summary>
        internal bool IgnoreChanges;

        public TelefontEdit()
        {
            BorderStyle = BorderStyle.None;
        }

        /// <summary>The Telefon the editor was last bound to (may be null).</summary>
        public Telefon Telefon { get { return m_Telefon; } }

        /// <summary>Binds the editor to a Telefon; an empty editor shows its number.</summary>
        public void SetupControls(Telefon telefon)
        {
            m_Telefon = telefon;
            if (telefon != null && string.IsNullOrEmpty(Text)) {
                Text = telefon.Number;
            }
        }

        /// <summary>Regroups the hyphens: "89001234567" becomes "8-900-123-45-67"; a leading '+' stays.</summary>
        public void ResetHyphen()
        {
            string text = Text ?? string.Empty;
            StringBuilder sb = new StringBuilder();
            if (text.TrimStart().StartsWith("+")) {
                sb.Append('+');
            }
            int group = 0, inGroup = 0;
            foreach (char c in text) {
                if (c < '0' || c > '9') {
                    continue;
                }
                int size = group < s_Groups.Length ? s_Groups[group] : 2;
                if (inGroup == size) {
                    sb.Append('-');
                    group++;
                    inGroup = 0;
                }
                sb.Append(c);
                inGroup++;
            }
            string result = sb.ToString();
            if (result != text) {
                Text = result;
            }
            SelectionStart = Text.Length;
        }

        /// <summary>The editor text.</summary>
        public string GetUpdateText()
        {
            return Text;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if (!((c >= '0' && c <= '9') || c == '+' || c == '-' || c == '\b')) {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (IgnoreChanges) {
                return;
            }
            m_ValueChanged = true;
            if (m_Grid != null) {
                m_Grid.NotifyCurrentCellDirty(true);
            }
        }

        // IDataGridViewEditingControl

        public DataGridView EditingControlDataGridView
        {
            get { return m_Grid; }
            set { m_Grid = value; }
        }

        public object EditingControlFormattedValue
        {
            get { return Text; }
            set {
                string text = value == null ? string.Empty : value.ToString();
                if (text != Text) {
                    Text = text;
                }
            }
        }

        public int EditingControlRowIndex
        {
            get { return m_RowIndex; }
            set { m_RowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return m_ValueChanged; }
            set { m_ValueChanged = value; }
        }

        public Cursor EditingPanelCursor { get { return Cursors.IBeam; } }

        public bool RepositionEditingControlOnValueChange { get { return false; } }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return Text;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle style)
        {
            Font = style.Font;
            ForeColor = style.ForeColor;
            Color back = style.BackColor;
            BackColor = back.A < 255 ? Color.FromArgb(255, back) : back;
            switch (style.Alignment) {
                case DataGridViewContentAlignment.TopCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.BottomCenter:
                    TextAlign = HorizontalAlignment.Center;
                    break;
                case DataGridViewContentAlignment.TopRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.BottomRight:
                    TextAlign = HorizontalAlignment.Right;
                    break;
                default:
                    TextAlign = HorizontalAlignment.Left;
                    break;
            }
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode) {
                case Keys.Left:
                case Keys.Home:
                    return SelectionLength > 0 || SelectionStart > 0 || !dataGridViewWantsInputKey;
                case Keys.Right:
                case Keys.End:
                case Keys.Delete:
                    return SelectionLength > 0 || SelectionStart < TextLength || !dataGridViewWantsInputKey;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll) {
                SelectAll();
            } else {
                SelectionStart = TextLength;
                SelectionLength = 0;
            }
        }
    }
}
