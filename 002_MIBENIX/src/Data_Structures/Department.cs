/*
 * Keeps one department's settings as process-wide static state, read from the database function
 * dbo.LoadDepartmentInfo and written back through the stored procedure dbo.SaveDepartmentInfo. The
 * static constructor fills in defaults and then loads, so the first touch of any member runs a
 * database query. ReloadInfo clears the identity fields and loads again. FullTitle and ShortTitle
 * are built on demand from the stored format strings. Every database method sets
 * DBClient.ConnectionState to Connected when the connection opened, or to Broken when opening or
 * disposal threw.
 */
using System;
using System.Data.SqlClient;

using LORVOTIA.Extensions;

using MIBENIX.DB_Manager;
using MIBENIX.Application_Classes;

namespace MIBENIX.Data_Structures 
{
    /// <summary>
    /// All members are static, so the program holds exactly one department shared by every caller.
    /// </summary>
    public class Department
    {
        #region Properties

        public static DepartmentTypes DepartmentType { get; set; }
        public static string DepartmentID { get; set; }
        public static string FacultyID { get; set; }
        public static string Name { get; set; }
        public static string ShortName { get; set; }
        /// <summary>
        /// Templates in which the placeholders &lt;Department&gt;, &lt;Institute&gt; and
        /// &lt;School&gt; stand for the department's name.
        /// </summary>
        public static string FullTitleFormat { get; set; }
        public static string ShortTitleFormat { get; set; }

        public static string FacultyName { get; set; }

        public static Teacher Head { get; set; }

        /// <summary>
        /// Replaces each of the three placeholders with Name whatever DepartmentType is. For
        /// example, the format "School of &lt;School&gt;" with Name "Physics" gives "School of
        /// Physics".
        /// </summary>
        public static string FullTitle
        {
            get
            {
                string output = FullTitleFormat;
                output = output.Replace("<Department>", Name);
                output = output.Replace("<Institute>", Name);
                output = output.Replace("<School>", Name);

                return output;
            }
        }

