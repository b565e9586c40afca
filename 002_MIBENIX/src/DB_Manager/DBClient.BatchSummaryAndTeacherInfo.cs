/*
 * Reads and writes teacher records and a per-batch summary through the shared DBClient helpers
 * GetTable, ExecuteNonQuery, ExecuteReader, HasRow and GetField. Saving and updating call stored
 * procedures with the same parameter set, where an empty alias, a missing joining date and a
 * missing photo become database NULLs. Loading fills a Teacher object the caller passes in, keyed
 * by its DB_Index, and marks it valid only when a row was found. The existence checks and the
 * email lookup each run one filtered query on the teachers table.
 */
using System;
using System.Management;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Management;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows;
using LORVOTIA.Notification;

using MIBENIX.Data_Structures;
using LORVOTIA.WPF.Extensions;
using LORVOTIA.Extensions;
using Microsoft.Win32;
using Microsoft.SqlServer.Server;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        #region Load Data Table
        /// <summary>
        /// Returns one row per batch. The session column is an empty string in every row. The three
        /// student counts are computed by database functions on each row's batch_id.
        /// </summary>
        public static DataTable LoadBatchSummary()
        {
            string query_str = "SELECT batch_name, '' as session, session_start, custom_session_name, degree, dbo.GetTotalStudentsOfBatch(batch_id) as total_students, dbo.GetTotalMaleStudentsOfBatch(batch_id) as male_students, dbo.GetTotalFemaleStudentsOfBatch(batch_id) as female_students FROM batches ";
            return GetTable(query_str);
        }
        #endregion

        #region Teacher
        public static int SaveTeacherInfo(string name, string alias, Sex sex,string designation, DateTime? joining_date, string email_id, string mobile_number, string address, Image photo, string status)
        {
            int teacher_id = -1;

            string query_str = @"EXEC dbo.SaveTeacherInfo @name, @alias, @sex, @designation, @joining_date, @email, @mobile, @address, @photo, @status;
                             SET @db_index = @@IDENTITY;";
            // Declared as output so the value assigned by SET @db_index comes back in
            // sp_teacher_id.Value after execution.
            SqlParameter sp_teacher_id = new SqlParameter("@db_index", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };
            // The explicit Image type lets both the photo's byte array and SqlBytes.Null bind to
            // the same parameter.
            SqlParameter photo_param = new SqlParameter("@photo", SqlDbType.Image);
            if (photo != null)
            {
                photo_param.Value = photo.GetBytes();
            }
            else
            {
                photo_param.Value = SqlBytes.Null;
            }
            SqlParameter[] args = new SqlParameter[]
            {
                sp_teacher_id,
                new SqlParameter("@name",           name),
                new SqlParameter("@alias",          String.IsNullOrEmpty(alias) ? SqlString.Null : (SqlString)alias),
                new SqlParameter("@sex",            sex.ToString()),
                new SqlParameter("@designation",    designation),
                new SqlParameter("@joining_date",   joining_date.HasValue ? (SqlDateTime)joining_date.Value : SqlDateTime.Null),
                new SqlParameter("@email",          email_id),
                new SqlParameter("@mobile",         mobile_number),
                new SqlParameter("@address",        address),
                new SqlParameter("@status",         status),
                photo_param,
            };

            if (ExecuteNonQuery(query_str, args) > 0)
            {
                teacher_id = sp_teacher_id.Value.GetString().ToInt(0);
            }

            return teacher_id;
        }
        /// <summary>
        /// Sends the full record for teacher_id to the update procedure, with the same NULL mapping
        /// as SaveTeacherInfo, and reports success when at least one row is affected.
        /// </summary>
        public static bool UpdateTeacherInfo(int teacher_id, string name, string alias, Sex sex, string designation, DateTime? joining_date, string email_id, string mobile_number, string address, Image photo, string status)
        {
            string query_str = @"EXEC dbo.UpdateTeacherInfo @db_index, @name, @alias, @sex, @designation, @joining_date, @email, @mobile, @address, @photo, @status; ";
            SqlParameter photo_param = new SqlParameter("@photo", SqlDbType.Image);
            if (photo != null)
            {
                photo_param.Value = photo.GetBytes();
            }
            else
            {
                photo_param.Value = SqlBytes.Null;
            }
            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@db_index",           teacher_id),
                new SqlParameter("@name",               name),
                new SqlParameter("@alias",              String.IsNullOrEmpty(alias) ? SqlString.Null : (SqlString)alias),
                new SqlParameter("@sex",                sex.ToString()),
                new SqlParameter("@designation",        designation),
                new SqlParameter("@joining_date",       joining_date.HasValue ? (SqlDateTime)joining_date.Value : SqlDateTime.Null),
                new SqlParameter("@email",              email_id),
                new SqlParameter("@mobile",             mobile_number),
                new SqlParameter("@address",            address),
                new SqlParameter("@status",             status),
                photo_param,
            };


            return ExecuteNonQuery(query_str, args) > 0;
        }
        /// <summary>
        /// Fills the given teacher in place rather than returning one. When no row matches
        /// teacher.DB_Index, the object is left untouched, IsValid included. The reader is closed
        /// only when one was obtained.
        /// </summary>
        public static void LoadTeacherInfo(Teacher teacher)
        {
            string query_str = "SELECT * From teachers WHERE id = @id";
            DBDataReader dbreader = ExecuteReader(query_str, 1, new SqlParameter("@id", teacher.DB_Index));
            if(dbreader != null)
            {
                if(dbreader.Read())
                {
                    teacher.Name        = dbreader["name"].ToString();
                    teacher.Alias       = dbreader["alias"].GetString();

                    // A sex string that no Sex member matches, including a NULL column, falls back
                    // to Sex.Male.
                    Sex _sex;
                    if (Enum.TryParse<Sex>(dbreader["sex"].GetString(), out _sex))
                    {
                        teacher.Sex = _sex;
                    }
                    else
                    {
                        teacher.Sex = Sex.Male;
                    }

                    teacher.Designation = dbreader["designation"].GetString();

                    // When joining_date does not parse, JoiningDate keeps whatever value the
                    // teacher already had.
                    DateTime j_date;
                    if (DateTime.TryParse(dbreader["joining_date"].GetString(), out j_date))
                    {
                        teacher.JoiningDate = j_date;
                    }

                    teacher.Email       = dbreader["email"].GetString();
                    teacher.Mobile      = dbreader["mobile"].GetString();
                    teacher.Address     = dbreader["address"].GetString();
                    teacher.Status      = dbreader["status"].GetString();

                    // Any failure here replaces the photo with teacher.Silhouette. That includes a
                    // NULL photo column that cannot be cast to a byte array.
                    try
                    {
                        using (MemoryStream ms_photo = new MemoryStream((Byte[])dbreader["photo"]))
                        {
                            teacher.Photo = System.Drawing.Image.FromStream(ms_photo).ToImageSource();
                        }
                    }
                    catch
                    {
                        teacher.Photo = teacher.Silhouette;
                    }
                    teacher.IsValid = true;
                }
                dbreader.Close();
            }
        }
        /// <summary>
        /// True when the delete procedure reports at least one affected row.
        /// </summary>
        public static bool DeleteTeacherInfo(int teacher_id)
        {
            string query_str = @"EXEC dbo.DeleteTeacher @db_index; ";
            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@db_index",            teacher_id),
            };

            return ExecuteNonQuery(query_str, args) > 0;
        }
        /// <summary>
        /// Each existence check is true when its query returns at least one row.
        /// </summary>
        public static bool DoesTeacherExists(int teacher_id)
        {
            string query_str = "SELECT * FROM teachers WHERE id = @id";
            return HasRow(query_str, new SqlParameter("@id", teacher_id));
        }
        public static bool DoesTeacherExistsWithThisAlias(string alias)
        {
            string query_str = "SELECT * FROM teachers WHERE alias = @alias";
            return HasRow(query_str, new SqlParameter("@alias", alias));
        }
        public static bool DoesTeacherExistsWithThisEmail(string email_id)
        {
            string query_str = "SELECT * FROM teachers WHERE email = @email";
            return HasRow(query_str, new SqlParameter("@email", email_id));
        }
        /// <summary>
        /// Returns the id of the teacher with this email. ISNULL only guards a NULL id; when the
        /// field cannot be parsed as an integer, ToInt(0) yields 0, not -1.
        /// </summary>
        public static int GetTeacherIndexFromEmail(string email_id)
        {
            string query_str = "SELECT ISNULL(id,-1) as id FROM teachers WHERE email = @email";
            return GetField(query_str, new SqlParameter("@email", email_id)).GetString().ToInt(0);
        }
        #endregion
    }
}
