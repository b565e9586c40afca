/*
 * Sorts WPF keys into groups and checks text against an InputFormat through static helpers that
 * keep no state. Each Is...Key method does a linear Contains over one of the key arrays.
 * ValidateFormatAsEditing and ValidateFormat share the same trim-then-branch flow, and they differ
 * only for Numbers. The editing check accepts partial decimals, while the final check requires
 * double.TryParse to succeed. Both methods treat blank text, InputFormat.Any, and a Regex format
 * with no pattern as valid.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace LORVOTIA.IntelligentInput
{
    public class iInput
    {
        /// <summary>
        /// The built-in patterns are anchored, so the whole trimmed string must match. Each one
        /// uses *, so zero characters also match. number allows digits with at most one dot, and
        /// alpha_numeric also allows dot, plus, minus and space.
        /// </summary>
        static string alpha_regex = @"^[a-zA-Z ]*$";
        static string numeric_regex = @"^[0-9]*$";
        static string number_regex = @"^[0-9]*[\.]?[0-9]*$";
        static string alpha_numeric_regex = @"^[0-9a-zA-Z\.\+\- ]*$";

        public static Key[] EditKeys = new Key[] 
        { 
            Key.Capital, //Caps Lock, 
            Key.Capital, 
            Key.Tab, 
            Key.Back, 
            Key.Delete,
            Key.Enter, 
            Key.Left, 
            Key.Right, 
            Key.Up, 
            Key.Down,
            Key.Home, 
            Key.End, 
            Key.PageDown,
            Key.PageUp, 
            Key.Next, 
            Key.Prior,
            Key.Return, 
            Key.LineFeed 
        };

        /// <summary>
        /// Holds the same keys as EditKeys plus Cancel, Escape and Space.
        /// </summary>
        public static Key[] AllEditKeys = new Key[] 
        { 
            Key.Capital, //Caps Lock, 
            Key.Capital, 
            Key.Cancel, 
            Key.Escape,
            Key.Space,
            Key.Tab, 
            Key.Back, 
            Key.Delete,
            Key.Enter, 
            Key.Left, 
            Key.Right, 
            Key.Up, 
            Key.Down,
            Key.Home, 
            Key.End, 
            Key.PageDown,
            Key.PageUp, 
            Key.Next, 
            Key.Prior,
            Key.Return, 
            Key.LineFeed 
        };

        public static Key[] SpecialKeys = new Key[] 
        {                
            Key.NumLock, 
            Key.Snapshot, 
            Key.Pause,
            Key.Enter, 
            Key.VolumeUp, 
            Key.VolumeDown, 
            Key.VolumeMute, 
            Key.Zoom, 
            Key.LWin, 
            Key.RWin, 
            Key.Help,
        };

        public static Key[] Modifiers = new Key[]
        {
            Key.LeftShift,
            Key.RightShift,
            Key.LeftCtrl,
            Key.RightCtrl,
            Key.LeftAlt,
            Key.RightAlt, 
            Key.Capital,
        };

        /// <summary>
        /// Reads the global Keyboard.Modifiers state, so the result is true whenever Shift, Ctrl,
        /// Alt or Windows is held at call time.
        /// </summary>
        public static bool CheckModifierKeys(Key Key)
        {
            if (Keyboard.Modifiers == ModifierKeys.None)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The range test relies on F10 to F24 being consecutive values in Key. For example, F12
        /// gives true and F9 gives false.
        /// </summary>
        public static bool IsSpecialKey(Key Key)
        {
            // The function keys F10 through F24.
            if (SpecialKeys.Contains(Key) || (Key >= Key.F10 && Key <= Key.F24))
            {
                return true;
            }

            return false;
        }

        public static bool IsEditKey(Key Key)
        {
            if (EditKeys.Contains(Key))
            {
                return true;
            }

            return false;
        }

        public static bool IsEditKeyAll(Key Key)
        {
            if (AllEditKeys.Contains(Key))
            {
                return true;
            }

            return false;
        }

        public static bool IsModifierKey(Key Key)
        {
            if (Modifiers.Contains(Key))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks text that is still being typed. For Numbers it uses the digit-and-dot pattern, so
        /// partial text such as "12." or a lone "." passes, while "-3" and "1e5" fail.
        /// </summary>
        public static bool ValidateFormatAsEditing(string str, InputFormat format, string editing_regex)
        {
            bool result = true;

            // Surrounding whitespace is ignored, and blank text skips every check. A null str
            // throws here.
            string str_trim = str.Trim();

            if (str_trim != string.Empty && format != InputFormat.Any)
            {
                if (format == InputFormat.Numbers)
                {
                    if (!Regex.IsMatch(str_trim, number_regex))
                        result = false;
                }
                else if (format == InputFormat.NumericsOnly)
                {
                    if (!Regex.IsMatch(str_trim, numeric_regex))
                        result = false;
                }
                else if (format == InputFormat.AlphabetOnly)
                {
                    if (!Regex.IsMatch(str_trim, alpha_regex))
                        result = false;
                }
                else if (format == InputFormat.NumericsAndAlphabetOnly)
                {
                    if (!Regex.IsMatch(str_trim, alpha_numeric_regex))
                        result = false;
                }
                else if (format == InputFormat.Regex)
                {
                    // A null or empty editing_regex leaves the result true. A supplied pattern is
                    // used as given, so without its own anchors a match on any substring is
                    // enough. An invalid pattern makes Regex.IsMatch throw.
                    if (!string.IsNullOrEmpty(editing_regex))
                    {
                        if (!Regex.IsMatch(str_trim, editing_regex))
                        {
                            result = false;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks finished text. Numbers needs double.TryParse with the current culture, so "."
        /// fails here but "-3" passes, the reverse of the editing check.
        /// </summary>
        public static bool ValidateFormat(string str, InputFormat format, string validation_regex)
        {
            bool result = true;

            string str_trim = str.Trim();

            if (str_trim != string.Empty && format != InputFormat.Any)
            {
                if (format == InputFormat.Numbers)
                {
                    double d;
                    if (!double.TryParse(str_trim, out d))
                        result = false;
                }
                else if (format == InputFormat.NumericsOnly)
                {
                    if (!Regex.IsMatch(str_trim, numeric_regex))
                        result = false;
                }
                else if (format == InputFormat.AlphabetOnly)
                {
                    if (!Regex.IsMatch(str_trim, alpha_regex))
                        result = false;
                }
                else if (format == InputFormat.NumericsAndAlphabetOnly)
                {
                    if (!Regex.IsMatch(str_trim, alpha_numeric_regex))
                        result = false;
                }
                else if (format == InputFormat.Regex)
                {
                    // As in the editing check, an empty validation_regex accepts any text.
                    if (!string.IsNullOrEmpty(validation_regex))
                    {
                        if (!Regex.IsMatch(str_trim, validation_regex))
                        {
                            result = false;
                        }
                    }
                }
            }

            return result;
        }
    }
}
