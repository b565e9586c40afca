/*
 * Reads and writes a student's per-course record in the marks table, keyed by student index and
 * course id, and loads result tables for courses, students, terms and batches. Single values are
 * read through GetField or HasField, multi-column reads walk a DBDataReader, and list reads take a
 * DataTable from GetTable. Writes go through stored procedures via ExecuteNonQuery and report
 * success as a positive affected count. Values cross the boundary as text and are parsed with the
 * LORVOTIA extension methods, and empty optional strings are sent as SQL NULL. Overloads taking
 * Student, Batch or AssignedCourse only forward their ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

using MIBENIX.Data_Structures;

using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        /// <summary>
        /// Returns a Tuple of (UpdateDate, UpdateAuthor, InputSource, Remarks) for the specified student's result of an assigned course
        /// </summary>
        public static Tuple<DateTime?, string, string, string> GetStudentCourseMarksInputInfoFull(int student_index, string course_id)
        {
            // These defaults are what the caller gets back when no row matches, the reader is null
            // or an exception is swallowed below, so an absent record and a failed query look the
            // same to the caller.
            DateTime? updated_on    = null;
            string    updated_by    = String.Empty;
            string    input_source  = String.Empty; 
            string    remarks       = String.Empty;

            // ISNULL turns a NULL input_source or remarks into '' on the server. updated_on and
            // updated_by are left as stored and rely on Convert.ToString mapping DBNull to an
            // empty string.
            string Query = "SELECT updated_on, updated_by, ISNULL(input_source, '') as input_source, ISNULL(remarks, '') as remarks " + 
                            "FROM marks " +
                            "WHERE student_id = @student_id AND course_id = @course_id";

            SqlParameter[] Parameters = new SqlParameter[] { new SqlParameter("@student_id", student_index),
                                                             new SqlParameter("@course_id", course_id)
                                                        };
            try {
                DBDataReader Reader = ExecuteReader(Query, Parameters);
                if (Reader != null)
                {
                    // Only the first row is read; any further row for the same student and course
                    // is ignored.
                    if (Reader.Read())
                    {
                        // The date goes through text and ToDateTime rather than a typed read, so a
                        // NULL column reaches ToDateTime as an empty string.
                        updated_on = Convert.ToString(Reader["updated_on"]).ToDateTime();
                        updated_by = Convert.ToString(Reader["updated_by"]);
                        input_source = Convert.ToString(Reader["input_source"]);
                        remarks = Convert.ToString(Reader["remarks"]);
                    }
                    Reader.Close();
                }
            } catch { }

            return new Tuple<DateTime?, string, string, string>(updated_on, updated_by, input_source, remarks);
        }

        /// <summary>
        /// Returns a tuple of (UpdateDate, UpdateAuthor) for the specified student's result of an assigned course
        /// </summary>
        public static Tuple<DateTime?, string> GetStudentCourseMarksUpdateInfo(int student_index, string course_id)
        {
            // The same defaults-on-failure rule holds here: no row, a null reader or an exception
            // all yield (null, empty string).
            DateTime? updated_on = null;
            string updated_by = String.Empty;

            string Query = "SELECT updated_on, updated_by " +
                            "FROM marks " +
                            "WHERE student_id = @student_id AND course_id = @course_id";

            SqlParameter[] Parameters = new SqlParameter[] { new SqlParameter("@student_id", student_index),
                                                             new SqlParameter("@course_id", course_id)
                                                        };
            try {
                DBDataReader Reader = ExecuteReader(Query, Parameters);
                if (Reader != null)
                {
                    if (Reader.Read())
                    {
                        updated_on = Convert.ToString(Reader["updated_on"]).ToDateTime();
                        updated_by = Convert.ToString(Reader["updated_by"]);
                    }
                    Reader.Close();
                }
            } catch { }
            

            return new Tuple<DateTime?, string>(updated_on, updated_by);
        }

        /// <summary>
        /// Returns a string conveying update information for the specified student's result of an assigned course
        /// </summary>
        public static string GetStudentCourseMarksUpdateInfoAsString(int student_index, string course_id, string prefix = "Updated on")
        {
            string retVal = string.Empty;

            // Example: with a date set and author "registrar" the result is "Updated on <date> by
            // registrar". With a date but no author, the " by" part is dropped. With no date, the
            // result is empty even when an author is stored.
            Tuple<DateTime?, string> info = DBClient.GetStudentCourseMarksUpdateInfo(student_index, course_id);

            DateTime? UpdatedOn   = info.Item1;
            string    UpdatedBy   = info.Item2;

            if (UpdatedOn.HasValue == true)
            {
                // DateTime.ToString() uses the current culture's format, so the text differs
                // between machines with different regional settings.
                retVal = prefix + " " + UpdatedOn.Value.ToString();
                if (String.IsNullOrEmpty(UpdatedBy) == false)
                {
                    retVal = retVal + " by " + UpdatedBy;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the date of the last update of the specified student's result of an assigned course
        /// </summary>
        public static DateTime? GetStudentCourseMarksUpdateDate(int student_index, string course_id)
        {
            string Query = "SELECT updated_on " +
                            "FROM marks " +
                            "WHERE student_id = @student_id AND course_id = @course_id";

            SqlParameter[] Parameters = new SqlParameter[] { new SqlParameter("@student_id", student_index),
                                                             new SqlParameter("@course_id", course_id)
                                                        };

            // GetField yields a single cell. A NULL or null result becomes an empty string through
            // Convert.ToString before ToDateTime parses it.
            return Convert.ToString(GetField(Query, Parameters)).ToDateTime();
                                            
        }

        /// <summary>
        /// Returns the type of attendance that the student has had for the specified course, e.g.: "Regular", "Incourse" or "Contempt"
        /// </summary>
        public static string GetStudentCourseExamAttendanceType(int student_index, string course_id)
        {
            // ISNULL maps a stored NULL to ''. Convert.ToString also turns a null result into '',
            // so an empty string does not show whether a marks row exists.
            string Query = "SELECT ISNULL(attendance_type, '') FROM marks WHERE student_id = @student_id AND course_id = @course_id";
            SqlParameter[] Parameters = new SqlParameter[] { new SqlParameter("@student_id", student_index),
                                                             new SqlParameter("@course_id", course_id)
                                                        };

            return Convert.ToString(DBClient.GetField(Query, Parameters));
        }

        /// <summary>
        /// Sets the attendance type to either Regular, Incourse or Contempt
        /// </summary>
        public static bool SetStudentCourseExamAttendanceType(int student_index, string course_id, string attendance_type)
        {
            string Query = "EXEC dbo.SetStudentCourseExamAttendanceType @student_id, @course_id, @attnd_type";
            // A null or empty attendance_type is sent as "Regular", so clearing the value resets
            // it to that case instead of sending NULL.
            SqlParameter[] Parameters = new SqlParameter[] { 
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@attnd_type", String.IsNullOrEmpty(attendance_type) ? "Regular" : attendance_type)
            };

            // Success means ExecuteNonQuery reported at least one affected row; a zero or negative
            // count yields false.
            return (DBClient.ExecuteNonQuery(Query, Parameters) > 0);
        }

        /// <summary>
        /// Sets the obtained marks for the particular student's result of an assigned course, provided by the student's DB Index
        /// </summary>
        public static bool SetStudentCourseMarks(int student_index, string course_id, string marks, 
                                                 string remarks = "", string updated_by = "", string input_source = "")
        {
            string Procedure = "EXEC dbo.SetStudentCourseMarks @student_id, @course_id, @marks, @remarks, @updated_by, @input_source";

            // Marks are typed as Xml, so the string is sent as an XML value. An empty or null
            // string is replaced by SqlXml.Null, so the procedure receives NULL instead of empty
            // text.
            SqlParameter MarksParameter = new SqlParameter("@marks", SqlDbType.Xml);
            if (String.IsNullOrEmpty(marks)) {
                MarksParameter.Value = SqlXml.Null;
            } else {
                MarksParameter.Value = marks;
            }

            // Optional text fields follow the same rule: null or empty becomes SqlString.Null, so
            // '' is never sent for remarks, updated_by or input_source.
            SqlParameter[] Parameters = new SqlParameter[] { 
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id),
                MarksParameter,
                new SqlParameter("@remarks",       String.IsNullOrEmpty(remarks)      ? SqlString.Null : (SqlString)remarks),
                new SqlParameter("@updated_by",    String.IsNullOrEmpty(updated_by)   ? SqlString.Null : (SqlString)updated_by),
                new SqlParameter("@input_source",  String.IsNullOrEmpty(input_source) ? SqlString.Null : (SqlString)input_source)
            };

            return (DBClient.ExecuteNonQuery(Procedure, Parameters) > 0);
        }

        /// <summary>
        /// Sets the obtained marks for the particular student's result of an assigned course, provided by the student's batch and roll
        /// </summary>
        public static bool SetStudentCourseMarks(int batch_id, int roll, string course_id, bool has_attended, string marks, int repeat_count,
                                                 string remarks = "", string updated_by = "", string input_source = "")
        {
            // This overload finds the student by batch and roll instead of the database index, and
            // it also sends attendance and repeat count. EXEC passes arguments by position, so the
            // order in this string must match the procedure's parameter order, while the
            // SqlParameter names only need to match the placeholders here.
            string Procedure = "EXEC dbo.SetStudentCourseMarks2 @batch_id, @roll, @course_id, @attended, @marks, @repeat_count, @remarks, @updated_by, @input_source;";

            SqlParameter MarksParameter = new SqlParameter("@marks", SqlDbType.Xml);
            if (String.IsNullOrEmpty(marks)) {
                MarksParameter.Value = SqlXml.Null;
            } else {
                MarksParameter.Value = marks;
            }

            // has_attended is sent as a bit and repeat_count as an int, both unchanged and with no
            // range check here.
            SqlParameter[] Parameters = new SqlParameter[] { 
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@roll", roll),
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@attended", has_attended),
                MarksParameter,
                new SqlParameter("@repeat_count", repeat_count),
                new SqlParameter("@remarks",      String.IsNullOrEmpty(remarks) ? SqlString.Null : (SqlString)remarks),
                new SqlParameter("@updated_by",   String.IsNullOrEmpty(updated_by) ? SqlString.Null : (SqlString)updated_by),
                new SqlParameter("@input_source", String.IsNullOrEmpty(input_source) ? SqlString.Null : (SqlString)input_source)
            };

            return (DBClient.ExecuteNonQuery(Procedure, Parameters) > 0);
        }

        /// <summary>
        /// Sends the same fields as the batch-and-roll overload, but identifies the student by
        /// database index and calls SetStudentCourseMarks3. Marks and the optional text fields get
        /// the same NULL mapping.
        /// </summary>
        public static bool SetStudentCourseMarks(int student_index, string course_id, bool has_attended, string marks, int repeat_count,
                                                 string remarks = "", string updated_by = "", string input_source = "")
        {
            string Procedure = "EXEC dbo.SetStudentCourseMarks3 @student_id, @course_id, @attended, @marks, @repeat_count, @remarks, @updated_by, @input_source;";

            SqlParameter MarksParameter = new SqlParameter("@marks", SqlDbType.Xml);
            if (String.IsNullOrEmpty(marks)) {
                MarksParameter.Value = SqlXml.Null;
            } else {
                MarksParameter.Value = marks;
            }

            SqlParameter[] Parameters = new SqlParameter[] { 
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@attended", has_attended),
                MarksParameter,
                new SqlParameter("@repeat_count", repeat_count),
                new SqlParameter("@remarks",      String.IsNullOrEmpty(remarks) ? SqlString.Null : (SqlString)remarks),
                new SqlParameter("@updated_by",   String.IsNullOrEmpty(updated_by) ? SqlString.Null : (SqlString)updated_by),
                new SqlParameter("@input_source", String.IsNullOrEmpty(input_source) ? SqlString.Null : (SqlString)input_source)
            };

            return (DBClient.ExecuteNonQuery(Procedure, Parameters) > 0);
        }

       

        /// <summary>
        /// Gets the remarks recorded for the  particular student's result of an assigned course, supplied by the student's DB Index
        /// </summary>
        public static string GetStudentCourseRemarks(int student_index, string course_id)
        {
            // Returns '' for a NULL remark. Convert.ToString also maps a null result to '', so an
            // empty string does not prove that a row exists.
            string Query = "SELECT ISNULL(remarks, '') FROM marks WHERE student_id = @student_id AND course_id = @course_id";
            SqlParameter[] Parameters = new SqlParameter[] { new SqlParameter("@student_id", student_index),
                                                             new SqlParameter("@course_id", course_id)
                                                        };

            return Convert.ToString(DBClient.GetField(Query, Parameters));
        }

        /// <summary>
        /// Sets the remarks to be associated with the particular student's result of an assigned course, supplied by the student's DB Index
        /// </summary>
        public static bool SetStudentCourseRemarks(int student_index, string course_id, string remarks)
        {
            // The history trigger on marks is disabled around the remarks update, so remark edits
            // leave no history row. All of it runs in one transaction: the disable locks marks
            // until the commit, so other edits wait rather than go unrecorded, and XACT_ABORT rolls
            // the disable back if the procedure call fails.
            string Procedure = @"
SET XACT_ABORT ON;
BEGIN TRANSACTION;
DISABLE TRIGGER dbo.add_to_history_on_edit ON dbo.marks;
EXEC dbo.SetStudentCourseRemarks @student_id, @course_id, @remarks;
ENABLE TRIGGER dbo.add_to_history_on_edit ON dbo.marks;
COMMIT TRANSACTION;";

            // Empty remarks are sent as NULL rather than ''.
            SqlParameter[] Parameters = new SqlParameter[] { 
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@remarks", String.IsNullOrEmpty(remarks) ? SqlString.Null : (SqlString)remarks)
            };

            return (DBClient.ExecuteNonQuery(Procedure, Parameters) > 0);
        }

        /// <summary>
        /// Gets the Input Source of Marks for the specified student and his course
        /// </summary>
        public static string GetStudentCourseMarksInputSource(int student_index, string course_id)
        {
            // As with the other single-field readers, '' covers both a NULL input source and a
            // null result.
            string Query = "SELECT ISNULL(input_source, '') FROM marks WHERE student_id = @student_id AND course_id = @course_id";
            SqlParameter[] Parameters = new SqlParameter[] { new SqlParameter("@student_id", student_index),
                                                             new SqlParameter("@course_id", course_id)
                                                        };

            return Convert.ToString(DBClient.GetField(Query, Parameters));
        }

        /// <summary>
        /// Determines whether a 3rd examiner is needed to reconcile a student's score
        /// </summary>
        public static bool IsThirdExaminerNeeded(int student_index, string course_id)
        {
            // The server-side scalar function makes the decision. Its answer is parsed by ToBool
            // with false as the fallback argument, so a NULL or unreadable answer is treated as
            // false.
            string Query = "SELECT dbo.IsThirdExaminerNeeded(@student_id, @course_id) as needed";
            SqlParameter[] Parameters = new SqlParameter[]
            {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id)
            };

            return Convert.ToString(GetField(Query, Parameters)).ToBool(false);
        }

     

        /// <summary>
        /// Determines whether a course has any marks inputted for a group of students
        /// </summary>
        public static bool HasAnyMarksInputted(List<int> std_indices, string course_id)
        {
            // TOP 1 is enough because only existence matters. Unlike HasMarksInputted, this counts
            // any marks row for the course, even one whose marks column is NULL.
            string Query = "SELECT TOP 1 id FROM marks WHERE course_id = @course_id AND student_id IN (SELECT item FROM @students);";

            // The student ids travel as a table-valued parameter of type dbo.IntArrayType, with
            // one int column named item and one SqlDataRecord per id.
            SqlMetaData meta = new SqlMetaData("item", SqlDbType.Int);
            // rows is a lazy query. rows.Count() below enumerates it once, and sending the
            // parameter enumerates it again, building fresh records each time. A null list throws
            // from Select before any query runs.
            var rows = std_indices.Select(i => {
                SqlDataRecord record = new SqlDataRecord(meta);
                record.SetInt32(0, i);
                return record;
            });

            // SqlClient rejects a structured parameter whose record enumeration is empty, so an
            // empty id list is sent as null. The server then sees an empty table, and the IN
            // matches nothing.
            SqlParameter[] Parameters = new SqlParameter[] { 
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@students", SqlDbType.Structured) { 
                        TypeName = "dbo.IntArrayType", 
                        Value = (rows.Count() == 0) ? null : rows 
                }    
            };

            return DBClient.HasField(Query, Parameters);
        }

        /// <summary>
        /// Performs the same check for Student objects: their DB_Index values are collected and
        /// sent exactly as in the int overload.
        /// </summary>
        public static bool HasAnyMarksInputted(List<Student> students, string course_id)
        {
            string Query = "SELECT TOP 1 id FROM marks WHERE course_id = @course_id AND student_id IN (SELECT item FROM @students);";

            SqlMetaData meta = new SqlMetaData("item", SqlDbType.Int);

            // A null entry in students throws here when DB_Index is read.
            List<int> std_indices = students.Select(s => s.DB_Index).ToList();
            var rows = std_indices.Select(i => {
                SqlDataRecord record = new SqlDataRecord(meta);
                record.SetInt32(0, i);
                return record;
            });

            SqlParameter[] Parameters = new SqlParameter[] { 
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@students", SqlDbType.Structured) { 
                        TypeName = "dbo.IntArrayType", 
                        Value = (rows.Count() == 0) ? null : rows 
                }    
            };

            return DBClient.HasField(Query, Parameters);
        }

        /// <summary>
        /// Determines whether a student's result for a particular course has marks inputted
        /// </summary>
        public static bool HasMarksInputted(int student_index, string course_id)
        {
            // Because of the marks IS NOT NULL filter, a row whose marks column is NULL answers
            // false.
            string Query = "SELECT id FROM marks WHERE student_id = @student_id AND course_id = @course_id AND marks IS NOT NULL;";
            SqlParameter[] Parameters = new SqlParameter[] { 
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id)
            };

            return DBClient.HasField(Query, Parameters);
        }

       

       


        /// <summary>
        /// Reads a student's per-element marks for a course from the dbo.GetObtainedMarkElements
        /// table function into MarkElement objects, in the order the rows come back.
        /// </summary>
        public static List<MarkElement> GetObtainedMarkElements(int student_index, string course_id)
        {
            List<MarkElement> retList = new List<MarkElement>();
            string Query = "SELECT * FROM dbo.GetObtainedMarkElements(@student_id, @course_id);";

            SqlParameter[] Parameters = new SqlParameter[] {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id)
            };

            // The outer catch returns whatever was collected. If GetTable returns null, the using
            // statement accepts it, but Table.Rows then throws and the caller gets an empty list.
            try
            {
                using (DataTable Table = GetTable(Query, Parameters))
                {
                    for (int i = 0; i < Table.Rows.Count; i++)
                    {
                        // Each row has its own try, so a row that fails to convert is skipped
                        // while the other rows are kept.
                        try
                        {
                            MarkElement element = new MarkElement();

                            // Enum.Parse with ignoreCase set to true matches the element_type text
                            // to a MarkElementTypes name regardless of case. Text with no matching
                            // name throws and drops only this row.
                            element.ElementType = (MarkElementTypes) Enum.Parse(typeof(MarkElementTypes), Table.Rows[i]["element_type"].ToString(), true);
                            element.Title = Table.Rows[i]["title"].ToString();
                            element.MarksObtained = Table.Rows[i]["marks"].ToString().ToDouble(double.NaN);

                            retList.Add(element);
                        }
                        catch { }
                    }
                }
            } catch {}

            return retList;
        }

       

        public static double GetMarksObtained(int student_index, string course_id)
        {
            string Query = "SELECT dbo.GetMarksObtained(@student_id, @course_id);";
            SqlParameter[] Parameters = new SqlParameter[] {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id)
            };

            return Convert.ToString(GetField(Query, Parameters)).ToDouble(-1);
        }

        /// <summary>
        /// Works like GetMarksObtained but reads dbo.GetMarksObtainedFromSchema, with the same -1
        /// fallback.
        /// </summary>
        public static double GetMarksObtainedFromSchema(int student_index, string course_id)
        {
            string Query = "SELECT dbo.GetMarksObtainedFromSchema(@student_id, @course_id);";
            SqlParameter[] Parameters = new SqlParameter[] {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id)
            };

            return Convert.ToString(GetField(Query, Parameters)).ToDouble(-1);
        }

        /// <summary>
        /// Forwards the assigned course's BatchID and CourseID; a null ac throws here.
        /// </summary>
        public static DataTable LoadCourseResults(AssignedCourse ac)
        {
            return LoadCourseResults(ac.BatchID, ac.CourseID);
        }

        /// <summary>
        /// Returns the rows of dbo.GetCourseResult as GetTable gives them. The columns are whatever
        /// that function defines, so callers depend on its column names.
        /// </summary>
        public static DataTable LoadCourseResults(int batch_id, string course_id)
        {
            string Query = "SELECT * FROM dbo.GetCourseResult(@batch_id, @course_id);";
            SqlParameter[] Parameters = new SqlParameter[] {
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@course_id", course_id)
            };

            return GetTable(Query, Parameters);
        }

        public static DataTable LoadCourseMarksTabulation(AssignedCourse ac)
        {
            return LoadCourseMarksTabulation(ac.BatchID, ac.CourseID);
        }

        /// <summary>
        /// Applies the same pattern to dbo.GetCourseTabulation for one batch and course.
        /// </summary>
        public static DataTable LoadCourseMarksTabulation(int batch_id, string course_id)
        {
            string Query = "SELECT * FROM dbo.GetCourseTabulation(@batch_id, @course_id);";
            SqlParameter[] Parameters = new SqlParameter[] {
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@course_id", course_id)
            };

            return GetTable(Query, Parameters);
        }


        public static DataTable LoadStudentResults(Student student)
        {
            return LoadStudentResults(student.DB_Index);
        }

        /// <summary>
        /// Uses the single-parameter GetTable overload, since only the student id is needed.
        /// </summary>
        public static DataTable LoadStudentResults(int student_index)
        {
            string Query = "SELECT * FROM dbo.GetStudentResults(@student_id);";

            return GetTable(Query, new SqlParameter("@student_id", student_index));
        }


        public static DataTable LoadStudentTermResults(Student student, int term)
        {
            return LoadStudentTermResults(student.DB_Index, term);
        }

        /// <summary>
        /// term is passed as given, with no range check.
        /// </summary>
        public static DataTable LoadStudentTermResults(int student_index, int term)
        {
            string Query = "SELECT * FROM dbo.GetStudentTermResults(@student_id, @term);";
            SqlParameter[] Parameters = new SqlParameter[] {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@term", term)
            };

            return GetTable(Query, Parameters);
        }

        public static DataTable LoadStudentTermRangeResults(Student student, int start_term, int end_term)
        {
            return LoadStudentTermRangeResults(student.DB_Index, start_term, end_term);
        }

        /// <summary>
        /// start_term and end_term reach the function unchanged; nothing here swaps them when
        /// start_term is greater than end_term.
        /// </summary>
        public static DataTable LoadStudentTermRangeResults(int student_index, int start_term, int end_term)
        {
            string Query = "SELECT * FROM dbo.GetStudentTermRangeResults(@student_id, @term_start, @term_end);";
            SqlParameter[] Parameters = new SqlParameter[]
            {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@term_start", start_term),
                new SqlParameter("@term_end", end_term)
            };

            return GetTable(Query, Parameters);
        }

        public static DataTable GetIncompleteEvaluationList(Batch batch)
        {
            return GetIncompleteEvaluationList(batch.BatchID);
        }

        /// <summary>
        /// Each batch-wide list below reads a table function keyed only by batch id, and the Batch
        /// overloads forward BatchID.
        /// </summary>
        public static DataTable GetIncompleteEvaluationList(int batch_id)
        {
            string Query = "SELECT * FROM dbo.GetIncompleteEvaluationList(@batch_id);";
            SqlParameter[] Parameters = new SqlParameter[]
            {
                new SqlParameter("@batch_id", batch_id)
            };

            return GetTable(Query, Parameters);
        }

        public static DataTable GetThirdExaminerNeededList(Batch batch)
        {
            return GetThirdExaminerNeededList(batch.BatchID);
        }

        public static DataTable GetThirdExaminerNeededList(int batch_id)
        {
            string Query = "SELECT * FROM dbo.GetThirdExaminerNeededList(@batch_id);";
            SqlParameter[] Parameters = new SqlParameter[]
            {
                new SqlParameter("@batch_id", batch_id)
            };

            return GetTable(Query, Parameters);
        }

        public static DataTable GetExamSkippersList(Batch batch)
        {
            return GetExamSkippersList(batch.BatchID);
        }

        /// <summary>
        /// Returns the dbo.GetExamSkippersList rows for the batch as GetTable provides them.
        /// </summary>
        public static DataTable GetExamSkippersList(int batch_id)
        {
            string Query = "SELECT * FROM dbo.GetExamSkippersList(@batch_id);";
            SqlParameter[] Parameters = new SqlParameter[]
            {
                new SqlParameter("@batch_id", batch_id)
            };

            return GetTable(Query, Parameters);
        }

       

        


    }
}
