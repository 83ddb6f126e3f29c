// PassportEdit: the text box that edits a PassportCell (hex digits only, upper case, at most 12).
using System;
using System.Windows.Forms;

namespace PassportEditControl
{
    public class PassportEdit : DataGridViewTextBoxEditingControl
    {
        /// <summary>Set by the cell while it loads the editor, so the load is not taken as a change.</summary>
        internal bool IgnoreChanges;

        public PassportEdit()
        {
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
            if (!IgnoreChanges) {
                base.OnTextChanged(e);
            }
        }
    }
}
