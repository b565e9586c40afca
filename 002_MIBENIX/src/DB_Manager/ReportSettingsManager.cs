/*
 * Stores and reads report options as text, keyed by report, subkey and property, and each call
 * opens its own connection from DBClient.ConnectionString. Saving goes through the
 * dbo.SaveReportSettings procedure, and reading goes through a query on report_settings. When the
 * command itself throws, the error is swallowed: the method returns its default (false or an empty
 * string) and still sets ConnectionState to Connected. A failure outside the command, such as
 * opening the connection, sets ConnectionState to Broken.
 */
using System.Data.SqlClient;
using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// Report options keyed by report, subkey and property; like BatchwiseSettingsManager, errors
    /// return defaults and set ConnectionState.
    /// </summary>
    public class ReportSettingsManager
    {
        /// <summary>
        /// Saves report settings and returns true if succeeded.
        /// </summary>
        public static bool SaveSettings(string report, string key, string property, object value)
        {
            // Stays false unless ExecuteNonQuery returns without throwing.
            bool saved = false;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    string cmd_text = "EXEC dbo.SaveReportSettings @report, @key, @property, @value";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@report", report);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);
                        // Stored as text, as in BatchwiseSettingsManager.
                        cmd.Parameters.AddWithValue("@value", value.ToString());

                        try
                        {
                            cmd.ExecuteNonQuery();
                            // The row count from ExecuteNonQuery is ignored, so a procedure call
                            // that changes no row still counts as saved.
                            saved = true;
                        }
                        catch { }
                    }

                    // Reached even when the command failed, because the connection did open;
                    // ConnectionState reports whether the server was reached, not whether the save
                    // worked.
                    DBClient.ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                DBClient.ConnectionState = ConnectionState.Broken;
            }

            return saved;
        }

        /// <summary>
        /// Reads and returns a smaller unit of report settings using
        /// key-subkey-value principle.
        /// </summary>
        public static string GetSettings(string report, string key, string property)
        {
            // Returned unchanged whenever the connection, the query or the conversion fails.
            string value = string.Empty;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    string cmd_text = @"SELECT value FROM report_settings 
WHERE 
report = @report AND
subkey = @key AND
property = @property";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@report", report);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            // ExecuteScalar takes the first column of the first matching row, and
                            // any further matches are ignored; an exception from the query or from
                            // GetString is swallowed, so value stays empty.
                            value = cmd.ExecuteScalar().GetString();
                        }
                        catch { }
                    }

                    DBClient.ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                // Only failures outside the inner try, such as Open throwing, get here.
                DBClient.ConnectionState = ConnectionState.Broken;
            }

            return value;
        }
    }
}
