// TelefonCell: DataGridView cell holding a Telefon, edited with TelefontEdit.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelefonEditControl
{
    /// <summary>A text cell whose value is a Telefon. It may also be put into rows of any column.</summary>
    public class TelefonCell : DataGridViewTextBoxCell
    {
        private static readonly bool s_IsMono = Type.GetType("Mono.Runtime") != null;

        public override Type ValueType { get { return typeof(Telefon); } }

        public override Type EditType { get { return typeof(TelefontEdit); } }

        public override Type FormattedValueType { get { return typeof(string); } }

        public override object DefaultNewRowValue { get { return null; } }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            Telefon telefon = value as Telefon;
            if (telefon != null) {
                return telefon.Number;
            }
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        /// <summary>Empty text (after trimming) gives null; anything else a new Telefon.</summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            string text = formattedValue == null ? string.Empty : formattedValue.ToString().Trim();
            return text.Length == 0 ? null : new Telefon(text);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            TelefontEdit edit = DataGridView == null ? null : DataGridView.EditingControl as TelefontEdit;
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
                edit.Text = initialFormattedValue as string ?? string.Empty;
                edit.ApplyCellStyleToEditingControl(dataGridViewCellStyle);
                edit.SetupControls(GetValue(rowIndex) as Telefon);
            } finally {
                edit.IgnoreChanges = false;
                edit.EditingControlValueChanged = false;
            }
        }
    }
}
