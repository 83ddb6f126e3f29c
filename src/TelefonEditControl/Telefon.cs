// Telefon: the phone number value kept in row 0 of each column of the GSM phones grid.
namespace TelefonEditControl
{
    /// <summary>A phone number as typed, hyphens included (for example "8-900-123-45-67").</summary>
    public class Telefon
    {
        private string m_Number = string.Empty;

        public Telefon(string number)
        {
            Number = number;
        }

        /// <summary>The number text; never null.</summary>
        public string Number
        {
            get { return m_Number; }
            set { m_Number = value ?? string.Empty; }
        }

        public override string ToString()
        {
            return Number;
        }
    }
}