        /// <summary>
        /// Works like FullTitle but fills the placeholders with ShortName.
        /// </summary>
        public static string ShortTitle
        {
            get
            {
                string output = ShortTitleFormat;
                output = output.Replace("<Department>", ShortName);
                output = output.Replace("<Institute>", ShortName);
                output = output.Replace("<School>", ShortName);

                return output;
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Maps Department to "Chairman" and both School and Institute to "Director". Any other
        /// value falls through the switch and returns an empty string.
        /// </summary>
        public static string GetHeadDesignation(DepartmentTypes type)
        {
            string designation = string.Empty;

            switch (type)
            {
                case DepartmentTypes.Department:
                    designation = "Chairman";
                    break;
                case DepartmentTypes.School:
                    designation = "Director";
                    break;
                case DepartmentTypes.Institute:
                    designation = "Director";
                    break;
            }

            return designation;
        }

        /// <summary>
        /// These defaults stay in place if the load below reads no row or cannot reach the
        /// database.
        /// </summary>
        static Department()
        {
            DepartmentType = DepartmentTypes.Department;
            DepartmentID = string.Empty;
            Name = string.Empty;
            ShortName = string.Empty;
            FullTitleFormat = "Department of <Department>";
            ShortTitleFormat = "Department of <Department>";
            FacultyID = string.Empty;
            FacultyName = string.Empty;
            Head = new Teacher();

            // Runs inside type initialization, so a query happens the first time any Department
            // member is used.
            LoadDepartmentInfo();
        }

        /// <summary>
        /// Save department info in DB.
        /// </summary>
        public static bool Save()
        {
            // Stays false unless the command runs and reports at least one affected row.
            bool saved = false;

            try
            {
                using (SqlConnection myConnection = new SqlConnection(DBClient.ConnectionString))
                {
                    myConnection.Open();

                    string Command = "EXEC dbo.SaveDepartmentInfo @d_type, @d_name, @d_shortname, @d_ftf, @d_stf, @d_id, @f_name, @f_id , @d_head";

                    using (SqlCommand myCommand = new SqlCommand(Command, myConnection))
                    {
                        try
                        {
                            myCommand.Parameters.Add("@d_type", System.Data.SqlDbType.VarChar);
                            myCommand.Parameters["@d_type"].Value = DepartmentType;

                            myCommand.Parameters.Add("@d_name", System.Data.SqlDbType.VarChar);
                            myCommand.Parameters["@d_name"].Value = Name;

                            myCommand.Parameters.Add("@d_shortname", System.Data.SqlDbType.VarChar);
                            myCommand.Parameters["@d_shortname"].Value = ShortName;

                            myCommand.Parameters.Add("@d_ftf", System.Data.SqlDbType.VarChar);
                            myCommand.Parameters["@d_ftf"].Value = FullTitleFormat;

                            myCommand.Parameters.Add("@d_stf", System.Data.SqlDbType.VarChar);
                            myCommand.Parameters["@d_stf"].Value = ShortTitleFormat;

                            myCommand.Parameters.Add("@d_id", System.Data.SqlDbType.VarChar);
                            myCommand.Parameters["@d_id"].Value = DepartmentID;

                            myCommand.Parameters.Add("@f_name", System.Data.SqlDbType.VarChar);
                            myCommand.Parameters["@f_name"].Value = FacultyName;

                            myCommand.Parameters.Add("@f_id", System.Data.SqlDbType.VarChar);
                            myCommand.Parameters["@f_id"].Value = FacultyID;

                            myCommand.Parameters.Add("@d_head", System.Data.SqlDbType.Int);
                            // Head is null after a load that found no valid head; the
                            // department is then saved with no head.
                            myCommand.Parameters["@d_head"].Value = Head != null ? (object)Head.DB_Index : DBNull.Value;

                            // True only when the procedure reports a positive count of affected
                            // rows; a procedure that reports no count leaves saved false.
                            saved = myCommand.ExecuteNonQuery() > 0;
                        }
                        catch (Exception exc)
                        {
                            // Command errors are logged and the method returns false. The
                            // connection itself opened, so the state is still set to Connected
                            // below.
                            UIMessengerService.PostState("Logger", "LogException", "On save department info", exc);
                        }
                    }

                    DBClient.ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                // Reached when opening or disposing the connection throws. Nothing is logged here,
                // and saved stays false.
                DBClient.ConnectionState = ConnectionState.Broken;
            }

            return saved;
        }

        /// <summary>
        /// Resets the identity fields to their defaults and loads again. The title formats are not
        /// reset, so if no row is read they keep their earlier values.
        /// </summary>
        public static void ReloadInfo()
        {
            DepartmentType = DepartmentTypes.Department;
            DepartmentID = string.Empty;
            Name = string.Empty;
            FacultyID = string.Empty;
            FacultyName = string.Empty;
            ShortName = string.Empty;
            // Replaced by a loaded Teacher or by null once a row is read; stays as this empty
            // Teacher if no row comes back.
            Head = new Teacher();

            LoadDepartmentInfo();
        }

        /// <summary>
        /// Load department info.
        /// </summary>
        public static void LoadDepartmentInfo()
        {
            try
            {
                using (SqlConnection myConnection = new SqlConnection(DBClient.ConnectionString))
                {
                    myConnection.Open();

                    // Only the first row of the function's result is used.
                    string Command = "SELECT * FROM dbo.LoadDepartmentInfo()";

                    using (SqlCommand myCommand = new SqlCommand(Command, myConnection))
                    {
                        try
                        {
                            SqlDataReader reader = myCommand.ExecuteReader();
                            // With no row, every field keeps the value it had before the call.
                            if (reader.Read())
                            {
                                try
                                {
                                    // Reads the stored type by its enum name. A missing or unknown
                                    // name makes Enum.Parse throw, and the type falls back to
                                    // Department.
                                    DepartmentType = (DepartmentTypes)Enum.Parse(typeof(DepartmentTypes), reader["department_type"].ToString());
                                }
                                catch
                                {
                                    DepartmentType = DepartmentTypes.Department;
                                }

                                DepartmentID = reader["department_id"].GetString();
                                FacultyID = reader["faculty_id"].GetString();
                                Name = reader["department_name"].GetString();
                                ShortName = reader["department_shortname"].GetString();
                                FullTitleFormat = reader["department_fulltitleformat"].GetString();
                                ShortTitleFormat = reader["department_shorttitleformat"].GetString();

                                // An empty stored format is built from the type, for example
                                // Institute gives "Institute of <Institute>". That placeholder
                                // then matches in FullTitle.
                                if (string.IsNullOrEmpty(FullTitleFormat))
                                    FullTitleFormat = DepartmentType + " of <" + DepartmentType + ">";
                                if (string.IsNullOrEmpty(ShortTitleFormat))
                                    ShortTitleFormat = DepartmentType + " of <" + DepartmentType + ">";

                                FacultyName = reader["faculty_name"].GetString();
                                var head_db_index = reader["department_head"].GetString().ToInt(-1);

                                // Only a positive index that Teacher.Exists accepts gives a Head.
                                // Any other value sets Head to null, and Save then writes the head
                                // as database NULL.
                                if (head_db_index > 0 && Teacher.Exists(head_db_index))
                                {
                                    Head = new Teacher(head_db_index);
                                }
                                else
                                {
                                    Head = null;
                                }
                            }

                            reader.Close();
                        }
                        catch (Exception exc)
                        {
                            // Any error raised after the command starts is logged. Fields assigned
                            // before the error keep their new values, and the rest keep their old
                            // ones.
                            UIMessengerService.PostState("Logger", "LogException", "On load department info", exc);
                        }
                    }

                    DBClient.ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                // Opening the connection failed. All fields keep their current values, and nothing
                // is logged.
                DBClient.ConnectionState = ConnectionState.Broken;
            }
        }

        #endregion
    }
}
