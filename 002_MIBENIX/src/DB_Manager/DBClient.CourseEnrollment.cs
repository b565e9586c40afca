/*
 * Tracks per-student enrollment flags for curriculum courses in students_course_enrollments, where
 * a missing row or a NULL is_enrolled counts as enrolled. Each object overload forwards its
 * DB_Index to the integer overload. Single lookups use GetField and the upsert uses
 * ExecuteNonQuery. The batch lookups pass student or course ids as a dbo.IntArrayType table-valued
 * parameter built from SqlDataRecord rows, LEFT JOIN those ids to the enrollment rows, and return
 * one row per requested id through GetTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using MIBENIX.Data_Structures;
using Microsoft.SqlServer.Server;
using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        public static bool HasAnyIndividualCourseEnrollmentDataForCourse(AssignedCourse ac)
        {
            return HasAnyIndividualCourseEnrollmentDataForCourse(ac.DB_Index);
        }
        /// <summary>
        /// True when any row exists for the course, whatever its is_enrolled value. The given id is
        /// matched against curriculum_course_id.
        /// </summary>
        public static bool HasAnyIndividualCourseEnrollmentDataForCourse(int assigned_course_index)
        {
            string query_str = "SELECT COUNT(*) AS count FROM students_course_enrollments WHERE curriculum_course_id = @ccid";

            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@ccid",       assigned_course_index)
            };
            return GetField(query_str, args).GetString().ToInt(0) > 0;
        }
        public static bool IsStudentEnrolledInCourse(Student student, AssignedCourse ac)
        {
            return IsStudentEnrolledInCourse(student.DB_Index, ac.DB_Index);
        }
        public static bool IsStudentEnrolledInCourse(int student_index, int curriculum_course_index)
        {
            // ISNULL maps a NULL flag to 1, and ToBool(true) covers a result it cannot read, so
            // both cases report enrolled.
            string query_str = "SELECT ISNULL(is_enrolled, 1) FROM students_course_enrollments WHERE student_id = @sid AND curriculum_course_id = @ccid";

            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@sid",        student_index),
                new SqlParameter("@ccid",       curriculum_course_index)
            };
            return GetField(query_str, args).GetString().ToBool(true);
        }
        public static bool SetStudentCourseEnrollment(Student student, AssignedCourse ac, bool is_enrolled)
        {
            return SetStudentCourseEnrollment(student.DB_Index, ac.DB_Index, is_enrolled);
        }
        /// <summary>
        /// Updates the existing row for this student and course, or inserts one if none exists.
        /// </summary>
        public static bool SetStudentCourseEnrollment(int student_index, int curriculum_course_index, bool is_enrolled)
        {
            string query_str = @"
    IF EXISTS (SELECT * FROM students_course_enrollments WHERE student_id = @sid AND curriculum_course_id = @ccid)
    BEGIN
        UPDATE students_course_enrollments
        SET is_enrolled = @is_enrolled
        WHERE student_id = @sid AND curriculum_course_id = @ccid
    END
    ELSE
    BEGIN
        INSERT INTO students_course_enrollments(curriculum_course_id, student_id, is_enrolled)
        VALUES(@ccid, @sid, @is_enrolled)
    END
";

            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@sid",            student_index),
                new SqlParameter("@ccid",           curriculum_course_index),
                new SqlParameter("@is_enrolled",    is_enrolled)
            };

            // Success is judged against ErrorCodes.NonQueryExecutionFailureCode rather than
            // against a row count.
            return ExecuteNonQuery(query_str, args) != ErrorCodes.NonQueryExecutionFailureCode;
        }
        public static List<int> GetAllStudentsEnrolledIsCourse(AssignedCourse ac)
        {
            return GetAllStudentsEnrolledIsCourse(ac.DB_Index);
        }
        /// <summary>
        /// Returns every student with a row for the course, including rows whose is_enrolled is
        /// false. It therefore lists students with a recorded flag, not only enrolled ones.
        /// </summary>
        public static List<int> GetAllStudentsEnrolledIsCourse(int curriculum_course_index)
        {
            string query_str = "SELECT student_id FROM students_course_enrollments WHERE curriculum_course_id = @ccid";
            return GetColumnAsIntegerList(query_str, "student_id", new SqlParameter("@ccid", curriculum_course_index));
        }
        public static DataTable GetCourseEnrollmentOfTheseStudents(AssignedCourse ac, List<int> std_indices)
        {
            return GetCourseEnrollmentOfTheseStudents(ac.DB_Index, std_indices);
        }
        public static DataTable GetCourseEnrollmentOfTheseStudents(int curriculum_course_index, List<int> std_indices)
        {
            // Every requested student gets a row. For example, for ids 4 and 9 where only 9 has
            // is_enrolled = 0 stored, the result is (4, 1) and (9, 0).
            string query_str = @"
SELECT s.item as student_id, ISNULL(sce.is_enrolled, 1) as is_enrolled FROM 
(SELECT item FROM @students) s
LEFT JOIN
(SELECT is_enrolled, student_id FROM students_course_enrollments WHERE curriculum_course_id = @ccid and student_id IN (SELECT item FROM @students)) sce
on s.item = sce.student_id;
";
            SqlMetaData meta = new SqlMetaData("item", SqlDbType.Int);
            // The Select is lazy: Count() builds the records once to test for emptiness, and
            // sending the parameter enumerates them again.
            var students = std_indices.Select(i => 
            {
                var rec = new SqlDataRecord(meta);
                rec.SetInt32(0, i);
                return rec;
            });
            // An empty list is sent as null, because ADO.NET rejects a table-valued parameter with
            // no records and treats null as an empty table. The query then has no ids to select
            // and returns an empty table.
            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@ccid",   curriculum_course_index),
                new SqlParameter("@students", SqlDbType.Structured)
                {
                    TypeName = "dbo.IntArrayType",
                    Value = students.Count() > 0 ? students : null
                }
            };
            return GetTable(query_str, args);
        }
        /// <summary>
        /// Runs the same query as the list overload, for callers that already built the
        /// SqlDataRecord rows. Count() enumerates them once before they are sent.
        /// </summary>
        public static DataTable GetCourseEnrollmentOfTheseStudents(int curriculum_course_index, IEnumerable<SqlDataRecord> students)
        {
            string query_str = @"
SELECT s.item as student_id, ISNULL(sce.is_enrolled, 1) as is_enrolled FROM 
(SELECT item FROM @students) s
LEFT JOIN
(SELECT is_enrolled, student_id FROM students_course_enrollments WHERE curriculum_course_id = @ccid and student_id IN (SELECT item FROM @students)) sce
on s.item = sce.student_id;
";
            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@ccid",   curriculum_course_index),
                new SqlParameter("@students", SqlDbType.Structured)
                {
                    TypeName = "dbo.IntArrayType",
                    Value = students.Count() > 0 ? students : null
                }
            };
            return GetTable(query_str, args);
        }

        /// <summary>
        /// Returns one row per requested curriculum course; courses with no enrollment row for the
        /// student come back as enrolled (1). Each row also carries the student's concentration in
        /// the batch, -1 when there is none.
        /// </summary>
        public static DataTable GetStudentEnrollmentsInTheseCourses(int student_index, int current_batch_id, List<int> course_indices)
        {
            // The initial 1 is always replaced. The SET takes one concentration the student
            // belongs to within @batch_id, or -1 when there is none, and that single value is
            // repeated on every returned row.
            string query_str = @"
DECLARE @concentration_id INT = 1;

SET @concentration_id = ISNULL((SELECT TOP(1) concentration_id FROM students_concentration_membership WHERE student_id = @sid AND concentration_id IN (SELECT concentration_id FROM batches_concentrations WHERE batch_id = @batch_id)), -1);
SELECT c.item as curriculum_course_id, ISNULL(sce.is_enrolled, 1) as is_enrolled, @concentration_id as concentration_id FROM 
(SELECT item FROM @courses) c
LEFT JOIN
(SELECT is_enrolled, curriculum_course_id FROM students_course_enrollments WHERE student_id = @sid and curriculum_course_id IN (SELECT item FROM @courses)) sce
on c.item = sce.curriculum_course_id;
";
            SqlMetaData meta = new SqlMetaData("item", SqlDbType.Int);
            // Each course id becomes a one-column Int record; an empty course list is sent as
            // null, as in the student lookup above.
            var courses = course_indices.Select(i =>
            {
                var rec = new SqlDataRecord(meta);
                rec.SetInt32(0, i);
                return rec;
            });
            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@sid",            student_index),
                new SqlParameter("@batch_id",       current_batch_id),
                new SqlParameter("@courses",        SqlDbType.Structured)
                {
                    TypeName = "dbo.IntArrayType",
                    Value = courses.Count() > 0 ? courses : null
                }
            };
            return GetTable(query_str, args);
        }
    }
}
