// PassportCell: DataGridView cell holding a Passport, edited with PassportEdit.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PassportEditControl
{
    /// <summary>A text cell whose value is a Passport. It may also be put into rows of any column.</summary>
    public class PassportCell : DataGridViewTextBoxCell
    {
        private static readonly bool s_IsMono = Type.GetType("Mono.Runtime") != null;

        public PassportCell()
        {
            MaxInputLength = Passport.Length;
        }

        public override Type ValueType { get { return typeof(Passport); } }

        public override Type EditType { get { return typeof(PassportEdit); } }

        public override Type FormattedValueType { get { return typeof(string); } }

        public override object DefaultNewRowValue { get { return null; } }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            Passport passport = value as Passport;
            if (passport != null) {
                return passport.Number;
            }
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        /// <summary>
        /// Empty text gives null; 12 hex digits give a new Passport; any other text keeps the
        /// previous value of the cell (no DataError is raised).
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            string text = Passport.Normalize(formattedValue == null ? null : formattedValue.ToString());
            if (text.Length == 0) {
                return null;
            }
            if (Passport.IsValid(text)) {
                return new Passport(text);
            }
            return RowIndex >= 0 ? Value : null;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            PassportEdit edit = DataGridView == null ? null : DataGridView.EditingControl as PassportEdit;
            if (edit == null) {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                return;
            }
            edit.IgnoreChanges = true;
            try {
                // Mono's text box cell swaps in (and disposes ours for) its own editor, so its base is skipped.
                if (!s_IsMono) {
                    base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                }
                edit.EditingControlDataGridView = DataGridView;
                edit.EditingControlRowIndex = rowIndex;
                edit.MaxLength = Passport.Length;
                edit.Text = Passport.Normalize(initialFormattedValue as string);
                edit.ApplyCellStyleToEditingControl(dataGridViewCellStyle);
            } finally {
                edit.IgnoreChanges = false;
                edit.EditingControlValueChanged = false;
            }
        }
    }
}
