using System.Windows.Input;

namespace LORVOTIA.IntelligentInput
{
    /// <summary>
    /// Maps a key to the character it types, for the number limit checks of iComboBox.
    /// </summary>
    public static class KeyToCharConverter
    {
        /// <summary>
        /// Gets the character a key types: digits from the top row and the number pad, the decimal
        /// point and the minus sign; '\0' for any other key.
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
                return (char)('0' + (key - Key.D0));
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return (char)('0' + (key - Key.NumPad0));
            switch (key)
            {
                case Key.Decimal:
                case Key.OemPeriod:
                    return '.';
                case Key.Subtract:
                case Key.OemMinus:
                    return '-';
                default:
                    return '\0';
            }
        }
    }
}
