/*
 * Checks the grading rules one at a time: band lookup, comparison and validity checks on grade
 * scales, and how repeat sub-policies exclude each other and decide a failed course. It also
 * checks how mark distribution schemas total and round-trip through XML, and how RoundingService
 * rounds marks and grade points. The class sits in a named xUnit collection, and xUnit does not
 * run the classes of one collection in parallel. That matters because the rounding test changes
 * the static MarksRoundingMode, which grade lookup reads.
 */
using System.Linq;
using MIBENIX.Data_Structures;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The rules grading rests on: grade scales, repeat and improvement policies, mark
    /// distribution schemas and rounding.
    /// </summary>
    [Collection("MIBENIX result processing")]
    public class GradingTests
    {
        #region Grade scales

        [Fact]
        public void AScaleGivesTheGradeOfRoundedMarks()
        {
            GradeScaleSchema scale = ResultProcessingTests.FourPointScale();

            // 39.6 lies between the F band ending at 39 and the D band starting at 40. Rounded to
            // 40 it gives D; the empty letter expected with false matches the mark left unrounded,
            // in no band.
            Assert.Equal("D", scale.GetGradeLetter(39.6));
            Assert.Equal("", scale.GetGradeLetter(39.6, false));
            Assert.Equal(3.75, scale.GetGradePoint(74.5));
            Assert.Equal(3.25, scale.GetGradePointFromGradeLetter("B+"));

            double gp;
            string gl;
            scale.GetGradePointAndLetter(39.5, out gp, out gl);
            // Without the flag 39.5 finds no band, so the result is 0 points and an empty letter;
            // with true it is rounded into D and gives 2 points.
            Assert.Equal("0 ", gp + " " + gl);
            scale.GetGradePointAndLetter(39.5, true, out gp, out gl);
            Assert.Equal("2 D", gp + " " + gl);

            int comparison;
            Assert.True(scale.CompareGrades("A", "B+", out comparison));
            // A comparison of 1 means the first letter ranks above the second; a letter that is
            // not on the scale makes CompareGrades return false.
            Assert.Equal(1, comparison);
            Assert.False(scale.CompareGrades("A", "E", out comparison));

            Assert.Equal("F", scale.FailGrade);
            scale.Grades.Last().GradeLetter = "E";
            // FailGrade follows the letter of the scale's last grade, so renaming that grade
            // changes FailGrade too.
            Assert.Equal("E", scale.FailGrade);
        }

        [Fact]
        public void CheckSchemaNamesTheFirstBrokenRule()
        {
            GradeScaleSchema scale = new GradeScaleSchema();
            // A scale with no grades is rejected outright. After that, with bands covering 0–49
            // and 50–100, each step changes one field so that a rule breaks, checks the message
            // that names the rule, and then assigns the field again.
            Assert.Equal("Invalid grading scheme", scale.CheckSchema());

            scale.AddGrade(50, 100, 4.00, "A");
            scale.AddGrade(0, 49, 0.00, "F");
            Assert.Equal("No error", scale.CheckSchema());

            scale.Grades[1].RangeEnd = 99;
            Assert.Equal("The grades must range from 0 to 100", scale.CheckSchema());
            scale.Grades[1].RangeEnd = 100;

            scale.Grades[0].RangeEnd = 48;
            Assert.Equal("Incomplete Schema. The grade ranges must be adjacent.", scale.CheckSchema());
            scale.Grades[0].RangeEnd = 49;

            scale.Grades[1].GradeLetter = "F";
            Assert.Equal("Duplicate grade letter", scale.CheckSchema());
            scale.Grades[1].GradeLetter = "A";

            scale.Grades[1].GradePoint = 0;
            Assert.Equal("Duplicate grade point", scale.CheckSchema());
            scale.Grades[1].GradePoint = 4;

            scale.Grades[0].GradePoint = 1;
            // This step leaves no grade with 0 points, which breaks the fail-grade rule.
            Assert.Equal("There must be a fail grade (grade point 0.0)", scale.CheckSchema());
        }

        #endregion

        #region Repeat and improvement policies

        [Fact]
        public void OnlyOneSubPolicyIsOnAtATime()
        {
            RepeatPolicy policy = new RepeatPolicy();
            policy.UseRepeatPolicy = true;
            policy.UseMaximumRepeatPolicy = true;
            policy.UseDeductPolicy = true;
            // Turning one sub-policy on turns the others off, so only deduct, set last, remains,
            // and PolicyTitle names it.
            Assert.Equal("False True False", policy.UseMaximumRepeatPolicy + " " + policy.UseDeductPolicy + " " + policy.UseFixedGradePolicy);
            Assert.Equal("Use deduct policy", policy.PolicyTitle);

            policy.UseFixedGradePolicy = true;
            Assert.Equal("False False True", policy.UseMaximumRepeatPolicy + " " + policy.UseDeductPolicy + " " + policy.UseFixedGradePolicy);

            policy.UseRepeatPolicy = false;
            // Turning the repeat policy off also clears the chosen sub-policy, and the title falls
            // back to "No repeat policy".
            Assert.False(policy.UseFixedGradePolicy);
            Assert.Equal("No repeat policy", policy.PolicyTitle);

            policy.DeductPolicy.FixedGradeIfF = true;
            // Inside the deduct policy, FixedGradeIfF and RepeatIfF exclude each other in the same
            // way.
            Assert.False(policy.DeductPolicy.RepeatIfF);
        }

        [Fact]
        public void AFailIsRepeatedOrGivenTheFixedGradeAsThePolicySays()
        {
            RepeatPolicy policy = new RepeatPolicy();
            policy.UseRepeatPolicy = true;
            string gl;

            // With the repeat policy on but no sub-policy chosen, a fail gets no repeat and stays
            // F.
            Assert.False(policy.CanRepeatIfFailed(0, out gl));
            Assert.Equal("F", gl);

            policy.UseMaximumRepeatPolicy = true;
            policy.MaximumRepeatPolicy.MaximumRepeats = 2;
            policy.MaximumRepeatPolicy.FixedGrade = "D";
            // With MaximumRepeats 2, one repeat still leaves another, but at two repeats none are
            // left and FixedGrade D is given. GetInstructionForFGrade returns "Repeat" or that
            // letter.
            Assert.True(policy.CanRepeatIfFailed(1, out gl));
            Assert.Equal("Repeat", policy.GetInstructionForFGrade(1));
            Assert.False(policy.CanRepeatIfFailed(2, out gl));
            Assert.Equal("D", gl);
            Assert.Equal("D", policy.GetInstructionForFGrade(2));

            policy.UseFixedGradePolicy = true;
            policy.FixedGradePolicy.FixedGrade = "C";
            Assert.False(policy.CanRepeatIfFailed(0, out gl));
            Assert.Equal("C", gl);
            Assert.Equal("C", policy.GetInstructionForFGrade(0));

            policy.UseDeductPolicy = true;
            // Under the deduct policy a fail may be repeated even at a count of 3, until
            // FixedGradeIfF asks for its fixed grade instead.
            Assert.True(policy.CanRepeatIfFailed(3, out gl));
            Assert.Equal("Repeat", policy.GetInstructionForFGrade(3));
            policy.DeductPolicy.FixedGradeIfF = true;
            policy.DeductPolicy.FixedGrade = "D";
            Assert.False(policy.CanRepeatIfFailed(0, out gl));
            Assert.Equal("D", gl);
            Assert.Equal("D", policy.GetInstructionForFGrade(0));
        }

        #endregion

        #region Mark distribution schemas

        static MarkDistributionSchema TheorySchema()
        {
            // The parts count for 5 (attendance), 15 (the best two of three 20-mark class tests,
            // averaged), 10 (a 20-mark Q & A) and 70 (the 100-mark final exam), 100 in all. The <,
            // > and & in the names must survive the XML round trip below.
            MarkDistributionSchema mds = new MarkDistributionSchema();
            mds.Attendance.Include = true;
            mds.Attendance.Marks = 5;
            mds.Attendance.ConvertTo = 5;
            BestOfGroup tests = new BestOfGroup();
            tests.GroupName = "Class tests <best 2 of 3>";
            tests.BestOf = 2;
            tests.DoAverage = true;
            tests.ConvertTo = 15;
            tests.MarkElements.Add(new MarkElement(MarkElementTypes.ClassTest, "CT 1", 20, 20));
            tests.MarkElements.Add(new MarkElement(MarkElementTypes.ClassTest, "CT 2", 20, 20));
            tests.MarkElements.Add(new MarkElement(MarkElementTypes.ClassTest, "CT 3", 20, 20));
            mds.BestOfGroups.Add(tests);
            mds.MarkElements.Add(new MarkElement(MarkElementTypes.Assignment, "Q & A", 20, 10));
            mds.MarkElements.Add(new MarkElement(MarkElementTypes.FinalExam, "Final exam", 100, 70));
            return mds;
        }

        [Fact]
        public void ASchemaTotalsItsPartsAsTheyCount()
        {
            MarkDistributionSchema mds = TheorySchema();
            // TotalMarks adds what each part counts for, not its own marks: 5 + 15 + 10 + 70 =
            // 100, or 95 once attendance is left out.
            Assert.Equal(100, mds.TotalMarks);

            mds.Attendance.Include = false;
            Assert.Equal(95, mds.TotalMarks);

            Assert.All(MarkDistributionSchema.Templates.Where(t => !t.IsEmpty), t => Assert.Equal(100, t.TotalMarks));
        }

        [Fact]
        public void ASchemaComesBackFromItsXml()
        {
            string xml = TheorySchema().ToXML();
            MarkDistributionSchema loaded = new MarkDistributionSchema(xml);

            // Saving the loaded schema must give back the same XML, character for character.
            Assert.Equal(xml, loaded.ToXML());
            Assert.Equal("Class tests <best 2 of 3>", loaded.BestOfGroups[0].GroupName);
            Assert.Equal("Q & A", loaded.MarkElements[0].Title);
            Assert.Equal(MarkElementTypes.FinalExam, loaded.MarkElements[1].ElementType);
            Assert.Equal(5, loaded.Attendance.ConvertTo);

            // An unclosed document is expected to load as an empty schema, not throw.
            Assert.True(new MarkDistributionSchema("<mark_distribution><mark_elements>").IsEmpty);
        }

        #endregion

        #region Rounding

        [Fact]
        public void MarksAreRoundedByTheChosenMode()
        {
            // The mode is static and shared, so the old mode is kept and put back in finally, even
            // when an assertion fails.
            RoundingService.Modes mode = RoundingService.MarksRoundingMode;
            try
            {
                RoundingService.MarksRoundingMode = RoundingService.Modes.Normal;
                // Normal takes 2.5 to 3 and 2.345 to 2.35; Bankers takes halves to the even
                // neighbour, 2.5 to 2 and 2.345 to 2.34.
                Assert.Equal(3, RoundingService.RoundMarks(2.5));
                Assert.Equal(2.35, RoundingService.RoundMarks(2.345, 2));
                RoundingService.MarksRoundingMode = RoundingService.Modes.Bankers;
                Assert.Equal(2, RoundingService.RoundMarks(2.5));
                Assert.Equal(2.34, RoundingService.RoundMarks(2.345, 2));
                RoundingService.MarksRoundingMode = RoundingService.Modes.Optimistic;
                // Optimistic rounds toward positive infinity (2.1 to 3, -1.11 to -1.1) and Strict
                // toward negative infinity (2.9 to 2, -1.11 to -1.2), at the given number of
                // places.
                Assert.Equal(3, RoundingService.RoundMarks(2.1));
                Assert.Equal(3.15, RoundingService.RoundMarks(3.141, 2));
                Assert.Equal(-1.1, RoundingService.RoundMarks(-1.11, 1));
                RoundingService.MarksRoundingMode = RoundingService.Modes.Strict;
                Assert.Equal(2, RoundingService.RoundMarks(2.9));
                Assert.Equal(3.14, RoundingService.RoundMarks(3.149, 2));
                Assert.Equal(-1.2, RoundingService.RoundMarks(-1.11, 1));

                // Under Strict, 39.6 drops to 39, so the mark that gave D earlier now gives F.
                Assert.Equal("F", ResultProcessingTests.FourPointScale().GetGradeLetter(39.6));
            }
            finally
            {
                RoundingService.MarksRoundingMode = mode;
            }
        }

        [Fact]
        public void GradePointsAreRoundedAndShownToTheirDecimalPlaces()
        {
            // Grade points round to two places (3.455 to 3.46) and are shown with both places (3.5
            // as "3.50").
            Assert.Equal(3.46, RoundingService.RoundGradePoint(3.455));
            Assert.Equal("3.50", RoundingService.FormatGPAsString(3.5));
        }

        #endregion
    }
}
