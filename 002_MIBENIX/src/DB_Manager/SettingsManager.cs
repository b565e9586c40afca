/*
 * Manages global settings in the settings table, keyed by a settings group and a property, like
 * the per-batch manager but with no batch id. A null or empty group is replaced by "General" in
 * every method except GetSettingsCompat, which ignores groups and matches on the property alone.
 * Each call opens and disposes its own connection, swallows command errors, and records Connected
 * or Broken in DBClient.ConnectionState. Callers therefore get false or an empty string rather
 * than an exception, and methods can be called in any order.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    public class SettingsManager
    {
        /// <summary>
        /// Returns true if specified settings group/property exists; false otherwise.
        /// </summary>
        public static bool HasSettings(string settings_group, string property)
        {
            // False both when no row exists and when the query throws.
            bool has_settings = false;
            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    string cmd_text = @"SELECT value FROM settings 
WHERE 
settings_group = @settings_group AND
property = @property";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        // Example: a group of null or "" is sent as "General", so such a call
                        // checks the same row as one passing "General" itself; the other methods
                        // apply the same default.
                        cmd.Parameters.AddWithValue("@settings_group", string.IsNullOrEmpty(settings_group) ? "General" : settings_group);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                            // True on the first matching row; the stored value is not read.
                            has_settings = rdr.Read();
                        }
                        catch { }
                    }

                    // Also reached after a swallowed query error, so Connected only means the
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
        /// Saves global settings and returns true if succeeded.
        /// </summary>
        public static bool SetSettings(string settings_group, string property, object value)
        {
            bool saved = false;

            try
            {
                // Opening failures, such as a bad connection string or an unreachable server, land
                // in the outer catch and set Broken.
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    // Storing is left to dbo.SaveSettings, which takes group, property and value
                    // in that order.
                    string cmd_text = "EXEC dbo.SaveSettings @settings_group, @property, @value";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@settings_group", string.IsNullOrEmpty(settings_group) ? "General" : settings_group);
                        cmd.Parameters.AddWithValue("@property", property);
                        // Unlike the batchwise save, the value object is passed as it is, so
                        // AddWithValue infers the parameter type from the object's runtime type
                        // instead of sending text.
                        cmd.Parameters.AddWithValue("@value", value);

                        try
                        {
                            cmd.ExecuteNonQuery();
                            // True only means the procedure call did not throw.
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
        /// Removes the specified global settings and returns true if succeeded.
        /// </summary>
        public static bool RemoveSettings(string settings_group, string property)
        {
            bool removed = false;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    // The DELETE runs inside a transaction that commits only when @@ERROR is zero
                    // right after it.
                    string cmd_text = @"BEGIN TRANSACTION
DELETE FROM settings 
WHERE  
settings_group = @settings_group AND
property = @property
IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@settings_group", string.IsNullOrEmpty(settings_group) ? "General" : settings_group);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            cmd.ExecuteNonQuery();
                            // Set even when no row matched, because the affected-row count from
                            // ExecuteNonQuery is ignored.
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
        /// Reads and returns a smaller unit of generic settings using
        /// key-subkey-value principle.
        /// </summary>
        public static string GetSettings(string settings_group, string property)
        {
            // Returned unchanged when any step throws.
            string value = string.Empty;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    // Same filter as HasSettings, but returns the stored value instead of
                    // existence.
                    string cmd_text = "SELECT value FROM settings WHERE settings_group = @settings_group AND property = @property";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@settings_group", string.IsNullOrEmpty(settings_group) ? "General" : settings_group);
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            // ExecuteScalar takes the value column of the first matching row; if
                            // it or GetString throws, the empty string stays.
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

        /// <summary>
        /// Reads and returns a smaller unit of generic settings using
        /// key-subkey-value principle.
        /// </summary>
        public static string GetSettingsCompat(string property)
        {
            // Looks a property up in whatever group holds it; the "General" default does not apply
            // here.
            string value = string.Empty;

            try
            {
                using (SqlConnection cn = new SqlConnection(MIBENIX.DB_Manager.DBClient.ConnectionString))
                {
                    cn.Open();

                    // With no group filter and no ORDER BY, when several groups define the same
                    // property, the database decides which row comes first and is returned.
                    string cmd_text = "SELECT value FROM settings WHERE property = @property";

                    using (SqlCommand cmd = new SqlCommand(cmd_text, cn))
                    {
                        cmd.Parameters.AddWithValue("@property", property);

                        try
                        {
                            // Any exception from the query or the conversion leaves the empty
                            // string in place.
                            value = cmd.ExecuteScalar().GetString();
                        }
                        catch{}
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
