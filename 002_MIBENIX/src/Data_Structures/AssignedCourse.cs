using System;
using System.Collections.Generic;
using System.Text;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A course as assigned to a batch's curriculum (one row of curriculum): the course plus the
    /// batch, term, credits, teachers, exam state and mark distribution schema.
    /// </summary>
    public class AssignedCourse : Course
    {
        /// <summary>
        /// Id of the curriculum row.
        /// </summary>
        public int DB_Index { get; set; }

        public Batch Batch { get; set; }
        public int BatchID
        {
            get { return (Batch == null ? -1 : Batch.BatchID); }
        }

        public int Term { get; set; }
        public double Credits { get; set; }
        public double CreditHours { get; set; }
        public bool IsElective { get; set; }
        public bool HasExamHeld { get; set; }
        public DateTime? ExamHeldOn { get; set; }
        public string Remarks { get; set; }
        public bool IsMarksFinalized { get; set; }

        private readonly List<object> _CourseTeachers = new List<object>();
        /// <summary>
        /// Holds Teacher and ExternalTeacher objects.
        /// </summary>
        public List<object> CourseTeachers
        {
            get { return _CourseTeachers; }
        }

        private readonly MarkDistributionSchema _MarkDistributionSchema = new MarkDistributionSchema();
        public MarkDistributionSchema MarkDistributionSchema
        {
            get { return _MarkDistributionSchema; }
        }

        /// <summary>
        /// The teachers as stored in the course_teachers column, e.g.
        /// &lt;course_teachers&gt;&lt;course_teacher is_external="true"&gt;12&lt;/course_teacher&gt;&lt;/course_teachers&gt;.
        /// </summary>
        public string CourseTeachersToXML()
        {
            StringBuilder sbr = new StringBuilder();
            sbr.Append("<course_teachers>");
            foreach (object t in CourseTeachers)
            {
                if (t is ExternalTeacher)
                    sbr.Append("<course_teacher is_external=\"true\">" + ((ExternalTeacher)t).DB_Index + "</course_teacher>");
                else if (t is Teacher)
                    sbr.Append("<course_teacher is_external=\"false\">" + ((Teacher)t).DB_Index + "</course_teacher>");
            }
            sbr.Append("</course_teachers>");
            return sbr.ToString();
        }
    }
}
