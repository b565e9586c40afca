/*
 * Tests merit ranking and database version comparison, both without a database connection. The
 * merit tests build settings for batch 1 with autosave off. Positions numbers the students 101
 * upward and passes parallel arrays of CGPAs, completed credits and repeated credits to the
 * calculator. It then returns the positions in input order, with unranked students reading as
 * int.MaxValue. The version tests call the static DBClient helpers directly on dotted version
 * strings.
 */
using MIBENIX.Data_Structures;
using MIBENIX.DB_Manager;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Merit positions over arrays, with no database (the settings load their defaults and the curriculum
    /// credits read as 0).
    /// </summary>
    public class MeritPositionTests
    {
        private static BatchwiseMeritPositionCalculationSettings Settings()
        {
            BatchwiseMeritPositionCalculationSettings settings = new BatchwiseMeritPositionCalculationSettings(new Batch { BatchID = 1 });
            // Kept off because these tests run with no database behind the settings they change.
            settings.AutosaveChangesToDatabase = false;
            return settings;
        }

        private static int[] Positions(BatchwiseMeritPositionCalculationSettings settings, double[] cgpas, double[] completed, double[] repeated)
        {
            // The indices 101, 102 and so on follow array order, matching the numbering in the
            // test comments; the positions come back in the same order.
            int[] indices = new int[cgpas.Length];
            for (int i = 0; i < indices.Length; i++)
                indices[i] = 101 + i;

            int[] positions;
            double[] attempted_credits;
            // attempted_credits is a required out argument that this helper discards.
            MeritPositionCalculator.CalculateMeritPositions(indices, cgpas, completed, repeated, settings, out positions, out attempted_credits);
            return positions;
        }

        [Fact]
        public void EqualGradesShareARankAndTheNextGradeTakesTheNextRank()
        {
            double[] none = new double[5];
            // Ranking is dense: the two 3.9s share 1, 3.7 takes 2 rather than 3, and the two 3.5s
            // share 3.
            Assert.Equal(new[] { 1, 1, 2, 3, 3 }, Positions(Settings(), new[] { 3.9, 3.9, 3.7, 3.5, 3.5 }, none, none));
        }

        [Fact]
        public void ExcludedStudentsTakeNoRankAndPositionsBeyondTheVisibleOnesAreOffset()
        {
            BatchwiseMeritPositionCalculationSettings settings = Settings();
            settings.ExcludeStudentsWithIncompleteCoursesFromMeritCalculation = true;
            settings.MinRequiredCreditsForMeritInclusion = 120;
            settings.ExcludeStudentsWithRepeatsFromMeritCalculation = true;
            settings.MaxAllowedRepeatedCreditsForMeritInclusion = 6;
            settings.ExcludeStudentsWithPosteriorMeritPosition = true;
            settings.MaximumMeritPositionVisibility = 2;

            // 101: rank 1; 102: too few credits; 103: exactly the minimum, still tied with 101 across the excluded row;
            // 104: too many repeats; 105: exactly the allowance, rank 2; 106: rank 3, past the visible two.
            int[] positions = Positions(settings,
                new[] { 3.9, 3.9, 3.9, 3.7, 3.5, 3.4 },
                new double[] { 130, 100, 120, 130, 130, 130 },
                new double[] { 0, 0, 0, 9, 6, 0 });

            // Excluded students read as int.MaxValue. The rank-3 student, past a visibility of 2,
            // comes back as 100000003, which is the rank plus 100000000.
            Assert.Equal(new[] { 1, int.MaxValue, 1, int.MaxValue, 2, 100000003 }, positions);
        }

        [Fact]
        public void ArraysOfDifferentLengthsLeaveEveryStudentUnranked()
        {
            int[] positions;
            double[] attempted_credits;
            // Three indices against two CGPAs should leave every position at int.MaxValue and
            // every attempted credit at 0, with no exception.
            MeritPositionCalculator.CalculateMeritPositions(new[] { 101, 102, 103 }, new[] { 3.9, 3.5 }, new double[3], new double[3],
                Settings(), out positions, out attempted_credits);

            Assert.Equal(new[] { int.MaxValue, int.MaxValue, int.MaxValue }, positions);
            Assert.Equal(new double[3], attempted_credits);
        }
    }

    /// <summary>
    /// Database version comparison, part by part.
    /// </summary>
    public class DatabaseVersionTests
    {
        [Fact]
        public void CompareDatabaseVersionsComparesPartsAsNumbers()
        {
            // Parts compare as numbers, so 10 beats 9 even though "10" sorts before "9" as text.
            Assert.Equal(1, DBClient.CompareDatabaseVersions("2.1.10", "2.1.9"));
            Assert.Equal(-1, DBClient.CompareDatabaseVersions("2.1.9", "2.2.0"));
            // A non-numeric part is expected to make the comparison return 0.
            Assert.Equal(0, DBClient.CompareDatabaseVersions("2.1.x", "2.1.0"));
            // A different count of parts gives -2 rather than a sign of order.
            Assert.Equal(-2, DBClient.CompareDatabaseVersions("2.1", "2.1.0"));
        }

        [Fact]
        public void GetNewerDatabaseVersionReturnsTheNewerOfTheTwo()
        {
            Assert.Equal("1.10", DBClient.GetNewerDatabaseVersion("1.10", "1.9"));
            Assert.Equal("1.10", DBClient.GetNewerDatabaseVersion("1.9", "1.10"));
            // 1.x compares equal to 1.0, and the first argument is returned.
            Assert.Equal("1.0", DBClient.GetNewerDatabaseVersion("1.0", "1.x"));
            // Versions with different part counts give string.Empty rather than either input.
            Assert.Equal(string.Empty, DBClient.GetNewerDatabaseVersion("1.2", "1.2.0"));
        }
    }
}
