/*
 * Stores and reads per-student settings as text in studentwise_settings, keyed by student index,
 * subkey and property, and each call opens its own connection from DBClient.ConnectionString.
 * HasSettings and GetSettings run the same query: the first only tests whether a row exists, and
 * the second reads its value. SaveSettings goes through the dbo.SaveStudentwiseSettings procedure.
 * When the command itself throws, the error is swallowed and the default is returned while
 * ConnectionState is set to Connected. Failures around the command, such as opening the
 * connection, set ConnectionState to Broken.
 */
using System.Data;
using System.Data.SqlClient;
using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// Per-student settings keyed by student index, subkey and property; like
    /// BatchwiseSettingsManager, errors return defaults and set ConnectionState.
    /// </summary>
    public class StudentwiseSettingsManager
    {
        /// <summary>
        /// Returns true if specified settings group/property exists; false otherwise.
        /// </summary>
        public static bool HasSettings(int student_index, string key, string property)
        {
            // Also false when the query throws, so a missing setting and a failed read give the
            // same answer.
            bool has_settings = false;
            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    string cmd_text = @"SELECT value FROM studentwise_settings 
WHERE 
student_index = @student_index AND
subkey = @key AND
property = @property";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@student_index", student_index);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            // The selected value is never read; Read returns true as soon as one
                            // row matches, so two matching rows still give true.
                            SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                            has_settings = rdr.Read();
                        }
                        catch { }
                    }

                    // Set even when the query failed, since reaching this line means the
                    // connection opened.
                    DBClient.ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                DBClient.ConnectionState = ConnectionState.Broken;
            }

            return has_settings;
        }

        /// <summary>
        /// Saves studentwise settings and returns true if succeeded.
        /// </summary>
        public static bool SaveSettings(int student_index, string key, string property, object value)
        {
            // Becomes true only after ExecuteNonQuery returns without throwing.
            bool saved = false;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    string cmd_text = "EXEC dbo.SaveStudentwiseSettings @student_index, @key, @property, @value";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@student_index", student_index);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);
                        // Stored as text, as in BatchwiseSettingsManager.
                        cmd.Parameters.AddWithValue("@value", value.ToString());

                        try
                        {
                            cmd.ExecuteNonQuery();
                            // The row count from the procedure is not checked, so a call that
                            // writes nothing still returns true.
                            saved = true;
                        }
                        catch { }
                    }

                    // Set even when the save failed, because the connection itself opened.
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
        /// Reads and returns a smaller unit of studentwise settings using
        /// key-subkey-value principle.
        /// </summary>
        public static string GetSettings(int student_index, string key, string property)
        {
            // Returned unchanged when the query or GetString throws.
            string value = string.Empty;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    string cmd_text = @"SELECT value FROM studentwise_settings 
WHERE 
student_index = @student_index AND
subkey = @key AND
property = @property";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@student_index", student_index);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            // ExecuteScalar reads the first column of the first matching row, and
                            // extra matches are ignored.
                            value = cmd.ExecuteScalar().GetString();
                        }
                        catch { }
                    }

                    DBClient.ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                // Reached when opening the connection or preparing the command throws; the caller
                // then gets the empty default.
                DBClient.ConnectionState = ConnectionState.Broken;
            }

            return value;
        }
    }
}
