/*
 * Reads and writes repeat (backlog) histories, marks edit histories, student notes with hashtag
 * search, and thesis/project records for the DBClient class. Most methods build a parameterized
 * SQL batch or stored-procedure call and pass it to the shared helpers GetTable, ExecuteNonQuery,
 * ExecuteReader or HasRow. Loaders map each row to a data object inside its own try block, so a
 * row that fails to parse is dropped and the rest still load. Writers report success as a positive
 * affected-row count. The two hashtag methods open their own SqlConnection from ConnectionString
 * and set the shared ConnectionState to Connected, or to Broken when the outer block throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using LORVOTIA.Extensions;
using LORVOTIA.WPF.Extensions;
using MIBENIX.Data_Structures;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        //Service Functions---------------------------------------------
        public static List<RepeatHistory> LoadRepeatHistories(int student_index, string course_id)
        {
            // Stays empty when no row matches or when every row fails to parse.
            var ret = new List<RepeatHistory>();

            // There is no ORDER BY, so the rows come back in whatever order the server returns
            // them.
            const string QUERY = "SELECT * FROM backlog_history WHERE student_id = @student_id AND course_id = @course_id;";
            var pc = new[] { new SqlParameter("@student_id", student_index), new SqlParameter("@course_id", course_id) };
            using (var dt = GetTable(QUERY, pc))
            {
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Each row is parsed in its own try block. A NULL id, student_id or
                        // backlogged_with turns into "" through DBNull.ToString, int.Parse then
                        // throws, and only that row is skipped.
                        try
                        {
                            var h = new RepeatHistory();
                            h.ID = int.Parse(dt.Rows[i]["id"].ToString());
                            h.StudentID = int.Parse(dt.Rows[i]["student_id"].ToString());
                            h.CourseID = dt.Rows[i]["course_id"].ToString();
                            h.RepeatType = dt.Rows[i]["backlog_type"].ToString();
                            h.AttendedWith = int.Parse(dt.Rows[i]["backlogged_with"].ToString());
                            h.Remarks = dt.Rows[i]["remarks"].ToString();
                            ret.Add(h);
                        }
                        catch { }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns the new row's id, or -1 when the insert reports no affected rows.
        /// </summary>
        public static int AddNewRepeatHistory(int student_index, string course_id, string backlog_type, int backlogged_with, string remarks)
        {
            // -1 is the sentinel for "nothing inserted". Callers such as
            // SetMarksEditHistoryAssociatedBacklogHistory treat any id <= 0 as no link.
            int ret = -1;
            // The insert and the identity read run as one batch inside a transaction, so the @h_id
            // output is filled on the same connection right after the insert.
            const string QUERY = @"
BEGIN TRANSACTION 
INSERT INTO backlog_history(student_id, course_id, backlog_type, backlogged_with, remarks) VALUES(@student_id, @course_id, @btype, @backlogged_with, @remarks);
SET @h_id = @@IDENTITY;
IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            // -1 is only the value sent in. The server overwrites it with the identity once the
            // batch has run.
            var h_id = new SqlParameter("@h_id", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };

            var pc = new[]
            {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@btype", string.IsNullOrEmpty(backlog_type) ? SqlString.Null : (SqlString)backlog_type),
                new SqlParameter("@backlogged_with", backlogged_with),
                new SqlParameter("@remarks", remarks),
                h_id
            };

            // The insert affects one row, so the output parameter is read only when that row was
            // written.
            if (ExecuteNonQuery(QUERY, pc) > 0)
            {
                // The output value can only be read after execution. It is converted through the
                // ToInt extension with -1 as the argument, the same value as the sentinel.
                ret = h_id.Value.ToString().ToInt(-1);
            }

            return ret;
        }
        /// <summary>
        /// Overwrites type, backlogged_with and remarks for one history row by its id. Student and
        /// course are left as they are.
        /// </summary>
        public static bool UpdateRepeatHistory(int history_id, string backlog_type, int backlogged_with, string remarks)
        {

            const string QUERY = @"
BEGIN TRANSACTION 
UPDATE backlog_history 
SET 
    backlog_type    = @btype,
    backlogged_with = @backlogged_with, 
    remarks         = @remarks    
WHERE id = @id                             
IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            var pc = new[] 
                        {
                            new SqlParameter("@id", history_id),
                            new SqlParameter("@btype", string.IsNullOrEmpty(backlog_type) ? SqlString.Null : (SqlString)backlog_type),
                            new SqlParameter("@backlogged_with", backlogged_with),
                            new SqlParameter("@remarks", remarks)
                        };

            // Returns false when no row has that id, because the update then affects 0 rows.
            return ExecuteNonQuery(QUERY, pc) > 0;
        }

        //Marks Edit History--------------------------------------------
        public static bool HasAnyMarksEditHistory(int student_index, string course_id)
        {

            const string QUERY = "SELECT * FROM marks_edit_history WHERE student_id = @student_id AND course_id = @course_id;";

            var pc = new[] 
                        {
                            new SqlParameter("@student_id", student_index),
                            new SqlParameter("@course_id", course_id)
                        };

            return HasRow(QUERY, pc);
        }
        /// <summary>
        /// Removes every edit-history row for the pair. It returns false when there were none, so
        /// false does not always mean the delete failed.
        /// </summary>
        public static bool DeleteAllMarksEditHistories(int student_index, string course_id)
        {

            const string QUERY = "DELETE FROM marks_edit_history WHERE student_id = @student_id AND course_id = @course_id;";

            var pc = new[] 
                        {
                            new SqlParameter("@student_id", student_index),
                            new SqlParameter("@course_id", course_id)
                        };

            return ExecuteNonQuery(QUERY, pc) > 0;
        }
        public static bool DeleteMarksEditHistory(int history_id)
        {

            // Deletes at most one row, since it matches on the id column.
            const string QUERY = "DELETE FROM marks_edit_history WHERE id = @id;";
            return ExecuteNonQuery(QUERY, new SqlParameter("@id", history_id)) > 0;
        }
        public static List<StudentCourseMarksEditHistory> LoadMarksEditHistories(int student_index, string course_id)
        {
            var ret = new List<StudentCourseMarksEditHistory>();

            // Sorted by updated_on ascending, so the list runs from the oldest edit to the newest.
            const string QUERY = "SELECT * FROM marks_edit_history WHERE student_id = @student_id AND course_id = @course_id ORDER BY updated_on ASC;";
            var pc = new[] { new SqlParameter("@student_id", student_index), new SqlParameter("@course_id", course_id) };
            using (var dt = GetTable(QUERY, pc))
            {
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        try
                        {
                            var h = new StudentCourseMarksEditHistory();
                            h.ID = int.Parse(dt.Rows[i]["id"].ToString());
                            h.StudentID = int.Parse(dt.Rows[i]["student_id"].ToString());
                            h.CourseID = dt.Rows[i]["course_id"].ToString();
                            // The raw XML is both parsed into mark elements and kept unchanged in
                            // MarksXML. If LoadMarkElementsFromXML throws, the whole row is
                            // skipped.
                            string marks_xml = dt.Rows[i]["marks"].ToString();
                            h.LoadMarkElementsFromXML(marks_xml);
                            h.MarksXML = marks_xml;
                            // Text columns that may be NULL go through the GetString extension,
                            // while the numeric ids go through ToString and int.Parse.
                            h.Remarks = dt.Rows[i]["remarks"].GetString();
                            h.AddedOn = dt.Rows[i]["added_on"].ToString().ToDateTime();
                            h.AddedBy = dt.Rows[i]["added_by"].GetString();
                            // An empty or missing added_by is shown as "Anonymous" instead of
                            // blank.
                            if (string.IsNullOrEmpty(h.AddedBy)) h.AddedBy = "Anonymous";
                            h.UpdatedOn = dt.Rows[i]["updated_on"].ToString().ToDateTime();
                            h.InputSource = dt.Rows[i]["input_source"].GetString();

                            ret.Add(h);
                        }
                        catch { }
                    }
                }
            }

            return ret;
        }
        public static bool SetMarksEditHistoryRemarks(int history_id, string remarks)
        {

            // An empty remarks string is sent as NULL, so passing "" clears the column instead of
            // storing an empty string.
            const string QUERY = @"BEGIN TRANSACTION 
                             UPDATE marks_edit_history SET remarks = @remarks WHERE id = @id                             
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            var pc = new[] 
                        {
                            new SqlParameter("@id", history_id),
                            new SqlParameter("@remarks", string.IsNullOrEmpty(remarks) ? SqlString.Null : (SqlString)remarks)
                        };

            return ExecuteNonQuery(QUERY, pc) > 0;
        }
        public static bool SetMarksEditHistoryAssociatedBacklogHistory(int history_id, int associated_backlog_history_id)
        {

            const string QUERY = @"BEGIN TRANSACTION 
                             UPDATE marks_edit_history SET associated_backlog_history_id = @bhid WHERE id = @id                             
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            var pc = new[] 
                        {
                            new SqlParameter("@id", history_id),
                            new SqlParameter("@bhid", associated_backlog_history_id <= 0 ? SqlInt32.Null : (SqlInt32)associated_backlog_history_id)
                        };

            return ExecuteNonQuery(QUERY, pc) > 0;
        }


        #region Notes
        /// <summary>
        /// Returns an empty list when ExecuteReader yields null. Otherwise every readable note for
        /// student.DB_Index is returned.
        /// </summary>
        public static List<StudentNote> GetStudentNotes(Student student)
        {
            var note_list = new List<StudentNote>();

            const string QUERY = "SELECT * FROM student_notes WHERE student_id = @s_id";
            var reader = ExecuteReader(QUERY, new[] { new SqlParameter("@s_id", student.DB_Index) });
            if (reader != null)
            {
                while (reader.Read())
                {
                    try
                    {
                        var n = new StudentNote();
                        n.NoteID = int.Parse(reader["id"].ToString());
                        // Each note gets its own StudentBasic built from the student passed in,
                        // not from database columns.
                        n.Student = new StudentBasic(student);
                        n.Note = reader["note"].GetString();
                        // A missing or unparsable datetime skips the note. last_edited is
                        // optional: a NULL becomes "", TryParse fails, and LastEdited is left
                        // unset.
                        n.DateTime = DateTime.Parse(reader["datetime"].ToString());

                        DateTime temp_date_time;
                        if (DateTime.TryParse(reader["last_edited"].ToString(), out temp_date_time))
                        {
                            n.LastEdited = temp_date_time;
                        }

                        note_list.Add(n);
                    }
                    catch { }
                }

                // The reader is closed here after the loop. This method does not wrap it in a
                // using block.
                reader.Close();
            }

            return note_list;
        }
        /// <summary>
        /// On failure the returned StudentNote is still non-null but default-constructed, so
        /// callers have to check its fields rather than test for null.
        /// </summary>
        public static StudentNote AddNote(Student student, string note)
        {
            var ret_note = new StudentNote();
            // This timestamp is copied into the returned note object.
            var date_time = DateTime.Now;

            // The stored procedure performs the insert. @@IDENTITY is then read in the same batch
            // into @id after the procedure returns.
            const string QUERY = @"EXEC dbo.AddStudentNote @s_id, @note, @datetime; 
                             SET @id = @@IDENTITY;";

            var id_pm = new SqlParameter("@id", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };
            var pc = new[]
            {
                new SqlParameter("@s_id", student.DB_Index),
                new SqlParameter("@note", note),
                new SqlParameter("@datetime", DateTime.Now),
                id_pm
            };

            if (ExecuteNonQuery(QUERY, pc) > 0)
            {
                // The output id is converted through the GetString and ToInt extensions before it
                // is stored on the note.
                ret_note.NoteID = id_pm.Value.GetString().ToInt();
                ret_note.Student = new StudentBasic(student);
                ret_note.Note = note;
                ret_note.DateTime = date_time;
            }

            return ret_note;
        }
        public static bool DeleteNote(StudentNote note)
        {
            // Deletes by NoteID alone, whatever student the note object refers to.
            const string Q = @"BEGIN TRANSACTION
                             DELETE FROM student_notes WHERE id = @id; 
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION; ";
            return ExecuteNonQuery(Q, new SqlParameter("@id", note.NoteID)) > 0;
        }
        /// <summary>
        /// The same current_time is sent to the procedure and, only on success, written to
        /// note.LastEdited, so the object and the row carry the same edit time.
        /// </summary>
        public static bool UpdateNote(StudentNote note)
        {
            var current_time = DateTime.Now;
            const string Q = "EXEC dbo.UpdateStudentNote @id, @note, @last_edited";
            var pc = new[]{
                new SqlParameter("@id", note.NoteID),
                new SqlParameter("@note", note.Note),
                new SqlParameter("@last_edited", current_time)
            };

            if (ExecuteNonQuery(Q, pc) > 0)
            {
                note.LastEdited = current_time;
                return true;
            }
            else return false;
        }
        #region Hashtag
        /// <summary>
        /// Collects distinct hashtags from up to ten matching notes, in the order first seen; one
        /// note can contribute several tags. For example, keyword "ex" and the note "see #exam and
        /// #[final exam]" give ["#exam", "#[final exam]"]. A null keyword is treated as empty,
        /// which lets the first pattern match any '#' followed by word characters.
        /// </summary>
        public static List<string> GetHashtagSuggestions(string keyword)
        {
            List<string> ret = new List<string>();
            // The keyword is escaped into both patterns, so it matches literally, spaces included.
            // The first pattern matches plain tags such as "#exam"; the second matches bracketed
            // tags that may contain spaces, such as "#[final exam]".
            var regex = @"\#\w*" + Regex.Escape(keyword ?? string.Empty) + @"\w*";
            var more_precise_regex = @"\#\[[^]\n]*" + Regex.Escape(keyword ?? string.Empty) + "[^]\n]*]";

            try
            {
                using (var conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    // In T-SQL LIKE, '[[]' matches a literal '[', so the second clause finds
                    // bracketed tags. The keyword goes into LIKE as given, so %, _ or [ inside it
                    // act as LIKE wildcards. TOP(10) has no ORDER BY, so the server decides which
                    // ten notes are scanned.
                    string Q = @"SELECT TOP(10) note FROM student_notes WHERE note LIKE '%#%' + @keyword + '%' OR note LIKE '%#[[]%' + @keyword + '%]%'";
                    using (var cmd = new SqlCommand(Q, conn))
                    {
                        cmd.Parameters.AddWithValue("@keyword", keyword ?? string.Empty);
                        try
                        {
                            var reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                try
                                {
                                    var note = reader["note"].GetString();
                                    // Both regexes ignore case, so a match is found whatever the
                                    // tag's case in the note.
                                    var rgx = new Regex(regex, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
                                    var more_precise_rgx = new Regex(more_precise_regex, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);

                                    MatchCollection coll = rgx.Matches(note);
                                    MatchCollection coll2 = more_precise_rgx.Matches(note);
                                    // Plain tags are added before bracketed ones. List.Contains
                                    // compares strings exactly, so "#Exam" and "#exam" are both
                                    // kept.
                                    foreach (Match m in coll)
                                    {
                                        if (!ret.Contains(m.Value))
                                        {
                                            ret.Add(m.Value);
                                        }
                                    }
                                    foreach (Match m in coll2)
                                    {
                                        if (!ret.Contains(m.Value))
                                        {
                                            ret.Add(m.Value);
                                        }
                                    }
                                }
                                catch { }
                            }

                            reader.Close();
                        }
                        catch { }
                    }
                }

                ConnectionState = ConnectionState.Connected;
            }
            catch
            {
                ConnectionState = ConnectionState.Broken;
            }

            return ret;
        }
        /// <summary>
        /// Batch and hall lists are loaded once up front, so each row resolves its hall and batches
        /// with in-memory Find calls instead of extra queries.
        /// </summary>
        public static List<StudentNote> GetHashtagStudentNoteSearchResults(string hashtag)
        {
            var b_list = Batch.GetBatchList(false, false);
            var h_list = Hall.GetHallList();

            List<StudentNote> notes = new List<StudentNote>();
            try
            {
                using (var conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    // A tag containing a space is searched in its bracketed form. For example,
                    // "final exam" becomes "#[[]final exam]", where '[[]' matches a literal '['.
                    // "exam" becomes "#exam", which as a substring LIKE also matches
                    // "#examination". A null hashtag throws here and ends in the outer catch,
                    // which sets Broken.
                    if (hashtag.IndexOf(' ') >= 0)
                        hashtag = @"#[[]" + hashtag + "]";
                    else
                        hashtag = "#" + hashtag;

                    // Notes are filtered first and then LEFT JOINed to the student info. A note
                    // without a matching student has NULL student columns, int.Parse on db_index
                    // throws, and that row is reported and skipped.
                    var QUERY = @"SELECT n.note_id, s.db_index, s.first_name, s.last_name, s.roll, s.student_type, s.sex, s.photo, s.hall_id, admitted_batch_id, current_batch_id, actual_student_id, n.note, n.post_date, n.last_edited  FROM ((SELECT id as note_id, student_id, note, datetime as post_date, last_edited FROM student_notes WHERE note LIKE '%' + @hashtag + '%') n LEFT JOIN (SELECT * FROM dbo.BasicStudentInfoTable()) s ON n.student_id = s.db_index)";

                    using (var cmd = new SqlCommand(QUERY, conn))
                    {
                        cmd.Parameters.AddWithValue("@hashtag", hashtag);
                        try
                        {
                            var reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                try
                                {
                                    StudentNote n = new StudentNote();
                                    n.NoteID = int.Parse(reader["note_id"].ToString());

                                    StudentBasic s = new StudentBasic();
                                    s.DBIndex = int.Parse(reader["db_index"].ToString());
                                    s.FirstName = reader["first_name"].ToString();
                                    s.LastName = reader["last_name"].ToString();
                                    s.Roll = int.Parse(reader["roll"].ToString());
                                    s.StudentType = reader["student_type"].ToString();

                                    // Parsed case-insensitively, so "male" and "Male" both map.
                                    // Any text that names no Sex member throws and skips the row.
                                    s.Sex = (Sex)Enum.Parse(typeof(Sex), reader["sex"].ToString(), true);

                                    string hall_id = reader["hall_id"].ToString();
                                    // Find returns the default value instead of throwing when no
                                    // hall has this id.
                                    s.Hall = h_list.Find(h => h.HallID == hall_id);

                                    int admitted_batch_id = int.Parse(reader["admitted_batch_id"].ToString());
                                    int current_batch_id = int.Parse(reader["current_batch_id"].ToString());

                                    s.AdmittedBatch = b_list.Find(b => b.BatchID == admitted_batch_id);

                                    // When both ids are equal, the same Batch object is reused and
                                    // the second search is skipped.
                                    if (current_batch_id == admitted_batch_id)
                                        s.CurrentBatch = s.AdmittedBatch;
                                    else
                                        s.CurrentBatch = b_list.Find(b => b.BatchID == current_batch_id);

                                    s.ActualStudentID = reader["actual_student_id"].GetString();

                                    // A NULL photo cannot be cast to byte[], and undecodable bytes
                                    // make FromStream throw. Either way the catch picks a default
                                    // photo by sex. If that default is null, Photo stays unset.
                                    try
                                    {
                                        // The stream and the System.Drawing image are disposed
                                        // once ToImageSource has converted the image.
                                        using (MemoryStream memory_stream = new MemoryStream((byte[])reader["photo"]))
                                        using (System.Drawing.Image image = System.Drawing.Image.FromStream(memory_stream))
                                        {
                                            s.Photo = image.ToImageSource();
                                        }
                                    }
                                    catch
                                    {
                                        switch (s.Sex)
                                        {
                                            case MIBENIX.Data_Structures.Sex.Male:
                                                if (Student.DefaultMaleStudentPhoto != null) s.Photo = Student.DefaultMaleStudentPhoto;
                                                break;
                                            case MIBENIX.Data_Structures.Sex.Female:
                                                if (Student.DefaultFemaleStudentPhoto != null) s.Photo = Student.DefaultFemaleStudentPhoto;
                                                break;
                                            default:
                                                if (Student.DefaultStudentPhoto != null) s.Photo = Student.DefaultStudentPhoto;
                                                break;
                                        }
                                    }


                                    n.Student = s;
                                    n.Note = reader["note"].GetString();
                                    // post_date is required. last_edited is optional and parsed
                                    // the same way as in GetStudentNotes.
                                    n.DateTime = DateTime.Parse(reader["post_date"].ToString());

                                    DateTime temp_dt;
                                    if (DateTime.TryParse(reader["last_edited"].ToString(), out temp_dt))
                                    {
                                        n.LastEdited = temp_dt;
                                    }

                                    notes.Add(n);
                                }
                                catch (Exception ex) { ex.ShowFullMessage(); }
                            }

                            reader.Close();
                        }
                        catch (Exception ex) { ex.ShowFullMessage(); }
                    }
                }

                ConnectionState = ConnectionState.Connected;

            }
            catch
            {
                ConnectionState = ConnectionState.Broken;
            }


            return notes;
        }
        #endregion
        #endregion
        #region Thesis-Projects
        /// <summary>
        /// The subquery takes the id column of theses_projects_contributors, which
        /// LoadThesisProjectContributors also reads as the project id. It returns every project the
        /// student contributes to.
        /// </summary>
        public static List<ThesisProject> GetThesesAndProjects(Student student)
        {
            var ret = new List<ThesisProject>();

            const string QUERY = "SELECT * FROM theses_projects WHERE id IN (SELECT id FROM theses_projects_contributors WHERE student_id = @s_id)";
            var reader = ExecuteReader(QUERY, new[] { new SqlParameter("@s_id", student.DB_Index) });
            if (reader != null)
            {
                while (reader.Read())
                {
                    try
                    {
                        var p = new ThesisProject();
                        p.ID = reader["id"].ToString().ToInt();

                        ThesisProjectTypes temp_type;
                        // Enum.TryParse in this form is case-sensitive. An unknown or empty type
                        // becomes Missing instead of dropping the project.
                        if (Enum.TryParse<ThesisProjectTypes>(reader["type"].GetString(), out temp_type))
                        {
                            p.Type = temp_type;
                        }
                        else p.Type = ThesisProjectTypes.Missing;

                        p.Title = reader["title"].GetString().Trim();
                        p.Abstract = reader["abstract"].GetString().Trim();

                        // Only a positive supervisor id creates a Teacher. NULL, 0 or unparsable
                        // text, which falls back to -1, leaves Supervisor unset.
                        int temp_supervisor = reader["supervisor"].GetString().ToInt(-1);
                        if (temp_supervisor > 0)
                            p.Supervisor = new Teacher(temp_supervisor);

                        // A missing term falls back to -1. When saving, AddThesisProject and
                        // UpdateThesisProject store non-positive terms as NULL.
                        p.Term = reader["term"].ToString().ToInt(-1);
                        p.Remarks = reader["remarks"].GetString().Trim();
                        p.Keywords = reader["keywords"].GetString().Trim();
                        // Contributors are loaded for each project inside the read loop, before
                        // the next row is read.
                        p.LoadContributors();


                        ret.Add(p);
                    }
                    catch { }
                }

                reader.Close();
            }

            return ret;
        }
        /// <summary>
        /// Returns every contributor row for one project id. A null reader gives an empty list.
        /// </summary>
        public static List<ThesisProjectContributor> LoadThesisProjectContributors(int tp_id)
        {
            var ret = new List<ThesisProjectContributor>();

            const string QUERY = "SELECT * FROM theses_projects_contributors WHERE id = @id";
            var reader = ExecuteReader(QUERY, new[] { new SqlParameter("@id", tp_id) });
            if (reader != null)
            {
                while (reader.Read())
                {
                    try
                    {
                        var p = new ThesisProjectContributor();
                        p.ThesisProjectID = reader["id"].GetString().ToInt();
                        // The Student is built from the parsed student_id, with true as the second
                        // constructor argument.
                        p.Student = new Student(reader["student_id"].GetString().ToInt(), true);
                        p.IsForAwardOfDegree = reader["for_award_of_degree"].GetString().ToBool();

                        ret.Add(p);
                    }
                    catch { }
                }

                reader.Close();
            }

            return ret;
        }
        /// <summary>
        /// Fills the passed object in place. When no row matches, or the row fails to parse, the
        /// object keeps its previous values. The field mapping repeats GetThesesAndProjects, so a
        /// change to the columns has to be made in both.
        /// </summary>
        public static void LoadThesisProjectInfo(ThesisProject tp)
        {
            const string QUERY = "SELECT * FROM theses_projects WHERE id = @id";
            var reader = ExecuteReader(QUERY, new[] { new SqlParameter("@id", tp.ID) });
            if (reader != null)
            {
                // Only the first row is read, because id selects a single project.
                if (reader.Read())
                {
                    try
                    {
                        tp.ID = reader["id"].ToString().ToInt();

                        ThesisProjectTypes temp_type;
                        if (Enum.TryParse<ThesisProjectTypes>(reader["type"].GetString(), out temp_type))
                        {
                            tp.Type = temp_type;
                        }
                        else tp.Type = ThesisProjectTypes.Missing;

                        tp.Title = reader["title"].GetString().Trim();
                        tp.Abstract = reader["abstract"].GetString().Trim();

                        int temp_supervisor = reader["supervisor"].GetString().ToInt(-1);
                        if (temp_supervisor > 0)
                            tp.Supervisor = new Teacher(temp_supervisor);

                        tp.Term = reader["term"].ToString().ToInt(-1);
                        tp.Remarks = reader["remarks"].GetString().Trim();
                        tp.Keywords = reader["keywords"].GetString().Trim();
                        tp.LoadContributors();
                    }
                    catch { }
                }

                reader.Close();
            }
        }
        /// <summary>
        /// The stored procedure inserts the project and its contributors, which arrive as one XML
        /// string. The type is stored as its enum name, which the loaders parse back with
        /// Enum.TryParse. Unlike the update, the text values are not trimmed here.
        /// </summary>
        public static bool AddThesisProject(ThesisProjectTypes type, string title, string tp_abstract, int supervisor_id, int Term, string Remarks, string Keywords, string contributors_XML)
        {
            const string Q = "EXEC dbo.AddThesisProject @type, @title, @abstract, @supervisor, @term, @remarks, @keywords, @contributors;";

            var pc = new[]{
                            new SqlParameter("@type", type.ToString()),
                            new SqlParameter("@title", title),
                            new SqlParameter("@abstract", tp_abstract),
                            new SqlParameter("@supervisor", supervisor_id),
                            new SqlParameter("@term", Term > 0 ? (SqlInt32)Term : SqlInt32.Null),
                            new SqlParameter("@remarks", Remarks),
                            new SqlParameter("@keywords", Keywords),
                            new SqlParameter("@contributors", contributors_XML)            
            };

            return ExecuteNonQuery(Q, pc) > 0;
        }
        public static bool DeleteThesisProject(ThesisProject tp)
        {
            // Forwards to the id overload, so only tp.ID is used.
            return DeleteThesisProject(tp.ID);
        }
        public static bool DeleteThesisProject(int tp_id)
        {
            const string Q = "EXEC dbo.DeleteThesisProject @id;";
            // The result depends on the affected-row count the procedure reports.
            return ExecuteNonQuery(Q, new SqlParameter("@id", tp_id)) > 0;

        }
        /// <summary>
        /// Trims title, abstract, remarks and keywords before sending them. A null value for any of
        /// these throws NullReferenceException before the database is contacted.
        /// </summary>
        public static bool UpdateThesisProject(int id, ThesisProjectTypes type, string title, string tp_abstract, int supervisor_id, int term, string remarks, string keywords, string contributors_XML)
        {
            const string Q = "EXEC dbo.UpdateThesisProject @id, @type, @title, @abstract, @supervisor, @term, @remarks, @keywords, @contributors;";
            var pc = new[]{
                new SqlParameter("@id", id),
                new SqlParameter("@type", type.ToString()),
                new SqlParameter("@title", title.Trim()),
                new SqlParameter("@abstract", tp_abstract.Trim()),
                new SqlParameter("@supervisor", supervisor_id),
                new SqlParameter("@term", term > 0 ? (SqlInt32)term : SqlInt32.Null),
                new SqlParameter("@remarks", remarks.Trim()),
                new SqlParameter("@keywords", keywords.Trim()),
                new SqlParameter("@contributors", contributors_XML)
            };

            return ExecuteNonQuery(Q, pc) > 0;
        }
        /// <summary>
        /// Changes only the type column, leaving the other fields and the contributors untouched.
        /// Returns false when no project has tp_id.
        /// </summary>
        public static bool UpdateThesisProjectType(int tp_id, ThesisProjectTypes type)
        {

            const string QUERY = @"BEGIN TRANSACTION
                             UPDATE theses_projects 
                             SET type = @type
                             WHERE id = @id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            var pc = new[]{
                                new SqlParameter("@id", tp_id),
                                new SqlParameter("@type", type.ToString())
                            };

            return ExecuteNonQuery(QUERY, pc) > 0;
        }
        public static bool UpdateThesisProjectTitle(int tp_id, string title)
        {
            // Sets the title exactly as passed, with no trimming, unlike UpdateThesisProject.
            const string QUERY = @"BEGIN TRANSACTION
                             UPDATE theses_projects 
                             SET title = @title
                             WHERE id = @id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            var pc = new[]{
                                new SqlParameter("@id", tp_id),
                                new SqlParameter("@title", title)
                            };

            return ExecuteNonQuery(QUERY, pc) > 0;
        }
        #endregion
    }
}
