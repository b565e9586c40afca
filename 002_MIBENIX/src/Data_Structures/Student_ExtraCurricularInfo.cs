using System.Collections.Generic;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A student's extra-curricular activities, in arts and in sports, loaded by the student's
    /// database index.
    /// </summary>
    public class Student_ExtraCurricularInfo
    {
        public int DB_Index { get; private set; }
        public List<string> ArtActivities { get; private set; }
        public List<string> SportsActivities { get; private set; }

        /// <summary>
        /// Loads the activities at once.
        /// </summary>
        public Student_ExtraCurricularInfo(int db_index)
        {
            this.DB_Index = db_index;
            this.ArtActivities = new List<string>();
            this.SportsActivities = new List<string>();
            DBClient.LoadStudentsExtraCurricularInfo(this);
        }
    }
}
