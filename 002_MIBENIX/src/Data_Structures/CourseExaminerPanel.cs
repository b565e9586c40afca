/*
 * Pairs an assigned course with four numbered examiner slots and keeps them in step with the
 * database through DBClient. The constructor can load the panel at once. SetExaminer writes an
 * examiner to the database first and only then copies it into the matching local slot.
 */
using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    public class CourseExaminerPanel
    {
        public AssignedCourse Course { get; set; }
        public CourseExaminer Examiner1 { get; set; }
        public CourseExaminer Examiner2 { get; set; }
        public CourseExaminer Examiner3 { get; set; }
        public CourseExaminer Examiner4 { get; set; }
        public bool IsLoaded = false;
        public CourseExaminerPanel() { }
        public CourseExaminerPanel(AssignedCourse course, bool load = false)
        {
            Course = course;
            if (load) LoadExaminers();
        }
        public void LoadExaminers()
        {
            DBClient.LoadCourseExaminerPanel(this);
        }
        /// <summary>
        /// Course must be set before this runs, because its BatchID and CourseID key the write. The
        /// local slot changes only when the database returns a positive reference id that differs
        /// from the examiner's current RefID. An order outside 1 to 4 still reaches the database
        /// but fills no slot.
        /// </summary>
        public void SetExaminer(CourseExaminer examiner, int examiner_order)
        {
            int ref_id = DBClient.SetCourseExaminer(Course.BatchID, Course.CourseID, examiner_order, examiner.TeacherID, examiner.IsExternal);
            if (ref_id > 0 && examiner.RefID != ref_id)
            {
                examiner.RefID = ref_id;
                switch (examiner_order)
                {
                    case 1:
                        Examiner1 = examiner;
                        break;
                    case 2:
                        Examiner2 = examiner;
                        break;
                    case 3:
                        Examiner3 = examiner;
                        break;
                    case 4:
                        Examiner4 = examiner;
                        break;
                }
            }
        }
    }
}
