/*
 * Holds the remark texts as public static fields that are not readonly. An assignment anywhere
 * changes the text that every later reader sees.
 */
namespace MIBENIX.Data_Structures
{
    public class RemarksTexts
    {
        public static string RepeatText = "Repeat";
        public static string ThirdExaminerNeededText = "Third examiner needed";
        public static string IncompleteEvaluationText = "Incomplete evaluation";
        public static string DidnotAttendExamText = "Didn't attend exam";
        public static string Backlogged = "Backlogged";
        public static string Improved = "Improved";
        public static string ExamNotHeld = "Exam not held";
        public static string NotEvaluated = "Not evaluated yet";
    }
}
