/*
 * Twelve kinds of mark element; Attendance, as the first member, is the default.
 */
namespace MIBENIX.Data_Structures
{
    public enum MarkElementTypes
    {
        Attendance,
        Assignment,
        ClassTest,
        MidTerm,
        Lab,
        Viva,
        FieldWork,
        Training,
        Presentation,
        Report,
        FinalExam,
        Other
    }
}
