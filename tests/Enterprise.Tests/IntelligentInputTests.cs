/*
 * Checks the static iInput helpers without creating a control. ValidateFormatAsEditing judges text
 * still being typed, ValidateFormat judges a finished value, and the key classifiers sort keys
 * into edit, special and modifier keys.
 */
using System.Windows.Input;
using LORVOTIA.IntelligentInput;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The part that runs here: iInput's format checks and key classification.
    /// </summary>
    public class IntelligentInputTests
    {
        [Fact]
        public void ValidateFormatAsEditingLetsPartialInputThroughAndStopsWrongCharacters()
        {
            // While editing, a lone or trailing point passes as a number still being typed, but a
            // second point or a minus sign is refused. Whitespace-only text passes.
            Assert.True(iInput.ValidateFormatAsEditing("12.", InputFormat.Numbers, null));
            Assert.True(iInput.ValidateFormatAsEditing(".", InputFormat.Numbers, null));
            Assert.False(iInput.ValidateFormatAsEditing("1.2.", InputFormat.Numbers, null));
            Assert.False(iInput.ValidateFormatAsEditing("-1", InputFormat.Numbers, null));
            Assert.False(iInput.ValidateFormatAsEditing("1.5", InputFormat.NumericsOnly, null));
            // AlphabetOnly allows spaces; NumericsAndAlphabetOnly also allows -, + and . but not
            // _. A Regex format with a null pattern accepts any text.
            Assert.True(iInput.ValidateFormatAsEditing("Jane Doe", InputFormat.AlphabetOnly, null));
            Assert.False(iInput.ValidateFormatAsEditing("Jane2", InputFormat.AlphabetOnly, null));
            Assert.True(iInput.ValidateFormatAsEditing("CSE-101 +A.", InputFormat.NumericsAndAlphabetOnly, null));
            Assert.False(iInput.ValidateFormatAsEditing("a_b", InputFormat.NumericsAndAlphabetOnly, null));
            Assert.False(iInput.ValidateFormatAsEditing("AB1", InputFormat.Regex, "^[A-Z]*$"));
            Assert.True(iInput.ValidateFormatAsEditing("anything", InputFormat.Regex, null));
            Assert.True(iInput.ValidateFormatAsEditing("  ", InputFormat.NumericsOnly, null));
            Assert.True(iInput.ValidateFormatAsEditing("#?!", InputFormat.Any, null));
        }

        [Fact]
        public void ValidateFormatChecksTheFinishedValue()
        {
            // The finished value is judged as a whole: a lone point fails, a signed number with
            // spaces around it passes, and empty text passes.
            Assert.False(iInput.ValidateFormat(".", InputFormat.Numbers, null));
            Assert.True(iInput.ValidateFormat(" -12.5 ", InputFormat.Numbers, null));
            Assert.False(iInput.ValidateFormat("12a", InputFormat.NumericsOnly, null));
            Assert.False(iInput.ValidateFormat("Jane2", InputFormat.AlphabetOnly, null));
            Assert.False(iInput.ValidateFormat("a_b", InputFormat.NumericsAndAlphabetOnly, null));
            Assert.True(iInput.ValidateFormat("2024-01", InputFormat.Regex, @"^\d{4}-\d{2}$"));
            Assert.False(iInput.ValidateFormat("2024-1", InputFormat.Regex, @"^\d{4}-\d{2}$"));
            Assert.True(iInput.ValidateFormat("", InputFormat.Numbers, null));
        }

        [Fact]
        public void KeysAreClassified()
        {
            // Back is an edit key, while Space counts only for IsEditKeyAll. F12 and NumLock are
            // special keys but F9 is not, and Tab is not a modifier.
            Assert.True(iInput.IsEditKey(Key.Back));
            Assert.False(iInput.IsEditKey(Key.Space));
            Assert.True(iInput.IsEditKeyAll(Key.Space));
            Assert.False(iInput.IsEditKeyAll(Key.A));
            Assert.True(iInput.IsSpecialKey(Key.F12));
            Assert.False(iInput.IsSpecialKey(Key.F9));
            Assert.True(iInput.IsSpecialKey(Key.NumLock));
            Assert.True(iInput.IsModifierKey(Key.RightAlt));
            Assert.False(iInput.IsModifierKey(Key.Tab));
        }
    }
}
