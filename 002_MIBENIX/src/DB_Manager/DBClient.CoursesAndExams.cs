/*
 * Static data-access methods of the partial DBClient that read and write courses, per-degree
 * course versions, custom mark distribution schema templates, and per-batch exam and per-student
 * mark fields in SQL Server. Each method builds a T-SQL string with SqlParameter values, either a
 * stored procedure call such as dbo.SaveCourseInfo or a plain SELECT, INSERT, UPDATE or DELETE. It
 * then hands that string to the shared helpers ExecuteNonQuery, ExecuteReader, GetField, GetTable,
 * HasRow or GetColumnAsIntegerList, and maps the result to a bool, list, DataTable or nullable
 * date. A course whose degree is empty or "Any degree" is treated as degree-neutral: it is written
 * with version 0 and a NULL degree, and read back with version 0. Multi-row changes go to the
 * server as one batch wrapped in a transaction. The list readers map each row inside its own try,
 * so a bad row is dropped, and all but one of them swallow other exceptions silently.
 */
using System;
using System.Management;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using LORVOTIA;
using LORVOTIA.WPF;
using LORVOTIA.WPF.Controls;
using LORVOTIA.Extensions;
using Microsoft.Win32;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

using MIBENIX.Data_Structures;
using FileUtility    = System.IO.File;
using System.Drawing.Imaging;
using System.IO.Packaging;
using System.Windows.Documents;


namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        public static bool SaveCourseInfo(Course course)
        {            
            var query   = "EXEC dbo.SaveCourseInfo @cid, @version,  @c_title, @c_type, @c_val, @degree";

            // "Any degree" is compared exactly and case-sensitively, so a differently cased value
            // is stored as a real degree name.
            var degree_is_empty = string.IsNullOrEmpty(course.Degree) || course.Degree == "Any degree";

            var parameters = new SqlParameter[]
            {
                new SqlParameter("@cid", course.CourseID),
                new SqlParameter("@version", degree_is_empty ? 0 : course.Version),
                new SqlParameter("@c_title", course.CourseTitle),
                new SqlParameter("@c_type", course.CourseType.ToString()),
                new SqlParameter("@c_val", course.CourseValue.ToString()),
                new SqlParameter("@degree", degree_is_empty ? SqlString.Null : course.Degree),  //// for adding NULL value to DB
            };
            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// Applies a set of deletions and additions in one database batch. First, any course that
        /// appears in both lists with the same CourseID, Version and Degree is taken out of
        /// courses_to_delete, so a course that is both removed and re-added is only saved, not
        /// deleted. The caller's list is changed in place. Returns true only for a positive
        /// ExecuteNonQuery result.
        /// </summary>
        public static bool ChangeCourses(List<Course> courses_to_delete, List<Course> courses_to_add)
        {
            //// remove courses that are also being added from the delete list

            var query   = new StringBuilder();

            for (int i = 0; i < courses_to_delete.Count; i++)
            {
                var cd = courses_to_delete[i];

                for (int j = 0; j < courses_to_add.Count; j++)
                {
                    var ca = courses_to_add[j];

                    if (cd.CourseID == ca.CourseID && cd.Version == ca.Version && cd.Degree == ca.Degree)
                    {
                        // Removing shifts the next element into index i; the decrement makes the
                        // outer loop look at index i again, and break stops comparing the removed
                        // item. With delete list [A, B] where A matches, A is removed, i drops
                        // from 0 to -1, then returns to 0 and B is checked.
                        courses_to_delete.Remove(cd);

                        i--;

                        break;
                    }
                }
            }


            // All deletes and adds go as one batch inside one transaction. XACT_ABORT rolls back
            // the whole batch together when any statement fails.
            query.AppendLine("SET XACT_ABORT ON;");
            query.AppendLine("BEGIN TRANSACTION");

            var parameters = new List<SqlParameter>();

            if (courses_to_delete.Count > 0)
            {
                // Parameter names carry the 1-based position, so the second course to delete uses
                // @c2d_cid_2 and @c2d_version_2; the c2d and c2a prefixes keep delete and add
                // names distinct in the same batch.
                for (int count = 1; count <= courses_to_delete.Count; count++)
                {
                    var course = courses_to_delete[count - 1];

                    var degree_is_empty = string.IsNullOrEmpty(course.Degree) || course.Degree == "Any degree";

                    // Batch deletes always pass 0 as the force argument of dbo.DeleteCourseInfo,
                    // unlike the single-course overload. Only course ID and version identify the
                    // row; the degree itself is not sent.
                    query.AppendLine(string.Format("EXEC dbo.DeleteCourseInfo @c2d_cid_{0}, @c2d_version_{1}, 0;", count, count));

                    parameters.Add(new SqlParameter("@c2d_cid_" + count, course.CourseID));
                    // Version follows the same rule as SaveCourseInfo, so a degree-neutral course
                    // is addressed as version 0 when deleted.
                    parameters.Add(new SqlParameter("@c2d_version_" + count, degree_is_empty ? 0 : course.Version));
                }
            }

            if (courses_to_add.Count > 0)
            {
                for (int count = 1; count <= courses_to_add.Count; count++)
                {
                    var course = courses_to_add[count - 1];

                    var degree_is_empty = string.IsNullOrEmpty(course.Degree) || course.Degree == "Any degree";

                    // Each added course becomes one EXEC line with six numbered parameters, in the
                    // same argument order as the single SaveCourseInfo call.
                    query.AppendLine(string.Format("EXEC dbo.SaveCourseInfo @c2a_cid_{0}, @c2a_version_{1},  @c2a_ctitle_{2}, @c2a_ctype_{3}, @c2a_cval_{4}, @c2a_degree_{5};",
                                                    count, count, count, count, count, count));

                    parameters.Add(new SqlParameter("@c2a_cid_" + count, course.CourseID));
                    parameters.Add(new SqlParameter("@c2a_version_" + count, degree_is_empty ? 0 : course.Version));
                    parameters.Add(new SqlParameter("@c2a_ctitle_" + count, course.CourseTitle));
                    parameters.Add(new SqlParameter("@c2a_ctype_" + count, course.CourseType.ToString()));
                    parameters.Add(new SqlParameter("@c2a_cval_" + count, course.CourseValue.ToString()));
                    parameters.Add(new SqlParameter("@c2a_degree_" + count, degree_is_empty ? SqlString.Null : course.Degree));
                }
            }

            // Commits the transaction opened at the top when @@ERROR is zero and rolls it back
            // otherwise.
            query.AppendLine("IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION");

            // The whole batch and every numbered parameter go to the server in one ExecuteNonQuery
            // call. With both lists empty, the batch only opens and commits an empty transaction.
            return ExecuteNonQuery(query.ToString(), parameters.ToArray()) > 0;
        }

        public static bool DeleteCourseInfo(Course course, bool force_delete = false)
        {
            // A course with no degree ("Any degree") is addressed as version 0, which matches how
            // SaveCourseInfo stores it.
            return DeleteCourseInfo(course.CourseID, (string.IsNullOrEmpty(course.Degree) || course.Degree == "Any degree" ? 0 : course.Version), force_delete);           
        }
         
        /// <summary>
        /// Deletes one course version through dbo.DeleteCourseInfo, sending force_delete typed as a
        /// bit; what forcing changes is decided by the procedure.
        /// </summary>
        public static bool DeleteCourseInfo(string course_id, int version, bool force_delete = false)
        {
            var query = "EXEC dbo.DeleteCourseInfo @course_id, @version, @force";

            var parameters = new SqlParameter[]
            {
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@version", version),
                new SqlParameter("@force", force_delete){ SqlDbType = SqlDbType.Bit },
            };
            
            // Success is judged against ErrorCodes.NonQueryExecutionFailureCode rather than a
            // positive count, so a call that affects no rows still returns true as long as
            // ExecuteNonQuery did not report failure.
            return (ExecuteNonQuery(query, parameters) != ErrorCodes.NonQueryExecutionFailureCode);
        }

        /// <summary>
        /// Deletes several course versions in one transaction, using the same numbered-parameter
        /// batch as the delete half of ChangeCourses with force always 0. There is no add list, and
        /// the given list is not modified.
        /// </summary>
        public static bool DeleteCourses(List<Course> courses_to_delete)
        {
            var query   = new StringBuilder();
            

            query.AppendLine("SET XACT_ABORT ON;");
            query.AppendLine("BEGIN TRANSACTION");

            var parameters = new List<SqlParameter>();

            if (courses_to_delete.Count > 0)
            {
                for (int count = 1; count <= courses_to_delete.Count; count++)
                {
                    var course = courses_to_delete[count - 1];

                    var degree_is_empty = string.IsNullOrEmpty(course.Degree) || course.Degree == "Any degree";

                    query.AppendLine(string.Format("EXEC dbo.DeleteCourseInfo @c2d_cid_{0}, @c2d_version_{1}, 0;", count, count));

                    parameters.Add(new SqlParameter("@c2d_cid_" + count, course.CourseID));
                    parameters.Add(new SqlParameter("@c2d_version_" + count, degree_is_empty ? 0 : course.Version));
                }
            }

            // With an empty list, the batch carries only the transaction lines.
            query.AppendLine("IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION");

            return ExecuteNonQuery(query.ToString(), parameters.ToArray()) > 0;
        }

        /// <summary>
        /// Asks the scalar function dbo.IsCourseInCurriculum whether this course ID and version are
        /// in use. The single value is read as text and converted with ToBool(false).
        /// </summary>
        public static bool IsCourseInCurriculum(string course_id, int version)
        {
            var query = "SELECT dbo.IsCourseInCurriculum (@course_id, @version) AS is_included";
            var parameters = new SqlParameter[]
            {
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@version", version),
            };

            return GetField(query, parameters).GetString().ToBool(false);
        } 
               

        /// <summary>
        /// Loads every row of courses. A row whose course_type or course_value text matches no enum
        /// name, compared case-insensitively, throws inside its own try and is dropped while the
        /// rest are kept. Failures outside the row loop are posted to the UI messenger's logger
        /// together with the query, and the list built so far is returned.
        /// </summary>
        public static List<Course> GetCourseList()
        {
            List<Course> course_list = new List<Course>();
            string query = "SELECT * FROM courses";


            try
            {
                DBDataReader reader = ExecuteReader(query);

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        try
                        {
                            Course course = new Course();
                            course.CourseID = reader["course_id"].ToString();
                            course.CourseTitle = reader["course_title"].ToString();
                            course.CourseType = (CourseType)Enum.Parse(typeof(CourseType), reader["course_type"].ToString(), true);
                            course.CourseValue = (CourseValue)Enum.Parse(typeof(CourseValue), reader["course_value"].ToString(), true);
                            course.Degree = reader["degree"].GetString();

                            // A NULL or empty degree gives Version 0 whatever the version column
                            // holds, matching the version 0 under which SaveCourseInfo stores
                            // degree-neutral courses. Other rows read the stored version.
                            if (string.IsNullOrEmpty(course.Degree))
                            {
                                course.Version = 0;
                            }
                            else
                            {
                                course.Version = reader["version"].ToString().ToInt(1);
                            }

                            course_list.Add(course);
                        }
                        catch { }
                    }
                }

                reader.Close();

            }
            catch (Exception exc) { Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + query, exc); }

            return course_list;
        }

        /// <summary>
        /// Loads the courses of one degree. When degree_name is null or empty, it loads the
        /// degree-neutral courses whose degree column is NULL or blank instead. Row mapping matches
        /// the parameterless overload, but exceptions outside the row loop are swallowed without
        /// logging.
        /// </summary>
        public static List<Course> GetCourseList(string degree_name)
        {
            List<Course> course_list = new List<Course>();

            string query = string.Empty;

            if (string.IsNullOrEmpty(degree_name))
            {
                query = "SELECT * FROM courses WHERE degree IS NULL OR degree = ''";
            }
            else
            {
                query = "SELECT * FROM courses WHERE degree = @degree";
            }
            
            // The @degree parameter is built in both cases; the degree-neutral query does not
            // reference it.
            var parameters = new SqlParameter("@degree", string.IsNullOrEmpty(degree_name) ? SqlString.Null : degree_name);


            try
            {
                DBDataReader reader = ExecuteReader(query, parameters);

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        try
                        {
                            Course course = new Course();
                            course.CourseID = reader["course_id"].ToString();
                            course.CourseTitle = reader["course_title"].ToString();
                            course.CourseType = (CourseType)Enum.Parse(typeof(CourseType), reader["course_type"].ToString(), true);
                            course.CourseValue = (CourseValue)Enum.Parse(typeof(CourseValue), reader["course_value"].ToString(), true);
                            course.Degree = reader["degree"].GetString();

                            if (string.IsNullOrEmpty(course.Degree))
                            {
                                course.Version = 0;
                            }
                            else
                            {
                                course.Version = reader["version"].ToString().ToInt(1);
                            }

                            course_list.Add(course);
                        }
                        catch { }
                    }
                }

                reader.Close();

            }
            catch { }

            return course_list;
        }

        /// <summary>
        /// Same as the one-degree overload, with an added version filter. The filter applies only
        /// when a degree is given; with an empty degree_name, every degree-neutral course is
        /// returned and version is ignored.
        /// </summary>
        public static List<Course> GetCourseList(string degree_name, int version)
        {
            List<Course> course_list = new List<Course>();

            string query = string.Empty;

            if (string.IsNullOrEmpty(degree_name))
            {
                query = "SELECT * FROM courses WHERE degree IS NULL OR degree = ''";
            }
            else
            {
                query = "SELECT * FROM courses WHERE degree = @degree AND version = @version";
            }

            var parameters = new[]
            {
                new SqlParameter("@degree",     string.IsNullOrEmpty(degree_name) ? SqlString.Null : degree_name),
                new SqlParameter("@version",    version)
            };


            try
            {
                DBDataReader reader = ExecuteReader(query, parameters);

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        try
                        {
                            Course course = new Course();
                            course.CourseID = reader["course_id"].ToString();
                            course.CourseTitle = reader["course_title"].ToString();
                            course.CourseType = (CourseType)Enum.Parse(typeof(CourseType), reader["course_type"].ToString(), true);
                            course.CourseValue = (CourseValue)Enum.Parse(typeof(CourseValue), reader["course_value"].ToString(), true);
                            course.Degree = reader["degree"].GetString();

                            if (string.IsNullOrEmpty(course.Degree))
                            {
                                course.Version = 0;
                            }
                            else
                            {
                                course.Version = reader["version"].ToString().ToInt(1);
                            }

                            course_list.Add(course);
                        }
                        catch { }
                    }
                }

                reader.Close();

            }
            catch { }

            return course_list;
        }

        /// <summary>
        /// Returns the table-valued result of dbo.GetCurriculumInclusionData for one course. Here
        /// only the exact text "Any degree" becomes a NULL degree, an empty degree is sent as is,
        /// and Version is sent unchanged rather than forced to 0.
        /// </summary>
        public static DataTable GetCurriculumInclusionData(Course course)
        {
            var query = "SELECT * FROM dbo.GetCurriculumInclusionData (@course_id, @version, @degree)";

            var parameters = new[]
            {
                new SqlParameter("@course_id",     course.CourseID),
                new SqlParameter("@version",       course.Version),
                new SqlParameter("@degree",        course.Degree == "Any degree" ? SqlString.Null : course.Degree),
            };

            return GetTable(query, parameters);
        }

        public static List<CourseVersion> GetCourseVersions(Degree degree)
        {
            return GetCourseVersions(degree.DegreeName);
        }

        /// <summary>
        /// Reads the version rows defined for a degree from course_versions. Each row is parsed in
        /// its own try, and failures outside the loop are swallowed, returning what was collected.
        /// </summary>
        public static List<CourseVersion> GetCourseVersions(string degree_name)
        {
            var versions    = new List<CourseVersion>();
            var query       = "SELECT * From course_versions WHERE degree = @degree";

            try
            {
                var reader      = ExecuteReader(query, new SqlParameter("@degree", degree_name));

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        try
                        {
                            var version          = new CourseVersion();

                            // Numeric columns are read as text and converted with ToInt(0). Degree
                            // is copied from the argument rather than read from the row.
                            version.Version     = reader["version"].GetString().ToInt(0);
                            version.Degree      = degree_name;
                            version.SessionFrom = reader["session_from"].GetString().ToInt(0);
                            version.SessionTo   = reader["session_to"].GetString().ToInt(0);

                            versions.Add(version);
                        }
                        catch { }
                    }
                }

                reader.Close();
            }
            catch { }

            return versions;
        }

        public static int CountCourseVersions(Degree degree)
        {
            return CountCourseVersions(degree.DegreeName);
        }

        /// <summary>
        /// Counts the degree's course_versions rows with COUNT(*); the scalar is converted with
        /// ToInt(1).
        /// </summary>
        public static int CountCourseVersions(string degree_name)
        {
            var query = "SELECT COUNT(*) as versions_count From course_versions WHERE degree = @degree";

            return GetField(query, new SqlParameter("@degree", degree_name)).ToString().ToInt(1);
        }

        public static bool AddCourseVersions(Degree degree, List<CourseVersion> versions)
        {
            return AddCourseVersions(degree.DegreeName, versions);
        }

        public static bool AddCourseVersions(string degree_name, List<CourseVersion> versions)
        {
            // Replacing versions means deleting every version of the degree and then inserting the
            // new list, inside one transaction. The old versions are removed before the insert
            // runs; an empty list only removes them.
            var query = "SET XACT_ABORT ON;\r\nBEGIN TRANSACTION\r\n"
                        + "DELETE from course_versions WHERE degree = @degree;\r\n"
                        + (versions.Count > 0 ? "INSERT INTO course_versions (version, degree, session_from, session_to) VALUES " : "");

            // Builds one multi-row VALUES list, with a comma before every tuple except the first.
            // Versions (1, 3, 5) and (2, 6, 8) yield "VALUES (1, @degree, 3, 5),(2, @degree, 6,
            // 8)".
            for (int i = 0; i < versions.Count; i++)
            {
                if (i > 0)
                {
                    query   += ",";
                }

                // Version and session values are formatted straight into the SQL text. Only
                // @degree is a parameter, shared by the DELETE and every tuple.
                query += string.Format("({0}, @degree, {1}, {2})", versions[i].Version, versions[i].SessionFrom, versions[i].SessionTo);
            }

            // With an empty list, the text after the DELETE is a lone semicolon followed by the
            // commit line.
            query   += ";\r\nIF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";

            return ExecuteNonQuery(query, new SqlParameter("@degree", degree_name)) > 0;
        }

        /// <summary>
        /// Lists the versions defined for a degree that this course does not already occupy in
        /// courses. If course_versions holds versions 1, 2 and 3 for the degree and the course
        /// exists as versions 1 and 3, the result is [2]. EXCEPT also drops duplicate versions.
        /// </summary>
        public static List<int> GetAvailableCourseVersions(string course_id, string degree_name)
        {
            var query = "SELECT version FROM course_versions WHERE degree = @degree "
                        + "EXCEPT "
                        + "SELECT version FROM courses WHERE degree = @degree AND course_id = @course_id";

            var parameters = new[]
            {
                new SqlParameter("@course_id",     course_id),
                new SqlParameter("@degree",        degree_name),
            };

            return GetColumnAsIntegerList(query, "version", parameters);
        }

        #region MDS Templates

        /// <summary>
        /// Rebuilds the static MarkDistributionSchema.CustomTemplates from custom_mds_templates.
        /// The list is cleared first, so a failing query leaves it empty rather than holding the
        /// previous set. Each row's schema text goes to MarkDistributionSchema.Load, and templates
        /// that come out empty are skipped. A row that throws is skipped without stopping the rest.
        /// </summary>
        public static void LoadCustomMDSTemplates()
        {
            MarkDistributionSchema.CustomTemplates.Clear();

            try
            {
                var query = "SELECT * FROM custom_mds_templates";

                using(var table = GetTable(query))
                {
                    if(table.Rows.Count > 0)
                    {
                        for(int i = 0; i < table.Rows.Count; i++)
                        {
                            //// each row
                            try
                            {
                                var template = new MarkDistributionSchema();
                                template.Load(table.Rows[i]["mark_distribution_schema"].ToString());

                                if (!template.IsEmpty)
                                {
                                    // The title comes from its own column and is assigned after
                                    // Load has read the schema text.
                                    template.Title = table.Rows[i]["title"].ToString();

                                    MarkDistributionSchema.CustomTemplates.Add(template);
                                }
                            }
                            catch { }
                        } 
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Inserts without a column list, so the values fill the table's columns in declared order:
        /// the title, the schema text, then an empty string for the third column. Returns true only
        /// for a positive ExecuteNonQuery result.
        /// </summary>
        public static bool AddCustomMDSTemplate(string title, string mds_xml)
        {
            var query = "INSERT INTO custom_mds_templates VALUES(@title, @mds_xml, '')";

            var parameters = new[]
                                 {
                                     new SqlParameter("@title", title),
                                     new SqlParameter("@mds_xml", mds_xml)
                                 };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// Renames and replaces a template in one statement, matched by old_title. Passing the same
        /// string as old_title and new_title only replaces the schema, and every row sharing
        /// old_title is changed.
        /// </summary>
        public static bool UpdateCustomMDSTemplate(string old_title, string new_title, string mds_xml)
        {
            var query = @"UPDATE custom_mds_templates 
                                SET
                                    title = @new_title,
                                    mark_distribution_schema = @mds_xml
                                WHERE title = @old_title";

            var parameters = new[]
                                 {
                                     new SqlParameter("@old_title", old_title),
                                     new SqlParameter("@new_title", new_title),
                                     new SqlParameter("@mds_xml", mds_xml)
                                 };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// True when at least one row has this title; HasRow performs the check.
        /// </summary>
        public static bool HasCustomMDSTemplate(string title)
        {
            var query = "SELECT * FROM custom_mds_templates WHERE title = @title";

            return HasRow(query, new SqlParameter("@title", title));
        }

        /// <summary>
        /// Removes every row carrying this title.
        /// </summary>
        public static bool DeleteCustomMDSTemplate(string title)
        {
            var query = @"DELETE FROM custom_mds_templates WHERE title = @title";

            return ExecuteNonQuery(query, new SqlParameter("@title", title)) > 0;
        }

        #endregion

        #region Exam held

        public static bool HasExamHeld(AssignedCourse ac)
        {
            // This overload takes the batch ID from ac.Batch, while GetExamHeldDate below reads
            // ac.BatchID.
            return HasExamHeld(ac.Batch.BatchID, ac.CourseID);
        }

        /// <summary>
        /// Reads the exam_held flag of the curriculum row for one batch and course, converting the
        /// scalar text with ToBool(false).
        /// </summary>
        public static bool HasExamHeld(int batch_id, string course_id)
        {   
            var query = "SELECT exam_held FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id";

            var parameters = new[]
            {
                new SqlParameter("@batch_id",       batch_id),
                new SqlParameter("@course_id",      course_id),
            };

            return GetField(query, parameters).GetString().ToBool(false);
        }

        public static bool SetHasExamHeld(AssignedCourse ac, bool has_exam_held)
        {
            return SetHasExamHeld(ac.Batch.BatchID, ac.CourseID, has_exam_held);
        }

        /// <summary>
        /// Sets the flag through dbo.SetExamHeld; the bool goes as a plain SqlParameter value.
        /// </summary>
        public static bool SetHasExamHeld(int batch_id, string course_id, bool has_exam_held)
        {
            var query = "EXEC dbo.SetExamHeld @batch_id, @course_id, @exam_held";

            var parameters = new[]
            {
                new SqlParameter("@batch_id",       batch_id),
                new SqlParameter("@course_id",      course_id),
                new SqlParameter("@exam_held",      has_exam_held),
            };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        #endregion

        #region Exam held dates

        public static DateTime? GetExamHeldDate(AssignedCourse ac)
        {
            return GetExamHeldDate(ac.BatchID, ac.CourseID);
        }

        /// <summary>
        /// Reads exam_held_on for one batch and course. The value is taken as text and parsed with
        /// DateTime.TryParse under the current culture, so a missing row, a NULL or text that does
        /// not parse all give null.
        /// </summary>
        public static DateTime? GetExamHeldDate(int batch_id, string course_id)
        {
            DateTime? result = null;

            var query = "SELECT exam_held_on FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id";

            var parameters = new[]
                                {
                                    new SqlParameter("@batch_id",       batch_id),
                                    new SqlParameter("@course_id",      course_id),
                                };

            var exam_held_date_string = GetField(query, parameters).GetString();

            DateTime exam_held_date;

            if (DateTime.TryParse(exam_held_date_string, out exam_held_date))
            {
                result = exam_held_date;
            }

            return result;
        }

        public static bool HasTermFinalHeld(Batch batch, int term)
        {
            return HasTermFinalHeld(batch.BatchID, term);
        }

        /// <summary>
        /// Counts the term's curriculum rows whose exam_held is 1; a single held course is enough
        /// for the term to count as held.
        /// </summary>
        public static bool HasTermFinalHeld(int batch_id, int term)
        {
            var query = "SELECT COUNT(course_id) AS count FROM curriculum WHERE batch_id = @batch_id AND term = @term AND exam_held = 1";

            var parameters = new[]
                                {
                                    new SqlParameter("@batch_id",       batch_id),
                                    new SqlParameter("@term",           term),
                                };

            return GetField(query, parameters).GetString().ToInt(0) > 0;
        }

        public static DateTime? GetTermFinalHeldDate(Batch batch, int term)
        {
            return GetTermFinalHeldDate(batch.BatchID, term);
        }

        /// <summary>
        /// A term-final date is taken to be the earliest exam date among the term's courses.
        /// </summary>
        public static DateTime? GetTermFinalHeldDate(int batch_id, int term)
        {
            return GetFirstCourseExamHeldDate(batch_id, term);
        }

        /// <summary>
        /// Picks the earliest non-NULL exam_held_on of the batch and term by sorting ascending and
        /// taking the top row. Returns null when no course of the term has a date.
        /// </summary>
        public static DateTime? GetFirstCourseExamHeldDate(int batch_id, int term)
        {
            DateTime? result = null;

            var query = "SELECT TOP 1 exam_held_on FROM curriculum WHERE batch_id = @batch_id AND term = @term AND exam_held_on IS NOT NULL ORDER BY exam_held_on ASC";

            var parameters = new[]
                                {
                                    new SqlParameter("@batch_id",       batch_id),
                                    new SqlParameter("@term",           term),
                                };
            
            var exam_held_date_string = GetField(query, parameters).GetString();

            DateTime exam_held_date;

            if (DateTime.TryParse(exam_held_date_string, out exam_held_date))
            {
                result = exam_held_date;
            }

            return result;
        }
        
        /// <summary>
        /// The same query sorted descending, giving the latest exam date of the term.
        /// </summary>
        public static DateTime? GetLastCourseExamHeldDate(int batch_id, int term)
        {
            DateTime? result = null;

            var query = "SELECT TOP 1 exam_held_on FROM curriculum WHERE batch_id = @batch_id AND term = @term AND exam_held_on IS NOT NULL ORDER BY exam_held_on DESC";

            var parameters = new[]
                                {
                                    new SqlParameter("@batch_id",       batch_id),
                                    new SqlParameter("@term",           term),
                                };

            var exam_held_date_string = GetField(query, parameters).GetString();

            DateTime exam_held_date;

            if (DateTime.TryParse(exam_held_date_string, out exam_held_date))
            {
                result = exam_held_date;
            }

            return result;
        }

        public static DateTime? GetFinalExamHeldDate(Batch batch)
        {
            return GetFinalExamHeldDate(batch.BatchID);
        }

        public static DateTime? GetFinalExamHeldDate(int batch_id)
        {
            DateTime? result = null;

            var query = @"DECLARE @last_term INT;
                            SET @last_term = (SELECT TOP 1 term FROM curriculum WHERE batch_id = @batch_id AND exam_held_on IS NOT NULL ORDER BY term DESC)
                            SELECT TOP 1 exam_held_on FROM curriculum WHERE batch_id = @batch_id AND term = @last_term AND exam_held_on IS NOT NULL ORDER BY exam_held_on ASC";
            var parameters = new[]
                                {
                                    new SqlParameter("@batch_id",       batch_id),
                                };

            var exam_held_date_string = GetField(query, parameters).GetString();

            DateTime exam_held_date;

            if (DateTime.TryParse(exam_held_date_string, out exam_held_date))
            {
                result = exam_held_date;
            }

            return result;  
        }
        
         /// <summary>
         /// Reaches the same answer in two round trips: GetLastTermWithExamHeld, then
         /// GetTermFinalHeldDate. A term below 1 from the first call means no term qualified and
         /// yields null.
         /// </summary>
         public static DateTime? GetFinalExamHeldDate2(int batch_id)
        {
            var term = GetLastTermWithExamHeld(batch_id);
            
            if(term > 0)
            {
                return GetTermFinalHeldDate(batch_id, term);
            }

            return null;
        }

        /// <summary>
        /// Returns the highest term with a non-NULL exam_held_on for the batch. When there is none,
        /// the SELECT yields NULL, which is converted with ToInt(-1).
        /// </summary>
        public static int GetLastTermWithExamHeld(int batch_id)
        {
            var query = @"DECLARE @last_term INT;
                            SET @last_term = (SELECT TOP 1 term FROM curriculum WHERE batch_id = @batch_id AND exam_held_on IS NOT NULL ORDER BY term DESC)
                            SELECT @last_term";
            var parameters = new[]
                                {
                                    new SqlParameter("@batch_id",       batch_id),
                                };

            return GetField(query, parameters).GetString().ToInt(-1);
        }

        /// <summary>
        /// Sets or clears the date through dbo.SetExamHeldDate. A null argument is sent as
        /// SqlDateTime.Null; a value is cast to SqlDateTime.
        /// </summary>
        public static bool SetExamHeldDate(int batch_id, string course_id, DateTime? exam_held_date)
        {
            var query = "EXEC dbo.SetExamHeldDate @batch_id, @course_id, @exam_held_on";

            var parameters = new[]
            {
                new SqlParameter("@batch_id",       batch_id),
                new SqlParameter("@course_id",      course_id),
                new SqlParameter("@exam_held_on",   exam_held_date.HasValue ? (SqlDateTime)exam_held_date.Value : SqlDateTime.Null),
            };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        #endregion
        
        #region Attended exams

        public static bool DidStudentAttendExam(int student_index, string course_id)
        {
            var query = "SELECT attended FROM marks WHERE student_id = @student_id AND course_id = @course_id";

            var parameters = new[]
                                 {
                                     new SqlParameter("@student_id", student_index),
                                     new SqlParameter("@course_id", course_id),
                                 };

            return GetField(query, parameters).GetString().ToBool(false);
        }

        /// <summary>
        /// Writes the flag through dbo.SetStudentAttendedExam and returns true only for a positive
        /// ExecuteNonQuery result.
        /// </summary>
        public static bool SetStudentAttendedExam(int student_index, string course_id, bool has_attended)
        {
            var query = @"EXEC dbo.SetStudentAttendedExam @student_id, @course_id, @attended";

            var parameters = new[]
                                 {
                                     new SqlParameter("@student_id", student_index),
                                     new SqlParameter("@course_id", course_id),
                                     new SqlParameter("@attended", has_attended),
                                 };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        //// It enters entry in mark table if not present.
        ////Important: new entriies must be entered in Marks table (to ensure consistent entries over batches)
        public static bool AddEntryInMarksTableIfNotPresent(int student_index, string course_id)
        {
            // Whether a row is added is decided inside dbo.AddEntryInMarksTableIfNotPresent; the
            // method returns true only for a positive ExecuteNonQuery result.
            var query = @"EXEC dbo.AddEntryInMarksTableIfNotPresent @student_id, @course_id";

            var parameters = new[]
                                 {
                                     new SqlParameter("@student_id", student_index),
                                     new SqlParameter("@course_id", course_id),
                                 };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        #endregion

        #region Repeat Count

        /// <summary>
        /// Reads repeat_count from the marks row for this student and course, converting the text
        /// with ToInt(0).
        /// </summary>
        public static int GetStudentCourseRepeatCount(int student_index, string course_id)
        {
            var query = "SELECT repeat_count FROM marks WHERE student_id = @student_id AND course_id = @course_id";

            var parameters = new[]
                                 {
                                     new SqlParameter("@student_id", student_index),
                                     new SqlParameter("@course_id", course_id),
                                 };

            return GetField(query, parameters).GetString().ToInt(0);
        }

        public static bool SetStudentCourseRepeatCount(int student_index, string course_id, int repeat_count)
        {
            var query = @"EXEC dbo.SetStudentCourseRepeatCount @student_id, @course_id, @rc";

            var parameters = new[]
                                 {
                                     new SqlParameter("@student_id", student_index),
                                     new SqlParameter("@course_id", course_id),
                                     new SqlParameter("@rc", repeat_count),
                                 };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        #endregion
    }
}
