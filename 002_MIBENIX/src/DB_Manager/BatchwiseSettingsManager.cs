/*
 * Reads, checks, writes and deletes per-batch settings rows in the batchwise_settings table, where
 * each row is addressed by a batch id, a subkey and a property. Every method opens its own
 * connection from DBClient.ConnectionString, runs one parameterized command and disposes the
 * connection, so calls need no set order and share no state except DBClient.ConnectionState. That
 * state becomes Connected once the connection opened, even when the command itself threw, and
 * Broken when opening or building the command threw. Errors do not reach the caller: each method
 * returns false or an empty string instead.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// Static methods only; the class keeps no fields of its own.
    /// </summary>
    public class BatchwiseSettingsManager
    {
        /// <summary>
        /// Returns true if specified settings group/property exists; false otherwise.
        /// </summary>
        public static bool HasSettings(int batch_id, string key, string property)
        {
            // Stays false when the query throws as well as when no row matches, so a failed check
            // looks the same as a missing setting.
            bool has_settings = false;
            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    string cmd_text = @"SELECT value FROM batchwise_settings 
WHERE 
batch_id = @batch_id AND
subkey = @key AND
property = @property";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@batch_id", batch_id);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                            // Read() is true as soon as one row matches; the value column is never
                            // inspected, so a row holding an empty value still counts as present.
                            has_settings = rdr.Read();
                        }
                        catch { }
                    }

                    // Reached after the inner catch too, so a failed query still marks the
                    // connection Connected; only a throw while opening or building the command
                    // sets Broken.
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
        /// Saves batchwise settings and returns true if succeeded.
        /// </summary>
        public static bool SaveSettings(int batch_id, string key, string property, object value)
        {
            bool saved = false;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    // The stored procedure does the actual storing; this method only supplies its
                    // four arguments in this order.
                    string cmd_text = "EXEC dbo.SaveBatchwiseSettings @batch_id, @key, @property, @value";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@batch_id", batch_id);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);
                        // The value is always sent as its ToString() text; a null value throws
                        // here, outside the inner try, so the outer handler sets Broken and false
                        // is returned.
                        cmd.Parameters.AddWithValue("@value", value.ToString());

                        try
                        {
                            cmd.ExecuteNonQuery();
                            // True only says the procedure ran without throwing; no row count or
                            // return value is checked.
                            saved = true;
                        }
                        catch { }
                    }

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
        /// Removes the specified batchwise settings and returns true if succeeded.
        /// </summary>
        public static bool RemoveSettings(int batch_id, string key, string property)
        {
            bool removed = false;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    // The delete runs inside its own transaction, which is rolled back when
                    // @@ERROR is nonzero right after the DELETE.
                    string cmd_text = @"BEGIN TRANSACTION
DELETE FROM batchwise_settings 
WHERE  
batch_id = @batch_id AND
subkey = @key AND
property = @property
IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION
";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@batch_id", batch_id);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            cmd.ExecuteNonQuery();
                            // Set whenever the batch did not throw, including when no row matched
                            // and nothing was deleted.
                            removed = true;
                        }
                        catch { }
                    }

                    DBClient.ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                DBClient.ConnectionState = ConnectionState.Broken;
            }

            return removed;
        }
        
        /// <summary>
        /// Reads and returns a smaller unit of batchwise settings using
        /// key-subkey-value principle.
        /// </summary>
        public static string GetSettings(int batch_id, string key, string property)
        {
            // Returned unchanged when opening, the query or the conversion throws.
            string value = string.Empty;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    string cmd_text = @"SELECT value FROM batchwise_settings 
WHERE 
batch_id = @batch_id AND
subkey = @key AND
property = @property";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@batch_id", batch_id);
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            // ExecuteScalar gives the value column of the first matching row and
                            // GetString converts it; if either throws, the empty string stays.
                            value = cmd.ExecuteScalar().GetString();
                        }
                        catch { }
                    }

                    DBClient.ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                DBClient.ConnectionState = ConnectionState.Broken;
            }

            return value;
        }
    }
}
