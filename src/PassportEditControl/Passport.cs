// Passport: the 48-bit serial of a Touch Memory key, kept as 12 upper-case hex digits.
using System.Text;

namespace PassportEditControl
{
    public class Passport
    {
        /// <summary>Number of hex digits in a key serial.</summary>
        public const int Length = 12;

        private string m_Number = string.Empty;

        public Passport(string number)
        {
            Number = number;
        }

        /// <summary>The serial as hex digits without separators; set values are normalised.</summary>
        public string Number
        {
            get { return m_Number; }
            set { m_Number = Normalize(value); }
        }

        /// <summary>Strips spaces, '-' and ':' and upper-cases: "01:a2-b3 c4d5e6" gives "01A2B3C4D5E6".</summary>
        public static string Normalize(string text)
        {
            if (string.IsNullOrEmpty(text)) {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text) {
                if (c != '-' && c != ':' && !char.IsWhiteSpace(c)) {
                    sb.Append(char.ToUpperInvariant(c));
                }
            }
            return sb.ToString();
        }

        /// <summary>True when the text, once normalised, is exactly 12 hex digits.</summary>
        public static bool IsValid(string text)
        {
            string n = Normalize(text);
            if (n.Length != Length) {
                return false;
            }
            foreach (char c in n) {
                if (!IsHexDigit(c)) {
                    return false;
                }
            }
            return true;
        }

        internal static bool IsHexDigit(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
        }

        public override string ToString()
        {
            return Number;
        }
    }
}
