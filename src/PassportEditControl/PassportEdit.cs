// PassportEdit: the TextBox that edits a PassportCell (hex digits only, upper case, at most 12).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PassportEditControl
{
    public class PassportEdit : TextBox, IDataGridViewEditingControl
    {
        private DataGridView m_Grid;
        private int m_RowIndex;
        private bool m_ValueChanged;

        /// <summary>Set by the cell while it loads the editor, so the load is not taken as a change.</summary>
        internal bool IgnoreChanges;

        public PassportEdit()
        {
            BorderStyle = BorderStyle.None;
            MaxLength = Passport.Length;
            CharacterCasing = CharacterCasing.Upper;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if (Passport.IsHexDigit(c)) {
                e.KeyChar = char.ToUpperInvariant(c);
            } else if (c != '\b') {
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
                string text = Passport.Normalize(value == null ? null : value.ToString());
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
