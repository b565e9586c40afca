/*
 * Reads and writes the curriculum rows that link a course to a batch (term, credits, elective
 * flag, mark-distribution XML, finalization flag, teachers), and the degrees and batches tables.
 * Each method builds one parameterized SQL statement or stored-procedure call and hands it to the
 * shared helpers ExecuteReader, ExecuteNonQuery, GetField, HasRow or the column-list helpers. It
 * then maps the result onto an AssignedCourse, a Degree or a plain list. A curriculum row is found
 * either by batch_id plus course_id or by its id (DB_Index). The reader-loop methods wrap their
 * work in try/catch, some logging the exception through UIMessengerService and some discarding it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MIBENIX.Data_Structures;
using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    // ReSharper disable UnusedMember.Global
    public partial class DBClient
    {
        /// <summary>
        /// Fills the scalar fields of ac from its curriculum row, keyed by ac.BatchID and
        /// ac.CourseID. The loop assigns once per matching row, so with duplicate rows the last
        /// row's values win. With no matching row, ac keeps whatever values it already had.
        /// </summary>
        public static void LoadAssignedCourseInfo(AssignedCourse ac)
        {
            var query = "SELECT " +
                            "term, " +
                            "credits, " +
                            "credit_hours, " +
                            "is_elective, " +
                            "exam_held, " +
                            "exam_held_on, " +
                            "remarks, " +
                            "is_marks_finalized " +
                        "FROM curriculum " +
                        "WHERE " +
                            "batch_id = @batch_id AND " +
                            "course_id = @course_id;";

            // Declared before the try block, so the catch can include these parameters in the
            // logged message.
            var parameters = new[]
            {
                new SqlParameter("@batch_id", ac.BatchID),
                new SqlParameter("@course_id", ac.CourseID)
            };

            try
            {
                // Any failure, including a bad conversion, is logged by the catch below, and a
                // partial load can leave some fields updated and others not.
                var reader = ExecuteReader(query, parameters);
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        ac.Term = reader["term"].ToString().ToInt(0);
                        ac.Credits = reader["credits"].ToString().ToDouble(0.0);
                        ac.CreditHours = reader["credit_hours"].ToString().ToDouble(0.0);
                        ac.IsElective = reader["is_elective"].GetString().ToBool(false);
                        ac.HasExamHeld = reader["exam_held"].GetString().ToBool(false);
                        ac.ExamHeldOn = reader["exam_held_on"].GetString().ToDateTime();
                        ac.Remarks = reader["remarks"].GetString();
                        ac.IsMarksFinalized = reader["is_marks_finalized"].GetString().ToBool(false);
                    }
                    reader.Close();
                }
            }
            catch (Exception exc)
            {
                // The logged text joins the SQL, a newline and parameters.List(), and is posted
                // with the exception to the "Logger" target. Nothing is rethrown, so callers
                // cannot tell a failed load from a missing row.
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + parameters.List(), exc);
            }
        }

        public static void LoadMarkDistributionSchema(AssignedCourse ac)
        {
            // Reset comes before the query, so a course with no stored schema does not keep one
            // loaded earlier.
            ac.MarkDistributionSchema.Reset();

            const string query = "SET @mds = (SELECT mark_distribution_schema FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id);";

            // The Output direction makes the server write @mds back into mds_parameter.Value. The
            // string.Empty value is only what is sent before that.
            var mds_parameter = new SqlParameter("@mds", SqlDbType.Xml) { Direction = ParameterDirection.Output, Value = string.Empty };
            var parameters = new[]
            {
                new SqlParameter("@batch_id", ac.BatchID),
                new SqlParameter("@course_id", ac.CourseID),
                mds_parameter
            };

            ExecuteNonQuery(query, parameters);

            // Read after ExecuteNonQuery returns, since the output value is filled in by that
            // call.
            var str = mds_parameter.Value.GetString();
            // Load runs only for non-empty text, so an absent schema leaves the freshly reset one
            // in place.
            if (!string.IsNullOrEmpty(str))
            {
                ac.MarkDistributionSchema.Load(str);
            }
        }
        /// <summary>
        /// Runs the same query as the overload above, but returns a new MarkDistributionSchema
        /// instead of changing an AssignedCourse. When nothing is stored, the result is a freshly
        /// constructed schema that was never loaded.
        /// </summary>
        public static MarkDistributionSchema LoadMarkDistributionSchema(int batch_id, string course_id)
        {
            var schema = new MarkDistributionSchema();
            const string query = "SET @mds = (SELECT mark_distribution_schema FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id);";

            var mds_parameter = new SqlParameter("@mds", SqlDbType.Xml) { Direction = ParameterDirection.Output, Value = string.Empty };
            var parameters = new[]
            {
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@course_id", course_id),
                mds_parameter
            };

            ExecuteNonQuery(query, parameters);

            var str = mds_parameter.Value.GetString();
            if (!string.IsNullOrEmpty(str))
            {
                schema.Load(str);
            }
            return schema;
        }

        /// <summary>
        /// True when the curriculum row for the batch and course has a non-NULL
        /// mark_distribution_schema. The batch id comes from ac.Batch.BatchID rather than
        /// ac.BatchID, so ac.Batch has to be set. A stored XML value counts as defined whatever its
        /// content.
        /// </summary>
        public static bool HasMarkDistributionSchemaDefined(AssignedCourse ac)
        {
            var query =
                        "SELECT TOP 1 * " +
                        "FROM curriculum " +
                        @"WHERE batch_id = @batch_id AND course_id = @cid AND mark_distribution_schema IS NOT NULL";
                
            var parameters = new[]
            {
                new SqlParameter("@batch_id", ac.Batch.BatchID),
                new SqlParameter("@cid", ac.CourseID)
            };

            return HasRow(query, parameters);
        }

        public static bool UpdateMarkDistributionSchema(AssignedCourse ac)
        {
            const string query =    "BEGIN TRANSACTION \r\n" +
                                    "UPDATE curriculum \r\n" +
                                    "SET mark_distribution_schema = @mds \r\n" +
                                    "WHERE\r\n" +
                                    "batch_id = @batch_id AND\r\n" +
                                    "course_id = @course_id \r\n" +
                                    "IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";

            var parameters = new[]
            {
                new SqlParameter("@batch_id", ac.BatchID),
                new SqlParameter("@course_id", ac.CourseID),
                new SqlParameter("@mds", ac.MarkDistributionSchema.ToXML())
            };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// Rebuilds ac.CourseTeachers from the dbo.LoadCourseTeachers table function. Each row's
        /// is_external flag chooses between a Teacher and an ExternalTeacher built from teacher_id.
        /// Only objects whose IsValid is true are added.
        /// </summary>
        public static void LoadCourseTeachers(AssignedCourse ac)
        {
            // Cleared before the query, so if the query fails the list ends up empty rather than
            // holding the previous teachers.
            ac.CourseTeachers.Clear();

            const string query = "SELECT * FROM dbo.LoadCourseTeachers(@batch_id, @course_id)";
            var parameters = new[]
            {
                new SqlParameter("@batch_id", ac.BatchID),
                new SqlParameter("@course_id", ac.CourseID)
            };

            try
            {
                var reader = ExecuteReader(query, parameters);
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        var teacher_id = 0;
                        // A DBNull teacher_id turns into an empty string through ToString, fails
                        // int.TryParse, and the row is skipped.
                        if (int.TryParse(reader["teacher_id"].ToString(), out teacher_id))
                        {
                            var is_external = reader["is_external"].GetString().ToBool(false);
                            if (!is_external)
                            {
                                // Each teacher object is built from its id alone. One whose
                                // IsValid is false is dropped silently.
                                var teacher = new Teacher(teacher_id);
                                if (teacher.IsValid)
                                {
                                    ac.CourseTeachers.Add(teacher);
                                }
                            }
                            else
                            {
                                var external_teacher = new ExternalTeacher(teacher_id);
                                if (external_teacher.IsValid)
                                {
                                    ac.CourseTeachers.Add(external_teacher);
                                }
                            }
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception exc)
            {
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + parameters.List(), exc);
            }
        }

        /// <summary>
        /// Finds the course by ac.DB_Index, the curriculum row id, unlike most methods here, which
        /// key on batch and course ids.
        /// </summary>
        public static bool IsElectiveCourse(AssignedCourse ac)
        {
            return IsElectiveCourse(ac.DB_Index);
        }
        public static bool IsElectiveCourse(int assigned_course_index)
        {
            // ISNULL turns a NULL is_elective into 0, so an unset flag reads as not elective.
            const string query = "SELECT ISNULL(is_elective, 0) FROM curriculum WHERE id = @id";
            var parameters = new[]
            {
                new SqlParameter("@id", assigned_course_index)
            };
            return GetField(query, parameters).GetString().ToBool(false);
        }

        public static bool SetAssignedCourseIsElective(int assigned_course_index, bool is_elective)
        {
            const string query = "SET XACT_ABORT ON;\r\n" +
                                 "BEGIN TRANSACTION\r\n" +
                                 "    UPDATE curriculum\r\n" +
                                 "        SET is_elective = @is_elective\r\n" +
                                 "    WHERE id = @ccid;\r\n" +
                                 "\r\n" +
                                 "    IF @is_elective = 0\r\n" +
                                 "    BEGIN\r\n" +
                                 "        DELETE FROM concentration_curriculum WHERE curriculum_course_id = @ccid;\r\n" +
                                 "        DELETE FROM students_course_enrollments WHERE curriculum_course_id = @ccid;\r\n" +
                                 "    END\r\n" +
                                 "IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            var parameters = new[]
            {
                new SqlParameter("@ccid", assigned_course_index),
                new SqlParameter("@is_elective", is_elective)
            }; 
            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// Sets only is_elective and leaves concentration_curriculum and
        /// students_course_enrollments rows untouched, even when the flag is cleared.
        /// </summary>
        public static bool SetAssignedCourseIsElective2(int assigned_course_index, bool is_elective)
        {
            const string query = "BEGIN TRANSACTION\r\n" +
                                 "    UPDATE curriculum\r\n" +
                                 "        SET is_elective = @is_elective\r\n" +
                                 "    WHERE id = @ccid;  \r\n" +
                                 "IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            var parameters = new[]
            {
                new SqlParameter("@ccid", assigned_course_index),
                new SqlParameter("@is_elective", is_elective)
            }; 
            return ExecuteNonQuery(query, parameters) > 0;
        }

        public static List<Tuple<int, bool>> LoadCourseTeachers2(AssignedCourse ac)
        {
            return LoadCourseTeachers2(ac.BatchID, ac.CourseID);
        }
        /// <summary>
        /// Returns raw (teacher_id, is_external) pairs from dbo.LoadCourseTeachers without building
        /// or validating teacher objects, unlike LoadCourseTeachers. Any exception is discarded,
        /// and the pairs read before it are still returned.
        /// </summary>
        public static List<Tuple<int, bool>> LoadCourseTeachers2(int batch_id, string course_id)
        {
            var list = new List<Tuple<int, bool>>();

            const string query = "SELECT teacher_id, is_external FROM dbo.LoadCourseTeachers(@batch_id, @course_id)";
            var parameters = new[]
            {
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@course_id", course_id)
            };

            try
            {
                var reader = ExecuteReader(query, parameters);
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        var teacher_id = reader["teacher_id"].ToString().ToInt(0);
                        var is_external = reader["is_external"].GetString().ToBool(false);
                        list.Add(new Tuple<int, bool>(teacher_id, is_external));
                    }
                    reader.Close();
                }
            }
            catch
            {
            }

            return list;
        }

        public static List<Tuple<int, bool, string>> LoadCourseTeachers3(AssignedCourse ac)
        {
            return LoadCourseTeachers3(ac.BatchID, ac.CourseID);
        }
        /// <summary>
        /// Same as LoadCourseTeachers2, with the function's remarks column added as the third tuple
        /// item. Exceptions are discarded in the same way.
        /// </summary>
        public static List<Tuple<int, bool, string>> LoadCourseTeachers3(int batch_id, string course_id)
        {
            var list = new List<Tuple<int, bool, string>>();

            const string query = "SELECT teacher_id, is_external, remarks FROM dbo.LoadCourseTeachers(@batch_id, @course_id)";
            var parameters = new[]
            {
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@course_id", course_id)
            };

            try
            {
                var reader = ExecuteReader(query, parameters);
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        var teacher_id = reader["teacher_id"].ToString().ToInt(0);
                        var is_external = reader["is_external"].GetString().ToBool(false);
                        var remarks = reader["remarks"].GetString();
                        list.Add(new Tuple<int, bool, string>(teacher_id, is_external, remarks));
                    }
                    reader.Close();
                }
            }
            catch 
            {
            }

            return list;
        }

        public static bool UpdateCourseTeachers(AssignedCourse ac)
        {
            const string query = "EXEC dbo.UpdateCourseTeachers @batch_id, @course_id, @cts";
            var parameters = new[]
            {
                new SqlParameter("@batch_id", ac.BatchID),
                new SqlParameter("@course_id", ac.CourseID),
                new SqlParameter("@cts", ac.CourseTeachersToXML())
            };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        public static bool HasCourseWithSameTitleinCurriculum(Batch batch, string course_title)
        {
            return HasCourseWithSameTitleinCurriculum(batch.BatchID, course_title);
        }

        /// <summary>
        /// Compares only batch_specific_course_title within one batch. Rows whose batch-specific
        /// title is NULL never match, and catalog titles in the courses table are not checked.
        /// </summary>
        public static bool HasCourseWithSameTitleinCurriculum(int batch_id, string course_title)
        {
            const string query = "SELECT TOP 1 * FROM curriculum WHERE batch_id = @batch_id AND batch_specific_course_title = @ct";
            var parameters = new[]
            {
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@ct", course_title)
            };
            return HasRow(query, parameters);
        }

        /// <summary>
        /// Prefers the batch-specific title and falls back to the catalog title from courses. For
        /// example, a row for course X with a NULL batch_specific_course_title yields
        /// courses.course_title of X. A row with that title set yields it regardless of the
        /// catalog. Note that course_id comes before batch_id in the parameter list.
        /// </summary>
        public static string GetCourseTitle(string course_id, int batch_id)
        {
            const string query = "SELECT ISNULL(batch_specific_course_title, (SELECT course_title FROM courses WHERE course_id = @course_id)) as course_title FROM curriculum WHERE course_id = @course_id AND batch_id = @batch_id";
            var parameters = new[]
            {
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@course_id", course_id)
            };
            return GetField(query, parameters).GetString();
        }

        /// <summary>
        /// Passes the old and new course ids and the batch to dbo.RereferenceCourseID. Success is a
        /// positive ExecuteNonQuery result.
        /// </summary>
        public static bool RereferenceCourseID(string old_course_id, string new_course_id, int batch_id)
        {
            const string query = "EXEC dbo.RereferenceCourseID @old_course_id, @new_course_id, @batch_id";
            var parameters = new[]
            {
                new SqlParameter("@old_course_id", old_course_id),
                new SqlParameter("@new_course_id", new_course_id),
                new SqlParameter("@batch_id", batch_id)
            };
            return ExecuteNonQuery(query, parameters) > 0;
        }

        public static bool GetIsCourseMarksFinalized(AssignedCourse ac)
        {
            // ISNULL makes a NULL flag read as not finalized.
            const string query = "SELECT ISNULL(is_marks_finalized, 0) AS is_marks_finalized FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id";
            var parameters = new[]
            {
                new SqlParameter("@batch_id", ac.BatchID),
                new SqlParameter("@course_id", ac.CourseID)
            };
            return GetField(query, parameters).GetString().ToBool(false);
        }
        public static bool SetIsCourseMarksFinalized(AssignedCourse ac, bool is_marks_finalized)
        {
            const string query = "BEGIN TRANSACTION\r\n" +
                                 "    UPDATE curriculum\r\n"+
                                 "    SET is_marks_finalized = @is_marks_finalized\r\n" +
                                 "    WHERE batch_id = @batch_id AND course_id = @course_id\r\n" +
                                 "IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION"; 

            var parameters = new[]
            {
                new SqlParameter("@batch_id", ac.BatchID),
                new SqlParameter("@course_id", ac.CourseID),
                new SqlParameter("@is_marks_finalized", is_marks_finalized)
            };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// A null degree returns an empty list without querying.
        /// </summary>
        public static List<string> GetSessionList(Degree degree, bool current_only = false, bool exclude_sealed = false)
        {
            return degree == null ? new List<string>() : GetSessionList(degree.DegreeName, current_only, exclude_sealed);
        }
        /// <summary>
        /// Returns the distinct session labels of a degree's batches, ordered by session_start. The
        /// WHERE clause is assembled only from fixed fragments, and the degree name travels as a
        /// parameter. current_only adds is_current = 1, and exclude_sealed keeps batches whose
        /// is_sealed is NULL or 0.
        /// </summary>
        public static List<string> GetSessionList(string degree_name, bool current_only = false, bool exclude_sealed = false)
        {
            var where = "WHERE degree = @degree_name";
            if (current_only)
            {
                where += " AND is_current = 1";
            }
            if (exclude_sealed)
            {
                where += " AND (is_sealed IS NULL OR is_sealed = 0)";
            }

            // When the degree allows multiple batches per year, a batch's custom_session_name
            // replaces the dbo.ToSession label; otherwise the label always comes from
            // session_start. DISTINCT applies to the pair (session, session_start), so two batches
            // with the same start but different custom names give two entries. For an unknown
            // degree @mbpy is NULL, IF @mbpy = 1 is not true, and the ELSE branch runs.
            var query =
                "\r\n" +
                "DECLARE @mbpy BIT = (SELECT allow_multiple_batches_per_year FROM degrees WHERE degree_name = @degree_name);\r\n" +
                "IF @mbpy = 1\r\n" +
                "    BEGIN\r\n" +
                "        SELECT \r\n" +
                "            DISTINCT(ISNULL(custom_session_name, dbo.ToSession(session_start))) as session, session_start \r\n" +
                "        FROM batches \r\n" +
                "        " + where + "\r\n" +
                "        ORDER BY session_start ASC\r\n" +
                "    END\r\n" +
                "ELSE\r\n" +
                "    BEGIN\r\n" +
                "        SELECT \r\n" +
                "            DISTINCT(dbo.ToSession(session_start)) as session, session_start \r\n" +
                "        FROM batches \r\n" +
                "        " + where + "\r\n" +
                "        ORDER BY session_start ASC\r\n" +
                "    END   \r\n";
            var parameters = new[]
            {
                new SqlParameter("@degree_name", degree_name)
            };

            // Only the session column is returned. session_start is also selected because SQL
            // Server requires ORDER BY items to appear in the select list when DISTINCT is used.
            return GetColumnAsStringList(query, "session", parameters);
        }

        public static List<int> GetSessionStartList(Degree degree, bool current_only = false, bool exclude_sealed = false)
        {
            // A null degree returns an empty list without querying.
            return degree == null ? new List<int>() : GetSessionStartList(degree.DegreeName, current_only, exclude_sealed);
        }
        /// <summary>
        /// Applies the same filters as GetSessionList and returns the distinct session_start values
        /// in ascending order.
        /// </summary>
        public static List<int> GetSessionStartList(string degree_name, bool current_only = false, bool exclude_sealed = false)
        {
            var where = "WHERE degree = @degree_name";
            if (current_only)
            {
                where += " AND is_current = 1";
            }
            if (exclude_sealed)
            {
                where += " AND (is_sealed IS NULL OR is_sealed = 0)";
            }

            var query =
                "\r\n" +
                "SELECT DISTINCT(session_start)\r\n" +
                "FROM batches \r\n" +
                where + "\r\n" +
                "ORDER BY session_start ASC    \r\n";
            var parameters = new[]
            {
                new SqlParameter("@degree_name", degree_name)
            };

            return GetColumnAsIntegerList(query, "session_start", parameters);
        }

        public static bool DoesDegreeExists(string degree_name)
        {
            // TOP 1 with HasRow turns this into an existence test on the exact degree name.
            const string query = "SELECT TOP 1 * FROM degrees WHERE degree_name = @dn ORDER BY degree_name ASC";
            var parameters = new[] {
                            new SqlParameter("@dn", degree_name)
                        };

            return HasRow(query, parameters);
        }

        public static bool DoesDegreeWithThisIdentifierExists(string degree_identifier)
        {
            // Existence test on degree_identifier, used to detect an identifier already taken by
            // another degree.
            const string query = "SELECT TOP 1 * FROM degrees WHERE degree_identifier = @di ORDER BY degree_name ASC";
            var parameters = new[] {
                            new SqlParameter("@di", degree_identifier)
                        };

            return HasRow(query, parameters);
        }

        public static bool IsDegreeReferenced(Degree degree)
        {
            return IsDegreeReferenced(degree.DegreeName);
        }

        /// <summary>
        /// A degree counts as referenced when any batch row names it in its degree column.
        /// </summary>
        public static bool IsDegreeReferenced(string degree_name)
        {
            const string query = "SELECT TOP 1 * FROM batches WHERE degree = @dn";
            var parameters = new[] {new SqlParameter("@dn", degree_name)};

            return HasRow(query, parameters);
        }

        /// <summary>
        /// Copies the degrees row matching degree.DegreeName onto degree. Only the first row is
        /// read. IsValid is set true last, after every field was read, so it stays as it was when
        /// no row matches or a read throws. Any exception is discarded, which can leave earlier
        /// fields updated.
        /// </summary>
        public static void LoadDegreeInfo(Degree degree)
        {
            const string query = "SELECT * " +
                                 "From degrees " +
                                 "WHERE degree_name = @degree_name " +
                                 "ORDER BY degree_name ASC";
            try
            {
                var reader = ExecuteReader(query, new[] {
                            new SqlParameter("@degree_name", degree.DegreeName)
                        });
                if (reader != null)
                {
                    if (reader.Read())
                    {
                        degree.DegreeIdentifier = reader["degree_identifier"].GetString();
                        degree.DegreeLevel = reader["degree_level"].GetString();
                        degree.DegreeType = reader["degree_type"].GetString();

                        degree.FullDegreeTitle = reader["full_degree_title"].GetString();
                        degree.AbbreviatedDegreeTitle = reader["abbreviated_degree_title"].GetString();

                        degree.MinimumCreditsRequired = reader["minimum_credits_required"].GetString().ToInt(0);
                        degree.MediumOfInstruction = reader["medium_of_instruction"].GetString();
                        degree.MayHaveMultipleBatchesPerYear = reader["allow_multiple_batches_per_year"].GetString().ToBool(false);

                        degree.IsValid = true;
                    }
                    reader.Close();
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Sends every degree field to dbo.SaveDegreeInfo. EXEC passes the arguments by position,
        /// so their order here must match the procedure's parameter list.
        /// </summary>
        public static bool SaveDegreeInfo(Degree degree)
        {
            const string query =    "EXEC dbo.SaveDegreeInfo @dn, @di, @dl, @dt, @fdt, @adt, @mcr, @moi, @mbpy";
            var parameters = new[]
            {
                new SqlParameter("@dn", degree.DegreeName),
                new SqlParameter("@di", degree.DegreeIdentifier),
                new SqlParameter("@dl", degree.DegreeLevel),
                new SqlParameter("@dt", degree.DegreeType),

                new SqlParameter("@fdt", degree.FullDegreeTitle),
                new SqlParameter("@adt", degree.AbbreviatedDegreeTitle),

                new SqlParameter("@mcr", degree.MinimumCreditsRequired),
                new SqlParameter("@moi", degree.MediumOfInstruction),
                new SqlParameter("@mbpy", degree.MayHaveMultipleBatchesPerYear)
            };
             
            return ExecuteNonQuery(query, parameters) > 0;
        }
        
        /// <summary>
        /// Identifies the row by old_degree_name and passes the new values positionally to
        /// dbo.UpdateDegreeInfo. The new values include a name that may differ from the old one.
        /// </summary>
        public static bool UpdateDegreeInfo(string old_degree_name, string new_degree_name, string new_degree_identifier, string new_degree_level, string new_degree_type, string new_full_degree_title, string new_abbreviated_degree_title, int new_minimum_credits_required, string new_medium_of_instruction, bool new_allow_multiple_batches_per_year)
        {
            const string query = "EXEC dbo.UpdateDegreeInfo @old_dn, @dn, @di, @dl, @dt, @fdt, @adt, @mcr, @moi, @mbpy";

            var parameters = new[]
            {
                new SqlParameter("@old_dn", old_degree_name),
                new SqlParameter("@dn", new_degree_name),
                new SqlParameter("@di", new_degree_identifier),
                new SqlParameter("@dl", new_degree_level),
                new SqlParameter("@dt", new_degree_type),

                new SqlParameter("@fdt", new_full_degree_title),
                new SqlParameter("@adt", new_abbreviated_degree_title),

                new SqlParameter("@mcr", new_minimum_credits_required),
                new SqlParameter("@moi", new_medium_of_instruction),
                new SqlParameter("@mbpy", new_allow_multiple_batches_per_year)
            };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// Builds one Degree per row of degrees, each marked IsValid. No ordering is requested. On
        /// an exception, the error is logged with the query and the degrees read so far are
        /// returned.
        /// </summary>
        public static List<Degree> GetDegreeList()
        {
            var list = new List<Degree>();

            const string query = "SELECT * " +
                                 "From degrees";
            try
            {
                var reader = ExecuteReader(query, new SqlParameter[0]);
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        var degree = new Degree
                        {
                            DegreeName = reader["degree_name"].GetString(),
                            DegreeIdentifier = reader["degree_identifier"].GetString(),
                            DegreeLevel = reader["degree_level"].GetString(),
                            DegreeType = reader["degree_type"].GetString(),

                            FullDegreeTitle = reader["full_degree_title"].GetString(),
                            AbbreviatedDegreeTitle = reader["abbreviated_degree_title"].GetString(),

                            MinimumCreditsRequired = reader["minimum_credits_required"].GetString().ToInt(0),
                            MediumOfInstruction = reader["medium_of_instruction"].GetString(),
                            MayHaveMultipleBatchesPerYear = reader["allow_multiple_batches_per_year"].GetString().ToBool(false),
                            IsValid = true
                        };

                        list.Add(degree);
                    }
                    reader.Close();
                }
            }
            catch (Exception exc)
            {
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + query, exc);
            }

            return list;
        }

        public static List<string> GetDegreeNameList()
        {
            const string query = "SELECT degree_name " +
                                 "From degrees";
            // Returns degree names in whatever order the server yields, since the query has no
            // ORDER BY.
            return GetColumnAsStringList(query, "degree_name", new SqlParameter[0]);
        }

        /// <summary>
        /// Maps degree_name to degree_identifier. Assigning through the indexer means a repeated
        /// name keeps the last identifier instead of throwing. A NULL name becomes the empty-string
        /// key through ToString. Any exception is discarded, and the entries read so far are
        /// returned.
        /// </summary>
        public static Dictionary<string,string> GetDegreeIDList()
        {
            var dictionary = new Dictionary<string, string>();
            const string query = "SELECT degree_name, degree_identifier " +
                                 "From degrees";
            try
            {
                var reader = ExecuteReader(query, new SqlParameter[0]);
                if (reader != null)
                {
                    while (reader.Read())
                    { 
                        var degree_name = reader["degree_name"].ToString();
                        var degree_id = reader["degree_identifier"].GetString();

                        dictionary[degree_name] = degree_id;
                    }
                    reader.Close();
                }
            }
            catch  
            {
            }
            return dictionary;
        }

        public static bool DeleteDegreeInfo(Degree degree)
        {
            return DeleteDegreeInfo(degree.DegreeName);
        }
        /// <summary>
        /// Delegates the delete to dbo.DeleteDegreeInfo. Success is a positive ExecuteNonQuery
        /// result.
        /// </summary>
        public static bool DeleteDegreeInfo(string degree_name)
        {
            const string query = "EXEC dbo.DeleteDegreeInfo @dn";
            var parameters = new[]
            {
                new SqlParameter("@dn", degree_name) 
            };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// Existence test by batch id.
        /// </summary>
        public static bool DoesBatchExists(int batch_id)
        {
            const string query = "SELECT TOP 1 * FROM batches WHERE batch_id = @batch_id";
            var parameters = new[] {
                            new SqlParameter("@batch_id", batch_id)
                        };
            return HasRow(query, parameters);
        }
        /// <summary>
        /// Matches degree and session_start only, so a batch with any custom session name in that
        /// year counts.
        /// </summary>
        public static bool DoesBatchExists(string degree, int session_start)
        {
            const string query = "SELECT TOP 1 * FROM batches WHERE degree = @degree AND session_start = @session_start";
            var parameters = new[] {
                            new SqlParameter("@degree", degree),
                            new SqlParameter("@session_start", session_start)
                        };

            return HasRow(query, parameters);
        }

        /// <summary>
        /// All three columns must match. A batch whose custom_session_name is NULL never satisfies
        /// the equality test.
        /// </summary>
        public static bool DoesBatchExists(string degree, int session_start, string custom_session_name)
        {
            const string query = "SELECT TOP 1 * FROM batches WHERE degree = @degree AND session_start = @session_start AND custom_session_name = @csn";
            var parameters = new[] {
                            new SqlParameter("@degree", degree),
                            new SqlParameter("@session_start", session_start),
                            new SqlParameter("@csn", custom_session_name)
                        };

            return HasRow(query, parameters);
        }
        /// <summary>
        /// Matches degree and custom session name regardless of session_start.
        /// </summary>
        public static bool DoesBatchExists(string degree, string custom_session_name)
        {
            const string query = "SELECT TOP 1 * FROM batches WHERE degree = @degree AND custom_session_name = @csn";
            var parameters = new[] {
                            new SqlParameter("@degree", degree),
                            new SqlParameter("@csn", custom_session_name)
                        };

            return HasRow(query, parameters);
        }

        /// <summary>
        /// Existence test on the exact batch_name across all degrees.
        /// </summary>
        public static bool DoesBatchExistsWithThisName(string batch_name)
        {
            const string query = "SELECT TOP 1 * FROM batches WHERE batch_name = @batch_name";
            var parameters = new[] {
                            new SqlParameter("@batch_name", batch_name)
                        };

            return HasRow(query, parameters);
        } 
    }
}
