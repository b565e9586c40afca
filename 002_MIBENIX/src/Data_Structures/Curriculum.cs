/*
 * Holds one batch's list of assigned courses and loads or edits it through DBClient. The
 * constructors link the batch, by object or by ID, and then fill Courses unless Load is false. One
 * LoadCourses overload limits loading to a single term. DeleteCourse removes the database row but
 * leaves Courses unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    public class Curriculum
    {
        private Batch _Batch;
        public Batch Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }

        public int BatchID
        {
            // Returns -1 when no batch is set, so callers can test for a missing batch without a
            // null check.
            get { return (_Batch == null ? -1 : _Batch.BatchID); }
            // A zero or negative ID clears the batch; a positive ID builds a new Batch with the
            // second argument true.
            set { if (value > 0) { _Batch = new Batch(value, true); } else _Batch = null; }
        }

        public List<AssignedCourse> Courses = new List<AssignedCourse>();

        public Curriculum()
        {

        }
        public Curriculum(int batch_id, bool Load=true, bool LoadCourseTeachers=false, bool LoadMarkDistributionSchema = false)
        {
            // The batch is set first so that it is in place when this instance is passed to the
            // loader.
            BatchID = batch_id;
            if(Load)LoadCourses(LoadCourseTeachers, LoadMarkDistributionSchema);
        }
        public Curriculum(Batch Batch, bool Load=true, bool LoadCourseTeachers=false, bool LoadMarkDistributionSchema = false)
        {
            this.Batch = Batch;
            if(Load)LoadCourses(LoadCourseTeachers, LoadMarkDistributionSchema);
        }
        public void LoadCourses(bool LoadCourseTeachers = false, bool LoadMarkDistributionSchema = false)
        {
            DBClient.LoadCurriculum(this,LoadCourseTeachers,LoadMarkDistributionSchema);
        }
        public void LoadCourses(int Term, bool LoadCourseTeachers = false, bool LoadMarkDistributionSchema = false)
        {
            DBClient.LoadTermCurriculum(this, Term, LoadCourseTeachers, LoadMarkDistributionSchema);
        }
        public bool DeleteCourse(string course_id)
        {
            SqlParameter param1 = new SqlParameter("@batch", this.BatchID);
            SqlParameter param2 = new SqlParameter("@course", course_id);
            
            string query = "DELETE FROM curriculum WHERE batch_id = @batch AND course_id = @course";
            // Returns true only when at least one row matched both the batch and the course.
            return DBClient.ExecuteNonQuery(query, param1, param2) > 0;
        }
        public Curriculum Clone()
        {
            // The copied list is separate, but Batch and each AssignedCourse stay shared with the
            // original.
            return new Curriculum 
            {
                Batch = this.Batch,
                Courses = this.Courses.ToList()
            };
        }
    }
}
