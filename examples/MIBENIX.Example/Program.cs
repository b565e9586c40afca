/*
 * Builds a batch in memory with a ten-band grade scale, a repeat policy and an improvement policy,
 * and prints how each reads. It then passes seven sample course marks one at a time through
 * ResultProcessor.ProcessResult by way of Show, which prints one row for each. Last, it asks
 * ResultProcessor whether a final exam marked 80 and 50 by two examiners needs a third examiner,
 * and what the exam's marks come to before and after a third examiner gives 75.
 */
using System;

using MIBENIX.Data_Structures;

namespace MIBENIX.Example
{
    /// <summary>
    /// Grades a few course marks of a batch held in code (no database): its grade scale, its repeat
    /// policy, its improvement policy, and the rule for a third final-exam examiner.
    /// </summary>
    class Program
    {
        static void Main()
        {
            GradeScaleSchema scale = new GradeScaleSchema();
            scale.SchemaName = "Four-point scale";
            // The bands are whole marks, each ending one below where the next begins (79 then 80,
            // down to 39 then 40), which is the adjacency CheckSchema asks for. A mark between two
            // bands, such as 39.5, falls in a band only once it is rounded.
            scale.AddGrade(80, 100, 4.00, "A+");
            scale.AddGrade(75, 79, 3.75, "A");
            scale.AddGrade(70, 74, 3.50, "A-");
            scale.AddGrade(65, 69, 3.25, "B+");
            scale.AddGrade(60, 64, 3.00, "B");
            scale.AddGrade(55, 59, 2.75, "B-");
            scale.AddGrade(50, 54, 2.50, "C+");
            scale.AddGrade(45, 49, 2.25, "C");
            scale.AddGrade(40, 44, 2.00, "D");
            scale.AddGrade(0, 39, 0.00, "F");

            // A failed course may be repeated twice; a repeat earns at most B.
            RepeatPolicy repeat_policy = new RepeatPolicy();
            repeat_policy.PolicyName = "Backlog";
            repeat_policy.UseRepeatPolicy = true;
            repeat_policy.UseMaximumRepeatPolicy = true;
            repeat_policy.MaximumRepeatPolicy.MaximumRepeats = 2;
            repeat_policy.MaximumRepeatPolicy.MaximumGrade = "B";

            // An improvement exam loses 5 marks and earns at most B+.
            RepeatPolicy improvement_policy = new RepeatPolicy();
            improvement_policy.PolicyName = "Improvement";
            improvement_policy.UseRepeatPolicy = true;
            improvement_policy.UseDeductPolicy = true;
            improvement_policy.DeductPolicy.NumberToDeduct = 5;
            improvement_policy.DeductPolicy.MaximumGrade = "B+";

            Batch batch = new Batch();
            batch.BatchName = "CSE 2020";
            batch.SessionStart = 2020;
            batch.GradeScaleSchema = scale;
            batch.RepeatPolicy = repeat_policy;
            batch.ImprovementPolicy = improvement_policy;
            batch.IsImprovementOptionEnabled = true;

            Console.WriteLine("Batch " + batch.BatchName + " (" + batch.Session + "), grade scale \"" + scale.SchemaName + "\": " + scale.CheckSchema());
            Console.WriteLine("Repeat policy: " + repeat_policy.PolicyDescription);
            Console.WriteLine("Improvement policy: " + improvement_policy.PolicyDescription);
            Console.WriteLine();
            Console.WriteLine("Marks  Attempt                 Graded  Grade  GP    Remarks");
            // The rows cover a plain pass, the 39.5 boundary, a fail, and a backlog mark of 78,
            // which is an A on this scale and above the repeat cap of B. They also cover a fail on
            // the second and last allowed repeat, and an improvement mark of 77, which is 72 after
            // the 5-mark deduction: an A-, above the B+ cap. The last row is a mark flagged for a
            // third examiner.
            Show(batch, 83.6, 0, ExamAttendanceTypes.Regular, false);
            Show(batch, 39.5, 0, ExamAttendanceTypes.Regular, false);
            Show(batch, 35, 0, ExamAttendanceTypes.Regular, false);
            Show(batch, 78, 1, ExamAttendanceTypes.Backlog, false);
            Show(batch, 30, 2, ExamAttendanceTypes.Backlog, false);
            Show(batch, 77, 1, ExamAttendanceTypes.Improvement, false);
            Show(batch, 62, 0, ExamAttendanceTypes.Regular, true);
            Console.WriteLine();

            // The final exam is marked out of 100 by two examiners and counts for 70 in the course.
            MarkElement final_exam = new MarkElement(MarkElementTypes.FinalExam, "Final exam", 100, 70);
            Console.WriteLine("Final exam out of 100, counting for 70; examiners give 80 and 50:");
            Console.WriteLine("  third examiner needed: " + ResultProcessor.IsThirdExaminerNeeded(80, 50, final_exam.Marks));
            // NaN is passed in the third examiner's place because no third mark has been given
            // yet.
            Console.WriteLine("  final exam marks before the third examiner: " + ResultProcessor.CalculateFinalExamMarks(final_exam, 80, 50, double.NaN));
            Console.WriteLine("  after a third examiner gives 75: " + ResultProcessor.CalculateFinalExamMarks(final_exam, 80, 50, 75));
        }

        /// <summary>
        /// Prints what ResultProcessor makes of one course mark.
        /// </summary>
        static void Show(Batch batch, double marks, int repeat_count, ExamAttendanceTypes attendance_type, bool third_examiner_needed)
        {
            double final_marks, gp;
            string gl, remarks;
            ResultProcessor.ProcessResult(batch, marks, third_examiner_needed, repeat_count, attendance_type,
                out final_marks, out gp, out gl, out remarks);

            // The enum name gives the attempt text: Backlog with repeat_count 1 reads "Backlog
            // (repeat 1)", and a count of 0 adds nothing. The longest, "Improvement (repeat 1)",
            // is 22 characters and fits the 23-wide column.
            string attempt = attendance_type + (repeat_count > 0 ? " (repeat " + repeat_count + ")" : "");
            // The columns are left-aligned to the header's widths; TrimEnd drops the padding left
            // when remarks is empty.
            Console.WriteLine(string.Format("{0,-6} {1,-23} {2,-7} {3,-6} {4,-5} {5}",
                marks, attempt, final_marks, gl, RoundingService.FormatGPAsString(gp), remarks).TrimEnd());
        }
    }
}
