/*
 * Turns stored exam records into marks, grade points, grade letters, remarks, completion flags and
 * per-student credit and GPA totals for a batch. The low-level helpers settle a final-exam score
 * from up to three examiners. The two ProcessResult overloads apply mark deductions, clamping,
 * rounding and the batch's grade schema, then pass the grade to the matching EnforceRepeatPolicy
 * overload. The list and table builders read rows through DBClient, leave out electives a student
 * did not take or whose concentration excludes them, run each row through ProcessResult, and sum
 * credits, retakes and weighted grade points. Several builders reset the shared static
 * StudentIDGetter before their loops and post progress text and logged exceptions through
 * UIMessengerService, and most per-row failures are caught so one bad row does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data;
using MIBENIX.DB_Manager;
using System.IO;
using MIBENIX.Application_Classes;
using Microsoft.SqlServer.Server;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Every member is static, so callers never build an instance or set up state before calling
    /// in. The only shared state the class owns is the pair of GPA bounds below; everything else a
    /// method needs arrives through its arguments, the batch object, DBClient or the static
    /// StudentIDGetter and RoundingService helpers.
    /// </summary>
    public class ResultProcessor
    {
        #region FIELDS

        /// <summary>
        /// Public and not readonly, so any code in the process can change these bounds, and every
        /// later reader sees the changed value rather than 4.00 and 2.00.
        /// </summary>
        public static double MaxGPA = 4.00;
        public static double MinGPA = 2.00;

        #endregion FIELDS

        /// <summary>
        /// Parses the given xml attribute and returns ExamAttendanceTypes
        /// XML string must be 'improvement', 'backlog', or 'regular'
        /// </summary>
        /// <param name="attnd_type"></param>
        /// <returns>ExamAttendanceTypes</returns>
        public static ExamAttendanceTypes ParseExamAttendanceType(string attnd_type)
        {
            // Every branch of the switch, default included, overwrites this starting value, so it
            // only satisfies definite assignment. The method never throws for unknown text:
            // anything that is not improvement or backlog becomes Regular.
            ExamAttendanceTypes eat = ExamAttendanceTypes.Regular;

            // Matching is done on the lower-cased text, so Backlog, BACKLOG and backlog all map to
            // Backlog. Callers in this class pass DataRow values through ToString first, and a
            // DBNull value turns into an empty string, which falls to the default branch and comes
            // back as Regular. A null argument would throw here, before the switch is reached.
            switch (attnd_type.ToLower())
            {
                case "improvement": eat = ExamAttendanceTypes.Improvement; break;
                case "backlog": eat = ExamAttendanceTypes.Backlog; break;
                default: eat = ExamAttendanceTypes.Regular; break;
            }

            return eat;
        }

        /// <summary>
        /// Determines whether a 3rd examiner is needed given the two examiner marks
        /// </summary>
        /// <param name="ex1">Marks awarded by one examiner</param>
        /// <param name="ex2">Marks awarded by the other examiner</param>
        /// <param name="final_exam_marks">converted out of marks</param>
        /// <returns></returns>
        public static bool IsThirdExaminerNeeded(double ex1, double ex2, double final_exam_marks)
        {
            // The threshold is a fraction of the full final-exam marks, read from
            // ResultProcessingSettings. Example: with final_exam_marks 100 and a setting of 0.2
            // the threshold is 20; marks of 75 and 55 differ by exactly 20, which calls a third
            // examiner only in the inclusive branch, while 76 and 55 differ by 21 and call one in
            // both branches.
            bool is_needed = false;

            // The comparison type setting chooses between a strict and an inclusive test: G means
            // the gap must exceed the threshold, and any other value, including an empty one,
            // means reaching the threshold is enough. The caller in this class passes the raw
            // examiner marks together with final_exam.Marks, so both sides of the test are on the
            // unconverted scale.
            if (ResultProcessingSettings.FinalExaminersMarksComparisonType == "G")
            {
                is_needed = Math.Abs(ex1 - ex2) > (final_exam_marks * ResultProcessingSettings.MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer);
            }
            else
            {
                // Inclusive branch: a gap equal to the threshold already asks for a third
                // examiner. The absolute value makes the order of ex1 and ex2 irrelevant.
                is_needed = Math.Abs(ex1 - ex2) >= (final_exam_marks * ResultProcessingSettings.MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer);
            }

            return is_needed;
        }

        /// <summary>
        /// "Processes final exam marks of 3 examiners in accordance with university rules."
        /// </summary>
        /// <param name="ex1">marks by examiner 1</param>
        /// <param name="ex2">marks by examiner 2</param>
        /// <param name="ex3">marks by examiner 3</param>
        public static double CalculateFinalExamMarks(double ex1, double ex2, double ex3)
        {
            // Chooses the two marks of three that lie closest together and returns their plain
            // average. Callers pass marks that are already converted to the exam's weight, so the
            // result is on that same scale and needs no further conversion.
            double final_marks_obtained = 0;

            List<double> temp_marks_list = new List<double>(); ;
            temp_marks_list.Add(ex1);
            temp_marks_list.Add(ex2);
            temp_marks_list.Add(ex3);

            // The delegate compares n2 with n1, which sorts from highest to lowest: index 0 holds
            // the largest mark and index 2 the smallest. Equal marks are harmless here because
            // only the values, not which examiner gave them, feed the result.
            temp_marks_list.Sort(delegate(double n1, double n2) { return n2.CompareTo(n1); }); //descending

            // The gap between the top two is weighed against the gap between the bottom two, and a
            // tie goes to the top pair. Example: 80, 78 and 60 give gaps 2 and 18, so the result
            // is 79; 70, 60 and 55 give gaps 10 and 5, so the result is 57.5; 70, 65 and 60 tie at
            // 5 and the top pair gives 67.5.
            if ((temp_marks_list[0] - temp_marks_list[1]) <= (temp_marks_list[1] - temp_marks_list[2]))
            {
                final_marks_obtained = (temp_marks_list[0] + temp_marks_list[1]) / 2.0;
            }
            else
            {
                final_marks_obtained = (temp_marks_list[1] + temp_marks_list[2]) / 2.0;
            }

            return final_marks_obtained;
        }

        /// <summary>
        /// "Processes final exam marks of 3 examiners in accordance with university rules."
        /// </summary>
        /// <param name="ex1">marks by examiner 1</param>
        /// <param name="ex2">marks by examiner 2</param>
        /// <param name="ex3">marks by examiner 3</param>
        public static double CalculateFinalExamMarks(MarkElement final_exam, double ex1, double ex2, double ex3)
        {
            // Missing examiner marks arrive as double.NaN, so every presence test in this method
            // is IsNaN rather than a comparison with zero, and a real mark of 0 counts as given.
            // If both of the first two examiners are missing, the result stays at this 0 whatever
            // ex3 holds.
            double final_marks_obtained = 0;

            //only 2 external examiners exist
            if (!double.IsNaN(ex1) && !double.IsNaN(ex2))
            {
                //convert
                double converted_ex1 = (ex1 * final_exam.ConvertTo) / final_exam.Marks;
                // Each mark is scaled from the exam's full marks to its weight as mark times
                // ConvertTo over Marks. With Marks 100 and ConvertTo 70, a mark of 80 becomes 56
                // and a mark of 76 becomes 53.2. These are double divisions, so a Marks of 0
                // yields infinity or NaN instead of throwing.
                double converted_ex2 = (ex2 * final_exam.ConvertTo) / final_exam.Marks;

                //check if difference of marks given between 2 examiners are within university rules
                if (IsThirdExaminerNeeded(ex1, ex2, final_exam.Marks))
                {
                    //third examiner has been added
                    if (!double.IsNaN(ex3))
                    {
                        // The third mark is scaled the same way before the closest-pair rule runs,
                        // so all three values passed to the three-argument overload share one
                        // scale. ex3 is consulted only when the gap test on the raw marks fires; a
                        // third mark present while the first two are close is ignored.
                        double converted_ex3 = (ex3 * final_exam.ConvertTo) / final_exam.Marks;

                        //process final marks obtained according to the university rules
                        final_marks_obtained = CalculateFinalExamMarks(converted_ex1, converted_ex2, converted_ex3);
                    }
                    else
                    {
                        //process final marks obtained by averaging 2 examiners who examined
                        final_marks_obtained = (converted_ex1 + converted_ex2) / 2;
                    }
                }
                else
                {
                    //process final marks obtained by averaging 2 examiners who examined
                    final_marks_obtained = (converted_ex1 + converted_ex2) / 2;
                }
            }
            else
            {
                //at least one examiner gave marks
                if (!double.IsNaN(ex1))
                {
                    // Reaching this branch means at least one of the first two marks is NaN, so at
                    // most one of them holds a value. That single converted mark becomes the
                    // result and ex3 is not looked at, even if it holds a mark, because no gap
                    // between two examiners can be measured.
                    final_marks_obtained = (ex1 * final_exam.ConvertTo) / final_exam.Marks;
                }
                else if (!double.IsNaN(ex2))
                {
                    final_marks_obtained = (ex2 * final_exam.ConvertTo) / final_exam.Marks;
                }
            }

            // Example: Marks 100, ConvertTo 70, marks 80 and 76 with a gap below the threshold
            // give (56 + 53.2) / 2 = 54.6. The value is returned unrounded; rounding happens later
            // in ProcessResult.
            return final_marks_obtained;
        }

        /// <summary>
        /// "Processes final exam marks of 3 examiners in accordance with university rules."
        /// </summary>
        /// <param name="ex1">marks by examiner 1</param>
        /// <param name="ex2">marks by examiner 2</param>
        /// <param name="ex3">marks by examiner 3</param>
        public static double CalculateFinalExamMarks(MarkElement final_exam, double ex1, double ex2, double ex3, out bool attended, out bool is_third_examiner_needed, out bool skip_third_examiner)
        {
            // Scores exactly like the overload above and additionally reports three flags. All
            // three start false here so every path leaves them assigned, and each path below sets
            // at most the ones that apply: attended for any present first or second mark,
            // is_third_examiner_needed for a wide gap with no third mark, skip_third_examiner for
            // a gap within the limit.
            double final_marks_obtained = 0;
            attended = false;
            is_third_examiner_needed = false;
            skip_third_examiner = false;

            //only 2 external examiners exist
            if (!double.IsNaN(ex1) && !double.IsNaN(ex2))
            {
                //convert
                double converted_ex1 = (ex1 * final_exam.ConvertTo) / final_exam.Marks;
                double converted_ex2 = (ex2 * final_exam.ConvertTo) / final_exam.Marks;

                //check if difference of marks given between 2 examiners are within university rules
                if (IsThirdExaminerNeeded(ex1, ex2, final_exam.Marks))
                {
                    //third examiner has been added
                    if (!double.IsNaN(ex3))
                    {
                        double converted_ex3 = (ex3 * final_exam.ConvertTo) / final_exam.Marks;

                        //process final marks obtained according to the university rules
                        final_marks_obtained = CalculateFinalExamMarks(converted_ex1, converted_ex2, converted_ex3);

                        // Once a third mark exists the request is settled, so the flag stays false
                        // even though the first two marks were far apart; the score comes from the
                        // closest-pair rule over all three converted marks.
                        is_third_examiner_needed = false;
                    }
                    else
                    {
                        //process final marks obtained by averaging 2 examiners who examined
                        final_marks_obtained = (converted_ex1 + converted_ex2) / 2;

                        // The interim score is the plain average of the first two converted marks,
                        // and the flag tells the caller that this figure stands only until a third
                        // examiner's mark is entered.
                        is_third_examiner_needed = true;
                    }

                }
                else
                {
                    //process final marks obtained by averaging 2 examiners who examined
                    final_marks_obtained = (converted_ex1 + converted_ex2) / 2;

                    // Close marks mean no third examiner is wanted at all; a value already sitting
                    // in ex3 is ignored on this path, and is_third_examiner_needed stays false.
                    skip_third_examiner = true;
                }

                // Set after either branch of the gap test, since two present marks always mean the
                // student sat the exam.
                attended = true;
            }
            else
            {
                //at least one examiner gave marks
                if (!double.IsNaN(ex1))
                {
                    // A single present mark counts as attendance and becomes the converted score;
                    // neither third-examiner flag is set because there is no second mark to
                    // compare with.
                    final_marks_obtained = (ex1 * final_exam.ConvertTo) / final_exam.Marks;

                    attended = true;
                }
                else if (!double.IsNaN(ex2))
                {
                    final_marks_obtained = (ex2 * final_exam.ConvertTo) / final_exam.Marks;

                    attended = true;
                }
            }

            // When both of the first two marks are NaN the method returns 0 with attended false,
            // which lets the caller tell an absent student apart from one who scored zero.
            return final_marks_obtained;
        }

        public static void GetChosenFinalMarks(AnnotatedDouble ex1, AnnotatedDouble ex2, AnnotatedDouble ex3, out AnnotatedDouble first, out AnnotatedDouble second)
        {
            // Applies the same closest-pair rule as the three-argument CalculateFinalExamMarks but
            // hands back the two chosen AnnotatedDouble objects instead of their average, so a
            // caller can see which marks were used. These starting assignments meet the
            // out-parameter rule; both branches below replace them.
            first = ex1;
            second = ex2;

            List<AnnotatedDouble> temp_marks_list = new List<AnnotatedDouble>(); ;
            temp_marks_list.Add(ex1);
            temp_marks_list.Add(ex2);
            temp_marks_list.Add(ex3);

            // Sorts by Value from highest to lowest. List.Sort is not stable, so when two values
            // are equal which of the two objects comes first is not fixed, although the chosen
            // values are the same either way.
            temp_marks_list.Sort(delegate(AnnotatedDouble n1, AnnotatedDouble n2) { return n2.Value.CompareTo(n1.Value); }); //descending

            // Example: values 80, 78 and 60 pick the objects holding 80 and 78; values 70, 60 and
            // 55 pick the objects holding 60 and 55; an equal gap on both sides picks the top
            // pair.
            if ((temp_marks_list[0].Value - temp_marks_list[1].Value) <= (temp_marks_list[1].Value - temp_marks_list[2].Value))
            {
                first = temp_marks_list[0];
                second = temp_marks_list[1];
            }
            else
            {
                first = temp_marks_list[1];
                second = temp_marks_list[2];
            }
        }

        /// <summary>
        /// Enforces repeat policy for a course for a student
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="marks"></param>
        /// <param name="repeat_count"></param>
        /// <param name="attendance_type"></param>
        /// <param name="gp"></param>
        /// <param name="gl"></param>
        /// <param name="final_gp"></param>
        /// <param name="final_gl"></param>
        /// <param name="remarks"></param>
        public static void EnforceRepeatPolicy(Batch batch, double marks, int repeat_count, ExamAttendanceTypes attendance_type,
            double gp, string gl, out double final_gp, out string final_gl, out string remarks)
        {
            //return initial values
            final_gp = gp;
            // Outputs start as the incoming grade point and letter with empty remarks, so every
            // early return hands the grade back unchanged. Only grade letters are inspected below;
            // each change goes through the batch's grade schema so the letter and point stay in
            // step.
            final_gl = gl;
            remarks = string.Empty;

            //repeat policy for the batch is not set, so return initial values
            RepeatPolicy repeat_policy = null;

            //improvement option
            if (attendance_type == ExamAttendanceTypes.Improvement && batch.IsImprovementOptionEnabled && (batch.ImprovementPolicy != null))
            {
                // The improvement policy is chosen only for an Improvement attempt on a batch with
                // the option switched on and an improvement policy object present. This test
                // checks fewer conditions than improvement_is_enabled in ProcessResult:
                // UseRepeatPolicy and the policy names are not looked at here.
                repeat_policy = batch.ImprovementPolicy;
            }

            //repeat (backlog) policy
            else
            {
                // Every other attempt, Regular and Backlog included, uses the batch's repeat
                // policy, which may be null.
                repeat_policy = batch.RepeatPolicy;
            }

            //repeat policy is not specified, return initial values
            if (repeat_policy == null)
            {
                // No policy object at all means the caller's grade stands and remarks stay empty.
                return;
            }

            //fail grade for the batch
            string fail_grade = batch.GradeScaleSchema.FailGrade;

            //student failed the course, should be repeated
            if (gl == fail_grade)
            {
                // CanRepeatIfFailed writes its own grade into gl, replacing the fail grade that
                // led here, and the two cap checks below compare that new gl. A true result means
                // the course must be taken again: remarks become RepeatText and final_gl keeps the
                // fail grade it was given at the top.
                if (repeat_policy.CanRepeatIfFailed(repeat_count, out gl))
                {
                    remarks = RemarksTexts.RepeatText;
                }
                else
                {
                    // When the policy does not send the student back, the grade it returned
                    // becomes the final letter and its point is looked up in the batch's schema.
                    final_gl = gl;
                    final_gp = batch.GradeScaleSchema.GetGradePointFromGradeLetter(final_gl);
                }
            }

            //for subsquent repeats after first, we do maximum repeat policy judging
            if (repeat_count > 0)
            {
                // The caps apply only to retakes; a first attempt with repeat_count 0 keeps the
                // grade left by the fail handling above.
                if (repeat_policy.UseMaximumRepeatPolicy)
                {
                    int result = 0;
                    // CompareGrades reports through its return value whether the two letters can
                    // be compared in this schema and through result how they compare; the cap is
                    // applied only when it says comparable and result is 1.
                    bool is_comparable = batch.GradeScaleSchema.CompareGrades(gl, repeat_policy.MaximumRepeatPolicy.MaximumGrade, out result);

                    if (is_comparable && result == 1)
                    {
                        // The capped letter replaces the output, and the point is read back from
                        // the schema rather than kept, so letter and point always match.
                        final_gl = repeat_policy.MaximumRepeatPolicy.MaximumGrade;
                        final_gp = batch.GradeScaleSchema.GetGradePointFromGradeLetter(final_gl);
                    }
                }
            }

            //deduct it no matter it's first repeat or subsqeuent repeat
            if (repeat_count > 0 && repeat_policy.UseDeductPolicy)
            {
                int result = 0;
                // This test compares gl, not the final_gl the maximum-repeat cap may just have
                // set, so when both caps fire the deduct cap is what the outputs end with.
                // Example: gl A with a maximum-repeat cap of B+ and a deduct cap of B ends as B,
                // provided CompareGrades returns comparable with result 1 for both pairs.
                bool is_comparable = batch.GradeScaleSchema.CompareGrades(gl, repeat_policy.DeductPolicy.MaximumGrade, out result);

                if (is_comparable && result == 1)
                {
                    final_gl = repeat_policy.DeductPolicy.MaximumGrade;
                    final_gp = batch.GradeScaleSchema.GetGradePointFromGradeLetter(final_gl);
                }
            }
        }

        /// <summary>
        /// Processes the marks awarded applying repeat policies and grading schema
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="marks"></param>
        /// <param name="third_examiner_needed"></param>
        /// <param name="repeat_count"></param>
        /// <param name="attendance_type"></param>
        /// <param name="final_marks"></param>
        /// <param name="gp"></param>
        /// <param name="gl"></param>
        /// <param name="remarks"></param>
        public static void ProcessResult(Batch batch, double marks, bool third_examiner_needed,
            int repeat_count, ExamAttendanceTypes attendance_type,
            out double final_marks, out double gp, out string gl, out string remarks)
        {
            //start with initial values
            final_marks = marks;
            // Outputs start as the input marks, grade point 0, an empty letter and empty remarks.
            // The early return for a missing schema leaves them that way, so the caller sees the
            // stored marks with no grade.
            gp = 0;
            gl = "";
            remarks = string.Empty;

            //no grading schema
            if (batch.GradeScaleSchema == null || string.IsNullOrEmpty(batch.GradeScaleSchema.SchemaName))
            {
                // A schema object whose SchemaName is empty counts the same as no schema.
                return;
            }

            //which condition? original repeat policy or selected improvement policy
            bool repeat_policy_is_set = batch.RepeatPolicy != null
                && !string.IsNullOrEmpty(batch.RepeatPolicy.PolicyName)
                && batch.RepeatPolicy.UseRepeatPolicy;

            // The improvement policy only counts when the repeat policy is also set and the two
            // policies carry different names; an improvement policy that shares the repeat
            // policy's name is treated as not enabled, and such attempts follow the repeat
            // policy's path below.
            bool improvement_is_enabled = batch.IsImprovementOptionEnabled
                && batch.ImprovementPolicy != null
                && batch.ImprovementPolicy.UseRepeatPolicy
                && repeat_policy_is_set
                && batch.ImprovementPolicy.PolicyName != batch.RepeatPolicy.PolicyName;

            //deduct mark if no of times the course is repeated (for the first time) is > 0
            if (repeat_count > 0)
            {
                // An Improvement attempt with the improvement policy enabled uses only that
                // policy's deduction, even when it has none. Every other retake, including an
                // Improvement attempt whose policy is not enabled, uses the repeat policy's
                // deduction. Example: 72 marks with a deduction of 5 are graded as 67.
                if (attendance_type == ExamAttendanceTypes.Improvement
                    && improvement_is_enabled)
                {
                    //student chose improvement option
                    if (batch.ImprovementPolicy.UseDeductPolicy)
                    {
                        marks -= batch.ImprovementPolicy.DeductPolicy.NumberToDeduct;
                    }
                }
                else if (repeat_policy_is_set && batch.RepeatPolicy.UseDeductPolicy)
                {
                    //student backlogged
                    marks -= batch.RepeatPolicy.DeductPolicy.NumberToDeduct;
                }
            }

            // A deduction larger than the marks clamps to 0 instead of going negative: 3 marks
            // less a deduction of 5 are graded as 0.
            if (marks < 0)
            {
                marks = 0;
            }

            // Rounding comes after deduction and clamping, and the rounded figure is what both
            // final_marks and the grade lookup see.
            marks = RoundingService.RoundMarks(marks, 0);

            final_marks = marks;

            // The schema maps the rounded marks to a point and a letter; these are the grade
            // returned when the third-examiner check below stops before any repeat policy runs.
            batch.GradeScaleSchema.GetGradePointAndLetter(marks, out gp, out gl);

            #region FINAL EXAMINERS' MARKS ADEQUACY EXAM CHECK
            //SKIP if NOT final exam
            //we exit without processing as more examiners may still appear later
            if (third_examiner_needed)
            {
                // An outstanding third examiner stops processing with the plain schema grade and a
                // remark saying so; no repeat policy is applied, since the score can still change
                // once the third mark arrives.
                remarks = RemarksTexts.ThirdExaminerNeededText;

                return;
            }
            #endregion FINAL EXAMINERS' MARKS ADEQUACY EXAM CHECK

            #region APPLY REPEAT POLICY TO OBTAINED GRADE
            //either repeat policy or improvement exam policy is enabled
            if (repeat_policy_is_set || improvement_is_enabled)
            {
                // gp and gl are passed both as inputs and as outputs. The input values are copied
                // at the call, before the out parameters are written, so EnforceRepeatPolicy
                // starts from the schema grade; remarks is replaced by whatever that step returns.
                EnforceRepeatPolicy(batch, marks, repeat_count, attendance_type, gp, gl, out gp, out gl, out remarks);
            }
            //neither repeat policy nor improvement exam policy is enabled
            //we simple use the obtained grade and mark repeated if F
            //we skip thrid examiner and submission cmmt returns
            else
            {
                // Without any policy, the letter is compared with the literal F rather than the
                // schema's FailGrade, and only a match sets the repeat remark; every other letter
                // returns with empty remarks.
                if (gl == "F")
                {
                    remarks = RemarksTexts.RepeatText;
                }

                return;
            }
            #endregion APPLY REPEAT POLICY TO OBTAINED GRADE
        }

        /// <summary>
        /// Enforces repeat policy for a given course for a given student
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="marks"></param>
        /// <param name="repeat_count"></param>
        /// <param name="attendance_type"></param>
        /// <param name="gp"></param>
        /// <param name="gl"></param>
        /// <param name="final_gp"></param>
        /// <param name="final_gl"></param>
        /// <param name="is_completed"></param>
        public static void EnforceRepeatPolicy(Batch batch, double marks, int repeat_count, ExamAttendanceTypes attendance_type,
            double gp, string gl, out double final_gp, out string final_gl, out bool is_completed)
        {
            //return initial values
            final_gp = gp;
            final_gl = gl;
            // Same grade steps as the remarks overload, but the outcome is reported as
            // is_completed, which starts true: a grade counts as complete unless the fail check
            // below says the course must be retaken.
            is_completed = true;

            //repeat policy for the batch is not set, so return initial values
            RepeatPolicy repeat_policy = null;

            //improvement option
            if (attendance_type == ExamAttendanceTypes.Improvement && batch.IsImprovementOptionEnabled && (batch.ImprovementPolicy != null))
            {
                repeat_policy = batch.ImprovementPolicy;
            }

            //repeat (backlog) policy
            else
            {
                // ProcessResult calls this overload only when repeat_policy_is_set or
                // improvement_is_enabled is true, so in those calls a policy has been configured
                // on the batch.
                repeat_policy = batch.RepeatPolicy;
            }

            //fail grade for the batch
            string fail_grade = batch.GradeScaleSchema.FailGrade;

            //student failed the course, should be repeated
            if (gl == fail_grade)
            {
                // As in the other overload, gl is replaced by the grade CanRepeatIfFailed writes,
                // and the caps below compare that value. A true result marks the course incomplete
                // while final_gl keeps the fail grade set at the top.
                if (repeat_policy.CanRepeatIfFailed(repeat_count, out gl))
                {
                    is_completed = false;
                }
                else
                {
                    // A failed course the policy does not send back counts as complete, carrying
                    // the policy's grade and that grade's point from the schema.
                    final_gl = gl;
                    final_gp = batch.GradeScaleSchema.GetGradePointFromGradeLetter(final_gl);
                    is_completed = true;
                }
            }

            //for subsquent repeats after first, we do maximum repeat policy judging
            if (repeat_count > 0)
            {
                // The caps below change only the letter and point; is_completed as set above is
                // left untouched.
                if (repeat_policy.UseMaximumRepeatPolicy)
                {
                    int result = 0;
                    bool is_comparable = batch.GradeScaleSchema.CompareGrades(gl, repeat_policy.MaximumRepeatPolicy.MaximumGrade, out result);

                    if (is_comparable && result == 1)
                    {
                        final_gl = repeat_policy.MaximumRepeatPolicy.MaximumGrade;
                        final_gp = batch.GradeScaleSchema.GetGradePointFromGradeLetter(final_gl);
                    }
                }
            }

            //deduct it no matter it's first repeat or subsqeuent repeat
            if (repeat_count > 0 && repeat_policy.UseDeductPolicy)
            {
                int result = 0;
                // Compares gl rather than final_gl, so when both caps fire the deduct cap wins,
                // exactly as in the remarks overload.
                bool is_comparable = batch.GradeScaleSchema.CompareGrades(gl, repeat_policy.DeductPolicy.MaximumGrade, out result);

                if (is_comparable && result == 1)
                {
                    final_gl = repeat_policy.DeductPolicy.MaximumGrade;
                    final_gp = batch.GradeScaleSchema.GetGradePointFromGradeLetter(final_gl);
                }
            }
        }

        /// <summary>
        /// Processes the marks awarded applying repeat policies and grading schema
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="marks"></param>
        /// <param name="third_examiner_needed"></param>
        /// <param name="repeat_count"></param>
        /// <param name="attendance_type"></param>
        /// <param name="final_marks"></param>
        /// <param name="gp"></param>
        /// <param name="gl"></param>
        /// <param name="is_completed"></param>
        public static void ProcessResult(Batch batch, double marks, bool third_examiner_needed,
            int repeat_count, ExamAttendanceTypes attendance_type,
            out double final_marks, out double gp, out string gl, out bool is_completed)
        {
            //start with initial values
            final_marks = marks;
            // Mirrors the remarks overload step for step but reports is_completed in place of
            // remark text. It starts false, so a missing schema and a pending third examiner both
            // come back as incomplete.
            gp = 0;
            gl = "";
            is_completed = false;

            //no grading schema
            if (batch.GradeScaleSchema == null || string.IsNullOrEmpty(batch.GradeScaleSchema.SchemaName))
            {
                return;
            }

            //which condition? original repeat policy or selected improvement policy
            bool repeat_policy_is_set = batch.RepeatPolicy != null
                && !string.IsNullOrEmpty(batch.RepeatPolicy.PolicyName)
                && batch.RepeatPolicy.UseRepeatPolicy;

            // Same enabling rules as the remarks overload: improvement only counts alongside a set
            // repeat policy with a different policy name.
            bool improvement_is_enabled = batch.IsImprovementOptionEnabled
                && batch.ImprovementPolicy != null
                && batch.ImprovementPolicy.UseRepeatPolicy
                && repeat_policy_is_set
                && batch.ImprovementPolicy.PolicyName != batch.RepeatPolicy.PolicyName;

            //deduct mark if no of times the course is repeated (for the first time) is > 0
            if (repeat_count > 0)
            {
                // Deduction choice matches the remarks overload. Example: a backlog retake of 45
                // marks under a repeat policy that deducts 10 is graded on 35.
                if (attendance_type == ExamAttendanceTypes.Improvement
                    && improvement_is_enabled)
                {
                    //student chose improvement option
                    if (batch.ImprovementPolicy.UseDeductPolicy)
                    {
                        marks -= batch.ImprovementPolicy.DeductPolicy.NumberToDeduct;
                    }
                }
                else if (repeat_policy_is_set && batch.RepeatPolicy.UseDeductPolicy)
                {
                    //student backlogged
                    marks -= batch.RepeatPolicy.DeductPolicy.NumberToDeduct;
                }
            }

            // Clamping before rounding keeps the graded figure at 0 or above.
            if (marks < 0)
            {
                marks = 0;
            }

            marks = RoundingService.RoundMarks(marks, 0);

            final_marks = marks;

            //no thrid examiner stuff is needed here, we simply obtain the grade
            batch.GradeScaleSchema.GetGradePointAndLetter(marks, out gp, out gl);

            #region FINAL EXAMINERS' MARKS ADEQUACY EXAM CHECK
            //SKIP if NOT final exam
            //we exit without processing as more examiners may still appear later
            if (third_examiner_needed)
            {
                // A pending third examiner returns with the schema grade and is_completed still
                // false, which keeps the course out of completed credit and grade-point totals in
                // the table builders.
                return;
            }
            #endregion FINAL EXAMINERS' MARKS ADEQUACY EXAM CHECK

            #region APPLY REPEAT POLICY TO OBTAINED GRADE
            //either repeat policy or improvement exam policy is enabled
            if (repeat_policy_is_set || improvement_is_enabled)
            {
                // Completion comes from the policy step, which starts from true and turns false
                // only for a fail grade the policy sends back for retaking.
                EnforceRepeatPolicy(batch, marks, repeat_count, attendance_type, gp, gl, out gp, out gl, out is_completed);
            }
            //neither repeat policy nor improvement exam policy is enabled
            //we simple use the obtained grade and mark repeated if F
            //we skip thrid examiner and submission cmmt returns
            else
            {
                // Without any policy, any letter other than the literal F completes the course; F
                // leaves is_completed false.
                if (gl != "F")
                {
                    is_completed = true;
                }

                return;
            }
            #endregion APPLY REPEAT POLICY TO OBTAINED GRADE
        }

        /// <summary>
        /// Convenient method to save marks for a given course for a given student
        /// </summary>
        /// <param name="student_id"></param>
        /// <param name="course_id"></param>
        /// <param name="marks"></param>
        /// <param name="remarks"></param>
        public static bool SetMarks( int student_id, string course_id,
            string marks, string remarks = "", string updated_by = "",
            string input_source = "")
        {
            // Passes every argument straight to DBClient and returns its result; marks is a string
            // here and is not parsed or checked before the call.
            return DBClient.SetStudentCourseMarks(student_id, course_id, marks, remarks, updated_by, input_source);
        }

        /// <summary>
        /// Convenient method to get marks for a given course for a given student
        /// </summary>
        /// <param name="student_id"></param>
        /// <param name="course_id"></param>
        /// <returns></returns>
        public static double GetMarks(int student_id, string course_id)
        {
            // Returns the stored figure from DBClient as it is; no deduction, rounding or grading
            // is applied, unlike the marks built by GetCourseResult.
            return DBClient.GetMarksObtained(student_id, course_id);
        }

        /// <summary>
        /// Returns course results of all students currently in the batch for a given course
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="course"></param>
        /// <param name="students_concentration_dictionary">Default is null.
        /// Pass a dictionary object to optimize the execution time.
        /// The dictionary will contain student's db_index as key and their concentration id as value</param>
        /// <returns></returns>
        public static List<CourseResult> GetCourseResult(Batch batch, AssignedCourse course,
            Dictionary<int, int> students_concentration_dictionary = null)
        {
            //List of CourseResult to be returned
            List<CourseResult> results = new List<CourseResult>();

            // A course without a valid batch is given the batch argument, which changes the
            // caller's AssignedCourse object before any database call reads it.
            if (course.Batch == null || !course.Batch.IsValid)
            {
                course.Batch = batch;
            }

            //Exam has been held for the course?
            if (DBClient.HasExamHeld(course))
            {
                //Load results
                //Sitting stuff
                DataTable tbl = DBClient.LoadCourseResults(course);

                #region Students choices stuff
                // Maps a concentration id to whether this course is excluded from that
                // concentration, so each concentration is queried once per call. It is created
                // only when elective filtering is on and
                // can_show_course_according_to_concentrations is false, which is exactly when the
                // loop's concentration path can run.
                Dictionary<int, bool> elective_course_availability_cache = null;

                // Elective filtering applies only to elective courses from the batch's enrollment
                // start term onward; for core courses and earlier terms every row from the result
                // query is listed.
                bool is_elective_course_registration_enabled = batch.IsCourseEnrollmentManagementEnabled
                    && course.IsElective
                    && (course.Term >= batch.CourseEnrollmentManagementEnabledFromTerm);

                bool is_concentration_management_enabled = batch.IsConcentrationManagementEnabled
                    && batch.HasConcentrations()
                    && (course.Term >= batch.ConcentrationManagementEnabledFromTerm);

                // True means students see this elective only if they enrolled in it individually:
                // either concentrations are off, or the course sits in no concentration
                // curriculum. The curriculum query runs only when concentration management is on,
                // through short-circuit evaluation. False, with elective filtering on, means
                // availability is judged by each student's concentration instead.
                bool can_show_course_according_to_concentrations = is_elective_course_registration_enabled
                    && (!is_concentration_management_enabled
                            || (is_concentration_management_enabled && !DBClient.IsCourseIncludedInAnyConcentrationsCurriculum(course)));

                if (is_elective_course_registration_enabled && !can_show_course_according_to_concentrations)
                {
                    elective_course_availability_cache = new Dictionary<int, bool>();
                }
                #endregion

                // StudentIDGetter is static and shared across the program: it is reset and its
                // cache turned off before reading rows. CachedBatches is read right after
                // GetIDFromDBIndex for the same batch_id in each row.
                StudentIDGetter.Reset();
                StudentIDGetter.UseCache = false;

                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    try
                    {
                        // int.Parse throws on a missing or non-numeric index; the catch at the end
                        // of the loop logs the error and that row is left out of the results.
                        int student_index = int.Parse(tbl.Rows[i]["student_index"].ToString());

                        #region Students choices check
                        if (is_elective_course_registration_enabled)
                        {
                            bool skip_record = false;
                            if (can_show_course_according_to_concentrations)
                            {
                                //specific courses are enrolled from registration
                                if (!DBClient.IsStudentEnrolledInCourse(student_index, course.DB_Index))
                                {
                                    // A student who did not enroll in this elective is left out of
                                    // its listing.
                                    skip_record = true;
                                }
                            }
                            else
                            {
                                //the course is available for all students who are enrolled in a concentration
                                int student_concentration_id = -1;
                                // A caller-supplied dictionary works as a memo of student
                                // concentration ids and is filled in here, so the caller's object
                                // grows across calls and can be shared between several courses of
                                // the same batch. Without one, every row on this path costs a
                                // database call.
                                if (students_concentration_dictionary != null)
                                {
                                    if (students_concentration_dictionary.ContainsKey(student_index))
                                    {
                                        student_concentration_id = students_concentration_dictionary[student_index];
                                    }
                                    else
                                    {
                                        student_concentration_id = DBClient.GetStudentConcentrationID(student_index);
                                        students_concentration_dictionary.Add(student_index, student_concentration_id);
                                    }
                                }
                                else
                                {
                                    student_concentration_id = DBClient.GetStudentConcentrationID(student_index);
                                }

                                // A student with no concentration, an id of 0 or below, keeps
                                // skip_record false and is listed; only concentration members are
                                // checked against the exclusion.
                                if (student_concentration_id > 0)
                                {
                                    if (elective_course_availability_cache.ContainsKey(student_concentration_id))
                                    {
                                        skip_record = elective_course_availability_cache[student_concentration_id];
                                    }
                                    else
                                    {
                                        // The cached answer is per concentration, not per student:
                                        // once one member's concentration has been checked, every
                                        // other member of it reuses the same answer.
                                        bool course_is_not_available_for_the_concentration = DBClient.IsCourseExcludedFromConcentrationCurriculum(student_concentration_id, course.DB_Index);

                                        elective_course_availability_cache.Add(student_concentration_id, course_is_not_available_for_the_concentration);

                                        skip_record = course_is_not_available_for_the_concentration;
                                    }
                                }
                            }

                            if (skip_record)
                            {
                                continue;
                            }
                        }
                        #endregion

                        // Identity fields come from the row. The display ID is built by
                        // StudentIDGetter from the batch, actual id, roll, hall and sex, and
                        // Session comes from the cached batch's SessionStart; if that lookup
                        // fails, the exception is caught below and the student gets no entry.
                        CourseResult result = new CourseResult();
                        int batch_id = int.Parse(tbl.Rows[i]["batch_id"].ToString());
                        string actual_id = tbl.Rows[i]["actual_student_id"].ToString();
                        int roll = int.Parse(tbl.Rows[i]["roll"].ToString());
                        string hall = tbl.Rows[i]["hall"].ToString();
                        string sex = tbl.Rows[i]["sex"].ToString();
                        string first_name = tbl.Rows[i]["first_name"].GetString();
                        string last_name = tbl.Rows[i]["last_name"].GetString();
                        string id = StudentIDGetter.GetIDFromDBIndex(student_index, batch_id, actual_id, roll, hall, sex);
                        result.StudentIndex = student_index;
                        result.StudentName = first_name + " " + last_name;
                        result.Roll = roll;
                        result.Session = StudentIDGetter.CachedBatches[batch_id].SessionStart;
                        result.StudentID = id;

                        string remarks = string.Empty;
                        double marks = 0;
                        bool attended = false;
                        int repeat_count = 0;
                        bool need_third_examiner = false;
                        bool incomplete_evaluation = false;

                        // TryParse leaves false and 0 when the text does not parse, so an
                        // unreadable attended flag reads as absent and an unreadable repeat count
                        // as a first attempt.
                        bool.TryParse(tbl.Rows[i]["attended"].ToString(), out attended);
                        int.TryParse(tbl.Rows[i]["repeat_count"].ToString(), out repeat_count);

                        string attendance_type = tbl.Rows[i]["attendance_type"].ToString();
                        //normal or non optional repeat
                        ExamAttendanceTypes attnd_type = ParseExamAttendanceType(attendance_type);

                        //repeated
                        if (attnd_type == ExamAttendanceTypes.Regular)
                        {
                            // A Regular attempt with an earlier sitting is relabelled Backlog,
                            // while Improvement is kept as stored. Example: attendance_type
                            // regular with repeat_count 2 is handled as Backlog for deductions,
                            // policy choice and remarks.
                            if (repeat_count > 0)
                            {
                                attnd_type = ExamAttendanceTypes.Backlog;
                            }
                        }

                        if (attended)
                        {
                            //marks NOT obtained
                            if (!double.TryParse(tbl.Rows[i]["marks_obtained"].ToString(), out marks))
                            {
                                // The student sat the exam but has no parsable marks: the row
                                // shows NotEvaluated and is labelled Regular whatever the stored
                                // type, which also keeps the default Backlogged or Improved remark
                                // from being added later.
                                remarks = RemarksTexts.NotEvaluated;
                                result.AttendanceType = ExamAttendanceTypes.Regular;
                            }
                            else //marks obtained
                            {
                                // The stored third-examiner flag decides whether ProcessResult
                                // stops before the repeat policy and returns the third-examiner
                                // remark.
                                bool.TryParse(tbl.Rows[i]["third_examiner_needed"].ToString(), out need_third_examiner);

                                bool.TryParse(tbl.Rows[i]["incomplete_evaluation"].ToString(), out incomplete_evaluation);

                                //these are not actually used in the following operation
                                double final_grade_point = 0;
                                // ProcessResult fills both of these, and both are copied into the
                                // result's GradePoint and GradeLetter below.
                                string final_grade_letter = "";

                                //we simply obtain the final score after applying repeat policy or improvement exam option
                                ProcessResult(batch, marks, need_third_examiner, repeat_count, attnd_type,
                                    out marks, out final_grade_point, out final_grade_letter, out remarks);

                                // The incomplete-evaluation note is added only when ProcessResult
                                // produced no remark of its own, so a repeat or third-examiner
                                // remark takes precedence over it.
                                if (string.IsNullOrEmpty(remarks))
                                {
                                    if (incomplete_evaluation)
                                    {
                                        remarks = RemarksTexts.IncompleteEvaluationText;
                                    }
                                }

                                // marks now holds the value ProcessResult returned, after
                                // deduction, clamping and rounding, not the stored figure; the
                                // grade point is stored as the string RoundingService formats.
                                result.MarksObtained = marks.ToString();
                                result.GradePoint = RoundingService.FormatGPAsString(final_grade_point);
                                result.GradeLetter = final_grade_letter;
                                result.AttendanceType = attnd_type;
                            }
                        }
                        else
                        {
                            // An absent student gets no marks or grade, only the remark and the
                            // Unattended type.
                            remarks = RemarksTexts.DidnotAttendExamText;
                            result.AttendanceType = ExamAttendanceTypes.Unattended;
                        }

                        result.RepeatCount = repeat_count;

                        //Write the step
                        if (string.IsNullOrEmpty(remarks) && (result.AttendanceType != ExamAttendanceTypes.Regular && result.AttendanceType != ExamAttendanceTypes.Unattended))
                        {
                            // A default remark is written only for retake types when nothing else
                            // was said: Improvement gives Improved, and Backlog, including a
                            // Regular retake relabelled above, gives Backlogged.
                            remarks = (result.AttendanceType == ExamAttendanceTypes.Improvement) ? RemarksTexts.Improved : RemarksTexts.Backlogged;
                        }

                        result.Remarks = remarks;

                        results.Add(result);
                    }
                    catch (Exception ex)
                    {
                        // Any failure in one row is logged through the UI messenger and the loop
                        // continues; that student is simply missing from the returned list.
                        UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                    }
                }

                // Newest session first, then ascending roll; LINQ ordering is stable, so rows with
                // equal keys keep the order of the result query.
                results = results.OrderByDescending(b => b.Session).ThenBy(a => a.Roll).ToList();
            }

            // When no exam has been held for the course, the list comes back empty.
            return results;
        }

        /// <summary>
        /// Returns course results of all students currently in the batch for a given course
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="course"></param>
        /// <returns></returns>
        public static List<CourseAnalysisData> GetCourseResultForAnalysis(Batch batch, AssignedCourse course)
        {
            //List of CourseResult to be returned
            List<CourseAnalysisData> results = new List<CourseAnalysisData>();

            // Same flow and same filtering as GetCourseResult, but each row becomes a
            // CourseAnalysisData that keeps numbers rather than formatted strings and also carries
            // the student's sex. As there, an invalid course.Batch is replaced by the batch
            // argument.
            if (course.Batch == null || !course.Batch.IsValid)
            {
                course.Batch = batch;
            }

            //Exam has been held for the course?
            if (DBClient.HasExamHeld(course))
            {
                //Load results
                //Sitting stuff
                DataTable tbl = DBClient.LoadCourseResults(course);

                #region Students choices stuff
                Dictionary<int, bool> elective_course_availability_cache = null;

                bool is_elective_course_registration_enabled = batch.IsCourseEnrollmentManagementEnabled
                    && course.IsElective
                    && (course.Term >= batch.CourseEnrollmentManagementEnabledFromTerm);

                bool is_concentration_management_enabled = batch.IsConcentrationManagementEnabled
                    && batch.HasConcentrations()
                    && (course.Term >= batch.ConcentrationManagementEnabledFromTerm);

                // Same availability rule as GetCourseResult: individual enrollment decides when
                // the course belongs to no concentration, the student's concentration decides
                // otherwise.
                bool can_show_course_according_to_concentrations = is_elective_course_registration_enabled
                    && (!is_concentration_management_enabled
                            || (is_concentration_management_enabled && !DBClient.IsCourseIncludedInAnyConcentrationsCurriculum(course)));

                if (is_elective_course_registration_enabled && !can_show_course_according_to_concentrations)
                {
                    elective_course_availability_cache = new Dictionary<int, bool>();
                }
                #endregion

                // The shared StudentIDGetter is reset with its cache off before rows are read, as
                // in GetCourseResult.
                StudentIDGetter.Reset();
                StudentIDGetter.UseCache = false;

                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    try
                    {
                        int student_index = int.Parse(tbl.Rows[i]["student_index"].ToString());

                        #region Students choices check
                        if (is_elective_course_registration_enabled)
                        {
                            bool skip_record = false;
                            if (can_show_course_according_to_concentrations)
                            {
                                //specific courses are enrolled from registration
                                if (!DBClient.IsStudentEnrolledInCourse(student_index, course.DB_Index))
                                {
                                    skip_record = true;
                                }
                            }
                            else
                            {
                                //the course is available for all students who are enrolled in a concentration
                                int student_concentration_id = DBClient.GetStudentConcentrationID(student_index);

                                // There is no memo argument here, so on this path the
                                // concentration id is fetched from the database for every row;
                                // only the per-concentration exclusion answer is cached.
                                if (student_concentration_id > 0)
                                {
                                    if (elective_course_availability_cache.ContainsKey(student_concentration_id))
                                    {
                                        skip_record = elective_course_availability_cache[student_concentration_id];
                                    }
                                    else
                                    {
                                        bool course_is_not_available_for_the_concentration = DBClient.IsCourseExcludedFromConcentrationCurriculum(student_concentration_id, course.DB_Index);

                                        elective_course_availability_cache.Add(student_concentration_id, course_is_not_available_for_the_concentration);

                                        skip_record = course_is_not_available_for_the_concentration;
                                    }
                                }
                            }

                            if (skip_record)
                            {
                                continue;
                            }
                        }
                        #endregion

                        CourseAnalysisData result = new CourseAnalysisData();
                        int batch_id = int.Parse(tbl.Rows[i]["batch_id"].ToString());
                        string actual_id = tbl.Rows[i]["actual_student_id"].ToString();
                        int roll = int.Parse(tbl.Rows[i]["roll"].ToString());
                        string hall = tbl.Rows[i]["hall"].ToString();
                        string sex = tbl.Rows[i]["sex"].ToString();
                        string first_name = tbl.Rows[i]["first_name"].GetString();
                        string last_name = tbl.Rows[i]["last_name"].GetString();
                        string id = StudentIDGetter.GetIDFromDBIndex(student_index, batch_id, actual_id, roll, hall, sex);
                        result.StudentIndex = student_index;
                        result.StudentName = first_name + " " + last_name;
                        result.Roll = roll;
                        result.Session = StudentIDGetter.CachedBatches[batch_id].SessionStart;
                        result.StudentID = id;
                        // Sex is kept on the result only in this analysis form.
                        result.Sex = sex;

                        string remarks = string.Empty;
                        double marks = 0;
                        int repeat_count = 0;
                        bool attended = false;
                        bool need_third_examiner = false;
                        bool incomplete_evaluation = false;

                        int.TryParse(tbl.Rows[i]["repeat_count"].ToString(), out repeat_count);
                        bool.TryParse(tbl.Rows[i]["attended"].ToString(), out attended);

                        string attendance_type = tbl.Rows[i]["attendance_type"].ToString();
                        //normal or non optional repeat
                        ExamAttendanceTypes attnd_type = ParseExamAttendanceType(attendance_type);

                        //repeated
                        if (attnd_type == ExamAttendanceTypes.Regular)
                        {
                            if (repeat_count > 0)
                            {
                                attnd_type = ExamAttendanceTypes.Backlog;
                            }
                        }

                        if (attended)
                        {
                            //marks NOT obtained
                            if (!double.TryParse(tbl.Rows[i]["marks_obtained"].ToString(), out marks))
                            {
                                remarks = RemarksTexts.NotEvaluated;
                                // No parsable marks: NotEvaluated with the Regular label, so no
                                // default retake remark is added later.
                                result.AttendanceType = ExamAttendanceTypes.Regular;
                            }
                            else //marks obtained
                            {
                                bool.TryParse(tbl.Rows[i]["third_examiner_needed"].ToString(), out need_third_examiner);

                                bool.TryParse(tbl.Rows[i]["incomplete_evaluation"].ToString(), out incomplete_evaluation);

                                //these variables are optional, used only for internal purporse
                                double final_grade_point = 0;
                                // ProcessResult fills both, and they are stored on the result
                                // below as plain numbers and text.
                                string final_grade_letter = "";

                                //we simply obtain the final score after applying repeat policy or improvement exam option
                                ProcessResult(batch, marks, need_third_examiner, repeat_count, attnd_type,
                                    out marks, out final_grade_point, out final_grade_letter, out remarks);

                                if (string.IsNullOrEmpty(remarks))
                                {
                                    if (incomplete_evaluation)
                                    {
                                        remarks = RemarksTexts.IncompleteEvaluationText;
                                    }
                                }

                                // Values stay numeric: MarksObtained is the processed marks and
                                // GradePoint the unformatted double, where GetCourseResult stores
                                // strings and formats the point.
                                result.MarksObtained = marks;
                                result.GradePoint = final_grade_point;
                                result.GradeLetter = final_grade_letter;
                                result.AttendanceType = attnd_type;
                            }
                        }
                        else
                        {
                            remarks = RemarksTexts.DidnotAttendExamText;
                            result.AttendanceType = ExamAttendanceTypes.Unattended;
                        }

                        result.RepeatCount = repeat_count;

                        //Write the step
                        if (string.IsNullOrEmpty(remarks) && (result.AttendanceType != ExamAttendanceTypes.Regular && result.AttendanceType != ExamAttendanceTypes.Unattended))
                        {
                            remarks = (result.AttendanceType == ExamAttendanceTypes.Improvement) ? RemarksTexts.Improved : RemarksTexts.Backlogged;
                        }

                        result.Remarks = remarks;

                        results.Add(result);
                    }
                    catch (Exception ex)
                    {
                        // A failing row is logged and left out; the remaining rows are still
                        // processed.
                        UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                    }
                }

                // Same ordering as GetCourseResult: newest session first, then ascending roll.
                results = results.OrderByDescending(b => b.Session).ThenBy(a => a.Roll).ToList();
            }

            return results;
        }

        /// <summary>
        /// Returns result of all courses taken by a student between specified term range
        /// </summary>
        /// <param name="student"></param>
        /// <param name="start_term">Inclusive</param>
        /// <param name="end_term">Inclusive</param>
        /// <param name="sort_by_course_value">Default value is true.
        /// Result list will be sorted by course value if it is set to true.
        /// Otherwise result will appear just as it is loaded from the database</param>
        /// <returns></returns>
        public static List<StudentResult> GetStudentResults(Student student, int start_term = -1, int end_term = -1, bool sort_by_course_value = true)
        {
            // Two lists are kept so minor courses can be appended after all others; both fill in
            // database order.
            List<StudentResult> results = new List<StudentResult>();
            //Only minor courses are contained in this list
            //We postpone minor courses in order to accomodate
            //them at the end of the academic transcript
            List<StudentResult> minor_courses_result = new List<StudentResult>();

            // Policies, term names, feature switches and start terms all come from the student's
            // current batch.
            Batch student_batch = student.CurrentBatch;

            //Requesting tha UI to show the work prompt
            UIMessengerService.PostState("MainWindow", "WaitingText", "Collecting data..");

            // Custom term names are loaded before the loop so GetFullTermName can label every
            // row's term.
            student_batch.LoadCustomTermNames();

            bool is_elective_course_registration_enabled = student_batch.IsCourseEnrollmentManagementEnabled;
            // Unlike the course-level listings, the enrollment switch here is taken for the whole
            // batch, and the two start terms are applied per row inside the loop.
            bool is_concentration_management_enabled = student_batch.IsConcentrationManagementEnabled && student_batch.HasConcentrations();
            int student_concentration_id = -1;

            int course_choice_management_from_term = student_batch.CourseEnrollmentManagementEnabledFromTerm;
            int concentration_management_from_term = student_batch.ConcentrationManagementEnabledFromTerm;

            if (is_concentration_management_enabled)
            {
                // The student's concentration is fetched once per call rather than per course; -1
                // stays when concentration management is off, which switches the concentration
                // check below off.
                student_concentration_id = DBClient.GetStudentConcentrationID(student.DB_Index);
            }

            DataTable tbl = null;

            //We are interested only within a term range
            //get all the results in that term range
            if (end_term > 0)
            {
                // An end_term above 0 loads a range, starting at start_term when that is above 0
                // and at term 1 otherwise; an end_term of 0 or below loads every result and
                // ignores start_term. Example: (3, 5) loads terms 3 to 5, (-1, 5) loads 1 to 5,
                // and (3, -1) loads all terms.
                if (start_term > 0)
                {
                    tbl = DBClient.LoadStudentTermRangeResults(student.DB_Index, start_term, end_term);
                }
                else
                {
                    tbl = DBClient.LoadStudentTermRangeResults(student.DB_Index, 1, end_term);
                }
            }
            //We are interested in the entire results :-)
            else
            {
                tbl = DBClient.LoadStudentResults(student.DB_Index);
            }

            // The progress figure uses integer division, so with 3 rows it reads 33, 66 and 100
            // percent; with no rows the loop never runs, so max_iter 0 is never divided by.
            int max_iter = tbl.Rows.Count;

            for (int i = 0; i < tbl.Rows.Count; i++)
            {
                /*
                 * Make the work prompt percentage adjustment
                 */
                UIMessengerService.PostState("MainWindow", "WaitingText",
                    "Collecting data..." + (((i + 1) * 100) / max_iter) + "%");
                
                try
                {
                    // ToInt and ToBool come from the LORVOTIA extensions; here they are called
                    // with 0 and false as their fallback arguments, while the term goes through
                    // TryParse and stays 0 when unreadable.
                    int curriculum_course_index = tbl.Rows[i]["curriculum_course_index"].ToString().ToInt(0);
                    int current_term = 0;
                    int.TryParse(tbl.Rows[i]["term"].ToString(), out current_term);

                    //if is elective course registration enabled
                    bool is_elective = tbl.Rows[i]["is_elective"].GetString().ToBool(false);

                    if (is_elective_course_registration_enabled)
                    {
                        // Only electives from the enrollment start term onward are checked; core
                        // courses and earlier electives are always listed.
                        if (is_elective && current_term >= course_choice_management_from_term)
                        {
                            // A course tied to any concentration is open only to members of a
                            // concentration whose curriculum includes it, even if the student also
                            // enrolled individually. A course tied to none, a student without a
                            // concentration, or a term before the concentration start term falls
                            // back to the individual enrollment check.
                            bool elective_course_available_for_student = false;
                            //check the course is available for the whole batch or not
                            bool course_is_availabe_for_whole_batch = true;

                            //if concentration management is enabled, course is a elective course, and the current student has a concentration,
                            //check whether the course is available only for specific concentrations or not
                            if (is_concentration_management_enabled && student_concentration_id > 0
                                && current_term >= concentration_management_from_term
                                && DBClient.IsCourseIncludedInAnyConcentrationsCurriculum(curriculum_course_index))
                            {
                                //check the student's concentration first because
                                //there may be specific courses as well as concentrations's
                                //we choose the given student's prefernece over all other choices
                                //if any of these two, then the flag 'course_is_availabe_for_whole_batch'
                                //is set to false automatically
                                if (DBClient.IsCourseIncludedInConcentrationCurriculum(student_concentration_id, curriculum_course_index))
                                {
                                    elective_course_available_for_student = true;
                                }
                                //this is a specific course for a particular concentration
                                course_is_availabe_for_whole_batch = false;
                            }

                            //if the course was meant to be specific to curriculum, we now check
                            //whether the student who is asking for this course is in the list of students
                            //to whom this course is specific to
                            if (course_is_availabe_for_whole_batch
                                && DBClient.IsStudentEnrolledInCourse(student.DB_Index, curriculum_course_index))
                            {
                                elective_course_available_for_student = true;
                            }

                            //we skip this course
                            if (!elective_course_available_for_student)
                            {
                                // An elective the student may not take is left out of the
                                // transcript entirely rather than listed as incomplete.
                                continue;
                            }
                        }
                    }

                    StudentResult result = new StudentResult();
                    result.CourseID = tbl.Rows[i]["course_id"].ToString();
                    result.CourseTitle = tbl.Rows[i]["course_title"].ToString();
                    result.CourseType = tbl.Rows[i]["course_type"].ToString();
                    result.CourseValue = tbl.Rows[i]["course_value"].ToString();

                    //set the default value but mark flag as false
                    string remarks = string.Empty;
                    // is_completed starts true and each path below that leaves the course
                    // unfinished turns it false: no parsable marks, a remark from ProcessResult,
                    // absence, no exam held, or an error while reading the exam columns. The
                    // incomplete-evaluation note on its own does not turn it false.
                    bool is_completed = true;

                    // A term of 0 or below, including one that failed to parse, is shown as
                    // Unknown term with Term 0.
                    if (current_term > 0)
                    {
                        result.Term = current_term;
                        result.TermText = student_batch.GetFullTermName(current_term);
                    }
                    else
                    {
                        result.Term = 0;
                        result.TermText = "Unknown term";
                    }

                    double credits = 0;
                    // Credits that fail to parse count as 0.
                    double.TryParse(tbl.Rows[i]["credits"].ToString(), out credits);
                    result.Credits = credits;

                    // This inner try covers only the exam columns, so a failure here still
                    // produces a course row, marked ExamNotHeld and incomplete; the outer catch,
                    // by contrast, drops the course.
                    try
                    {
                        bool exam_held = false;
                        bool.TryParse(tbl.Rows[i]["exam_held"].ToString(), out exam_held);

                        if (exam_held)
                        {
                            double marks = 0;
                            bool attended = false;
                            int repeat_count = 0;
                            bool need_third_examiner = false;
                            bool incomplete_evaluation = false;

                            // Here the attended flag and repeat count go through the extension
                            // parsers with 0 and false as fallback arguments, where the course
                            // listings use TryParse.
                            repeat_count = tbl.Rows[i]["repeat_count"].ToString().ToInt(0);
                            attended = tbl.Rows[i]["attended"].ToString().ToBool(false);

                            string attendance_type = tbl.Rows[i]["attendance_type"].ToString();
                            //normal or non optional repeat
                            ExamAttendanceTypes attnd_type = ParseExamAttendanceType(attendance_type);

                            //repeated
                            if (attnd_type == ExamAttendanceTypes.Regular)
                            {
                                // Same relabelling as in the course listings: a Regular attempt
                                // with an earlier sitting is handled as Backlog.
                                if (repeat_count > 0)
                                {
                                    attnd_type = ExamAttendanceTypes.Backlog;
                                }
                            }

                            if (attended)
                            {
                                //marks NOT obtained
                                if (!double.TryParse(tbl.Rows[i]["marks"].ToString(), out marks))
                                {
                                    // The marks column is named marks in this query, not
                                    // marks_obtained as in the course queries; unparsable text
                                    // means not evaluated and not complete.
                                    remarks = RemarksTexts.NotEvaluated;
                                    is_completed = false;
                                    result.AttendanceType = ExamAttendanceTypes.Regular;
                                }
                                else //marks obtained
                                {
                                    bool.TryParse(tbl.Rows[i]["third_examiner_needed"].ToString(), out need_third_examiner);

                                    bool.TryParse(tbl.Rows[i]["incomplete_evaluation"].ToString(), out incomplete_evaluation);

                                    //these are not actually used in the following operation
                                    double final_grade_point = 0;
                                    // ProcessResult runs with the student's current batch and
                                    // writes marks, grade point, letter and remarks back for this
                                    // row.
                                    string final_grade_letter = "";

                                    //we simply obtain the final score after applying repeat policy or improvement exam option
                                    ProcessResult(student_batch, marks, need_third_examiner, repeat_count, attnd_type,
                                        out marks, out final_grade_point, out final_grade_letter, out remarks);

                                    if (string.IsNullOrEmpty(remarks))
                                    {
                                        if (incomplete_evaluation)
                                        {
                                            remarks = RemarksTexts.IncompleteEvaluationText;
                                        }
                                    }
                                    else
                                    {
                                        // Any remark from ProcessResult, such as a repeat or
                                        // third-examiner note, means the course does not count as
                                        // finished.
                                        is_completed = false;
                                    }

                                    // Marks here are the processed value after deduction, clamping
                                    // and rounding.
                                    result.Marks = marks;
                                    result.GradePoint = final_grade_point;
                                    result.GradeLetter = final_grade_letter;
                                    result.AttendanceType = attnd_type;
                                }
                            }
                            else
                            {
                                // Absence leaves the grade unset, adds the remark and counts the
                                // course as incomplete.
                                remarks = RemarksTexts.DidnotAttendExamText;
                                is_completed = false;
                                result.AttendanceType = ExamAttendanceTypes.Unattended;
                            }

                            result.RepeatCount = repeat_count;
                        }
                        else
                        {
                            // A course with no exam held still appears on the transcript, with the
                            // ExamNotHeld remark and as incomplete.
                            remarks = RemarksTexts.ExamNotHeld;
                            is_completed = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error inside the exam block is logged and shown as ExamNotHeld, so
                        // the course stays on the transcript rather than vanishing.
                        UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                        remarks = RemarksTexts.ExamNotHeld;
                        is_completed = false;
                    }

                    //Write the step
                    if (string.IsNullOrEmpty(remarks) && (result.AttendanceType != ExamAttendanceTypes.Regular && result.AttendanceType != ExamAttendanceTypes.Unattended))
                    {
                        // A default retake remark is written only when no other remark exists and
                        // the type is a retake type.
                        remarks = (result.AttendanceType == ExamAttendanceTypes.Improvement) ? RemarksTexts.Improved : RemarksTexts.Backlogged;
                    }

                    result.Remarks = remarks;
                    result.IsCompleted = is_completed;

                    // When sorting by course value, courses whose CourseValue is exactly Minor,
                    // case included, are held back in load order and appended after all other
                    // courses; with sorting off, every row keeps database order.
                    if (sort_by_course_value && result.CourseValue == "Minor")
                    {
                        minor_courses_result.Add(result);
                    }
                    else
                    {
                        results.Add(result);
                    }
                }
                catch (Exception ex)
                {
                    // An error outside the inner block is logged and drops this course from the
                    // results.
                    UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                }
            }

            // The loaded table is disposed before returning; only the StudentResult objects built
            // from it leave the method.
            tbl.Dispose();

            //Postponed minor results come at the end of the academic transcript
            if (minor_courses_result.Count > 0)
            {
                results.AddRange(minor_courses_result);
            }

            return results;
        }

        /// <summary>
        /// Returns result of all students of the batch for a given term.
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="term"></param>
        /// <returns></returns>
        public static DataTable GetStudentsTermResultsAsDataTable(Batch batch, int term)
        {
            // Passes term as start_term with end_term left at -1, which LoadStudentResults turns
            // into a single-term load and which also fixes the term used for the student list
            // query.
            return GetStudentsResultsAsDataTable(batch, term);
        }

        /// <summary>
        /// Returns final results (i.e. result of all the terms) of all students of the batch.
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        public static DataTable GetStudentsFinalResultsAsDataTable(Batch batch)
        {
            // All defaults: every term of each student is loaded, and the last term considered for
            // elective rules is the batch's NumberOfTerms.
            return GetStudentsResultsAsDataTable(batch);
        }

        public static DataTable GetStudentsFinalResultsAsDataTable2(Batch batch)
        {
            // Same arguments routed through the second table builder, which does not log
            // per-student failures.
            return GetStudentsResultsAsDataTable2(batch);
        }

        /// <summary>
        /// Returns result of students using the specified criteria.
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="start_term"></param>
        /// <param name="end_term"></param>
        /// <param name="students">Default is null.
        /// Pass a list of Student objects to optimize the execution time</param>
        /// <returns></returns>
        public static DataTable GetStudentsResultsAsDataTable(Batch batch, int start_term = -1, int end_term = -1,
            List<Student> students = null)
        {
            // A null batch returns null rather than an empty table.
            if (batch == null)
            {
                return null;
            }

            //Requesting tha UI to show the work prompt
            UIMessengerService.PostState("MainWindow", "WaitingText", "Collecting data..");

            DataTable result = null;

            using (DataTable resultant_tbl = new DataTable())
            {
                resultant_tbl.Columns.Add("db_index", typeof(int));
                resultant_tbl.Columns.Add("student_id");
                resultant_tbl.Columns.Add("student_name");

                // Count columns are int and credit and GPA columns double; gpa holds the rounded
                // figure and gpa_nr the unrounded one.
                resultant_tbl.Columns.Add("credits_completed", typeof(double));
                resultant_tbl.Columns.Add("backlogged_courses", typeof(int));
                resultant_tbl.Columns.Add("backlogged_credits", typeof(double));
                resultant_tbl.Columns.Add("improved_courses", typeof(int));
                resultant_tbl.Columns.Add("improved_credits", typeof(double));
                resultant_tbl.Columns.Add("total_repeated_courses", typeof(int));
                resultant_tbl.Columns.Add("total_repeated_credits", typeof(double));
                resultant_tbl.Columns.Add("incomplete_courses", typeof(int));
                resultant_tbl.Columns.Add("incomplete_credits", typeof(double));
                resultant_tbl.Columns.Add("gpa", typeof(double));
                resultant_tbl.Columns.Add("gpa_nr", typeof(double));

                // final_term is the last term the report covers and decides whether the elective
                // rules apply at all: no terms given means NumberOfTerms, only start_term means
                // that term, otherwise end_term. Example: (-1, -1) gives NumberOfTerms, (3, -1)
                // gives 3, (2, 5) gives 5.
                try
                {
                    //start with default value
                    int final_term = start_term < 0 && end_term < 0
                            ? batch.NumberOfTerms
                            : start_term > 0 && end_term < 0
                              ? start_term
                                : end_term;

                    // specific_term picks the term handed to the student list query: start_term
                    // alone gives start_term, any positive end_term gives end_term, and no terms
                    // give -1. Example: (3, -1) gives 3 and (2, 5) gives 5.
                    int specific_term = start_term > 0 && end_term < 0
                        ? start_term
                        : end_term > 0
                            ? end_term
                            : -1;

                    //If is elective course workflow is enabled (i.e. students are free to choose courses of their choice)
                    bool is_elective_course_registration_enabled = batch.IsCourseEnrollmentManagementEnabled
                        && !(final_term < batch.CourseEnrollmentManagementEnabledFromTerm);

                    // Both switches are gated on final_term reaching
                    // CourseEnrollmentManagementEnabledFromTerm; the concentration start term is
                    // applied per course inside the loop.
                    bool is_concentration_management_enabled = batch.IsConcentrationManagementEnabled
                        && batch.HasConcentrations()
                        && !(final_term < batch.CourseEnrollmentManagementEnabledFromTerm);

                    //we pull the data from database
                    int course_choice_management_from_term = batch.CourseEnrollmentManagementEnabledFromTerm;
                    int concentration_management_from_term = batch.ConcentrationManagementEnabledFromTerm;

                    // Both caches live for the whole call and are keyed by curriculum course
                    // index, so each course's concentration list and enrollment table is fetched
                    // at most once for all students together.
                    Dictionary<int, List<int>> cached_concentration_ids = new Dictionary<int, List<int>>();
                    Dictionary<int, DataTable> cached_course_enrollment_checklist = new Dictionary<int, DataTable>();

                    /*
                     * pre-compute the query for candidate's check for all students
                     * assumption : Batch contains about 100 students and there should be
                     *              around 10 elective courses each with its concentration,
                     *              effectively there should be 10 queries per student,
                     *              giving us 1000 queries in total if we go individually
                     *              for each of the student and each of the course.
                     *              Candidate's check is designed to be run such queries
                     *              in bulk thereby reducing the time consumption.
                     *              We don't run candidate's check for such scenario unless
                     *              we find elective courses associated with concentration.
                     *              Service time per query is about 0.2 seconds.
                     *              Over all estimated cost for this operator with all
                     *              individual queries would be 1000 * 0.2 = 200 seconds.
                     *              Using candidate's check, per course service time reduces
                     *              to total 50 queries, effectively giving a service time
                     *              of 25 seconds for a batch of 100 students.
                     */
                    IEnumerable<SqlDataRecord> student_index_list = null;

                    // Without a supplied list, students come from the database using the
                    // readmitter and year-dropper settings, with the two From settings passed
                    // negated, and specific_term. A supplied non-empty list is used as given, and
                    // its order fixes the order of the output rows.
                    if (students == null || students.Count == 0)
                    {
                        UIMessengerService.PostState("MainWindow", "WaitingText", "Collecting student data..");

                        students = DBClient.GetStudentListOfBatch(batch,
                            ResultProcessingSettings.IncludeReadmittersTo,
                            !ResultProcessingSettings.IncludeReadmittersFrom,
                            ResultProcessingSettings.IncludeYearDroppersTo,
                            !ResultProcessingSettings.IncludeYearDroppersFrom,
                            true, specific_term, false);
                    }

                    if (is_elective_course_registration_enabled)
                    {
                        // Student indexes are collected in the same order as students; the
                        // enrollment lookup below reads row i of the returned table for the i-th
                        // student.
                        var student_index_ints = (from s in students
                                                  select s.DB_Index).ToList();

                        // Each index becomes an SqlDataRecord with one int column named item, the
                        // record shape SQL Server table-valued parameters use, so one query can
                        // cover the whole student list.
                        SqlMetaData meta = new SqlMetaData("item", System.Data.SqlDbType.Int);

                        // Select is deferred, so the records are created afresh each time the
                        // sequence is enumerated, that is, once per enrollment query rather than
                        // once here.
                        student_index_list = student_index_ints.Select(index =>
                        {
                            SqlDataRecord data = new SqlDataRecord(meta);
                            data.SetInt32(0, index);
                            return data;
                        });
                    }

                    //Quick operation now iterating over students to process each one's result
                    int max_iter = students.Count;

                    for (int i = 0; i < students.Count; i++)
                    {
                        /*
                       * Make the work prompt percentage adjustment
                       */
                        UIMessengerService.PostState("MainWindow", "WaitingText",
                            "Collecting data..." + (((i + 1) * 100) / max_iter) + "%");

                        try
                        {
                            // The row is added first inside the try, so Rows[i] always lines up
                            // with students[i]; if a later step throws, the row stays with the
                            // columns already filled and DBNull in the rest.
                            resultant_tbl.Rows.Add();
                            int student_index = students[i].DB_Index;
                            resultant_tbl.Rows[i]["db_index"] = student_index;
                            resultant_tbl.Rows[i]["student_id"] = students[i].StudentID;
                            resultant_tbl.Rows[i]["student_name"] = students[i].Name;

                            int student_concentration_id = -1;
                            if (is_concentration_management_enabled)
                            {
                                // The student's concentration is fetched once per student and
                                // reused for all of that student's courses.
                                student_concentration_id = DBClient.GetStudentConcentrationID(student_index);
                            }

                            // Each student's rows come from LoadStudentResults with the same term
                            // arguments, so every student's totals cover exactly the requested
                            // terms.
                            using (DataTable tbl = LoadStudentResults(student_index, start_term, end_term))
                            {
                                double total_completed_credits = 0;
                                int incomplete_total = 0;

                                double total_grade_points = 0;
                                int backlog = 0;
                                double backlog_cr = 0;
                                int improvement = 0;
                                double improvement_cr = 0;
                                int repeat_total = 0;
                                double repeat_cr = 0;
                                double incomplete_result_cr = 0;

                                for (int j = 0; j < tbl.Rows.Count; j++)
                                {
                                    int current_term = tbl.Rows[j]["term"].ToString().ToInt(-1);
                                    bool is_elective = tbl.Rows[j]["is_elective"].GetString().ToBool(false);

                                    #region Students choices check
                                    if (is_elective_course_registration_enabled)
                                    {
                                        if (is_elective && current_term >= course_choice_management_from_term)
                                        {
                                            bool elective_course_available_for_student = false;
                                            //check the course is available for the whole batch or not
                                            bool course_is_availabe_for_whole_batch = true;

                                            // The availability rules match GetStudentResults, but
                                            // the concentration list and the enrollment answer
                                            // come from the per-call caches instead of one query
                                            // per student and course.
                                            int curriculum_course_index = tbl.Rows[j]["curriculum_course_index"].ToString().ToInt(0);

                                            //if concentration management is enabled, course is a elective course, and the current student has a concentration,
                                            //check whether the course is available only for specific concentrations or not
                                            if (is_concentration_management_enabled && student_concentration_id > 0
                                                && current_term >= concentration_management_from_term)
                                            {
                                                //use cache because likely this course's availability is check against several concentrations against several students
                                                List<int> concentration_ids = null;

                                                if (cached_concentration_ids.ContainsKey(curriculum_course_index))
                                                {
                                                    concentration_ids = cached_concentration_ids[curriculum_course_index];
                                                }
                                                else
                                                {
                                                    concentration_ids = DBClient.GetConcentrationIDsTheCourseIsAssignedTo(curriculum_course_index);
                                                    cached_concentration_ids.Add(curriculum_course_index, concentration_ids);
                                                }

                                                // An empty list means the course belongs to no
                                                // concentration and falls through to the enrollment
                                                // check; a non-empty list decides availability by
                                                // membership alone.
                                                if (concentration_ids.Count > 0)
                                                {
                                                    //check the student's concentration first because
                                                    //there may be specific courses as well as concentrations's
                                                    //we choose the given student's prefernece over all other choices
                                                    //if any of these two, then the flag 'course_is_availabe_for_whole_batch'
                                                    //is set to false automatically
                                                    if (concentration_ids.Contains(student_concentration_id))
                                                    {
                                                        elective_course_available_for_student = true;
                                                    }
                                                    //this is a specific course for a particular concentration
                                                    course_is_availabe_for_whole_batch = false;
                                                }
                                            }

                                            //if the course was meant to be specific to curriculum, we now check
                                            //whether the student who is asking for this course is in the list of students
                                            //to whom this course is specific to
                                            if (course_is_availabe_for_whole_batch)
                                            {
                                                DataTable enrollment_cl = null;
                                                //use cache because likely availability of a specific course for specific students
                                                //is check for a no. of times
                                                if (cached_course_enrollment_checklist.ContainsKey(curriculum_course_index))
                                                {
                                                    enrollment_cl = cached_course_enrollment_checklist[curriculum_course_index];
                                                }
                                                else
                                                {
                                                    // The first student to reach a course triggers one
                                                    // query covering every student in
                                                    // student_index_list; later students reuse the
                                                    // cached table.
                                                    enrollment_cl = DBClient.GetCourseEnrollmentOfTheseStudents(curriculum_course_index, student_index_list);
                                                    cached_course_enrollment_checklist.Add(curriculum_course_index, enrollment_cl);
                                                }

                                                // Row i is read for the i-th student from the table
                                                // returned for the whole list; ToBool is called with
                                                // true as its fallback argument here, where the
                                                // other flag reads pass false.
                                                elective_course_available_for_student = enrollment_cl.Rows[i]["is_enrolled"].ToString().ToBool(true);
                                            }

                                            //we skip this course
                                            if (!elective_course_available_for_student)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    #endregion

                                    double credit = 0;
                                    double.TryParse(tbl.Rows[j]["credits"].ToString(), out credit);

                                    double final_gp = 0;
                                    string final_gl = "I";

                                    //set the default value but mark flag as false
                                    bool is_completed = false;

                                    bool exam_held = tbl.Rows[j]["exam_held"].ToString().ToBool(false);

                                    if (exam_held)
                                    {
                                        double marks = 0;
                                        bool need_third_examiner = false;

                                        // The repeat counters below are updated whenever the exam
                                        // was held, whether or not the student attended or has
                                        // marks.
                                        int repeat_count = tbl.Rows[j]["repeat_count"].ToString().ToInt(0);
                                        bool attended = tbl.Rows[j]["attended"].ToString().ToBool(false);

                                        string attendance_type = tbl.Rows[j]["attendance_type"].ToString();
                                        //normal or non optional repeat
                                        ExamAttendanceTypes attnd_type = ParseExamAttendanceType(attendance_type);

                                        //repeated
                                        if (attnd_type == ExamAttendanceTypes.Regular)
                                        {
                                            if (repeat_count > 0)
                                            {
                                                attnd_type = ExamAttendanceTypes.Backlog;
                                            }
                                        }

                                        if (attended)
                                        {
                                            //marks obtained
                                            if (double.TryParse(tbl.Rows[j]["marks"].ToString(), out marks))
                                            {
                                                // is_completed can only become true through
                                                // ProcessResult; a held exam with no attendance or
                                                // unparsable marks stays incomplete.
                                                bool.TryParse(tbl.Rows[j]["third_examiner_needed"].ToString(), out need_third_examiner);

                                                //we simply obtain the final score after applying repeat policy or improvement exam option
                                                ProcessResult(batch, marks, need_third_examiner, repeat_count, attnd_type,
                                                     out marks, out final_gp, out final_gl, out is_completed);
                                            }
                                        }

                                        //if this is not a fresh exam then
                                        //while processing the transcript, we count this exam
                                        //as a repeat, whatsoever what was the reason behind the repeat is
                                        //the number of attempts is more than 1 which we captured by repeat_count
                                        if (repeat_count > 0)
                                        {
                                            repeat_total++;
                                            repeat_cr += credit;
                                            // Each retake adds one course and its credits to the
                                            // repeat totals, and then to backlog or improvement
                                            // according to its type.
                                            if (attnd_type == ExamAttendanceTypes.Backlog)
                                            {
                                                backlog++;
                                                backlog_cr += credit;
                                            }
                                            else if (attnd_type == ExamAttendanceTypes.Improvement)
                                            {
                                                improvement++;
                                                improvement_cr += credit;
                                                //for the improved terms with a repeated
                                                //summing up a repeated and an improved 
                                                //we end up getting repeat_count = 2
                                                //we add them as a backlog as the department requires
                                                if (repeat_count > 1)
                                                {
                                                    // Example: an improvement sitting with repeat_count
                                                    // 2 and 3 credits adds 1 course and 3 credits to the
                                                    // repeat, improvement and backlog totals alike.
                                                    backlog++;
                                                    backlog_cr += credit;
                                                }
                                            }
                                        }
                                    }

                                    // Completed courses add to the credits and to the
                                    // grade-point sum. Example: 3 credits at 4.00 and 2 credits at
                                    // 3.00 give 12 + 6 = 18 over 5 credits, so gpa_nr is 3.6.
                                    if (is_completed)
                                    {
                                        total_completed_credits += credit;
                                        total_grade_points += (final_gp * credit);
                                    }
                                    else
                                    {
                                        // Incomplete courses add to the incomplete counts and
                                        // leave the grade-point sum untouched.
                                        incomplete_total++;
                                        incomplete_result_cr += credit;
                                    }
                                }

                                resultant_tbl.Rows[i]["credits_completed"] = total_completed_credits;
                                resultant_tbl.Rows[i]["incomplete_courses"] = incomplete_total;
                                resultant_tbl.Rows[i]["incomplete_credits"] = incomplete_result_cr;
                                resultant_tbl.Rows[i]["backlogged_courses"] = backlog;
                                resultant_tbl.Rows[i]["backlogged_credits"] = backlog_cr;
                                resultant_tbl.Rows[i]["improved_courses"] = improvement;
                                resultant_tbl.Rows[i]["improved_credits"] = improvement_cr;
                                resultant_tbl.Rows[i]["total_repeated_courses"] = repeat_total;
                                resultant_tbl.Rows[i]["total_repeated_credits"] = repeat_cr;

                                // A student with no completed credits gets 0 instead of a division
                                // by zero.
                                double gpa_nr = total_completed_credits > 0 ? (total_grade_points / total_completed_credits) : 0;

                                resultant_tbl.Rows[i]["gpa_nr"] = gpa_nr;
                                // gpa is gpa_nr passed through RoundingService.RoundGradePoint;
                                // both are stored so a reader can see the figure before and after
                                // rounding.
                                resultant_tbl.Rows[i]["gpa"] = RoundingService.RoundGradePoint(gpa_nr);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing student is logged and the loop moves on; the row keeps the
                            // identity columns set before the failure and DBNull in totals not yet
                            // written.
                            UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error outside the per-student loop, such as in fetching the student list,
                    // is logged and the table is returned with whatever rows were built.
                    UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                }

                result = resultant_tbl;
            }

            // result is null only for a null batch; otherwise the built table is returned, even
            // after errors.
            return result;
        }

        public static DataTable GetStudentsResultsAsDataTable2(Batch batch, int start_term = -1, int end_term = -1,
            List<Student> students = null)
        {
            // Same inputs, columns, filtering and totals as GetStudentsResultsAsDataTable; a
            // failure inside one student's processing is swallowed by an empty catch instead of
            // being logged.
            if (batch == null)
            {
                return null;
            }

            //Requesting tha UI to show the work prompt
            UIMessengerService.PostState("MainWindow",
                "WaitingText", "Collecting data..");

            DataTable result = null;

            using (DataTable resultant_tbl = new DataTable())
            {
                resultant_tbl.Columns.Add("db_index", typeof(int));
                resultant_tbl.Columns.Add("student_id");
                resultant_tbl.Columns.Add("student_name");

                resultant_tbl.Columns.Add("credits_completed", typeof(double));
                resultant_tbl.Columns.Add("backlogged_courses", typeof(int));
                resultant_tbl.Columns.Add("backlogged_credits", typeof(double));
                resultant_tbl.Columns.Add("improved_courses", typeof(int));
                resultant_tbl.Columns.Add("improved_credits", typeof(double));
                resultant_tbl.Columns.Add("total_repeated_courses", typeof(int));
                resultant_tbl.Columns.Add("total_repeated_credits", typeof(double));
                resultant_tbl.Columns.Add("incomplete_courses", typeof(int));
                resultant_tbl.Columns.Add("incomplete_credits", typeof(double));
                resultant_tbl.Columns.Add("gpa", typeof(double));
                resultant_tbl.Columns.Add("gpa_nr", typeof(double));

                try
                {
                    //start with default value
                    int final_term = start_term < 0 && end_term < 0
                            ? batch.NumberOfTerms
                            : start_term > 0 && end_term < 0
                              ? start_term
                                : end_term;

                    int specific_term = start_term > 0 && end_term < 0
                        ? start_term
                        : end_term > 0
                            ? end_term
                            : -1;

                    //If is elective course workflow is enabled (i.e. students are free to choose courses of their choice)
                    bool is_elective_course_registration_enabled = batch.IsCourseEnrollmentManagementEnabled
                        && !(final_term < batch.CourseEnrollmentManagementEnabledFromTerm);

                    // As in the first builder, the concentration switch is gated on the enrollment
                    // start term, with the concentration start term applied per course.
                    bool is_concentration_management_enabled = batch.IsConcentrationManagementEnabled
                        && batch.HasConcentrations()
                        && !(final_term < batch.CourseEnrollmentManagementEnabledFromTerm);

                    //we pull the data from database
                    int course_choice_management_from_term = batch.CourseEnrollmentManagementEnabledFromTerm;
                    int concentration_management_from_term = batch.ConcentrationManagementEnabledFromTerm;

                    Dictionary<int, List<int>> cached_concentration_ids = new Dictionary<int, List<int>>();
                    Dictionary<int, DataTable> cached_course_enrollment_checklist = new Dictionary<int, DataTable>();

                    /*
                     * pre-compute the query for candidate's check for all students
                     * assumption : Batch contains about 100 students and there should be
                     *              around 10 elective courses each with its concentration,
                     *              effectively there should be 10 queries per student,
                     *              giving us 1000 queries in total if we go individually
                     *              for each of the student and each of the course.
                     *              Candidate's check is designed to be run such queries
                     *              in bulk thereby reducing the time consumption.
                     *              We don't run candidate's check for such scenario unless
                     *              we find elective courses associated with concentration.
                     *              Service time per query is about 0.2 seconds.
                     *              Over all estimated cost for this operator with all
                     *              individual queries would be 1000 * 0.2 = 200 seconds.
                     *              Using candidate's check, per course service time reduces
                     *              to total 50 queries, effectively giving a service time
                     *              of 25 seconds for a batch of 100 students.
                     */
                    IEnumerable<SqlDataRecord> student_index_list = null;

                    if (students == null || students.Count == 0)
                    {
                        UIMessengerService.PostState("MainWindow",
                            "WaitingText", "Collecting student data..");

                        // Student list fetched with the same settings and specific_term as in the
                        // first builder.
                        students = DBClient.GetStudentListOfBatch(batch,
                            ResultProcessingSettings.IncludeReadmittersTo,
                            !ResultProcessingSettings.IncludeReadmittersFrom,
                            ResultProcessingSettings.IncludeYearDroppersTo,
                            !ResultProcessingSettings.IncludeYearDroppersFrom,
                            true, specific_term, false);
                    }

                    if (is_elective_course_registration_enabled)
                    {
                        var student_index_ints = (from s in students
                                                  select s.DB_Index).ToList();

                        SqlMetaData meta = new SqlMetaData("item", System.Data.SqlDbType.Int);

                        student_index_list = student_index_ints.Select(index =>
                        {
                            SqlDataRecord data = new SqlDataRecord(meta);
                            data.SetInt32(0, index);
                            return data;
                        });
                    }

                    //Quick operation now
                    //iterating over students to process each one's result
                    int max_iter = students.Count;

                    for (int i = 0; i < students.Count; i++)
                    {
                        /*
                       * Make the work prompt percentage adjustment
                       */
                        UIMessengerService.PostState("MainWindow",
                            "WaitingText",
                            "Collecting data..." + (((i + 1) * 100) / max_iter) + "%");

                        try
                        {
                            // Adding the row first keeps Rows[i] aligned with students[i] even if
                            // the rest of the block throws.
                            resultant_tbl.Rows.Add();
                            int student_index = students[i].DB_Index;
                            resultant_tbl.Rows[i]["db_index"] = student_index;
                            resultant_tbl.Rows[i]["student_id"] = students[i].StudentID;
                            resultant_tbl.Rows[i]["student_name"] = students[i].Name;

                            int student_concentration_id = -1;

                            if (is_concentration_management_enabled)
                            {
                                student_concentration_id = DBClient.GetStudentConcentrationID(student_index);
                            }

                            using (DataTable tbl = LoadStudentResults(student_index, start_term, end_term))
                            {
                                double total_completed_credits = 0;
                                int incomplete_total = 0;

                                double total_grade_points = 0;
                                int backlog = 0;
                                double backlog_cr = 0;
                                int improvement = 0;
                                double improvement_cr = 0;
                                int repeat_total = 0;
                                double repeat_cr = 0;
                                double incomplete_result_cr = 0;

                                for (int j = 0; j < tbl.Rows.Count; j++)
                                {
                                    int current_term = tbl.Rows[j]["term"].ToString().ToInt(-1);
                                    bool is_elective = tbl.Rows[j]["is_elective"].GetString().ToBool(false);

                                    #region Students choices check
                                    if (is_elective_course_registration_enabled)
                                    {
                                        if (is_elective && current_term >= course_choice_management_from_term)
                                        {
                                            bool elective_course_available_for_student = false;
                                            //check the course is available for the whole batch or not
                                            bool course_is_availabe_for_whole_batch = true;

                                            int curriculum_course_index = tbl.Rows[j]["curriculum_course_index"].ToString().ToInt(0);

                                            //if concentration management is enabled, course is a elective course, and the current student has a concentration,
                                            //check whether the course is available only for specific concentrations or not
                                            if (is_concentration_management_enabled && student_concentration_id > 0
                                                && current_term >= concentration_management_from_term)
                                            {
                                                //use cache because likely this course's availability is check against several concentrations against several students
                                                List<int> concentration_ids = null;

                                                if (cached_concentration_ids.ContainsKey(curriculum_course_index))
                                                {
                                                    concentration_ids = cached_concentration_ids[curriculum_course_index];
                                                }
                                                else
                                                {
                                                    concentration_ids = DBClient.GetConcentrationIDsTheCourseIsAssignedTo(curriculum_course_index);
                                                    cached_concentration_ids.Add(curriculum_course_index, concentration_ids);
                                                }

                                                if (concentration_ids.Count > 0)
                                                {
                                                    //check the student's concentration first because
                                                    //there may be specific courses as well as concentrations's
                                                    //we choose the given student's prefernece over all other choices
                                                    //if any of these two, then the flag 'course_is_availabe_for_whole_batch'
                                                    //is set to false automatically
                                                    if (concentration_ids.Contains(student_concentration_id))
                                                    {
                                                        elective_course_available_for_student = true;
                                                    }
                                                    //this is a specific course for a particular concentration
                                                    course_is_availabe_for_whole_batch = false;
                                                }
                                            }

                                            //if the course was meant to be specific to curriculum, we now check
                                            //whether the student who is asking for this course is in the list of students
                                            //to whom this course is specific to
                                            if (course_is_availabe_for_whole_batch)
                                            {
                                                DataTable enrollment_cl = null;
                                                //use cache because likely availability of a specific course for specific students
                                                //is check for a no. of times
                                                if (cached_course_enrollment_checklist.ContainsKey(curriculum_course_index))
                                                {
                                                    enrollment_cl = cached_course_enrollment_checklist[curriculum_course_index];
                                                }
                                                else
                                                {
                                                    enrollment_cl = DBClient.GetCourseEnrollmentOfTheseStudents(curriculum_course_index, student_index_list);
                                                    cached_course_enrollment_checklist.Add(curriculum_course_index, enrollment_cl);
                                                }

                                                // Reads row i of the shared enrollment table for the
                                                // i-th student, as in the first builder.
                                                elective_course_available_for_student = enrollment_cl.Rows[i]["is_enrolled"].ToString().ToBool(true);
                                            }

                                            //we skip this course
                                            if (!elective_course_available_for_student)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    #endregion

                                    double credit = 0;
                                    double.TryParse(tbl.Rows[j]["credits"].ToString(), out credit);

                                    double final_gp = 0;
                                    string final_gl = "I";

                                    //set the default value but mark flag as false
                                    bool is_completed = false;

                                    bool exam_held = tbl.Rows[j]["exam_held"].ToString().ToBool(false);

                                    if (exam_held)
                                    {
                                        double marks = 0;
                                        bool need_third_examiner = false;

                                        int repeat_count = tbl.Rows[j]["repeat_count"].ToString().ToInt(0);
                                        bool attended = tbl.Rows[j]["attended"].ToString().ToBool(false);

                                        string attendance_type = tbl.Rows[j]["attendance_type"].ToString();
                                        //normal or non optional repeat
                                        ExamAttendanceTypes attnd_type = ParseExamAttendanceType(attendance_type);

                                        //repeated
                                        if (attnd_type == ExamAttendanceTypes.Regular)
                                        {
                                            if (repeat_count > 0)
                                            {
                                                attnd_type = ExamAttendanceTypes.Backlog;
                                            }
                                        }

                                        if (attended)
                                        {
                                            //marks obtained
                                            if (double.TryParse(tbl.Rows[j]["marks"].ToString(), out marks))
                                            {
                                                bool.TryParse(tbl.Rows[j]["third_examiner_needed"].ToString(), out need_third_examiner);

                                                //we simply obtain the final score after applying repeat policy or improvement exam option
                                                ProcessResult(batch, marks, need_third_examiner, repeat_count, attnd_type,
                                                     out marks, out final_gp, out final_gl, out is_completed);
                                            }
                                        }

                                        //if this is not a fresh exam then
                                        //while processing the transcript, we count this exam
                                        //as a repeat, whatsoever what was the reason behind the repeat is
                                        //the number of attempts is more than 1 which we captured by repeat_count
                                        if (repeat_count > 0)
                                        {
                                            repeat_total++;
                                            repeat_cr += credit;
                                            if (attnd_type == ExamAttendanceTypes.Backlog)
                                            {
                                                backlog++;
                                                backlog_cr += credit;
                                            }
                                            else if (attnd_type == ExamAttendanceTypes.Improvement)
                                            {
                                                improvement++;
                                                improvement_cr += credit;
                                                //for the improved terms with a repeated
                                                //summing up a repeated and an improved 
                                                //we end up getting repeat_count = 2
                                                //we add them as a backlog as the department requires
                                                if (repeat_count > 1)
                                                {
                                                    backlog++;
                                                    // Example: an improvement sitting with repeat_count
                                                    // 1 counts once as repeated and once as improved,
                                                    // but not as backlogged.
                                                    backlog_cr += credit;
                                                }
                                            }
                                        }
                                    }

                                    // Completed courses feed the credits and the
                                    // grade-point sum. Example: 3 cr at 4.00 plus 2 cr at 3.00
                                    // gives 18 / 5 = 3.6.
                                    if (is_completed)
                                    {
                                        total_completed_credits += credit;
                                        total_grade_points += (final_gp * credit);
                                    }
                                    else
                                    {
                                        incomplete_total++;
                                        incomplete_result_cr += credit;
                                    }
                                }

                                resultant_tbl.Rows[i]["credits_completed"] = total_completed_credits;
                                resultant_tbl.Rows[i]["incomplete_courses"] = incomplete_total;
                                resultant_tbl.Rows[i]["incomplete_credits"] = incomplete_result_cr;
                                resultant_tbl.Rows[i]["backlogged_courses"] = backlog;
                                resultant_tbl.Rows[i]["backlogged_credits"] = backlog_cr;
                                resultant_tbl.Rows[i]["improved_courses"] = improvement;
                                resultant_tbl.Rows[i]["improved_credits"] = improvement_cr;
                                resultant_tbl.Rows[i]["total_repeated_courses"] = repeat_total;
                                resultant_tbl.Rows[i]["total_repeated_credits"] = repeat_cr;

                                // Example: 3 credits at 4.00 plus 3 credits still awaiting a third
                                // examiner give 12 / 3 = 4.00, with 1 incomplete course of 3
                                // credits.
                                double gpa_nr = total_completed_credits > 0 ? (total_grade_points / total_completed_credits) : 0;

                                resultant_tbl.Rows[i]["gpa_nr"] = gpa_nr;
                                resultant_tbl.Rows[i]["gpa"] = RoundingService.RoundGradePoint(gpa_nr);
                            }
                        }
                        catch
                        { }
                    }
                }
                catch (Exception ex)
                {
                    // In this builder only errors outside the per-student loop are logged.
                    UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                }

                result = resultant_tbl;
            }

            return result;
        }

        public static DataTable GetStudentsResultsAsDataTable3(Batch batch, int start_term = -1, int end_term = -1,
            int specific_term = -1, List<Student> students = null)
        {
            // Reports a term figure and a cumulative figure per student: every loaded row feeds
            // total credits and cgpa, while only rows whose term equals specific_term feed term
            // credits, tgpa and the repeat, backlog, improvement and incomplete counts.
            if (batch == null)
            {
                return null;
            }

            //Requesting tha UI to show the work prompt
            UIMessengerService.PostState("MainWindow", "WaitingText", "Collecting data..");

            DataTable result = null;

            using (DataTable resultant_tbl = new DataTable())
            {
                resultant_tbl.Columns.Add("db_index", typeof(int));
                resultant_tbl.Columns.Add("student_id");
                resultant_tbl.Columns.Add("student_name");

                // Column layout differs from the other builders: term and cumulative credits and
                // GPAs, rounded and unrounded, replace the single gpa pair.
                resultant_tbl.Columns.Add("term_credits_completed", typeof(double));
                resultant_tbl.Columns.Add("tgpa", typeof(double));
                resultant_tbl.Columns.Add("tgpa_nr", typeof(double));
                resultant_tbl.Columns.Add("total_credits_completed", typeof(double));
                resultant_tbl.Columns.Add("cgpa", typeof(double));
                resultant_tbl.Columns.Add("cgpa_nr", typeof(double));
                resultant_tbl.Columns.Add("backlogged_courses", typeof(int));
                resultant_tbl.Columns.Add("backlogged_credits", typeof(double));
                resultant_tbl.Columns.Add("improved_courses", typeof(int));
                resultant_tbl.Columns.Add("improved_credits", typeof(double));
                resultant_tbl.Columns.Add("total_repeated_courses", typeof(int));
                resultant_tbl.Columns.Add("total_repeated_credits", typeof(double));
                resultant_tbl.Columns.Add("incomplete_courses", typeof(int));
                resultant_tbl.Columns.Add("incomplete_credits", typeof(double));

                try
                {
                    //start with default value
                    int final_term = start_term < 0 && end_term < 0
                            ? batch.NumberOfTerms
                            : start_term > 0 && end_term < 0
                              ? start_term
                                : end_term;

                    // final_term is raised to specific_term when that is later, so a term report
                    // past end_term still switches on the elective rules for that term.
                    final_term = specific_term > final_term
                        ? specific_term
                        : final_term;

                    //If is elective course workflow is enabled (i.e. students are free to choose courses of their choice)
                    bool is_elective_course_registration_enabled = batch.IsCourseEnrollmentManagementEnabled
                        && !(final_term < batch.CourseEnrollmentManagementEnabledFromTerm);

                    bool is_concentration_management_enabled = batch.IsConcentrationManagementEnabled
                        && batch.HasConcentrations()
                        && !(final_term < batch.CourseEnrollmentManagementEnabledFromTerm);

                    //we pull the data from database
                    int course_choice_management_from_term = batch.CourseEnrollmentManagementEnabledFromTerm;
                    int concentration_management_from_term = batch.ConcentrationManagementEnabledFromTerm;

                    Dictionary<int, List<int>> cached_concentration_ids = new Dictionary<int, List<int>>();
                    Dictionary<int, DataTable> cached_course_enrollment_checklist = new Dictionary<int, DataTable>();

                    // Built as in the other builders when elective registration is on; otherwise
                    // it stays null and the enrollment query is never reached.
                    IEnumerable<SqlDataRecord> student_index_list = null;

                    if (students == null || students.Count == 0)
                    {
                        UIMessengerService.PostState("MainWindow",
                            "WaitingText", "Collecting student data..");

                        // specific_term is passed to the student list query, picking which
                        // students the term report covers.
                        students = DBClient.GetStudentListOfBatch(batch,
                            ResultProcessingSettings.IncludeReadmittersTo,
                            !ResultProcessingSettings.IncludeReadmittersFrom,
                            ResultProcessingSettings.IncludeYearDroppersTo,
                            !ResultProcessingSettings.IncludeYearDroppersFrom,
                            true, specific_term, false);
                    }

                    if (is_elective_course_registration_enabled)
                    {
                        var student_index_ints = (from s in students
                                                  select s.DB_Index).ToList();

                        SqlMetaData meta = new SqlMetaData("item", System.Data.SqlDbType.Int);

                        student_index_list = student_index_ints.Select(index =>
                        {
                            SqlDataRecord data = new SqlDataRecord(meta);
                            data.SetInt32(0, index);
                            return data;
                        });
                    }

                    //Quick operation now
                    //iterating over students to process each one's result
                    int max_iter = students.Count;

                    for (int i = 0; i < students.Count; i++)
                    {
                        /*
                          * Make the work prompt percentage adjustment
                          */
                        UIMessengerService.PostState("MainWindow",
                            "WaitingText",
                            "Collecting data..." + (((i + 1) * 100) / max_iter) + "%");

                        try
                        {
                            // The row is added first so Rows[i] stays aligned with students[i].
                            resultant_tbl.Rows.Add();
                            int student_index = students[i].DB_Index;
                            resultant_tbl.Rows[i]["db_index"] = student_index;
                            resultant_tbl.Rows[i]["student_id"] = students[i].StudentID;
                            resultant_tbl.Rows[i]["student_name"] = students[i].Name;

                            int student_concentration_id = -1;
                            if (is_concentration_management_enabled)
                            {
                                student_concentration_id = DBClient.GetStudentConcentrationID(student_index);
                            }

                            // Loads by start_term and end_term, not by specific_term, so the
                            // cumulative figures cover that range while the term figures pick
                            // specific_term out of it.
                            using (DataTable tbl = LoadStudentResults(student_index, start_term, end_term))
                            {
                                double term_completed_credits = 0;
                                double total_completed_credits = 0;

                                double total_grade_points = 0;
                                double term_grade_points = 0;

                                int incomplete_total = 0;
                                int backlog = 0;
                                double backlog_cr = 0;
                                int improvement = 0;
                                double improvement_cr = 0;
                                int repeat_total = 0;
                                double repeat_cr = 0;
                                double incomplete_cr = 0;

                                for (int j = 0; j < tbl.Rows.Count; j++)
                                {
                                    int current_term = tbl.Rows[j]["term"].ToString().ToInt(-1);
                                    bool is_elective = tbl.Rows[j]["is_elective"].GetString().ToBool(false);

                                    #region Students choices check
                                    if (is_elective_course_registration_enabled)
                                    {
                                        if (is_elective && current_term >= course_choice_management_from_term)
                                        {
                                            bool elective_course_available_for_student = false;
                                            //check the course is available for the whole batch or not
                                            bool course_is_availabe_for_the_whole_batch = true;

                                            int curriculum_course_index = tbl.Rows[j]["curriculum_course_index"].ToString().ToInt(0);

                                            //if concentration management is enabled, course is a elective course, and the current student has a concentration,
                                            //check whether the course is available only for specific concentrations or not
                                            if (is_concentration_management_enabled && student_concentration_id > 0
                                                && current_term >= concentration_management_from_term)
                                            {
                                                //use cache because likely this course's availability is check against several concentrations against several students
                                                List<int> concentration_ids = null;

                                                if (cached_concentration_ids.ContainsKey(curriculum_course_index))
                                                {
                                                    concentration_ids = cached_concentration_ids[curriculum_course_index];
                                                }
                                                else
                                                {
                                                    concentration_ids = DBClient.GetConcentrationIDsTheCourseIsAssignedTo(curriculum_course_index);
                                                    cached_concentration_ids.Add(curriculum_course_index, concentration_ids);
                                                }

                                                if (concentration_ids.Count > 0)
                                                {
                                                    //check the student's concentration first because
                                                    //there may be specific courses as well as concentrations's
                                                    //we choose the given student's prefernece over all other choices
                                                    //if any of these two, then the flag 'course_is_availabe_for_whole_batch'
                                                    //is set to false automatically
                                                    if (concentration_ids.Contains(student_concentration_id))
                                                    {
                                                        elective_course_available_for_student = true;
                                                    }

                                                    //this is a specific course for a particular concentration
                                                    course_is_availabe_for_the_whole_batch = false;
                                                }
                                            }

                                            //if the course was meant to be specific to curriculum, we now check
                                            //whether the student who is asking for this course is in the list of students
                                            //to whom this course is specific to
                                            if (course_is_availabe_for_the_whole_batch)
                                            {
                                                DataTable enrollment_cl = null;
                                                //use cache because likely availability of a specific course for specific students
                                                //is check for a no. of times
                                                if (cached_course_enrollment_checklist.ContainsKey(curriculum_course_index))
                                                {
                                                    enrollment_cl = cached_course_enrollment_checklist[curriculum_course_index];
                                                }
                                                else
                                                {
                                                    enrollment_cl = DBClient.GetCourseEnrollmentOfTheseStudents(curriculum_course_index, student_index_list);
                                                    cached_course_enrollment_checklist.Add(curriculum_course_index, enrollment_cl);
                                                }

                                                // Row i of the shared enrollment table is read for
                                                // the i-th student, as in the other builders.
                                                elective_course_available_for_student = enrollment_cl.Rows[i]["is_enrolled"].ToString().ToBool(true);
                                            }

                                            //we skip this course
                                            if (!elective_course_available_for_student)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    #endregion

                                    double credit = 0;
                                    double.TryParse(tbl.Rows[j]["credits"].ToString(), out credit);

                                    double final_gp = 0;
                                    string final_gl = "I";

                                    //set the default value but mark flag as false
                                    bool is_completed = false;

                                    bool exam_held = tbl.Rows[j]["exam_held"].ToString().ToBool(false);

                                    if (exam_held)
                                    {
                                        double marks = 0;
                                        bool need_third_examiner = false;

                                        int repeat_count = tbl.Rows[j]["repeat_count"].ToString().ToInt(0);
                                        bool attended = tbl.Rows[j]["attended"].ToString().ToBool(false);

                                        string attendance_type = tbl.Rows[j]["attendance_type"].ToString();
                                        //normal or non optional repeat
                                        ExamAttendanceTypes attnd_type = ParseExamAttendanceType(attendance_type);

                                        //repeated
                                        if (attnd_type == ExamAttendanceTypes.Regular)
                                        {
                                            if (repeat_count > 0)
                                            {
                                                attnd_type = ExamAttendanceTypes.Backlog;
                                            }
                                        }

                                        if (attended)
                                        {
                                            //marks obtained
                                            if (double.TryParse(tbl.Rows[j]["marks"].ToString(), out marks))
                                            {
                                                bool.TryParse(tbl.Rows[j]["third_examiner_needed"].ToString(), out need_third_examiner);

                                                //we simply obtain the final score after applying repeat policy or improvement exam option
                                                ProcessResult(batch, marks, need_third_examiner, repeat_count, attnd_type,
                                                     out marks, out final_gp, out final_gl, out is_completed);
                                            }
                                        }

                                        // Repeat, backlog and improvement counts are limited to
                                        // specific_term, so they describe that term alone.
                                        if (current_term == specific_term)
                                        {
                                            //if this is not a fresh exam then
                                            //while processing the transcript, we count this exam
                                            //as a repeat, whatsoever what was the reason behind the repeat is
                                            //the number of attempts is more than 1 which we captured by repeat_count
                                            if (repeat_count > 0)
                                            {
                                                repeat_total++;
                                                repeat_cr += credit;
                                                if (attnd_type == ExamAttendanceTypes.Backlog)
                                                {
                                                    backlog++;
                                                    backlog_cr += credit;
                                                }
                                                else if (attnd_type == ExamAttendanceTypes.Improvement)
                                                {
                                                    improvement++;
                                                    improvement_cr += credit;
                                                    //for the improved terms with a repeated
                                                    //summing up a repeated and an improved 
                                                    //we end up getting repeat_count = 2
                                                    //we add them as a backlog as the department requires
                                                    if (repeat_count > 1)
                                                    {
                                                        backlog++;
                                                        backlog_cr += credit;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Every term in range feeds the
                                    // cumulative figures, and only specific_term feeds the term
                                    // figures.
                                    if (is_completed)
                                    {
                                        total_completed_credits += credit;
                                        total_grade_points += (final_gp * credit);

                                        // Example: terms 1 to 3 loaded with specific_term 3, a
                                        // 3-credit course at 4.00 in term 1 and a 3-credit course
                                        // at 3.00 in term 3 give tgpa_nr 9 / 3 = 3.0 and cgpa_nr
                                        // 21 / 6 = 3.5.
                                        if (current_term == specific_term)
                                        {
                                            term_completed_credits += credit;
                                            term_grade_points += (final_gp * credit);
                                        }
                                    }
                                    else
                                    {
                                        // Incomplete courses outside specific_term are not counted
                                        // anywhere.
                                        if (current_term == specific_term)
                                        {
                                            incomplete_total++;
                                            incomplete_cr += credit;
                                        }
                                    }
                                }

                                resultant_tbl.Rows[i]["term_credits_completed"] = term_completed_credits;
                                resultant_tbl.Rows[i]["total_credits_completed"] = total_completed_credits;

                                // A term with no completed credits gets a tgpa of 0.
                                double tgpa_nr = term_completed_credits > 0 ? (term_grade_points / term_completed_credits) : 0;
                                resultant_tbl.Rows[i]["tgpa_nr"] = tgpa_nr;
                                resultant_tbl.Rows[i]["tgpa"] = RoundingService.RoundGradePoint(tgpa_nr);

                                double cgpa_nr = total_completed_credits > 0 ? (total_grade_points / total_completed_credits) : 0;
                                resultant_tbl.Rows[i]["cgpa_nr"] = cgpa_nr;
                                resultant_tbl.Rows[i]["cgpa"] = RoundingService.RoundGradePoint(cgpa_nr);

                                resultant_tbl.Rows[i]["incomplete_courses"] = incomplete_total;
                                resultant_tbl.Rows[i]["incomplete_credits"] = incomplete_cr;
                                resultant_tbl.Rows[i]["backlogged_courses"] = backlog;
                                resultant_tbl.Rows[i]["backlogged_credits"] = backlog_cr;
                                resultant_tbl.Rows[i]["improved_courses"] = improvement;
                                resultant_tbl.Rows[i]["improved_credits"] = improvement_cr;
                                resultant_tbl.Rows[i]["total_repeated_courses"] = repeat_total;
                                resultant_tbl.Rows[i]["total_repeated_credits"] = repeat_cr;
                            }
                        }
                        catch
                        { }
                    }
                }
                catch (Exception ex)
                {
                    UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                }

                result = resultant_tbl;
            }

            return result;
        }

        /// <summary>
        /// Loads result of a student between specified term range
        /// </summary>
        /// <param name="student_id"></param>
        /// <param name="start_term">Inclusive</param>
        /// <param name="end_term">Inclusive</param>
        /// <returns></returns>
        public static DataTable LoadStudentResults(int student_id, int start_term = -1, int end_term = -1)
        {
            // Routes by which terms are given: neither gives all results; a positive start_term
            // with no end_term or an equal end_term gives one term; anything else reaches the
            // range query with the values unchanged. Example: (3, -1) and (3, 3) load term 3, (2,
            // 5) loads terms 2 to 5, and (-1, 5) reaches the range query with -1 as start.
            if (start_term < 0 && end_term < 0)
            {
                return DBClient.LoadStudentResults(student_id);
            }
            else if (start_term > 0)
            {
                if (end_term < 0 || start_term == end_term)
                {
                    return DBClient.LoadStudentTermResults(student_id, start_term);
                }
            }

            return DBClient.LoadStudentTermRangeResults(student_id, start_term, end_term);
        }

        /// <summary>
        /// Returns the detailed mark tabulation of all students for a given course
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="course"></param>
        /// <returns></returns>
        public static DataTable GetCourseMarksTabulation(Batch batch, Course course)
        {
            // Builds a per-student sheet of stored marks, processed grade and the course's mark
            // elements; each dynamic column carries Title, Element type, Percentage and Can group
            // in ExtendedProperties for whatever renders the table.
            DataTable result = null;

            using (DataTable resultant_tbl = new DataTable())
            {
                try
                {
                    UIMessengerService.PostState("MainWindow",
                        "WaitingText", "Collecting data..");

                    DataTable tbl = DBClient.LoadCourseMarksTabulation(batch.BatchID, course.CourseID);

                    UIMessengerService.PostState("MainWindow",
                        "WaitingText", "Loading data format...");

                    // The schema object is loaded once and reused for every student; its
                    // MarksObtained values are cleared and refilled per row.
                    MarkDistributionSchema mds = DBClient.LoadMarkDistributionSchema(batch.BatchID, course.CourseID);

                    resultant_tbl.Columns.Add("Student ID");
                    resultant_tbl.Columns.Add("DB index", typeof(int));
                    resultant_tbl.Columns.Add("Name", typeof(string));
                    resultant_tbl.Columns.Add("Roll", typeof(int));
                    resultant_tbl.Columns.Add("Session start", typeof(int));
                    resultant_tbl.Columns.Add("Repeat count", typeof(int));
                    resultant_tbl.Columns.Add("Attendance type", typeof(ExamAttendanceTypes));
                    resultant_tbl.Columns.Add("Total marks", typeof(double));
                    resultant_tbl.Columns.Add("Grade point", typeof(double));
                    resultant_tbl.Columns.Add("Grade letter", typeof(string));

                    // Column order follows the schema: attendance if included, then one column per
                    // non-empty best-of group, then the plain mark elements.
                    if (mds.Attendance.Include)
                    {
                        resultant_tbl.Columns.Add("Attendance");
                        resultant_tbl.Columns["Attendance"].ExtendedProperties.Add("Title", "Attendance");
                        resultant_tbl.Columns["Attendance"].ExtendedProperties.Add("Element type", MarkElementTypes.Attendance);
                        resultant_tbl.Columns["Attendance"].ExtendedProperties.Add("Percentage", mds.Attendance.ConvertTo);
                        resultant_tbl.Columns["Attendance"].ExtendedProperties.Add("Can group", true);
                    }

                    if (mds.BestOfGroups.Count > 0)
                    {
                        for (int i = 0; i < mds.BestOfGroups.Count; i++)
                        {
                            var group = mds.BestOfGroups[i];

                            if (group.MarkElements.Count > 0)
                            {
                                string title = group.GroupName;
                                resultant_tbl.Columns.Add(title);
                                resultant_tbl.Columns[title].ExtendedProperties.Add("Title", title);
                                resultant_tbl.Columns[title].ExtendedProperties.Add("Element type", MarkElementTypes.Other);
                                // A group column's Percentage is the group's TotalMarks, while
                                // element columns use their ConvertTo.
                                resultant_tbl.Columns[title].ExtendedProperties.Add("Percentage", group.TotalMarks);
                                resultant_tbl.Columns[title].ExtendedProperties.Add("Can group", true);
                            }
                        }
                    }

                    //iterate result of mark distribution schema to initialize
                    //the raw part of the resultant_tbl
                    for (int i = 0; i < mds.MarkElements.Count; i++)
                    {
                        // The final exam gets three examiner columns named by the MarkElement
                        // examiner titles, all sharing the exam's ConvertTo; final-exam mark nodes
                        // are later written to the column whose name matches their title.
                        if (mds.MarkElements[i].ElementType == MarkElementTypes.FinalExam)
                        {
                            resultant_tbl.Columns.Add(MarkElement.Examiner1Title);
                            resultant_tbl.Columns[MarkElement.Examiner1Title].ExtendedProperties.Add("Title", MarkElement.Examiner1Title);
                            resultant_tbl.Columns[MarkElement.Examiner1Title].ExtendedProperties.Add("Element type", MarkElementTypes.FinalExam);
                            resultant_tbl.Columns[MarkElement.Examiner1Title].ExtendedProperties.Add("Percentage", mds.MarkElements[i].ConvertTo);
                            resultant_tbl.Columns[MarkElement.Examiner1Title].ExtendedProperties.Add("Can group", false);

                            resultant_tbl.Columns.Add(MarkElement.Examiner2Title);
                            resultant_tbl.Columns[MarkElement.Examiner2Title].ExtendedProperties.Add("Title", MarkElement.Examiner2Title);
                            resultant_tbl.Columns[MarkElement.Examiner2Title].ExtendedProperties.Add("Element type", MarkElementTypes.FinalExam);
                            resultant_tbl.Columns[MarkElement.Examiner2Title].ExtendedProperties.Add("Percentage", mds.MarkElements[i].ConvertTo);
                            resultant_tbl.Columns[MarkElement.Examiner2Title].ExtendedProperties.Add("Can group", false);

                            resultant_tbl.Columns.Add(MarkElement.Examiner3Title);
                            resultant_tbl.Columns[MarkElement.Examiner3Title].ExtendedProperties.Add("Title", MarkElement.Examiner3Title);
                            resultant_tbl.Columns[MarkElement.Examiner3Title].ExtendedProperties.Add("Element type", MarkElementTypes.FinalExam);
                            resultant_tbl.Columns[MarkElement.Examiner3Title].ExtendedProperties.Add("Percentage", mds.MarkElements[i].ConvertTo);
                            resultant_tbl.Columns[MarkElement.Examiner3Title].ExtendedProperties.Add("Can group", false);
                        }
                        else
                        {
                            // Other elements get one column each, named by title. A title already
                            // used by another column makes Columns.Add throw
                            // DuplicateNameException, which the outer catch logs, and the table
                            // comes back without rows.
                            string title = mds.MarkElements[i].Title;
                            resultant_tbl.Columns.Add(title);
                            resultant_tbl.Columns[title].ExtendedProperties.Add("Title", title);
                            resultant_tbl.Columns[title].ExtendedProperties.Add("Element type", mds.MarkElements[i].ElementType);
                            resultant_tbl.Columns[title].ExtendedProperties.Add("Percentage", mds.MarkElements[i].ConvertTo);
                            resultant_tbl.Columns[title].ExtendedProperties.Add("Can group", true);
                        }
                    }

                    // The shared StudentIDGetter is reset with its cache off before rows are read,
                    // as in the course listings.
                    StudentIDGetter.Reset();
                    StudentIDGetter.UseCache = false;

                    int max_iter = tbl.Rows.Count;

                    for (int i = 0; i < tbl.Rows.Count; i++)
                    {
                        /*
                       * Make the work prompt percentage adjustment
                       */
                        UIMessengerService.PostState("MainWindow",
                            "WaitingText", "Collecting data..." + (((i + 1) * 100) / max_iter) + "%");

                        try
                        {
                            // Rows are added before anything can fail so Rows[i] stays aligned
                            // with source row i; a failure leaves a partly filled row in the
                            // sheet.
                            resultant_tbl.Rows.Add();

                            int student_index = int.Parse(tbl.Rows[i]["student_index"].ToString());
                            int batch_id = int.Parse(tbl.Rows[i]["batch_id"].ToString());
                            string actual_id = tbl.Rows[i]["actual_student_id"].ToString();
                            string student_name = tbl.Rows[i]["name"].ToString();
                            int roll = int.Parse(tbl.Rows[i]["roll"].ToString());
                            string hall = tbl.Rows[i]["hall"].ToString();
                            string sex = tbl.Rows[i]["sex"].ToString();
                            string id = StudentIDGetter.GetIDFromDBIndex(student_index, batch_id, actual_id, roll, hall, sex);

                            resultant_tbl.Rows[i]["Student ID"] = id;
                            resultant_tbl.Rows[i]["DB index"] = student_index;
                            resultant_tbl.Rows[i]["Name"] = student_name;
                            resultant_tbl.Rows[i]["Roll"] = roll;
                            resultant_tbl.Rows[i]["Session start"] = StudentIDGetter.CachedBatches[batch_id].SessionStart;

                            double total_marks = 0;
                            // Clears the previous student's marks from the shared schema so no
                            // element or group carries a value over into this row.
                            mds.ClearAllMarksObtained();
                            double.TryParse(tbl.Rows[i]["marks_obtained"].ToString(), out total_marks);

                            // Total marks shows the stored figure, written before ProcessResult
                            // adjusts total_marks below.
                            resultant_tbl.Rows[i]["Total marks"] = total_marks;

                            // Defaults for an absent student: point 0 and letter I.
                            double final_grade_point = 0;
                            string final_grade_letter = "I";
                            bool need_third_examiner = false;
                            //set the default value but mark flag as false
                            bool is_completed = false;

                            int repeat_count = tbl.Rows[i]["repeat_count"].ToString().ToInt(0);
                            bool attended = tbl.Rows[i]["attended"].ToString().ToBool(false);

                            string attendance_type = tbl.Rows[i]["attendance_type"].ToString();
                            //normal or non optional repeat
                            ExamAttendanceTypes attnd_type = ParseExamAttendanceType(attendance_type);

                            //repeated
                            if (attnd_type == ExamAttendanceTypes.Regular)
                            {
                                if (repeat_count > 0)
                                {
                                    attnd_type = ExamAttendanceTypes.Backlog;
                                }
                            }

                            if (attended)
                            {
                                // Only attended rows are graded; marks that failed to parse are
                                // graded as 0.
                                bool.TryParse(tbl.Rows[i]["third_examiner_needed"].ToString(), out need_third_examiner);

                                //we simply obtain the final score after applying repeat policy or improvement exam option
                                ProcessResult(batch, total_marks, need_third_examiner, repeat_count, attnd_type,
                                    out total_marks, out final_grade_point, out final_grade_letter, out is_completed);
                            }

                            // Grade point is formatted by RoundingService before it goes into the
                            // double column.
                            resultant_tbl.Rows[i]["Grade point"] = RoundingService.FormatGPAsString(final_grade_point);
                            resultant_tbl.Rows[i]["Grade letter"] = final_grade_letter;
                            resultant_tbl.Rows[i]["Repeat count"] = repeat_count;
                            resultant_tbl.Rows[i]["Attendance type"] = attnd_type;

                            //read detailed mark distribution
                            XmlDocument xmldoc = new XmlDocument();
                            // marks_details holds XML whose mark_element nodes sit under
                            // mark_elements, each giving element_type, title and marks as
                            // attributes; malformed XML throws here and the per-row catch drops
                            // the rest of that row.
                            using (StringReader sreader = new StringReader(tbl.Rows[i]["marks_details"].ToString()))
                            {
                                xmldoc.Load(XmlReader.Create(sreader));
                            }
                            XmlNodeList elem_list = xmldoc.SelectNodes("mark_elements/mark_element");
                            foreach (XmlNode node in elem_list)
                            {
                                try
                                {
                                    // A node missing one of these attributes throws and is skipped
                                    // by the inner catch; element_type is lower-cased to match the
                                    // enum names, which are lower-cased the same way below.
                                    string element_type = node.Attributes["element_type"].Value.ToLower();
                                    string title = node.Attributes["title"].Value;

                                    double marks = 0;
                                    if (double.TryParse(node.Attributes["marks"].Value, out marks))
                                    {
                                        if (element_type == "attendance")
                                        {
                                            mds.Attendance.MarksObtained = marks;
                                            // Attendance cells hold the converted figure rounded
                                            // to 2 decimals.
                                            resultant_tbl.Rows[i]["Attendance"] = Math.Round(mds.Attendance.Converted.Value, 2);
                                        }
                                        else if (element_type == "finalexam")
                                        {
                                            // Every examiner's node sets the same final-exam
                                            // element in turn, and its converted value is written
                                            // at once to the column named by that node's title, so
                                            // each examiner column gets its own converted mark.
                                            MarkElement element = mds.MarkElements.Find(m => m.ElementType == MarkElementTypes.FinalExam);

                                            if (element != null)
                                            {
                                                element.MarksObtained = marks;
                                                resultant_tbl.Rows[i][title] = Math.Round(element.Converted.Value, 2);
                                            }
                                        }
                                        else
                                        {
                                            // Other elements are looked for in the best-of groups
                                            // first, matched by type name and title; a match only
                                            // sets the element's marks, because groups show one
                                            // combined column filled after the loop.
                                            MarkElement element = null;
                                            //First test whether distribution has best of group or not
                                            //and then simply go over
                                            foreach (var bog in mds.BestOfGroups)
                                            {
                                                List<MarkElement> list = bog.MarkElements;
                                                element = list.Find(m => m.ElementType.ToString().ToLower() == element_type && m.Title == title);

                                                if (element != null)
                                                {
                                                    element.MarksObtained = marks;
                                                    break;
                                                }
                                            }

                                            if (element == null)
                                            {
                                                // Elements outside any group are matched the same
                                                // way in the plain list and written as converted
                                                // marks rounded to 2 decimals.
                                                element = mds.MarkElements.Find(m => m.ElementType.ToString().ToLower() == element_type && m.Title == title);
                                                if (element != null)
                                                {
                                                    element.MarksObtained = marks;
                                                    resultant_tbl.Rows[i][title] = Math.Round(element.Converted.Value, 2);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                { }
                            }

                            // After all nodes, each group with a computed Converted value fills
                            // its column; a group without one leaves the cell empty.
                            foreach (var bog in mds.BestOfGroups)
                            {
                                if (bog.Converted != null)
                                {
                                    resultant_tbl.Rows[i][bog.GroupName] = bog.Converted.Value;
                                }
                            }
                        }
                        catch
                        { }
                    }
                }
                catch (Exception ex)
                {
                    UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                }

                result = resultant_tbl;
            }

            // Sort is an extension not defined in this class; if it throws, the unsorted table is
            // returned.
            if (result != null)
            {
                try
                {
                    result = result.Sort("Session start DESC, Roll ASC");
                }
                catch
                { }
            }

            return result;
        }

        /// <summary>
        /// Returns the raw mark tabulation of all students for a given course
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="course"></param>
        /// <param name="schema">Default is null. The course's schema is loaded if not given</param>
        /// <returns></returns>
        public static DataTable GetCourseMarksTabulationforQMI(Batch batch, Course course, MarkDistributionSchema schema = null)
        {
            // Raw-mark form of GetCourseMarksTabulation: cells hold marks as entered instead of
            // converted values, every best-of group is spread into one column per element, every
            // column has Can group false, and a schema can be supplied instead of loaded.
            DataTable result = null;

            using (DataTable resultant_tbl = new DataTable())
            {
                try
                {
                    UIMessengerService.PostState("MainWindow", "WaitingText", "Collecting data...");

                    using (DataTable tbl = DBClient.LoadCourseMarksTabulation(batch.BatchID, course.CourseID))
                    {
                        UIMessengerService.PostState("MainWindow", "WaitingText", "Loading data format...");

                        MarkDistributionSchema mds = null;

                        if (schema == null)
                        {
                            mds = DBClient.LoadMarkDistributionSchema(batch.BatchID, course.CourseID);
                        }
                        else
                        {
                            // A supplied schema is used directly, so its elements' MarksObtained
                            // values are overwritten while the rows are read.
                            mds = schema;
                        }

                        resultant_tbl.Columns.Add("DB index");
                        resultant_tbl.Columns.Add("Student ID");
                        resultant_tbl.Columns.Add("Roll", typeof(int));
                        resultant_tbl.Columns.Add("Session start", typeof(int));
                        resultant_tbl.Columns.Add("Total marks", typeof(double));
                        resultant_tbl.Columns.Add("Grade point", typeof(double));
                        resultant_tbl.Columns.Add("Grade letter", typeof(string));

                        if (mds.Attendance.Include)
                        {
                            resultant_tbl.Columns.Add("Attendance");
                            resultant_tbl.Columns["Attendance"].ExtendedProperties.Add("Title", "Attendance");
                            resultant_tbl.Columns["Attendance"].ExtendedProperties.Add("Element type", MarkElementTypes.Attendance);
                            resultant_tbl.Columns["Attendance"].ExtendedProperties.Add("Percentage", mds.Attendance.ConvertTo);
                            resultant_tbl.Columns["Attendance"].ExtendedProperties.Add("Can group", false);
                        }

                        if (mds.BestOfGroups.Count > 0)
                        {
                            for (int i = 0; i < mds.BestOfGroups.Count; i++)
                            {
                                var group = mds.BestOfGroups[i];

                                if (group.MarkElements.Count > 0)
                                {
                                    // Each group element gets its own column named by its title,
                                    // where the converted tabulation shows one column per group.
                                    for (int j = 0; j < group.MarkElements.Count; j++)
                                    {
                                        MarkElement element = group.MarkElements[j];
                                        string title = element.Title;

                                        resultant_tbl.Columns.Add(title);
                                        resultant_tbl.Columns[title].ExtendedProperties.Add("Title", element.Title);
                                        resultant_tbl.Columns[title].ExtendedProperties.Add("Element type", element.ElementType);
                                        resultant_tbl.Columns[title].ExtendedProperties.Add("Percentage", element.ConvertTo);
                                        resultant_tbl.Columns[title].ExtendedProperties.Add("Can group", false);
                                    }
                                }
                            }
                        }

                        for (int i = 0; i < mds.MarkElements.Count; i++)
                        {
                            if (mds.MarkElements[i].ElementType == MarkElementTypes.FinalExam)
                            {
                                resultant_tbl.Columns.Add(MarkElement.Examiner1Title);
                                resultant_tbl.Columns[MarkElement.Examiner1Title].ExtendedProperties.Add("Title", MarkElement.Examiner1Title);
                                resultant_tbl.Columns[MarkElement.Examiner1Title].ExtendedProperties.Add("Element type", MarkElementTypes.FinalExam);
                                resultant_tbl.Columns[MarkElement.Examiner1Title].ExtendedProperties.Add("Percentage", mds.MarkElements[i].ConvertTo);
                                resultant_tbl.Columns[MarkElement.Examiner1Title].ExtendedProperties.Add("Can group", false);

                                resultant_tbl.Columns.Add(MarkElement.Examiner2Title);
                                resultant_tbl.Columns[MarkElement.Examiner2Title].ExtendedProperties.Add("Title", MarkElement.Examiner2Title);
                                resultant_tbl.Columns[MarkElement.Examiner2Title].ExtendedProperties.Add("Element type", MarkElementTypes.FinalExam);
                                resultant_tbl.Columns[MarkElement.Examiner2Title].ExtendedProperties.Add("Percentage", mds.MarkElements[i].ConvertTo);
                                resultant_tbl.Columns[MarkElement.Examiner2Title].ExtendedProperties.Add("Can group", false);

                                resultant_tbl.Columns.Add(MarkElement.Examiner3Title);
                                resultant_tbl.Columns[MarkElement.Examiner3Title].ExtendedProperties.Add("Title", MarkElement.Examiner3Title);
                                resultant_tbl.Columns[MarkElement.Examiner3Title].ExtendedProperties.Add("Element type", MarkElementTypes.FinalExam);
                                resultant_tbl.Columns[MarkElement.Examiner3Title].ExtendedProperties.Add("Percentage", mds.MarkElements[i].ConvertTo);
                                resultant_tbl.Columns[MarkElement.Examiner3Title].ExtendedProperties.Add("Can group", false);
                            }
                            else
                            {
                                string title = mds.MarkElements[i].Title;
                                resultant_tbl.Columns.Add(title);
                                resultant_tbl.Columns[title].ExtendedProperties.Add("Title", title);
                                resultant_tbl.Columns[title].ExtendedProperties.Add("Element type", mds.MarkElements[i].ElementType);
                                resultant_tbl.Columns[title].ExtendedProperties.Add("Percentage", mds.MarkElements[i].ConvertTo);
                                resultant_tbl.Columns[title].ExtendedProperties.Add("Can group", false);
                            }
                        }

                        StudentIDGetter.Reset();
                        StudentIDGetter.UseCache = false;

                        int max_iter = tbl.Rows.Count;

                        for (int i = 0; i < tbl.Rows.Count; i++)
                        {
                            /*
                           * Make the work prompt percentage adjustment
                           */
                            UIMessengerService.PostState("MainWindow",
                                "WaitingText", "Collecting data..." + (((i + 1) * 100) / max_iter) + "%");

                            try
                            {
                                resultant_tbl.Rows.Add();

                                int student_index = int.Parse(tbl.Rows[i]["student_index"].ToString());
                                int batch_id = int.Parse(tbl.Rows[i]["batch_id"].ToString());
                                string actual_id = tbl.Rows[i]["actual_student_id"].ToString();
                                int roll = int.Parse(tbl.Rows[i]["roll"].ToString());
                                string hall = tbl.Rows[i]["hall"].ToString();
                                string sex = tbl.Rows[i]["sex"].ToString();
                                string id = StudentIDGetter.GetIDFromDBIndex(student_index, batch_id, actual_id, roll, hall, sex);

                                resultant_tbl.Rows[i]["Student ID"] = id;
                                resultant_tbl.Rows[i]["DB index"] = student_index;
                                resultant_tbl.Rows[i]["Roll"] = roll;
                                resultant_tbl.Rows[i]["Session start"] = StudentIDGetter.CachedBatches[batch_id].SessionStart;

                                double total_marks = 0;
                                // Total marks keeps the stored figure; the processed marks from
                                // ProcessResult only feed the grade columns.
                                double.TryParse(tbl.Rows[i]["marks_obtained"].ToString(), out total_marks);

                                resultant_tbl.Rows[i]["Total marks"] = total_marks;

                                double final_grade_point = 0;
                                string final_grade_letter = "I";
                                bool need_third_examiner = false;
                                //set the default value but mark flag as false
                                bool is_completed = false;

                                int repeat_count = tbl.Rows[i]["repeat_count"].ToString().ToInt(0);
                                bool attended = tbl.Rows[i]["attended"].ToString().ToBool(false);

                                string attendance_type = tbl.Rows[i]["attendance_type"].ToString();
                                //normal or non optional repeat
                                ExamAttendanceTypes attnd_type = ParseExamAttendanceType(attendance_type);

                                //repeated
                                if (attnd_type == ExamAttendanceTypes.Regular)
                                {
                                    if (repeat_count > 0)
                                    {
                                        attnd_type = ExamAttendanceTypes.Backlog;
                                    }
                                }

                                if (attended)
                                {
                                    bool.TryParse(tbl.Rows[i]["third_examiner_needed"].ToString(), out need_third_examiner);

                                    //we simply obtain the final score after applying repeat policy or improvement exam option
                                    ProcessResult(batch, total_marks, need_third_examiner, repeat_count, attnd_type,
                                        out total_marks, out final_grade_point, out final_grade_letter, out is_completed);
                                }

                                // As in the converted tabulation, the grade point is formatted
                                // before it is stored.
                                resultant_tbl.Rows[i]["Grade point"] = RoundingService.FormatGPAsString(final_grade_point);
                                resultant_tbl.Rows[i]["Grade letter"] = final_grade_letter;

                                //read detailed mark distribution
                                XmlDocument xmldoc = new XmlDocument();
                                using (StringReader sreader = new StringReader(tbl.Rows[i]["marks_details"].ToString()))
                                {
                                    xmldoc.Load(XmlReader.Create(sreader));
                                }
                                XmlNodeList elem_list = xmldoc.SelectNodes("mark_elements/mark_element");
                                foreach (XmlNode node in elem_list)
                                {
                                    try
                                    {
                                        string element_type = node.Attributes["element_type"].Value.ToLower();
                                        string title = node.Attributes["title"].Value;

                                        double marks = 0;
                                        if (double.TryParse(node.Attributes["marks"].Value, out marks))
                                        {
                                            if (element_type == "attendance")
                                            {
                                                mds.Attendance.MarksObtained = marks;
                                                // Writes MarksObtained.Value, the raw marks just
                                                // set, rather than the converted figure.
                                                resultant_tbl.Rows[i]["Attendance"] = mds.Attendance.MarksObtained.Value;
                                            }
                                            else if (element_type == "finalexam")
                                            {
                                                MarkElement element = mds.MarkElements.Find(m => m.ElementType == MarkElementTypes.FinalExam);

                                                if (element != null)
                                                {
                                                    element.MarksObtained = marks;
                                                    // Each examiner column receives that examiner's raw
                                                    // mark, written right after the shared final-exam
                                                    // element is set from the node.
                                                    resultant_tbl.Rows[i][title] = element.MarksObtained.Value;
                                                }
                                            }
                                            else
                                            {
                                                MarkElement element = null;
                                                //First test whether distribution has best of group or not
                                                //and then simply go over
                                                foreach (var bog in mds.BestOfGroups)
                                                {
                                                    List<MarkElement> list = bog.MarkElements;
                                                    element = list.Find(m => m.ElementType.ToString().ToLower() == element_type && m.Title == title);

                                                    if (element != null)
                                                    {
                                                        element.MarksObtained = marks;
                                                        // Group members are written straight away here,
                                                        // since there is no group column to fill afterwards.
                                                        resultant_tbl.Rows[i][title] = element.MarksObtained.Value;
                                                        break;
                                                    }
                                                }

                                                if (element == null)
                                                {
                                                    element = mds.MarkElements.Find(m => m.ElementType.ToString().ToLower() == element_type && m.Title == title);
                                                    if (element != null)
                                                    {
                                                        element.MarksObtained = marks;
                                                        resultant_tbl.Rows[i][title] = element.MarksObtained.Value;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    { }
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                catch (Exception ex)
                {
                    UIMessengerService.PostState("Logger", "LogException", "Result Processing", ex);
                }

                result = resultant_tbl;
            }

            if (result != null)
            {
                try
                {
                    // Same ordering as the converted tabulation; a failed sort returns the table
                    // unsorted.
                    result = result.Sort("Session start DESC, Roll ASC");
                }
                catch
                { }
            }

            return result;
        }

        /// <summary>
        /// Returns the list of students who have incomplete evaluation.
        /// i.e. there are marks missing 1 mark during updating the mark
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        public static List<IncompleteEvaluation> GetIncompleteEvaluationList(Batch batch)
        {
            // Turns DBClient's incomplete-evaluation rows for the batch into IncompleteEvaluation
            // entries; which students appear is decided entirely by the database query.
            List<IncompleteEvaluation> list = new List<IncompleteEvaluation>();

            StudentIDGetter.Reset();
            // These list builders switch the shared StudentIDGetter cache on after resetting it,
            // where the course and tabulation builders switch it off.
            StudentIDGetter.UseCache = true;

            using (DataTable tbl = DBClient.GetIncompleteEvaluationList(batch.BatchID))
            {
                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    try
                    {
                        IncompleteEvaluation ie = new IncompleteEvaluation();

                        int student_index = int.Parse(tbl.Rows[i]["student_index"].ToString());
                        int batch_id = int.Parse(tbl.Rows[i]["batch_id"].ToString());
                        string actual_id = tbl.Rows[i]["actual_student_id"].ToString();
                        int roll = int.Parse(tbl.Rows[i]["roll"].ToString());
                        string hall = tbl.Rows[i]["hall"].ToString();
                        string sex = tbl.Rows[i]["sex"].ToString();

                        ie.StudentID = StudentIDGetter.GetIDFromDBIndex(student_index, batch_id, actual_id, roll, hall, sex);
                        ie.StudentName = tbl.Rows[i]["name"].GetString();
                        ie.CourseID = tbl.Rows[i]["course_id"].GetString();
                        ie.CourseTitle = tbl.Rows[i]["course_title"].GetString();
                        // Term goes through GetString and ToInt with 0 as the fallback argument; a
                        // row that fails anywhere in this block is skipped without logging.
                        ie.Term = tbl.Rows[i]["term"].GetString().ToInt(0);

                        list.Add(ie);
                    }
                    catch
                    { }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the list of students who are in need of 3rd examiner marks.
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        public static List<IncompleteEvaluation> GetThirdExaminerNeededList(Batch batch)
        {
            // Same row mapping as GetIncompleteEvaluationList, fed by the third-examiner query;
            // entries reuse the IncompleteEvaluation type.
            List<IncompleteEvaluation> list = new List<IncompleteEvaluation>();

            StudentIDGetter.Reset();
            StudentIDGetter.UseCache = true;

            using (DataTable tbl = DBClient.GetThirdExaminerNeededList(batch.BatchID))
            {
                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    try
                    {
                        IncompleteEvaluation ie = new IncompleteEvaluation();

                        int student_index = int.Parse(tbl.Rows[i]["student_index"].ToString());
                        int batch_id = int.Parse(tbl.Rows[i]["batch_id"].ToString());
                        string actual_id = tbl.Rows[i]["actual_student_id"].ToString();
                        int roll = int.Parse(tbl.Rows[i]["roll"].ToString());
                        string hall = tbl.Rows[i]["hall"].ToString();
                        string sex = tbl.Rows[i]["sex"].ToString();

                        ie.StudentID = StudentIDGetter.GetIDFromDBIndex(student_index, batch_id, actual_id, roll, hall, sex);
                        ie.StudentName = tbl.Rows[i]["name"].GetString();
                        ie.CourseID = tbl.Rows[i]["course_id"].GetString();
                        ie.CourseTitle = tbl.Rows[i]["course_title"].GetString();
                        ie.Term = tbl.Rows[i]["term"].GetString().ToInt(0);

                        list.Add(ie);
                    }
                    catch
                    { }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the list of students who skipped exams.
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        public static List<IncompleteEvaluation> GetExamSkipperList(Batch batch)
        {
            // Same mapping once more, fed by the exam-skipper query; rows that fail to map are
            // skipped without logging.
            List<IncompleteEvaluation> list = new List<IncompleteEvaluation>();

            StudentIDGetter.Reset();
            StudentIDGetter.UseCache = true;

            using (DataTable tbl = DBClient.GetExamSkippersList(batch.BatchID))
            {
                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    try
                    {
                        IncompleteEvaluation ie = new IncompleteEvaluation();

                        int student_index = int.Parse(tbl.Rows[i]["student_index"].ToString());
                        int batch_id = int.Parse(tbl.Rows[i]["batch_id"].ToString());
                        string actual_id = tbl.Rows[i]["actual_student_id"].ToString();
                        int roll = int.Parse(tbl.Rows[i]["roll"].ToString());
                        string hall = tbl.Rows[i]["hall"].ToString();
                        string sex = tbl.Rows[i]["sex"].ToString();

                        ie.StudentID = StudentIDGetter.GetIDFromDBIndex(student_index, batch_id, actual_id, roll, hall, sex);
                        ie.StudentName = tbl.Rows[i]["name"].GetString();
                        ie.CourseID = tbl.Rows[i]["course_id"].GetString();
                        ie.CourseTitle = tbl.Rows[i]["course_title"].GetString();
                        ie.Term = tbl.Rows[i]["term"].GetString().ToInt(0);

                        list.Add(ie);
                    }
                    catch
                    { }
                }
            }

            return list;
        }
    }
}
