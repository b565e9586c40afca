/*
 * Declares two option sets: error image placement, and the InputFormat values that iInput's
 * validators switch on to pick a check.
 */
#region Using Directives



#endregion

namespace LORVOTIA.IntelligentInput
{
    public enum ErrorImagePosition
    {
        Left,
        Right,
        OverlayLeft,
        OverlayRight,
    }
    public enum InputFormat
    {
        Any,
        AlphabetOnly,
        Numbers,
        NumericsOnly,
        NumericsAndAlphabetOnly,
        Regex,
    }
}
