/*
 * Plain data holders for exam results: a student's record in one course and term, a student's
 * course result in text form, the same with numeric marks, one course line of a student's own
 * results, and one term's credit and GPA totals. They hold no logic beyond constructor defaults
 * and a few display strings built from their numbers. Every class except IncompleteEvaluation has
 * a Tag slot for extra data attached by the caller.
 */
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Holds only identifiers and a term number; the constructor sets nothing, so string fields
    /// start null.
    /// </summary>
    public class IncompleteEvaluation
    {
        public int DB_Index { get; set; }
        public string StudentID { get; set; }
        public string StudentName { get; set; }
        public string CourseID { get; set; }
        public string CourseTitle { get; set; }
        public int Term { get; set; }


        /// <summary>
        /// Computed on every read from Term and never stored.
        /// </summary>
        public string TermText
        {
            get
            {
                // Example: Term 0 or -1 gives "Unknown term"; a positive term gives its ToOrdinal
                // text followed by " Term".
                if (Term <= 0)
                    return "Unknown term";
                else
                    return Term.ToOrdinal() + " Term";
            }
        }

        public IncompleteEvaluation()
        {
            
        }
    }


    /// <summary>
    /// Marks and grade point are text here and start as "-", while CourseAnalysisData holds the
    /// same values as doubles.
    /// </summary>
    public class CourseResult
    {
        public int StudentIndex { get; set; }//DB index of student
        public string StudentID { get; set; }
        public string StudentName { get; set; }
        public string MarksObtained { get; set; }
        public string GradePoint { get; set; }
        public string GradeLetter { get; set; }

        public int RepeatCount { get; set; }

        public ExamAttendanceTypes AttendanceType { get; set; }


        public string Remarks { get; set; }
        public int Roll { get; set; }
        public int Session { get; set; }

        public object Tag { get; set; }



        public CourseResult()
        {
            this.StudentID = string.Empty;
            this.StudentName = string.Empty;
            this.MarksObtained = "-";
            this.GradePoint = "-";
            // A new result starts with letter "I", marks and grade point "-", no repeats and
            // Regular attendance until the caller sets them.
            this.GradeLetter = "I";
            this.Remarks = string.Empty;
            this.RepeatCount = 0;
            this.AttendanceType = ExamAttendanceTypes.Regular;
        }

    }

    /// <summary>
    /// Numeric counterpart of CourseResult; MarksObtained is not set in the constructor, so it
    /// starts at 0 like GradePoint.
    /// </summary>
    public class CourseAnalysisData
    {
        public int StudentIndex { get; set; }
        public string StudentID { get; set; }
        public string StudentName { get; set; }
        public int Roll { get; set; }
        public int Session { get; set; }
        public string Sex { get; set; }

        public double MarksObtained { get; set; }
        public double GradePoint { get; set; }
        public string GradeLetter { get; set; }

        public int RepeatCount { get; set; }

        public ExamAttendanceTypes AttendanceType { get; set; }

        public string Remarks { get; set; }

        public object Tag { get; set; }

        public CourseAnalysisData()
        {
            this.GradePoint = 0;
            this.GradeLetter = "I";
            this.AttendanceType = ExamAttendanceTypes.Regular;
            this.Remarks = "";
        }
    }

    public class StudentResult
    {
        public string CourseID { get; set; }
        public string CourseTitle { get; set; }

        public string CourseType { get; set; }
        public string CourseValue { get; set; }
        /// <summary>
        /// Example: type "T" and value "3" give "T/3"; empty parts still keep the slash.
        /// </summary>
        public string CourseTypeAndValue
        {
            get { return CourseType + "/" + CourseValue; }
        }

        public int Term { get; set; }
        /// <summary>
        /// Unlike IncompleteEvaluation.TermText, this is stored text that the caller fills; it
        /// starts empty.
        /// </summary>
        public string TermText { get; set; }

        public string CreditsText 
        { 
            get 
            {
                // Example: 0 gives "Non-credit", 1 gives "1 credit", 3 gives "3 credits"; any
                // value below 2 other than 0, including negatives, takes the singular.
                if (Credits == 0.0)
                    return "Non-credit";
                if (Credits >= 2.0)
                    return Credits + " credits";
                else
                    return Credits + " credit";
            }
        }

        public double Credits { get; set; }

        public int RepeatCount { get; set; }

        public ExamAttendanceTypes AttendanceType { get; set; }

        public double Marks { get; set; }
        public double GradePoint { get; set; }
        public string GradeLetter { get; set; }

        public string Remarks { get; set; }

        public bool IsCompleted { get; set; }

        public object Tag { get; set; }

        public StudentResult()
        {
            this.CourseID = string.Empty;
            this.CourseTitle = string.Empty;
            this.CourseType = string.Empty;
            this.CourseValue = string.Empty;
            
            this.Term = 0;
            this.TermText = string.Empty;
            
            this.Credits = 0.0;
            this.RepeatCount = 0;
            this.AttendanceType = ExamAttendanceTypes.Regular;
            
            this.Marks = 0;
            this.GradePoint = 0.0;
            this.GradeLetter = "I";
            this.Remarks = string.Empty;

            // A new result counts as not completed until the caller marks it.
            this.IsCompleted = false;
        }
    }

    /// <summary>
    /// TGPA and CGPA are stored as given; nothing in this class derives them from course results.
    /// </summary>
    public class TermResult
    {
        public int Term { get; set; }
        public double CreditCompleted { get; set; }
        public double TGPA { get; set; }
        public double CGPA { get; set; }

        public object Tag { get; set; }
        
        public TermResult()
        {
            
        }
    }
}
