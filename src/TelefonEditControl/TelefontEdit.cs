// TelefontEdit: the text box that edits a TelefonCell (digits, '+', '-' only; hyphens regrouped on demand).
using System;
using System.Text;
using System.Windows.Forms;

namespace TelefonEditControl
{
    public class TelefontEdit : DataGridViewTextBoxEditingControl
    {
        // Sizes of the digit groups from the left: 8-900-123-45-67. Extra digits go on in pairs.
        private static readonly int[] s_Groups = { 1, 3, 3, 2, 2 };

        /// <summary>Set by the cell while it loads the editor, so the load is not taken as a change.</summary>
        internal bool IgnoreChanges;

        /// <summary>Binds the editor to a Telefon; an empty editor shows its number.</summary>
        public void SetupControls(Telefon telefon)
        {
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
            if (!IgnoreChanges) {
                base.OnTextChanged(e);
            }
        }
    }
}
