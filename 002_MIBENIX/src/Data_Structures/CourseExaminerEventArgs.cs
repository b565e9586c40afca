/*
 * Event data that carries a course examiner and its examiner panel.
 */
using System;

using MIBENIX.Data_Structures;

namespace MIBENIX.Data_Structures 
{
    public class CourseExaminerEventArgs : EventArgs
    {
        public CourseExaminer Examiner { get; set; }
        public CourseExaminerPanel ExaminerPanel { get; set; }
    }
}
