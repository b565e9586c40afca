/*
 * Static database helpers for batches, students, halls and courses. Each builds a T-SQL text or
 * stored-procedure call with SqlParameter values and passes it to the shared DBClient helpers
 * GetField, HasRow, ExecuteNonQuery, ExecuteReader and GetColumnAsIntegerList. Most operations
 * come in pairs: an overload taking a Batch or Hall reads its id and forwards to the id-based
 * overload, which does the work. Write methods report success as an affected-row count above zero,
 * and most optional text arguments that are null or empty are sent as SQL NULL. The reader-based
 * loaders turn rows into Student, Hall and Course objects, and within one call they share Batch
 * and Hall instances through local dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using LORVOTIA;
using LORVOTIA.Notification;
using MIBENIX.Data_Structures;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Drawing;
using System.Management;
using LORVOTIA.WPF.Extensions;
using LORVOTIA.Extensions;
using System.Drawing.Imaging;


namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        #region @#: BATCH Methods
        #region BATCH.COURSE_VERSION
        /// <summary>
        /// Reads the batch's course version from the database scalar function
        /// dbo.GetCourseVersionOfBatch rather than from a table column.
        /// </summary>
        public static int GetCourseVersionOfBatch(int batch_id)
        {
            string Qr = @"SELECT dbo.GetCourseVersionOfBatch(@batch_id)";
            // The scalar result is read back as text and converted to an integer. The 1 handed to
            // ToInt is the same value LoadCourseInfo uses when it reads a course's version.
            return (GetField(Qr, new SqlParameter("@batch_id", batch_id)).GetString()).ToInt(1);
        }

        /// <summary>
        /// Like every Batch overload in this class, it reads BatchID and forwards the call. A null
        /// batch therefore throws NullReferenceException before any query runs.
        /// </summary>
        public static bool SetCourseVersionOfBatch(MIBENIX.Data_Structures.Batch batch, int course_version)
        {
            return SetCourseVersionOfBatch(batch.BatchID, course_version);
        }

        public static bool SetCourseVersionOfBatch(int batch_id, int course_version)
        {
            string Qr = @"EXEC dbo.SetBatchCourseVersion @bid, @course_version";
            // A course_version of zero or less is sent as SqlInt32.Null. For example,
            // SetCourseVersionOfBatch(7, 0) passes NULL to the procedure rather than storing 0,
            // and so does -1.
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@bid", batch_id),
                new SqlParameter("@course_version", course_version > 0 ? (SqlInt32)course_version : SqlInt32.Null)
            };

            // Returns true only when the call reports at least one affected row. A reported count
            // of zero or less returns false.
            return (ExecuteNonQuery(Qr, Params) > 0);
        }
        #endregion

        #region BATCH.GRADING_SCHEME
        public static bool SetBatchGradingScheme(MIBENIX.Data_Structures.Batch batch, string schema_name)
        {
            return SetBatchGradingScheme(batch.BatchID, schema_name);
        }

        public static bool SetBatchGradingScheme(int batch_id, string schema_name)
        {
            string Qr = "EXEC dbo.SetBatchGradingScheme @bid, @gss";
            // A null or empty schema_name is sent as SqlString.Null, so passing "" asks the
            // procedure to unset the scheme rather than store an empty name.
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@bid", batch_id),
                new SqlParameter("@gss", string.IsNullOrEmpty(schema_name) ? SqlString.Null : (SqlString)schema_name)
            };

            return (ExecuteNonQuery(Qr, Params) > 0);
        }
        #endregion

        #region BATCH.REPEAT_POLICY
        public static bool SetBatchRepeatPolicy(MIBENIX.Data_Structures.Batch batch, string policy_name)
        {
            return SetBatchRepeatPolicy(batch.BatchID, policy_name);
        }

        public static bool SetBatchRepeatPolicy(int batch_id, string policy_name)
        {
            string Qr = @"EXEC dbo.SetBatchRepeatPolicy @bid, @rp;";
            // Same null mapping as the grading scheme: a null or empty policy_name reaches
            // dbo.SetBatchRepeatPolicy as SQL NULL.
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@bid", batch_id),
                new SqlParameter("@rp", string.IsNullOrEmpty(policy_name) ? SqlString.Null : (SqlString)policy_name)
            };

            return (ExecuteNonQuery(Qr, Params) > 0);
        }
        #endregion

        #region BATCH.IMPROVEMENT_OPTION
        public static bool SetBatchImprovementOption(MIBENIX.Data_Structures.Batch batch, bool is_enabled)
        {
            return SetBatchImprovementOption(batch.BatchID, is_enabled);
        }

        public static bool SetBatchImprovementOption(int batch_id, bool is_enabled)
        {
            string Qr = @"EXEC dbo.[SetBatchImprovementOption] @bid, @is_enabled;";
            // The bool is passed directly, and ADO.NET infers a bit parameter from it. Unlike the
            // policy setters, there is no NULL case here.
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@bid", batch_id),
                new SqlParameter("@is_enabled", is_enabled)
            };

            return (ExecuteNonQuery(Qr, Params) > 0);
        }
        #endregion

        #region BATCH.IMPROVEMENT_POLICY
        public static bool SetBatchImprovementPolicy(MIBENIX.Data_Structures.Batch batch, string policy_name)
        {
            return SetBatchImprovementPolicy(batch.BatchID, policy_name);
        }

        public static bool SetBatchImprovementPolicy(int batch_id, string policy_name)
        {
            string Qr = @"EXEC dbo.SetBatchImprovementPolicy @bid, @ip;";
            // A null or empty policy_name is sent as SQL NULL, matching the repeat-policy setter.
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@bid", batch_id),
                new SqlParameter("@ip", string.IsNullOrEmpty(policy_name) ? SqlString.Null : (SqlString)policy_name)
            };

            return (ExecuteNonQuery(Qr, Params) > 0);
        }
        #endregion

        #region BATCH.STUDENT_ID_FORMAT
        public static bool UpdateBatchStudentIDFormat(MIBENIX.Data_Structures.Batch batch, string id_format, string extra_identifier, string session_identifier)
        {
            return UpdateBatchStudentIDFormat(batch.BatchID, id_format, extra_identifier, session_identifier);
        }

        public static bool UpdateBatchStudentIDFormat(int batch_id, string id_format, string extra_identifier, string session_identifier)
        {
            string Qr = @"EXEC dbo.UpdateBatchStudentIDFormat @bid, @if, @eid, @sid;";
            // id_format is passed exactly as given, with no NULL mapping. extra_identifier and
            // session_identifier become SQL NULL when null or empty.
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@bid", batch_id),
                new SqlParameter("@if", id_format),
                new SqlParameter("@eid", string.IsNullOrEmpty(extra_identifier) ? SqlString.Null : (SqlString)extra_identifier),
                new SqlParameter("@sid", string.IsNullOrEmpty(session_identifier) ? SqlString.Null : (SqlString)session_identifier),
            };

            return (ExecuteNonQuery(Qr, Params) > 0);
        }
        #endregion

        #region BATCH.IS_REFERENCED
        public static bool IsBatchReferencedByStudents(MIBENIX.Data_Structures.Batch batch)
        {
            return IsBatchReferencedByStudents(batch.BatchID);
        }

        public static bool IsBatchReferencedByStudents(int batch_id)
        {
            // TOP 1 lets the server stop at the first student row that uses the batch. Only the
            // existence of a row matters, not its content.
            string Qr = "SELECT TOP 1 * FROM students WHERE batch_id = @bid";
            return HasRow(Qr, new SqlParameter("@bid", batch_id));
        }
        #endregion

        #region BATCH.SEALED
        public static bool SealBatch(MIBENIX.Data_Structures.Batch batch)
        {
            return SealBatch(batch.BatchID);
        }

        public static bool SealBatch(int batch_id)
        {
            // Success depends only on the affected-row count reported for the dbo.SealBatch call.
            string Qr = "EXEC dbo.SealBatch @bid";
            return (ExecuteNonQuery(Qr, new SqlParameter("@bid", batch_id)) > 0);
        }

        public static bool UnsealBatch(MIBENIX.Data_Structures.Batch batch)
        {
            return UnsealBatch(batch.BatchID);
        }

        public static bool UnsealBatch(int batch_id)
        {
            // Mirror of SealBatch. It returns false when the procedure reports no affected rows.
            string Qr = "EXEC dbo.UnsealBatch @bid";
            return (ExecuteNonQuery(Qr, new SqlParameter("@bid", batch_id)) > 0);
        }

        public static bool IsBatchSealed(MIBENIX.Data_Structures.Batch batch)
        {
            return IsBatchSealed(batch.BatchID);
        }

        public static bool IsBatchSealed(int batch_id)
        {
            // ISNULL turns an unset is_sealed column into 0, so a batch whose flag was never
            // written reads as not sealed.
            string Qr = "SELECT ISNULL(is_sealed, 0) as is_sealed FROM batches WHERE batch_id = @bid";
            // false is the value given to ToBool for this conversion, and it matches the ISNULL
            // default in the query.
            return (GetField(Qr, new SqlParameter("@bid", batch_id)).GetString()).ToBool(false);
        }
        #endregion
        #endregion

        #region @#: STUDENT Methods
        #region STUDENT.ROLL
        public static List<int> GetStudentRollList(MIBENIX.Data_Structures.Batch batch)
        {
            return GetStudentRollList(batch.BatchID);
        }
        public static List<int> GetStudentRollList(int batch_id)
        {
            // Returns only the roll numbers of rows whose batch_id matches. Readmitters and year
            // droppers stored under another batch id are not included, unlike
            // GetStudentListOfBatch.
            string Qr = @"SELECT roll FROM students WHERE batch_id = @batch_id";
            SqlParameter[] Params = new SqlParameter[] { new SqlParameter("@batch_id", batch_id) };
            return GetColumnAsIntegerList(Qr, "roll", Params);
        }

        public static List<int> GetStudentRollList(string degree_name, int session)
        {
            // The batch is resolved inside the batch text from the degree and session_start pair.
            // If no batch matches, @batch_id stays NULL, and the comparison batch_id = NULL
            // selects no students. If more than one batch matches, SQL Server raises an error
            // because the subquery returns more than one value.
            string Qr = @"DECLARE @batch_id INT; 
                             SET @batch_id = (SELECT batch_id FROM batches WHERE degree = @degree_name AND session_start = @session_start);
                             SELECT roll FROM students WHERE batch_id = @batch_id";
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@degree_name", degree_name),
                new SqlParameter("@session_start", session)
            };

            return GetColumnAsIntegerList(Qr, "roll", Params);
        }
        #endregion

        #region STUDENT.LOAD_ALL
        /// <summary>
        /// Loads all the students of a specific batch from database
        /// and returns them sorted by session and roll.
        /// </summary>
        /// <param name="batch"></param>
        public static List<Student> GetStudentListOfBatch(MIBENIX.Data_Structures.Batch batch,
            bool include_incoming_readmitters = true, bool exclude_outgoing_readmitters = true,
            bool include_incoming_year_droppers = true, bool exclude_outgoing_year_droppers = true,
            bool exclude_inactive_students = true, int term = -1, bool load_photo = true)
        {
            // Caches every foreign batch met while reading, keyed by id. Students of the same
            // other batch then share one Batch object, and each such batch is constructed once per
            // call.
            Dictionary<int, Batch> Batches = new Dictionary<int, Batch>();
            // Caches Hall objects by id for the same reason, so students in one hall share a
            // single instance.
            Dictionary<string, Hall> Halls = new Dictionary<string, Hall>();
            List<Student> StudentList = new List<Student>();

            // The two scalar functions add per-student columns naming the batch a student was
            // readmitted into and the batch they were dropped to. The loop reads these columns
            // below.
            string Qr = "SELECT students.*, " +
                "dbo.GetReAdmittedBatch(students.id) AS readmitted_batch_id, " +
                "dbo.GetDroppedBatch(students.id) AS dropped_batch_id " +
                "FROM students WHERE";

            // The opening parenthesis groups every OR branch added below. Without it, AND would
            // bind tighter than OR, and inactive incoming readmitters or year droppers would pass
            // the is_active filter.
            if (exclude_inactive_students)
                Qr += " is_active = 1 AND (";
            else
                Qr += " (";

            // Base set: students stored under this batch. Optionally, the base set excludes
            // students who are recorded as readmitted elsewhere (a readmitters row with another
            // batch_id) or dropped to another batch (a year_droppers row with another
            // current_batch_id). The four branches cover each combination of the two exclude
            // flags.
            if (exclude_outgoing_readmitters && exclude_outgoing_year_droppers)
                Qr += "(batch_id = @batch_id AND " +
                    "id NOT IN (SELECT student_id FROM readmitters WHERE batch_id != @batch_id) AND " +
                    "id NOT IN (SELECT student_id FROM year_droppers WHERE current_batch_id != @batch_id))";
            else if (exclude_outgoing_readmitters && !exclude_outgoing_year_droppers)
                Qr += "(batch_id = @batch_id AND " +
                  "id NOT IN (SELECT student_id FROM readmitters WHERE batch_id != @batch_id))";
            else if (!exclude_outgoing_readmitters && exclude_outgoing_year_droppers)
                Qr += "(batch_id = @batch_id AND " +
                    "id NOT IN (SELECT student_id FROM year_droppers WHERE current_batch_id != @batch_id))";
            else
                Qr += "batch_id = @batch_id";

            // Adds students readmitted into this batch, except those who have since been dropped
            // to a different batch.
            if (include_incoming_readmitters)
                Qr += " OR (id IN (SELECT student_id FROM readmitters WHERE batch_id = @batch_id) AND " +
                    "id NOT IN (SELECT student_id FROM year_droppers WHERE current_batch_id != @batch_id))";

            // Adds students whose current batch after dropping is this one, whatever batch_id
            // their student row holds.
            if (include_incoming_year_droppers)
            {
                // With a term, an incoming year dropper is kept only for terms after the last
                // term_to in their drop records. For example, with MAX(term_to) = 4, term 3 gives
                // 3 > 4, which is false, so the student is excluded; term 5 includes them.
                if (term > 0)
                    Qr += " OR (id IN (SELECT student_id FROM year_droppers WHERE current_batch_id = @batch_id) AND " +
                        "@term > (SELECT ISNULL(MAX(term_to), 0) FROM year_droppers_records WHERE student_id = students.id))";
                else
                    Qr += " OR id IN (SELECT student_id FROM year_droppers WHERE current_batch_id = @batch_id)";
            }

            // With a term, this also adds students whose drop record for this batch spans that
            // term. For example, a record with term_from 2 and term_to 4 matches term 2, 3 or 4.
            if (term > 0)
                Qr += " OR id IN (SELECT student_id FROM year_droppers_records WHERE batch_id = @batch_id AND " +
                    "term_from <= @term AND term_to >= @term)";

            // Closes the group opened after WHERE (or after is_active = 1 AND).
            Qr += ")";

            // @term is always supplied, even when it is -1 and the query text never refers to it.
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@batch_id", batch.BatchID),
                new SqlParameter("@term", term)
            };
            try
            {
                // Rows are read one at a time. If ExecuteReader returns null, nothing is read and
                // an empty list is returned.
                DBDataReader Reader = ExecuteReader(Qr, Params);
                if (Reader != null)
                {
                    while (Reader.Read())
                    {
                        // Any failure while building one student, such as an unparsable id or
                        // roll, skips that row only, and the loop moves to the next row.
                        try
                        {
                            Student std = new Student(int.Parse(Reader["id"].ToString()), false);
                            // true is the value given to ToBool here, so an is_active value that
                            // cannot be read does not mark the student inactive.
                            std.IsActive = Reader["is_active"].ToString().ToBool(true);
                            std.FirstName = Reader["first_name"].ToString();
                            std.LastName = Reader["last_name"].ToString();
                            std.Roll = int.Parse(Reader["roll"].ToString());
                            std.ActualStudentID = Reader["actual_student_id"].GetString(string.Empty);
                            // Enum.Parse ignores case but throws on a name the enum lacks. That
                            // throw ends this row inside the per-row try, and the student is not
                            // added.
                            std.StudentType = (StudentType)Enum.Parse(typeof(StudentType),
                                Reader["student_type"].ToString(), true);
                            std.Sex = (Sex)Enum.Parse(typeof(Sex), Reader["sex"].ToString(), true);
                            // The photo column is decoded only when load_photo is set. Otherwise
                            // the Student's Silhouette image stands in and no image work is done.
                            if (load_photo)
                            {
                                try
                                {
                                    // A DBNull photo fails the byte[] cast, and bad image bytes
                                    // make Image.FromStream throw. Both cases fall to the catch
                                    // below. The conversion runs inside the using block, while the
                                    // stream is still open, as System.Drawing requires for images
                                    // read from a stream.
                                    using (MemoryStream memoryStream = new MemoryStream((byte[])Reader["photo"]))
                                    {
                                        std.Photo = System.Drawing.Image.FromStream(memoryStream).ToImageSource();
                                    }
                                }
                                catch
                                {
                                    std.Photo = std.Silhouette;
                                }
                            }
                            else
                                std.Photo = std.Silhouette;

                            DateTime deg;
                            // An unparsable or empty degree_completed_on leaves DegreeCompletedOn
                            // at whatever the Student constructor set.
                            if (DateTime.TryParse((Reader["degree_completed_on"]).GetString(), out deg))
                                std.DegreeCompletedOn = deg;

                            int ReadmittedBatch = -1;
                            int DroppedToBatch = -1;
                            int ID = -1;

                            // When parsing fails, int.TryParse writes 0 into ID and overwrites the
                            // -1 above. A NULL batch_id therefore leads to a Batch built for id 0.
                            int.TryParse(Reader["batch_id"].ToString(), out ID);
                            // The readmitted and dropped ids are reset to -1 explicitly on
                            // failure, so a NULL function result, read as an empty string, fails
                            // the > 0 checks below and leaves those properties unset.
                            if (!int.TryParse(Reader["readmitted_batch_id"].ToString(), out ReadmittedBatch))
                                ReadmittedBatch = -1;
                            if (!int.TryParse(Reader["dropped_batch_id"].ToString(), out DroppedToBatch))
                                DroppedToBatch = -1;

                            // The caller's own Batch object is reused for its own id, so students
                            // of this batch refer to the same instance the caller passed in.
                            if (ID == batch.BatchID)
                                std.Batch = batch;
                            else if (Batches.ContainsKey(ID))
                                std.Batch = Batches[ID];
                            else
                            {
                                // First sighting of this foreign batch id: build the Batch once
                                // and cache it for later rows.
                                Batch bth = new Batch(ID, true);

                                Batches.Add(bth.BatchID, bth);
                                std.Batch = bth;
                            }

                            // The else branches belong to the inner if. When ReadmittedBatch is -1
                            // or 0, nothing is assigned. Otherwise the batch comes from the
                            // caller's batch, the cache, or a new cached Batch, in that order.
                            if (ReadmittedBatch > 0)
                                if (ReadmittedBatch == batch.BatchID)
                                    std.ReadmittedBatch = batch;
                                else if (Batches.ContainsKey(ReadmittedBatch))
                                    std.ReadmittedBatch = Batches[ReadmittedBatch];
                                else
                                {
                                    Batch readmitted = new Batch(ReadmittedBatch, true);

                                    Batches.Add(readmitted.BatchID, readmitted);
                                    std.ReadmittedBatch = readmitted;
                                }

                            // Same three-way lookup for the batch the student was dropped to. It
                            // shares the Batches cache with the batch and readmitted lookups, so a
                            // batch id seen in any of the three roles is built only once.
                            if (DroppedToBatch > 0)
                                if (DroppedToBatch == batch.BatchID)
                                    std.DroppedToBatch = batch;
                                else if (Batches.ContainsKey(DroppedToBatch))
                                    std.DroppedToBatch = Batches[DroppedToBatch];
                                else
                                {
                                    Batch dropped = new Batch(DroppedToBatch, true);

                                    Batches.Add(dropped.BatchID, dropped);
                                    std.DroppedToBatch = dropped;
                                }

                            //setting hall
                            try
                            {
                                // A failure while reading or constructing the hall leaves std.Hall
                                // unset without dropping the student, because this inner try
                                // swallows the exception.
                                string h_id = Reader["hall"].ToString();
                                if (Halls.ContainsKey(h_id))
                                    std.Hall = Halls[h_id];
                                else
                                {
                                    Hall h = new Hall(h_id);
                                    Halls.Add(h.HallID, h);
                                    std.Hall = h;
                                }
                            }
                            catch
                            {
                            }

                            // IsValid is set only after every earlier step succeeded, just before
                            // the student is added.
                            std.IsValid = true;
                            StudentList.Add(std);
                        }
                        catch
                        {
                        }
                    }
                    Reader.Close();
                }
            }
            catch (Exception exc)
            {
                // A failure outside the per-row handling, such as query execution, is posted as a
                // LogException state that carries the query text and parameter list. The students
                // read so far are kept and returned.
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + Qr + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + Params.List(), exc);
            }

            // Orders by the student's own Batch, later SessionStart first, then by ascending roll
            // within the same session start. For example, roll 3 comes before roll 12. An empty
            // list is returned unsorted.
            if (StudentList.Count > 0)
                StudentList = StudentList.OrderByDescending(b => b.Batch.SessionStart).ThenBy(a => a.Roll).ToList();
            return StudentList;
        }
        #endregion

        #region STUDENT.TOTAL_COUNT
        public static int GetTotalStudentCount(MIBENIX.Data_Structures.Batch batch)
        {
            return GetTotalStudentCount(batch.BatchID);
        }

        public static int GetTotalStudentCount(int batch_id)
        {
            string Qr = @"SELECT dbo.GetTotalStudentsOfBatch(@batch_id) AS total";
            // Each count comes from a database scalar function, read as text and converted with
            // ToInt. The male and female variants below follow the same pattern.
            return (GetField(Qr, new SqlParameter("@batch_id", batch_id)).GetString()).ToInt();
        }

        public static int GetTotalMaleStudentCount(MIBENIX.Data_Structures.Batch batch)
        {
            return GetTotalMaleStudentCount(batch.BatchID);
        }

        public static int GetTotalMaleStudentCount(int batch_id)
        {
            string Qr = @"SELECT dbo.GetTotalMaleStudentsOfBatch(@batch_id) AS total";
            return (GetField(Qr, new SqlParameter("@batch_id", batch_id)).GetString()).ToInt();
        }

        public static int GetTotalFemaleStudentCount(MIBENIX.Data_Structures.Batch batch)
        {
            return GetTotalFemaleStudentCount(batch.BatchID);
        }

        public static int GetTotalFemaleStudentCount(int batch_id)
        {
            string Qr = @"SELECT dbo.GetTotalFemaleStudentsOfBatch(@batch_id) AS total";
            return (GetField(Qr, new SqlParameter("@batch_id", batch_id)).GetString()).ToInt();
        }
        #endregion

        #region STUDENT.DELETE
        public static bool DeleteAllStudents(MIBENIX.Data_Structures.Batch batch)
        {
            return DeleteAllStudents(batch.BatchID);
        }

        /// <summary>
        /// A call with only a batch id, such as DeleteAllStudents(5), binds to this overload. C#
        /// prefers the candidate that needs no omitted optional arguments, so the filtering
        /// overload below runs only when at least one flag is passed.
        /// </summary>
        public static bool DeleteAllStudents(int batch_id)
        {
            string Qr = @"EXEC dbo.DeleteAllStudents @batch_id";
            return ExecuteNonQuery(Qr, new SqlParameter("@batch_id", batch_id)) > 0;
        }

        public static bool DeleteAllStudents(int batch_id,
            bool include_incoming_readmitters = true, bool exclude_outgoing_readmitters = true,
            bool include_incoming_year_droppers = true, bool exclude_outgoing_year_droppers = true)
        {
            // Uses the same base-set branches as GetStudentListOfBatch, but applies no is_active
            // filter and no term, so inactive students matching the filter are deleted too.
            string Qr = @"DELETE FROM students WHERE (";

            if (exclude_outgoing_readmitters && exclude_outgoing_year_droppers)
                Qr += "(batch_id = @batch_id AND " +
                    "id NOT IN (SELECT student_id FROM readmitters WHERE batch_id != @batch_id) AND " +
                    "id NOT IN (SELECT student_id FROM year_droppers WHERE current_batch_id != @batch_id))";
            else if (exclude_outgoing_readmitters && !exclude_outgoing_year_droppers)
                Qr += "(batch_id = @batch_id AND " +
                  "id NOT IN (SELECT student_id FROM readmitters WHERE batch_id != @batch_id))";
            else if (!exclude_outgoing_readmitters && exclude_outgoing_year_droppers)
                Qr += "(batch_id = @batch_id AND " +
                    "id NOT IN (SELECT student_id FROM year_droppers WHERE current_batch_id != @batch_id))";
            else
                Qr += "batch_id = @batch_id";

            // Unlike the loader, the incoming-readmitter branch here does not exclude students who
            // were later dropped to another batch.
            if (include_incoming_readmitters)
                Qr += " OR id IN (SELECT student_id FROM readmitters WHERE batch_id = @batch_id)";

            if (include_incoming_year_droppers)
                Qr += " OR id IN (SELECT student_id FROM year_droppers WHERE current_batch_id = @batch_id)";

            Qr += ")";

            // Returns false when no rows matched, for example a batch with no students.
            return ExecuteNonQuery(Qr, new SqlParameter("@batch_id", batch_id)) > 0;
        }
        #endregion
        #endregion

        #region @#: BATCH RELATED Methods
        public static bool ClearCurriculum(MIBENIX.Data_Structures.Batch batch)
        {
            return ClearCurriculum(batch.BatchID);
        }

        public static bool ClearCurriculum(int batch_id)
        {
            // The curriculum is cleared by dbo.ClearCurriculum. The result is true only when at
            // least one affected row is reported.
            string Qr = @"EXEC dbo.ClearCurriculum @batch_id";
            return (ExecuteNonQuery(Qr, new SqlParameter("@batch_id", batch_id)) > 0);
        }

        public static bool DeleteAllBatchMarkEntries(MIBENIX.Data_Structures.Batch batch)
        {
            return DeleteAllBatchMarkEntries(batch.BatchID);
        }

        public static bool DeleteAllBatchMarkEntries(int batch_id)
        {
            // Mark entries are removed by the stored procedure. As with the other writers, zero
            // reported rows gives false.
            string Qr = @"EXEC dbo.DeleteAllBatchMarkEntries @batch_id";
            return (ExecuteNonQuery(Qr, new SqlParameter("@batch_id", batch_id)) > 0);
        }
        #endregion

        #region @#: HALL Methods
        #region HALL.EXISTS
        /// <summary>
        /// Determines whether a hall with specific hall_identifier already in { Halls } Current-Database Table
        /// </summary>
        /// <param name="hall_identifier"></param>
        /// <returns></returns>
        public static bool DoesHallWithThisIdentifierExists(string hall_identifier)
        {
            // Compares hall_id against the given identifier and stops at the first match.
            string Qr = "SELECT TOP 1 * FROM halls WHERE hall_id = @hid";
            return HasRow(Qr, new SqlParameter("@hid", hall_identifier));
        }
        #endregion

        #region HALL.LOAD_INFO
        /// <summary>
        /// Fills the passed Hall in place from the row matching its HallID. When no row exists, the
        /// object is left unchanged. Any exception during the query is swallowed without logging.
        /// </summary>
        public static void LoadHallInfo(Hall hall)
        {
            string Qr = "SELECT * FROM halls WHERE hall_id = @hall_id";

            try
            {
                DBDataReader Reader = ExecuteReader(Qr, new SqlParameter("@hall_id", hall.HallID));
                if (Reader != null)
                {
                    if (Reader.Read())
                    {
                        hall.HallName = Reader["hall_name"].ToString();
                        hall.HallShortName = Reader["hall_shortname"].ToString();
                        try
                        {
                            // A NULL hall_for reads as an empty string, which Enum.Parse rejects.
                            // HallFor is then cleared to null instead of keeping its earlier
                            // value.
                            hall.HallFor = (Sex)Enum.Parse(typeof(Sex), Reader["hall_for"].ToString(), true);
                        }
                        catch { hall.HallFor = null; }
                    }
                    Reader.Close();
                }
            }
            catch
            {
            }
        }
        #endregion

        #region HALL.SAVE_INFO
        /// <summary>
        /// Saves a hall object to database.
        /// </summary>
        /// <param name="hall"></param>
        /// <returns></returns>
        public static bool SaveHallInfo(Hall hall)
        {
            // HallFor is stored through its enum name from ToString(). LoadHallInfo and
            // GetHallList parse that name back, so a saved value round-trips. A hall with no
            // HallFor is stored as NULL.
            string Qr = @"EXEC dbo.SaveHallInfo @h_id, @h_name, @h_sname, @h_for;";
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@h_id", hall.HallID),
                new SqlParameter("@h_name", hall.HallName),
                new SqlParameter("@h_sname", string.IsNullOrEmpty(hall.HallShortName) ? SqlString.Null : (SqlString)hall.HallShortName),
                new SqlParameter("@h_for", hall.HallFor.HasValue ? (SqlString)hall.HallFor.ToString() : SqlString.Null)
            };

            return (ExecuteNonQuery(Qr, Params) > 0);
        }
        #endregion

        #region HALL.UPDATE_INFO
        /// <summary>
        /// Updates an existing hall object in the database.
        /// </summary>
        /// <param name="old_hall_id"></param>
        /// <param name="new_hall_id"></param>
        /// <param name="new_hall_name"></param>
        /// <param name="new_hall_shortname"></param>
        /// <param name="new_hall_for"></param>
        /// <returns></returns>
        public static bool UpdateHallInfo(string old_hall_id, string new_hall_id, string new_hall_name, string new_hall_shortname, string new_hall_for)
        {
            // old_hall_id locates the existing row, and the other arguments hold its new values,
            // including a possibly changed id. new_hall_for is a plain string, and the loaders
            // read back into HallFor only a value that matches a Sex name.
            string Qr = "EXEC dbo.UpdateHallInfo @old_h_id, @h_id, @h_name, @h_sname, @h_for";
            SqlParameter[] Params = new SqlParameter[]
            {
                new SqlParameter("@old_h_id", old_hall_id),
                new SqlParameter("@h_id", new_hall_id),
                new SqlParameter("@h_name", new_hall_name),
                new SqlParameter("@h_sname", string.IsNullOrEmpty(new_hall_shortname) ? SqlString.Null : (SqlString)new_hall_shortname),
                new SqlParameter("@h_for", string.IsNullOrEmpty(new_hall_for) ? SqlString.Null : (SqlString)new_hall_for)
            };

            return (ExecuteNonQuery(Qr, Params) > 0);
        }
        #endregion

        #region HALL.DELETE
        /// <summary>
        /// Deletes a hall info from database
        /// </summary>
        /// <param name="hall"></param>
        /// <returns></returns>
        public static bool DeleteHallInfo(Hall hall)
        {
            return DeleteHallInfo(hall.HallID);
        }

        public static bool DeleteHallInfo(string hall_id)
        {
            string Qr = @"EXEC dbo.DeleteHallInfo @h_id";
            return (ExecuteNonQuery(Qr, new SqlParameter("@h_id", hall_id)) > 0);
        }
        #endregion

        #region HALL.IS_REFERENCED
        /// <summary>
        /// Determines if the hall_id is referenced by students of any batch.
        /// </summary>
        /// <param name="hall"></param>
        /// <returns></returns>
        public static bool IsHallReferenced(Hall hall)
        {
            return IsHallReferenced(hall.HallID);
        }

        public static bool IsHallReferenced(string hall_id)
        {
            // A hall counts as referenced when any student row holds its id, whatever the
            // student's batch. Only the first match is needed.
            string Qr = "SELECT TOP 1 * FROM students WHERE hall = @h_id";
            return HasRow(Qr, new SqlParameter("@h_id", hall_id));
        }
        #endregion

        #region HALL.LIST
        /// <summary>
        /// Gets a list of all the halls as Hall object.
        /// </summary>
        /// <returns></returns>
        public static List<Hall> GetHallList()
        {
            List<Hall> Halls = new List<Hall>();
            string Qr = "SELECT * From halls";
            try
            {
                DBDataReader Reader = ExecuteReader(Qr);
                if (Reader != null)
                {
                    while (Reader.Read())
                    {
                        // Each row becomes a new Hall, so halls are not shared with those cached
                        // by GetStudentListOfBatch.
                        Hall hall = new Hall();
                        hall.HallID = Reader["hall_id"].ToString();
                        hall.HallName = Reader["hall_name"].ToString();
                        hall.HallShortName = Reader["hall_shortname"].ToString();
                        try
                        {
                            // If hall_for is NULL or not a Sex name, the parse throws. The empty
                            // catch then leaves HallFor as the parameterless constructor set it,
                            // unlike LoadHallInfo, which sets null.
                            hall.HallFor = (Sex)Enum.Parse(typeof(Sex), Reader["hall_for"].ToString(), true);
                        }
                        catch { }
                        Halls.Add(hall);
                    }
                    Reader.Close();
                }
            }
            catch
            {
            }

            return Halls;
        }

        /// <summary>
        /// Returns a dictionary of all hall-ids, with their hall-names as key.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetHallNameList()
        {
            Dictionary<string, string> Halls = new Dictionary<string, string>();
            string Qr = "SELECT hall_id, hall_name From halls";
            try
            {
                DBDataReader Reader = ExecuteReader(Qr);
                if (Reader != null)
                {
                    while (Reader.Read())
                    {
                        string hall_name = Reader["hall_name"].ToString();
                        string hall_id = Reader["hall_id"].ToString();
                        // The dictionary is keyed by hall name. If two halls share a name, the id
                        // of the first one read is kept and the rest are ignored. The query has no
                        // ORDER BY, so which one comes first is not fixed.
                        if (!Halls.ContainsKey(hall_name))
                            Halls.Add(hall_name, hall_id);
                    }
                    Reader.Close();
                }
            }
            catch
            {
            }

            return Halls;
        }
        #endregion
        #endregion

        #region @#: COURSE Methods
        #region COURSE.EXISTS
        public static bool DoesCourseExists(string course_id)
        {
            string Qr = "SELECT TOP 1 * FROM courses WHERE course_id = @cid";
            return HasRow(Qr, new SqlParameter("@cid", course_id));
        }

        public static bool DoesCourseExists(string course_id, int version, string degree)
        {
            string Qr = string.Empty;
            // "Any degree", null or an empty degree selects the shared form: version 0 with a NULL
            // or empty degree. For example, DoesCourseExists("X", 2, "Any degree") ignores the 2
            // and checks version 0.
            if (string.IsNullOrEmpty(degree) || degree == "Any degree")
                Qr = "SELECT TOP 1 * FROM courses WHERE course_id = @course_id AND version = 0 and (degree IS NULL or degree = '')";

            else
                Qr = "SELECT TOP 1 * FROM courses WHERE course_id = @course_id AND version = @version and degree = @degree";

            SqlParameter[] Params = new SqlParameter[] {
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@version", version),
                new SqlParameter("@degree", degree)
            };
            return HasRow(Qr, Params);
        }

        public static bool DoesCourseExistsForAnyDegree(string course_id, bool degree_is_null = false)
        {
            string Qr = string.Empty;
            // degree_is_null matches only a SQL NULL degree, not an empty string, unlike the
            // shared-course check above.
            if (degree_is_null)
                Qr = "SELECT TOP 1 * FROM courses WHERE course_id = @cid AND degree IS NULL";
            else
                Qr = "SELECT TOP 1 * FROM courses WHERE course_id = @cid";

            return HasRow(Qr, new SqlParameter("@cid", course_id));
        }

        public static bool DoesCourseExistsForOtherDegrees(string course_id, string except)
        {
            // In SQL, degree != @degree is never true for a NULL degree, so courses stored with no
            // degree do not count as other degrees.
            string Qr = "SELECT TOP 1 * FROM courses WHERE course_id = @cid AND degree != @degree";

            SqlParameter[] Params = new SqlParameter[] {
                new SqlParameter("@cid", course_id),
                new SqlParameter("@degree", except)
            };
            return HasRow(Qr, Params);
        }

        public static bool DoesCourseExistsInCurriculum(int batch_id, string course_id)
        {
            // Checks the curriculum table rather than courses, so it reports whether this batch's
            // curriculum includes the course.
            string Qr = "SELECT TOP 1 * FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id";

            SqlParameter[] Params = new SqlParameter[] {
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@course_id", course_id)
            };
            return HasRow(Qr, Params);
        }
        #endregion

        #region COURSE.LOAD_INFO
        /// <summary>
        /// Loads an existing course info
        /// </summary>
        /// <param name="course"></param>
        public static void LoadCourseInfo(Course course)
        {
            // Fills the passed Course in place from the row that matches both its CourseID and its
            // current Version.
            string Qr = "SELECT * From courses WHERE course_id = @course_id AND version = @version";

            try
            {
                SqlParameter[] Params = new SqlParameter[]
                {
                    new SqlParameter("@course_id", course.CourseID),
                    new SqlParameter("@version", course.Version),
                };

                DBDataReader Reader = ExecuteReader(Qr, Params);
                if (Reader != null)
                {
                    if (Reader.Read())
                    {
                        course.CourseTitle = Reader["course_title"].ToString();
                        course.CourseType = (CourseType)Enum.Parse(typeof(CourseType),
                            Reader["course_type"].ToString(), true);
                        course.CourseValue = (CourseValue)Enum.Parse(typeof(CourseValue),
                            Reader["course_value"].ToString(), true);
                        course.Degree = Reader["degree"].GetString();
                        // A course with no degree is treated as shared and its Version is forced
                        // to 0, matching the version-0 convention in DoesCourseExists. Otherwise
                        // the stored version is read, with 1 given to ToInt.
                        if (string.IsNullOrEmpty(course.Degree))
                            course.Version = 0;
                        else course.Version = Reader["version"].ToString().ToInt(1);
                    }
                    Reader.Close();
                }
            }
            catch (Exception exc) {
                // If an Enum.Parse call above throws, fields assigned before it keep their new
                // values. For example, CourseTitle may be updated while CourseType is not. The
                // query text is posted to the logger along with the exception.
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + Qr, exc);
            }
        }
        #endregion        
        #endregion
    }
}
