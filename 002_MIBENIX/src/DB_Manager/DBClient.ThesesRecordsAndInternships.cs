/*
 * Static DBClient helpers that read and write thesis/project rows, students' previous academic
 * records, and internship or training records with their participants. Each writer builds a
 * parameterized T-SQL batch or stored-procedure call, passes it to ExecuteNonQuery and reports
 * success only when the returned count is above zero. The academic-record and internship inserts
 * also read back the new row's identity through an output parameter. List readers pass a query to
 * ExecuteReader, map each row inside a per-row try block, and close the reader before returning.
 * Several updates send empty strings and non-positive ids as SQL NULL, so those inputs clear the
 * column instead of storing blanks or zeros.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.SqlServer.Server;
using LORVOTIA.Extensions;
using MIBENIX.Data_Structures;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        /// <summary>
        /// Sends the abstract through the stored procedure. A null or empty abstract is passed as
        /// SqlString.Null, so the column becomes NULL rather than an empty string. Returns true
        /// only when ExecuteNonQuery reports a count above zero.
        /// </summary>
        public static bool UpdateThesisProjectAbstract(int tp_id, string tp_abstract)
        {
            string query = "EXEC dbo.UpdateThesisProjectAbstract @id, @abstract;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", tp_id),
                new SqlParameter("@abstract", string.IsNullOrEmpty(tp_abstract) ? System.Data.SqlTypes.SqlString.Null : tp_abstract)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// contributors_XML is passed unchanged as one parameter, and the procedure is what
        /// interprets it. Its shape must therefore match what dbo.SetThesisProjectContributors
        /// expects.
        /// </summary>
        public static bool SetThesisProjectContributors(int tp_id, string contributors_XML)
        {
            string query = "EXEC dbo.SetThesisProjectContributors @id, @contributors;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", tp_id),
                new SqlParameter("@contributors", contributors_XML)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        public static bool SetThesisProjectSupervisor(int tp_id, int supervisor_id)
        {
            // The UPDATE runs in an explicit transaction that commits only if @@ERROR is 0 right
            // after it. @@ERROR is reset by every statement, so nothing may be placed between the
            // UPDATE and the IF.
            string query = @"BEGIN TRANSACTION
                             UPDATE theses_projects 
                             SET supervisor = @supervisor
                             WHERE id = @id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            // A supervisor_id of 0 or below becomes SqlInt32.Null: passing 0 removes the
            // supervisor, while 12 stores 12. The cast to SqlInt32 gives both branches of the
            // conditional one common type.
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", tp_id),
                new SqlParameter("@supervisor", supervisor_id > 0 ? (System.Data.SqlTypes.SqlInt32)supervisor_id : System.Data.SqlTypes.SqlInt32.Null)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        public static bool UpdateThesisProjectTerm(int tp_id, int term)
        {
            string query = @"BEGIN TRANSACTION
                             UPDATE theses_projects 
                             SET term = @term
                             WHERE id = @id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            // Same rule as the supervisor: a term of 0 or below clears the column to NULL, and a
            // positive term is stored as given.
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", tp_id),
                new SqlParameter("@term", term > 0 ? (System.Data.SqlTypes.SqlInt32)term : System.Data.SqlTypes.SqlInt32.Null)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        public static bool UpdateThesisProjectRemarks(int tp_id, string remarks)
        {
            string query = @"BEGIN TRANSACTION
                             UPDATE theses_projects 
                             SET remarks = @remarks
                             WHERE id = @id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            // Null or empty remarks are written as NULL, not as an empty string.
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", tp_id),
                new SqlParameter("@remarks", string.IsNullOrEmpty(remarks) ? System.Data.SqlTypes.SqlString.Null : remarks)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        public static bool UpdateThesisProjectKeywords(int tp_id, string keywords)
        {
            string query = @"BEGIN TRANSACTION
                             UPDATE theses_projects 
                             SET keywords = @keywords
                             WHERE id = @id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            // Null or empty keywords are written as NULL, not as an empty string.
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", tp_id),
                new SqlParameter("@keywords", string.IsNullOrEmpty(keywords) ? System.Data.SqlTypes.SqlString.Null : keywords)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// The title must match exactly, and the type column is compared with the enum's name from
        /// type.ToString(). The same title under another ThesisProjectTypes value is therefore not
        /// a match. The answer comes from HasRow.
        /// </summary>
        public static bool DoesThesisProjectExistsWithThisTitle(string title, ThesisProjectTypes type)
        {
            string query = "SELECT TOP 1* FROM theses_projects WHERE title = @title AND type = @type;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@title", title),
                new SqlParameter("@type", type.ToString())
            };
            return HasRow(query, sql_parameters);
        }

        /// <summary>
        /// Substring search: the keyword is wrapped in % on both sides and tested against title,
        /// abstract, remarks and keywords. It is also tested against the supervisor column through
        /// the ids of teachers whose name contains it. Because LIKE is used, % and _ inside the
        /// keyword act as wildcards. Each matching row triggers one further LoadContributors call.
        /// </summary>
        public static List<ThesisProject> SearchInThesesAndProjects(string keyword)
        {
            var ret = new List<ThesisProject>();
            string query;
            query = @"SELECT * FROM theses_projects 
                             WHERE title LIKE '%' + @keyword + '%'
                             OR abstract LIKE '%' + @keyword + '%'
                             OR remarks LIKE '%' + @keyword + '%'
                             OR keywords LIKE '%' + @keyword + '%'
                             OR supervisor IN (SELECT id FROM teachers WHERE name LIKE '%' + @keyword + '%')";
            var results = ExecuteReader(query, new SqlParameter("@keyword", keyword));
            // A null reader yields an empty list.
            if (results != null)
            {
                while (results.Read())
                {
                    // A row whose mapping throws is dropped by the empty catch, and reading
                    // continues with the next row.
                    try
                    {
                        var tp = new ThesisProject();
                        // set id
                        tp.ID = results["id"].ToString().ToInt(0);
                        // set type
                        ThesisProjectTypes tp_type;
                        // The type column is parsed by enum name. An unknown or unparsable value
                        // becomes ThesisProjectTypes.Missing instead of failing the row.
                        if (Enum.TryParse<ThesisProjectTypes>(results["type"].GetString(), out tp_type))
                        {
                            tp.Type = tp_type;
                        }
                        else
                        {
                            tp.Type = ThesisProjectTypes.Missing;
                        }
                        // set the title
                        tp.Title = results["title"].GetString();
                        // set the abstract
                        tp.Abstract = results["abstract"].GetString();
                        // set the supervisor
                        var supervisor_id = results["supervisor"].GetString().ToInt(-1);
                        // A Supervisor is attached only when the parsed id is positive, built from
                        // the id alone. Otherwise the property keeps whatever value ThesisProject
                        // gives it.
                        if (supervisor_id > 0)
                        {
                            tp.Supervisor = new Teacher(supervisor_id);
                        }
                        // set the term
                        tp.Term = results["term"].ToString().ToInt(-1);
                        // set the remarks
                        tp.Remarks = results["remarks"].GetString();
                        tp.Keywords = results["keywords"].GetString();
                        // load the contributors
                        tp.LoadContributors();

                        // add to return
                        ret.Add(tp);
                    }
                    catch
                    {
                    }
                }
                results.Close(); //close the reader
            }
            return ret;
        }

        /// <summary>
        /// Runs a caller-supplied query and maps rows exactly as SearchInThesesAndProjects does.
        /// The query must return the columns id, type, title, abstract, supervisor, term, remarks
        /// and keywords. A row lacking one of them throws inside the try and is left out of the
        /// list.
        /// </summary>
        public static List<ThesisProject> GetThesesProjectsSearchResults(string query, params SqlParameter[] sql_parameters)
        {
            var ret = new List<ThesisProject>();
            var results = ExecuteReader(query, sql_parameters);
            if (results != null)
            {
                while (results.Read())
                {
                    try
                    {
                        var tp = new ThesisProject();
                        // set id
                        tp.ID = results["id"].ToString().ToInt(0);
                        // set type
                        ThesisProjectTypes tp_type;
                        if (Enum.TryParse<ThesisProjectTypes>(results["type"].GetString(), out tp_type))
                        {
                            tp.Type = tp_type;
                        }
                        else
                        {
                            tp.Type = ThesisProjectTypes.Missing;
                        }
                        // set the title
                        tp.Title = results["title"].GetString();
                        // set the abstract
                        tp.Abstract = results["abstract"].GetString();
                        // set the supervisor
                        var supervisor_id = results["supervisor"].GetString().ToInt(-1);
                        if (supervisor_id > 0)
                        {
                            tp.Supervisor = new Teacher(supervisor_id);
                        }
                        // set the term
                        tp.Term = results["term"].ToString().ToInt(-1);
                        // set the remarks
                        tp.Remarks = results["remarks"].GetString();
                        tp.Keywords = results["keywords"].GetString();
                        // load the contributors
                        tp.LoadContributors();

                        // add to return
                        ret.Add(tp);
                    }
                    catch
                    {
                    }
                }
                results.Close(); //close the reader
            }
            return ret;
        }

        /// <summary>
        /// Finds the project on which the student is a contributor with for_award_of_degree =
        /// 'true'. The inner TOP 1 picks a single contributor row, so at most one project is read,
        /// and only the first row is mapped. Returns null when nothing matches or the reader is
        /// null. Unlike the search methods, text fields are trimmed.
        /// </summary>
        public static ThesisProject GetStudentThesisProjectForAwardOfDegree(Student student, bool load_all_contributors = false)
        {
            ThesisProject ret = null;
            string query;
            query = @"SELECT * FROM theses_projects WHERE id = (SELECT TOP 1 id FROM theses_projects_contributors WHERE student_id = @s_id AND for_award_of_degree = 'true')";
            var results = ExecuteReader(query, new SqlParameter("@s_id", student.DB_Index));
            if (results != null)
            {
                if (results.Read())
                {
                    try
                    {
                        ret = new ThesisProject();
                        // set id
                        ret.ID = results["id"].ToString().ToInt(0);
                        // set type
                        ThesisProjectTypes tp_type;
                        if (Enum.TryParse<ThesisProjectTypes>(results["type"].GetString(), out tp_type))
                        {
                            ret.Type = tp_type;
                        }
                        else
                        {
                            ret.Type = ThesisProjectTypes.Missing;
                        }
                        // set the title
                        ret.Title = results["title"].GetString().Trim();
                        // set the abstract
                        ret.Abstract = results["abstract"].GetString().Trim();
                        // set the supervisor
                        var supervisor_id = results["supervisor"].GetString().ToInt(-1);
                        if (supervisor_id > 0)
                        {
                            ret.Supervisor = new Teacher(supervisor_id);
                        }
                        // set the term
                        ret.Term = results["term"].ToString().ToInt(-1);
                        // set the remarks
                        ret.Remarks = results["remarks"].GetString().Trim();
                        // After the trimmed keywords, load_all_contributors decides the
                        // contributor list. When false, no contributor query runs, and only the
                        // given student is added, flagged IsForAwardOfDegree.
                        ret.Keywords = results["keywords"].GetString().Trim();
                        // load the contributors
                        if (load_all_contributors) ret.LoadContributors();
                        else ret.Contributors.Add(new ThesisProjectContributor{ Student = student, ThesisProjectID = ret.ID, IsForAwardOfDegree = true});
                    }
                    catch
                    {
                    }
                }
                results.Close(); //close the reader
            }
            return ret;
        }

        public static int AddPreviousAcademicRecord(int student_index, string certificate, string board, string pass_year, string result, string remarks)
        {
            int ret = -1;
            string query = @"SET XACT_ABORT ON; BEGIN TRANSACTION                             
                             EXEC dbo.AddPreviousAcademicRecord @student_id,@certificate, @board, @pass_year, @result, @remarks;
                             SET @db_index = @@IDENTITY;
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            // The output parameter starts at -1. After execution its Value holds whatever the
            // batch assigned.
            var db_index_P = new SqlParameter("@db_index", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@certificate", certificate),
                new SqlParameter("@board", board),
                new SqlParameter("@pass_year", pass_year),
                new SqlParameter("@result", result),
                new SqlParameter("@remarks", remarks),
                db_index_P
            };
            if (ExecuteNonQuery(query, sql_parameters) > 0)
            {
                // Value is turned into text and then converted with ToInt.
                ret = db_index_P.Value.ToString().ToInt(-1);
            }
            return ret;
        }

        /// <summary>
        /// Same insert as the int overload, but it takes the fields from record. It writes the new
        /// id into record.RecordID and returns true, and does so only when the count is positive;
        /// otherwise the caller's object is left unchanged.
        /// </summary>
        public static bool AddPreviousAcademicRecord(AcademicRecord record)
        {
            bool ret = false;
            string query = @"SET XACT_ABORT ON; BEGIN TRANSACTION                             
                             EXEC dbo.AddPreviousAcademicRecord @student_id,@certificate, @board, @pass_year, @result, @remarks;
                             SET @db_index = @@IDENTITY;
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            var db_index_P = new SqlParameter("@db_index", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@student_id", record.StudentID),
                new SqlParameter("@certificate", record.Certificate),
                new SqlParameter("@board", record.Board),
                new SqlParameter("@pass_year", record.PassYear),
                new SqlParameter("@result", record.Result),
                new SqlParameter("@remarks", record.Remarks),
                db_index_P
            };
            if (ExecuteNonQuery(query, sql_parameters) > 0)
            {
                record.RecordID = db_index_P.Value.ToString().ToInt(-1);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Overwrites every field of the row identified by record.RecordID. RecordID must already
        /// be set, for example by AddPreviousAcademicRecord or LoadPreviousAcademicRecords.
        /// </summary>
        public static bool UpdatePreviousAcademicRecord(AcademicRecord record)
        {
            string query = @"EXEC dbo.UpdatePreviousAcademicRecord @id, @student_id, @certificate, @board, @pass_year, @result, @remarks;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", record.RecordID),
                new SqlParameter("@student_id", record.StudentID),
                new SqlParameter("@certificate", record.Certificate),
                new SqlParameter("@board", record.Board),
                new SqlParameter("@pass_year", record.PassYear),
                new SqlParameter("@result", record.Result),
                new SqlParameter("@remarks", record.Remarks)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// Same procedure call as the AcademicRecord overload, with the values passed separately.
        /// </summary>
        public static bool UpdatePreviousAcademicRecord(int record_id, int student_index, string certificate, string board, string pass_year, string result, string remarks)
        {
            string query = @"EXEC dbo.UpdatePreviousAcademicRecord @id, @student_id, @certificate, @board, @pass_year, @result, @remarks;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", record_id),
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@certificate", certificate),
                new SqlParameter("@board", board),
                new SqlParameter("@pass_year", pass_year),
                new SqlParameter("@result", result),
                new SqlParameter("@remarks", remarks)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// Deletes by RecordID alone; the other fields of record, StudentID included, are not
        /// checked.
        /// </summary>
        public static bool DeletePreviousAcademicRecord(AcademicRecord record)
        {
            string query = @"BEGIN TRANSACTION                             
                             DELETE FROM previous_academic_records WHERE id = @id;
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", record.RecordID)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// Returns all previous records for one student. StudentID is filled from the argument, not
        /// from the row. Rows that throw while mapping are skipped, and a null reader gives an
        /// empty list.
        /// </summary>
        public static List<AcademicRecord> LoadPreviousAcademicRecords(int student_index)
        {
            var ret = new List<AcademicRecord>();
            string query = @"SELECT * FROM previous_academic_records WHERE student_id = @student_id";
            var results = ExecuteReader(query, new SqlParameter("@student_id", student_index));
            if (results != null)
            {
                while (results.Read())
                {
                    try
                    {
                        var record = new AcademicRecord();
                        record.RecordID = results["id"].GetString().ToInt(0);
                        record.StudentID = student_index;
                        record.Certificate = results["certificate"].GetString();
                        record.Board = results["board"].GetString();
                        record.PassYear = results["pass_year"].GetString();
                        record.Result = results["result"].GetString();
                        record.Remarks = results["remarks"].GetString();
                        ret.Add(record);
                    }
                    catch
                    {
                    }
                }
                results.Close(); //close the reader
            }
            return ret;
        }

        /// <summary>
        /// True when the student already has a record whose certificate equals the given text, as
        /// compared by the database.
        /// </summary>
        public static bool HasCertificate(int student_index, string certificate)
        {
            string query = "SELECT TOP 1 * FROM previous_academic_records WHERE student_id = @student_id AND certificate = @certificate;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@certificate", certificate)
            };

            return HasRow(query, sql_parameters);
        }

        /// <summary>
        /// Creates the internship or training row and returns its identity, or -1. Unlike the
        /// academic-record insert, this batch does not set XACT_ABORT. Null dates are stored as
        /// NULL. Dates outside SqlDateTime's range (1753-01-01 to 9999-12-31) make the cast throw
        /// before anything is sent.
        /// </summary>
        public static int AddInternshipTraining(string type, string institution, DateTime? from, DateTime? to)
        {
            int ret = -1;
            string query = @"BEGIN TRANSACTION                             
                             EXEC dbo.AddInternshipOrTraining @type, @institution, @start_date, @end_date;
                             SET @db_index = @@IDENTITY;
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            var db_index_P = new SqlParameter("@db_index", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@type", type),
                new SqlParameter("@institution", institution),
                new SqlParameter("@start_date", from.HasValue ?(System.Data.SqlTypes.SqlDateTime)from.Value : System.Data.SqlTypes.SqlDateTime.Null),
                new SqlParameter("@end_date", to.HasValue ? (System.Data.SqlTypes.SqlDateTime)to.Value : System.Data.SqlTypes.SqlDateTime.Null),
                db_index_P
            };
            if (ExecuteNonQuery(query, sql_parameters) > 0)
            {
                ret = db_index_P.Value.ToString().ToInt(-1);
            }
            return ret;
        }

        /// <summary>
        /// Adds one student with remarks to an existing record; id is the value returned by
        /// AddInternshipTraining.
        /// </summary>
        public static bool AddInternshipTrainingParticipant(int id, int student_index, string remarks)
        {
            string query = @"EXEC dbo.AddInternshipOrTrainingParticipant @id, @student_id, @remarks;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", id),
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@remarks", remarks)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// Adds several students in one call by passing their DB_Index values as a table-valued
        /// parameter of type dbo.IntArrayType, which has one int column named Item.
        /// </summary>
        public static bool AddInternshipTrainingParticipants(int ID, List<Student> students, string remarks)
        {
            string query = @"EXEC dbo.AddInternshipOrTrainingParticipants @id, @students, @remarks;";
            // Create an SqlMetaData object that describes our table type.
            SqlMetaData meta = new SqlMetaData("Item", SqlDbType.Int);
            // Create the table rows using SqlDataRecord.
            IEnumerable<SqlDataRecord> sqlDataRecords = students.Select(s =>
            {
                SqlDataRecord record = new SqlDataRecord(meta);
                record.SetInt32(0, s.DB_Index);
                return record;
            });

            // Create an SqlParameter specifying our table for inputs.
            // Notice that the parameter type is SqlDbType.Structured.
            SqlParameter[] sql_parameters = new SqlParameter[]{
                new SqlParameter("@id", ID),
                new SqlParameter("@students", sqlDataRecords) { SqlDbType=SqlDbType.Structured, TypeName="dbo.IntArrayType"},
                new SqlParameter("@remarks", remarks)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// Starts from the student's participant rows and joins them to the records. Each record
        /// the student joined appears once, carrying the student's own remarks. The LEFT JOIN keeps
        /// a participant row even when its record row is absent. For each record, the other
        /// participants come from a separate query that excludes this student.
        /// </summary>
        public static List<Internship_Training> LoadInternshipAndTrainings(int student_index)
        {
            var ret = new List<Internship_Training>();
            string query = @"SELECT IT.*, ITP.remarks
                            FROM
                            (SELECT * FROM internship_trainings_participants WHERE student_id = @student_id) ITP
                            LEFT JOIN                            
                            (SELECT * FROM internship_trainings) IT
                            ON IT.ID = ITP.ID";
            var results = ExecuteReader(query, new SqlParameter("@student_id", student_index));
            if (results != null)
            {
                while (results.Read())
                {
                    try
                    {
                        var internship_training = new Internship_Training();
                        internship_training.RecordID = results["id"].GetString().ToInt(0);
                        internship_training.Type = results["type"].GetString();
                        internship_training.Institute = results["institution"].GetString();
                        // Start and end dates are read as text and converted with ToDateTime.
                        internship_training.StartDate = results["start_date"].GetString().ToDateTime();
                        internship_training.EndDate = results["end_date"].GetString().ToDateTime();
                        // Remarks comes from ITP.remarks, the student's own participant row.
                        // OtherParticipants then keeps only the Student of each other participant
                        // and drops their remarks.
                        internship_training.Remarks = results["remarks"].GetString();

                        // get other participants
                        internship_training.OtherParticipants = LoadInternshipTrainingParticipants(internship_training.RecordID, student_index).Select(p => p.Student).ToList();
                        ret.Add(internship_training);
                    }
                    catch
                    {
                    }
                }
                results.Close(); //close the reader
            }
            return ret;
        }

        /// <summary>
        /// Lists every participant of one record. Each participant's RecordID is the record's id,
        /// because the query filters the participants' id column by it. Students are built with the
        /// second argument true.
        /// </summary>
        public static List<ITSW_Participant> LoadInternshipTrainingParticipants(int id)
        {
            var ret = new List<ITSW_Participant>();
            string query = @"SELECT * FROM internship_trainings_participants WHERE id = @id";
            var results = ExecuteReader(query, new SqlParameter("@id", id));
            if (results != null)
            {
                while (results.Read())
                {
                    try
                    {
                        var participant = new ITSW_Participant();
                        participant.RecordID = results["id"].GetString().ToInt(0);
                        participant.Student = new Student(results["student_id"].GetString().ToInt(0), true);
                        participant.Remarks = results["remarks"].GetString();

                        ret.Add(participant);
                    }
                    catch
                    {
                    }
                }
                results.Close(); //close the reader
            }
            return ret;
        }

        public static List<ITSW_Participant> LoadInternshipTrainingParticipants(int id, int except_student_id)
        {
            var ret = new List<ITSW_Participant>();
            string query = @"SELECT * FROM internship_trainings_participants WHERE id = @id AND student_id != @student_id";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", id),
                new SqlParameter("@student_id", except_student_id)
            };
            var results = ExecuteReader(query, sql_parameters);
            if (results != null)
            {
                while (results.Read())
                {
                    try
                    {
                        var participant = new ITSW_Participant();
                        participant.RecordID = results["id"].GetString().ToInt(0);
                        participant.Student = new Student(results["student_id"].GetString().ToInt(0), true);
                        participant.Remarks = results["remarks"].GetString();

                        ret.Add(participant);
                    }
                    catch
                    {
                    }
                }
                results.Close(); //close the reader
            }
            return ret;
        }

        public static bool UpdateInternshipTrainingInstitute(int id, string institute)
        {
            string query = @"BEGIN TRANSACTION
                             UPDATE internship_trainings
                             SET institution = @institute
                             WHERE id = @id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            SqlParameter[] sql_parameters = new SqlParameter[] {
                new SqlParameter("@id", id),
                new SqlParameter("@institute", institute)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// Sets both dates together, with a null argument written as NULL. Passing a value for only
        /// one date therefore clears the other.
        /// </summary>
        public static bool UpdateInternshipTrainingPeriod(int id, DateTime? start_date, DateTime? end_date)
        {
            string query = @"BEGIN TRANSACTION
                             UPDATE internship_trainings
                             SET 
                             start_date = @start_date,
                             end_date   = @end_date                                
                             WHERE id = @id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            SqlParameter[] sql_parameters = new SqlParameter[]{
                new SqlParameter("@id", id),
                new SqlParameter("@start_date", start_date.HasValue ? (System.Data.SqlTypes.SqlDateTime) start_date.Value : System.Data.SqlTypes.SqlDateTime.Null),
                new SqlParameter("@end_date", end_date.HasValue ? (System.Data.SqlTypes.SqlDateTime) end_date.Value : System.Data.SqlTypes.SqlDateTime.Null)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }

        /// <summary>
        /// Remarks belong to the participant row. This changes one student's remarks on one record,
        /// matched by both id and student_id; a pair with no row updates nothing.
        /// </summary>
        public static bool UpdateInternshipTrainingRemarks(int id, int student_index, string remarks)
        {
            string query = @"BEGIN TRANSACTION
                             UPDATE internship_trainings_participants
                             SET remarks = @remarks
                             WHERE id = @id
                             AND student_id = @student_id
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
            SqlParameter[] sql_parameters = new SqlParameter[]{
                new SqlParameter("@id", id),
                new SqlParameter("@student_id", student_index),
                new SqlParameter("@remarks", remarks)
            };

            return ExecuteNonQuery(query, sql_parameters) > 0;
        }
    }
}
