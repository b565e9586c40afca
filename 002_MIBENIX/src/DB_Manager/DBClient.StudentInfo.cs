/*
 * Saves and loads student records through DBClient's query helpers. SaveStudent inserts a student
 * through a stored procedure inside a transaction and returns the new identity. UpdateStudent
 * rewrites an existing row chosen by its DB index. Personal and extracurricular info are written
 * through stored procedures, or, in the dictionary overload, through an UPDATE whose column list
 * is built from the dictionary keys after making sure the row exists. LoadStudentInfo reads one
 * students row, plus readmitted and dropped batch ids from database functions, into a Student and
 * sets IsValid from the outcome. Enum values are written as their names and parsed back ignoring
 * case.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Input;
using MIBENIX.Data_Structures;
using LORVOTIA;
using LORVOTIA.Extensions;
using LORVOTIA.WPF.Extensions;


namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        /// <summary>
        /// Returns the new student's DB index, or -1 when the statement affects no rows or the
        /// output cannot be read as a number.
        /// </summary>
        public static int SaveStudent(int roll, int batch_id, string first_name, string last_name, StudentType student_type,
                                      string hall, Sex sex, System.Drawing.Image photo, string actual_student_id = "")
        {
            // The insert and the identity read share one transaction; XACT_ABORT rolls it back on
            // any error.
            const string q = @"SET XACT_ABORT ON;
                             BEGIN TRANSACTION                             
                             EXEC dbo.SaveStudentInfo @roll, @batch_id, @first_name, @last_name, @student_type, @hall, @sex, @photo, null, @asid; 
                             SET @db_index = @@IDENTITY;
                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";


            // The output is preset to -1 so that an unset value reads as failure.
            SqlParameter op_return_value = new SqlParameter("@db_index", SqlDbType.Int);
            op_return_value.Direction = ParameterDirection.Output;
            op_return_value.Value = -1;     //initially not set (index starts at 0)

            // The parameter is typed as Image so that a missing photo can be sent as SqlBytes.Null
            // instead of leaving the column type to inference.
            SqlParameter param_photo = new SqlParameter("@photo", SqlDbType.Image);
            if (photo != null) param_photo.Value = photo.GetBytes();
            else param_photo.Value = System.Data.SqlTypes.SqlBytes.Null;

            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@roll", roll),
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@first_name", first_name),
                new SqlParameter("@last_name", last_name),
                new SqlParameter("@student_type", student_type.ToString()),
                new SqlParameter("@hall", hall),
                new SqlParameter("@sex", sex.ToString()),
                param_photo,
                new SqlParameter("@asid", string.IsNullOrEmpty(actual_student_id)? System.Data.SqlTypes.SqlString.Null : (System.Data.SqlTypes.SqlString)actual_student_id),
                op_return_value
            };

            // The identity is read only when a positive row count comes back.
            if (DBClient.ExecuteNonQuery(q, parameters) > 0)
            {
                // A DBNull output turns into an empty string, which ToInt maps to -1.
                return op_return_value.Value.ToString().ToInt(-1);
            }
            return -1;
        }

        /// <summary>
        /// A null degree_completed_on and an empty actual_student_id are both written as SQL NULL.
        /// The result is true only when at least one row was affected.
        /// </summary>
        public static bool UpdateStudent(int DB_Index, int roll, int batch_id, string first_name, string last_name, StudentType student_type,
                                         string hall, Sex sex, System.Drawing.Image photo, DateTime? degree_completed_on, string actual_student_id = "")
        {
            const string q = @"EXEC dbo.UpdateStudentInfo @db_index, @roll, @batch_id, @first_name, @last_name, @student_type, @hall, @sex, @photo, @dco, @asid; ";

            // A null photo is stored as NULL, so calling this without a photo clears any stored
            // one.
            SqlParameter param_photo = new SqlParameter("@photo", SqlDbType.Image);
            if (photo != null) param_photo.Value = photo.GetBytes();
            else param_photo.Value = System.Data.SqlTypes.SqlBytes.Null;

            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@db_index", DB_Index),
                new SqlParameter("@roll", roll),
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@first_name", first_name),
                new SqlParameter("@last_name", last_name),
                new SqlParameter("@student_type", student_type.ToString()),
                new SqlParameter("@hall", hall),
                new SqlParameter("@sex", sex.ToString()),
                param_photo,
                new SqlParameter("@dco", degree_completed_on.HasValue? (System.Data.SqlTypes.SqlDateTime) degree_completed_on.Value: System.Data.SqlTypes.SqlDateTime.Null),
                new SqlParameter("@asid", string.IsNullOrEmpty(actual_student_id) ? System.Data.SqlTypes.SqlString.Null : (System.Data.SqlTypes.SqlString)actual_student_id)
            };

            return DBClient.ExecuteNonQuery(q, parameters) > 0;
        }
        /// <summary>
        /// Enums are sent by name, and null birthdays are sent as SQL NULL. The procedure inserts
        /// or updates the row for student_index.
        /// </summary>
        public static bool SaveStudentsPersonalInfo(int student_index, string father_name, string mother_name, DateTime? birthday, DateTime? certificate_birthday,
                                                    Religions religion, BloodGroups bloodgroup, string address, string city, string country, string email_id,
                                                    string mobile_number, string emergency_contact)
        {
            const string q = @"EXEC dbo.UpdateOrSaveStudentPersonalInfo @db_index, @father, @mother, @bg, @religion, @bday, @cbday, @address, @city, @country, @email, @mobile, @ec";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@db_index", student_index),
                new SqlParameter("@father", father_name),
                new SqlParameter("@mother", mother_name),
                new SqlParameter("@bg", bloodgroup.ToString()),
                new SqlParameter("@religion", religion.ToString()),
                new SqlParameter("@bday",  birthday.HasValue? (System.Data.SqlTypes.SqlDateTime) birthday.Value : System.Data.SqlTypes.SqlDateTime.Null),
                new SqlParameter("@cbday",  certificate_birthday.HasValue? (System.Data.SqlTypes.SqlDateTime) certificate_birthday.Value : System.Data.SqlTypes.SqlDateTime.Null),
                new SqlParameter("@address", address),
                new SqlParameter("@city", city),
                new SqlParameter("@country", country),
                new SqlParameter("@email", email_id),
                new SqlParameter("@mobile", mobile_number),
                new SqlParameter("@ec", emergency_contact)
            };

            return DBClient.ExecuteNonQuery(q, parameters) > 0;
        }

        /// <summary>
        /// Each key is a column name and each value its new content, bound as a parameter rather
        /// than placed in the SQL text.
        /// </summary>
        public static bool SaveStudentsPersonalInfo(int student_index, System.Collections.Generic.Dictionary<string, object> column_values)
        {
            System.Collections.Generic.List<SqlParameter> parameters = new System.Collections.Generic.List<SqlParameter>
            {
                new SqlParameter("@db_index", student_index)
            };
                
            // For example, keys city and email give "[city] = @val1, [email] = @val2". At least
            // one entry is needed, because an empty dictionary leaves SET with no assignments.
            string param_columns = string.Empty;
            int i = 1;
            foreach (var kv in column_values)
            {
                if (!string.IsNullOrEmpty(param_columns)) param_columns += ", ";

                // A closing bracket inside a key is doubled so the key stays one bracketed
                // identifier.
                param_columns += string.Format("[{0}] = @val{1}", kv.Key.Replace("]", "]]"), i);
                parameters.Add(new SqlParameter(string.Format("@val{0}", i), kv.Value));
                ++i;
            }

            // The conditional INSERT makes sure a row exists so that the UPDATE always has a
            // target. XACT_ABORT together with the transaction rolls back both steps on an error.
            string pq = @"
SET XACT_ABORT ON;
BEGIN TRANSACTION

IF NOT EXISTS( SELECT id FROM students_personal_info WHERE id = @db_index)
BEGIN
    INSERT INTO  students_personal_info(id) VALUES(@db_index)
END

UPDATE students_personal_info
SET " + param_columns + @" 
WHERE id = @db_index

IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            
            // True when the helper reports any affected rows, which covers either the update alone
            // or the insert plus the update.
            return DBClient.ExecuteNonQuery(pq, parameters.ToArray()) > 0;
        }

        public static bool SaveStudentExtracurricularInfo(int student_index, string activities)
        {
            const string q = @"EXEC dbo.UpdateOrSaveStudentExtracurricularInfo @db_index, @activities;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@db_index", student_index),
                new SqlParameter("@activities", activities)
            };

            // The procedure inserts or updates the activities text for student_index; the result
            // is true only when rows were affected.
            return DBClient.ExecuteNonQuery(q, parameters) > 0;
        }

        /// <summary>
        /// Fills the passed Student in place. If the reader is null, the student is left untouched,
        /// including IsValid.
        /// </summary>
        public static void LoadStudentInfo(Student student)
        {
            const string q = @"SELECT students.*, dbo.GetReAdmittedBatch(students.id) as readmitted_batch_id, dbo.GetDroppedBatch(students.id) as dropped_batch_id From students WHERE id = @student_id";
            DBDataReader reader = DBClient.ExecuteReader(q, 1, new SqlParameter("@student_id", student.DB_Index));

            if (reader != null)
            {
                if (reader.Read())
                {
                    try
                    {
                        // A missing or unreadable is_active is treated as active.
                        student.IsActive = reader["is_active"].ToString().ToBool(true);
                        student.FirstName = reader["first_name"].ToString();
                        student.LastName = reader["last_name"].ToString();
                        // int.Parse throws on an empty or non-numeric roll; the outer catch then
                        // marks the student invalid.
                        student.Roll = int.Parse(reader["roll"].ToString());
                        student.ActualStudentID = reader["actual_student_id"].GetString(string.Empty);

                        // Enum names are matched ignoring case, so "male" and "Male" both parse;
                        // an unknown name throws into the outer catch.
                        student.StudentType = (StudentType)Enum.Parse(typeof(StudentType), reader["student_type"].ToString(), true);
                        student.Sex = (Sex)Enum.Parse(typeof(Sex), reader["sex"].ToString(), true);
                        student.Hall = new Hall(reader["hall"].ToString());
                        int batch_id = int.Parse(reader["batch_id"].ToString());
                        student.Batch = new Batch(batch_id, true);
                        // A NULL function result becomes -1, so the batch is set only for positive
                        // ids.
                        int r_batch_id = reader["readmitted_batch_id"].GetString().ToInt(-1);
                        if (r_batch_id > 0) student.ReadmittedBatch = new Batch(r_batch_id, true);
                        int d_batch_id = reader["dropped_batch_id"].GetString().ToInt(-1);
                        if (d_batch_id > 0) student.DroppedToBatch = new MIBENIX.Data_Structures.Batch(d_batch_id, true);

                        //image must be read last
                        try
                        {
                            // The cast fails when photo is NULL, and a bad image makes FromStream
                            // fail; both fall back to the silhouette.
                            using (System.IO.MemoryStream memory_stream = new System.IO.MemoryStream((byte[])reader["photo"]))
                            {
                                student.Photo = System.Drawing.Image.FromStream(memory_stream).ToImageSource();
                            }
                        }
                        catch
                        {
                            student.Photo = student.Silhouette;
                        }

                        DateTime tempDateTime;
                        // A NULL or unparseable date leaves DegreeCompletedOn at its previous
                        // value.
                        if (DateTime.TryParse(reader["degree_completed_on"].GetString(), out tempDateTime))
                        {
                            student.DegreeCompletedOn = tempDateTime;    
                        }

                        // A roll of 0 or less does not set IsValid to false; it keeps whatever
                        // value it had before.
                        if(student.Roll > 0 )
                            student.IsValid = true;
                    }
                    catch 
                    {   
                        // Fields assigned before the exception keep their new values; only IsValid
                        // records the failure.
                        student.IsValid = false;
                    }
                }
                else
                    student.IsValid = false;
                // Reached whether or not a row was read, so the reader is closed on both paths.
                reader.Close();
            }
        }
    }
}
