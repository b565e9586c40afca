/*
 * Exercises result processing from a raw course mark to graded marks, grade, grade point and
 * remarks, and the rule for calling a third examiner on a final exam. Test batches combine one
 * ten-band four-point scale with optional repeat and improvement policies. Process flattens
 * ProcessResult's out values into one invariant-culture string, so each case is a single
 * assertion. Static settings that the examiner tests change are restored in finally, and the
 * collection attribute keeps this class from running in parallel with others in the same
 * collection.
 */
using System;
using System.Globalization;
using MIBENIX.Data_Structures;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// MIBENIX.API without a database: a course mark to grade, grade point and remarks through
    /// ResultProcessor, and the final-exam examiner rule. These classes share the rounding and result
    /// processing settings, which are statics, so they run one after another.
    /// </summary>
    [Collection("MIBENIX result processing")]
    public class ResultProcessingTests
    {
        internal static GradeScaleSchema FourPointScale()
        {
            GradeScaleSchema scale = new GradeScaleSchema();
            scale.SchemaName = "Four-point scale";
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
            return scale;
        }

        /// <summary>
        /// Builds a policy allowing up to repeats retakes, with a retake's grade capped at
        /// maximum_grade; the tests below show both the cap and the count.
        /// </summary>
        static RepeatPolicy MaximumRepeats(int repeats, string maximum_grade)
        {
            RepeatPolicy policy = new RepeatPolicy();
            policy.PolicyName = "Backlog";
            policy.UseRepeatPolicy = true;
            policy.UseMaximumRepeatPolicy = true;
            policy.MaximumRepeatPolicy.MaximumRepeats = repeats;
            policy.MaximumRepeatPolicy.MaximumGrade = maximum_grade;
            return policy;
        }

        /// <summary>
        /// A policy that deducts marks before grading and caps the resulting grade. The tests use
        /// it both as a batch's repeat policy and as its improvement policy.
        /// </summary>
        static RepeatPolicy Deduct(string name, double marks, string maximum_grade)
        {
            RepeatPolicy policy = new RepeatPolicy();
            policy.PolicyName = name;
            policy.UseRepeatPolicy = true;
            policy.UseDeductPolicy = true;
            policy.DeductPolicy.NumberToDeduct = marks;
            policy.DeductPolicy.MaximumGrade = maximum_grade;
            return policy;
        }

        static Batch NewBatch(RepeatPolicy repeat_policy, RepeatPolicy improvement_policy)
        {
            Batch batch = new Batch();
            batch.GradeScaleSchema = FourPointScale();
            batch.RepeatPolicy = repeat_policy;
            batch.ImprovementPolicy = improvement_policy;
            // The improvement option is on exactly when an improvement policy is given; one test
            // turns it off later to check the fallback.
            batch.IsImprovementOptionEnabled = improvement_policy != null;
            return batch;
        }

        /// <summary>
        /// "graded marks|grade|grade point|remarks" as ResultProcessor.ProcessResult gives them.
        /// </summary>
        static string Process(Batch batch, double marks, int repeat_count, ExamAttendanceTypes attendance_type, bool third_examiner_needed = false)
        {
            double final_marks, gp;
            string gl, remarks;
            ResultProcessor.ProcessResult(batch, marks, third_examiner_needed, repeat_count, attendance_type,
                out final_marks, out gp, out gl, out remarks);
            // Invariant culture keeps the decimal point a dot, so 2.75 reads the same on any
            // machine. Whole values print without decimals, as in 84 and 4.
            return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}", final_marks, gl, gp, remarks);
        }

        #region Course mark to grade and remarks

        [Fact]
        public void RegularMarksAreRoundedThenGradedAndAFailIsSentToRepeat()
        {
            Batch batch = NewBatch(MaximumRepeats(2, "B"), Deduct("Improvement", 5, "B+"));

            // 83.6 rounds to 84 before grading, so the graded marks are 84 and the grade is A+.
            Assert.Equal("84|A+|4|", Process(batch, 83.6, 0, ExamAttendanceTypes.Regular));
            Assert.Equal("40|D|2|", Process(batch, 39.5, 0, ExamAttendanceTypes.Regular));
            Assert.Equal("35|F|0|Repeat", Process(batch, 35, 0, ExamAttendanceTypes.Regular));
            // A passing mark with the third-examiner flag set is expected to carry that remark
            // instead of an empty one.
            Assert.Equal("62|B|3|Third examiner needed", Process(batch, 62, 0, ExamAttendanceTypes.Regular, true));
        }

        [Fact]
        public void RepeatsAreCappedAndTheLastAllowedFailIsFinal()
        {
            Batch batch = NewBatch(MaximumRepeats(2, "B"), Deduct("Improvement", 5, "B+"));

            // On a repeat, 78 would be an A, but the cap of B applies; 55 is already below the cap
            // and keeps B-.
            Assert.Equal("78|B|3|", Process(batch, 78, 1, ExamAttendanceTypes.Backlog));
            Assert.Equal("55|B-|2.75|", Process(batch, 55, 1, ExamAttendanceTypes.Backlog));
            Assert.Equal("30|F|0|Repeat", Process(batch, 30, 1, ExamAttendanceTypes.Backlog));
            // At repeat 2, the policy's maximum, a fail gets no Repeat remark.
            Assert.Equal("30|F|0|", Process(batch, 30, 2, ExamAttendanceTypes.Backlog));
        }

        [Fact]
        public void AnImprovementExamTakesTheImprovementPolicyOnlyWhileTheOptionIsOn()
        {
            Batch batch = NewBatch(MaximumRepeats(2, "B"), Deduct("Improvement", 5, "B+"));
            // The attendance type is parsed from upper-case text, so that spelling must be
            // accepted.
            ExamAttendanceTypes improvement = ResultProcessor.ParseExamAttendanceType("IMPROVEMENT");

            // 77 less 5 gives 72, an A-, which the improvement cap of B+ lowers to 3.25.
            Assert.Equal("72|B+|3.25|", Process(batch, 77, 1, improvement));

            batch.IsImprovementOptionEnabled = false;
            // With the option off, the same exam falls back to the repeat policy: no deduction,
            // and 77, an A, is capped to B.
            Assert.Equal("77|B|3|", Process(batch, 77, 1, improvement));
        }

        [Fact]
        public void ADeductPolicyTakesMarksOffRepeatsOnlyAndCapsThem()
        {
            RepeatPolicy policy = Deduct("Backlog", 5, "B");
            Batch batch = NewBatch(policy, null);

            // A regular attempt takes no deduction, even under a deduct policy.
            Assert.Equal("85|A+|4|", Process(batch, 85, 0, ExamAttendanceTypes.Regular));
            // 85 less 5 is 80, an A+, which the cap lowers to B.
            Assert.Equal("80|B|3|", Process(batch, 85, 1, ExamAttendanceTypes.Backlog));
            // 3 less 5 is expected to stop at 0 rather than go negative.
            Assert.Equal("0|F|0|Repeat", Process(batch, 3, 1, ExamAttendanceTypes.Backlog));

            policy.DeductPolicy.FixedGradeIfF = true;
            policy.DeductPolicy.FixedGrade = "D";
            // With FixedGradeIfF on, 42 less 5 gives 37, an F, which is replaced by the fixed
            // grade D at 2. The marks stay 37 and no Repeat remark is added.
            Assert.Equal("37|D|2|", Process(batch, 42, 1, ExamAttendanceTypes.Backlog));
        }

        [Fact]
        public void WithoutPoliciesOnlyFIsRepeatedAndWithoutAScaleNothingIsGraded()
        {
            Batch batch = NewBatch(null, null);
            // With no repeat policy, a fail still earns the Repeat remark, and a repeat is graded
            // with no cap, so 78 stays A.
            Assert.Equal("35|F|0|Repeat", Process(batch, 35, 0, ExamAttendanceTypes.Regular));
            Assert.Equal("78|A|3.75|", Process(batch, 78, 1, ExamAttendanceTypes.Backlog));

            batch.GradeScaleSchema = new GradeScaleSchema();
            // An empty scale matches no band: the marks stay unrounded at 83.6, the grade is empty
            // and the grade point is 0.
            Assert.Equal("83.6||0|", Process(batch, 83.6, 0, ExamAttendanceTypes.Regular));
        }

        [Fact]
        public void TheGradePointAveragesCountACourseOnlyOnceItIsFinished()
        {
            Batch batch = NewBatch(Deduct("Backlog", 5, "B"), null);
            Func<double, bool, string> completed = (marks, third_examiner_needed) =>
            {
                double final_marks, gp;
                string gl;
                bool is_completed;
                // This overload reports a completion flag in place of the remark.
                ResultProcessor.ProcessResult(batch, marks, third_examiner_needed, 0, ExamAttendanceTypes.Regular,
                    out final_marks, out gp, out gl, out is_completed);
                return gl + " " + is_completed;
            };

            Assert.Equal("A+ True", completed(85, false));
            // A mark awaiting the third examiner is not completed. Neither is an F while the
            // deduct policy still allows repeats.
            Assert.Equal("B False", completed(62, true));
            Assert.Equal("F False", completed(35, false));

            batch.RepeatPolicy = null;
            // Without a repeat policy a pass counts as completed, but an F still does not.
            Assert.Equal("D True", completed(42, false));
            Assert.Equal("F False", completed(35, false));
        }

        #endregion

        #region Final-exam examiner rule

        [Fact]
        public void AThirdExaminerIsCalledWhenTwoExaminersDifferByAFifthOfTheFinalExam()
        {
            // Defaults compare greater-or-equal against a fifth of full marks. 70 and 50 differ by
            // 20, exactly a fifth of 100, so a third examiner is called. 51 and 70 differ by 19,
            // so none is called. 25 and 35 differ by 10, a fifth of 50, so one is called.
            Assert.True(ResultProcessor.IsThirdExaminerNeeded(70, 50, 100));
            Assert.False(ResultProcessor.IsThirdExaminerNeeded(51, 70, 100));
            Assert.True(ResultProcessor.IsThirdExaminerNeeded(25, 35, 50));

            try
            {
                // With "g" the difference must exceed the fifth, so 20 no longer counts but 21
                // does; the lower-case value is expected to be accepted.
                ResultProcessingSettings.FinalExaminersMarksComparisonType = "g";
                Assert.False(ResultProcessor.IsThirdExaminerNeeded(70, 50, 100));
                Assert.True(ResultProcessor.IsThirdExaminerNeeded(70, 49, 100));
                ResultProcessingSettings.FinalExaminersMarksComparisonType = "GE";

                // A fraction of 0.3 needs a difference of 30 out of 100, so 20 is not enough.
                ResultProcessingSettings.MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer = 0.3;
                Assert.False(ResultProcessor.IsThirdExaminerNeeded(70, 50, 100));
                ResultProcessingSettings.MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer = 0.9;
                Assert.True(ResultProcessor.IsThirdExaminerNeeded(70, 50, 100));
            }
            finally
            {
                // Restored to the values the other tests assume even if an assertion fails, since
                // these settings are static.
                ResultProcessingSettings.FinalExaminersMarksComparisonType = "GE";
                ResultProcessingSettings.MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer = 0.2;
            }
        }

        [Fact]
        public void OfThreeExaminersTheCloserPairIsAveraged()
        {
            // Of 40, 70 and 60 the closest pair is 70 and 60, averaging 65. Of 80, 50 and 45 it is
            // 50 and 45, giving 47.5.
            Assert.Equal(65, ResultProcessor.CalculateFinalExamMarks(40, 70, 60));
            Assert.Equal(47.5, ResultProcessor.CalculateFinalExamMarks(80, 50, 45));
            // 60 is 10 from both 50 and 70; the expected 65 shows the tie goes to 60 and 70.
            Assert.Equal(65, ResultProcessor.CalculateFinalExamMarks(50, 60, 70));

            AnnotatedDouble first, second;
            // Returns the chosen pair itself: 56 and 52.5 are closest, so the first and third
            // examiners are picked, in their original order.
            ResultProcessor.GetChosenFinalMarks(new AnnotatedDouble(56, "Examiner 1"), new AnnotatedDouble(35, "Examiner 2"),
                new AnnotatedDouble(52.5, "Examiner 3"), out first, out second);
            Assert.Equal("Examiner 1, Examiner 3", first.Annotation + ", " + second.Annotation);
        }

        [Fact]
        public void FinalExamMarksAreConvertedAndWaitForTheThirdExaminer()
        {
            // The worked values below show the examiners' average scaled by 70/100.
            MarkElement final_exam = new MarkElement(MarkElementTypes.FinalExam, "Final exam", 100, 70);
            bool attended, needed, skipped;

            // 80 and 50 differ by 30, so a third examiner is needed. With no third mark yet (NaN),
            // the result is their average, 65, times 0.7, which is 45.5.
            Assert.Equal(45.5, ResultProcessor.CalculateFinalExamMarks(final_exam, 80, 50, double.NaN, out attended, out needed, out skipped));
            Assert.Equal("True True False", attended + " " + needed + " " + skipped);

            // With a third mark of 75, the closer pair is 80 and 75. Their average of 77.5 times
            // 0.7 is 54.25, and the need flag then reads false.
            Assert.Equal(54.25, ResultProcessor.CalculateFinalExamMarks(final_exam, 80, 50, 75, out attended, out needed, out skipped));
            Assert.Equal("True False False", attended + " " + needed + " " + skipped);

            // 70 and 60 differ by only 10, so the third mark of 20 is ignored and flagged as
            // skipped.
            Assert.Equal(45.5, ResultProcessor.CalculateFinalExamMarks(final_exam, 70, 60, 20, out attended, out needed, out skipped));
            Assert.Equal("True False True", attended + " " + needed + " " + skipped);

            // A missing first examiner leaves the second's 60, which times 0.7 gives 42. With both
            // missing, the third mark alone does not count and the student reads as absent.
            Assert.Equal(42, ResultProcessor.CalculateFinalExamMarks(final_exam, double.NaN, 60, double.NaN, out attended, out needed, out skipped));
            Assert.True(attended);
            Assert.Equal(0, ResultProcessor.CalculateFinalExamMarks(final_exam, double.NaN, double.NaN, 75, out attended, out needed, out skipped));
            Assert.False(attended);

            // The overload without out flags gives the same marks.
            Assert.Equal(54.25, ResultProcessor.CalculateFinalExamMarks(final_exam, 80, 50, 75));
            Assert.Equal(45.5, ResultProcessor.CalculateFinalExamMarks(final_exam, 80, 50, double.NaN));
        }

        #endregion
    }
}
