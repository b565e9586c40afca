using System;
using System.Collections.Generic;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Gives students' printed IDs from the columns that a result query already holds, so that no
    /// Student has to be loaded. Each batch is loaded once and kept in CachedBatches until Reset;
    /// with UseCache on, each ID is also kept, by student index, and given again without being
    /// built anew.
    /// </summary>
    public static class StudentIDGetter
    {
        private static Dictionary<int, Batch> _CachedBatches = new Dictionary<int, Batch>();
        private static Dictionary<int, string> CachedIDs = new Dictionary<int, string>();

        /// <summary>
        /// The batches loaded so far, by batch ID; GetIDFromDBIndex adds the batch it was given
        /// whether or not UseCache is on.
        /// </summary>
        public static Dictionary<int, Batch> CachedBatches
        {
            get { return _CachedBatches; }
        }
        public static bool UseCache { get; set; }

        public static void Reset()
        {
            _CachedBatches.Clear();
            CachedIDs.Clear();
        }

        /// <summary>
        /// The ID by the rule of StudentBasic.StudentID. hall is the hall ID and sex the name stored
        /// in the students table.
        /// </summary>
        public static string GetIDFromDBIndex(int student_index, int batch_id, string actual_id, int roll, string hall, string sex)
        {
            string id;
            if (UseCache && CachedIDs.TryGetValue(student_index, out id))
                return id;

            Batch batch;
            if (!_CachedBatches.TryGetValue(batch_id, out batch))
            {
                batch = new Batch(batch_id, false);
                _CachedBatches.Add(batch_id, batch);
            }

            id = new StudentBasic()
            {
                AdmittedBatch = batch,
                ActualStudentID = actual_id,
                Roll = roll,
                Sex = string.Equals(sex, Sex.Male.ToString(), StringComparison.OrdinalIgnoreCase) ? Sex.Male : Sex.Female,
                Hall = new Hall() { HallID = hall }
            }.StudentID;

            if (UseCache)
                CachedIDs[student_index] = id;
            return id;
        }
    }
}
