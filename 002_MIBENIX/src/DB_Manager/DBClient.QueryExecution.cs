/*
 * Runs SQL against the database named by ConnectionString through static helpers on DBClient. Each
 * helper opens its own SqlConnection and builds one SqlCommand, attaches any SqlParameter objects
 * the caller passes, runs the command, and disposes both before it returns, so no connection
 * outlives a call. Every helper also writes the shared static ConnectionState: Connected once the
 * connection's using block finishes, and Broken when the outer catch runs, which happens when
 * opening fails or when something outside the inner try throws. Errors from the command itself are
 * caught inside, posted to the Logger through UIMessengerService, and turned into a neutral result
 * such as false, null, an empty or partly filled list, or an error code. ExecutePatchCode adds
 * batch splitting, a DELETE guard and per-batch reporting, and MasterReset and ShrinkDatabase are
 * thin wrappers over ExecuteNonQuery.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

using LORVOTIA.Notification;
using LORVOTIA.Extensions;

using MIBENIX.Data_Structures;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// इस Class के सभी methods को अधिवर्षित (overridden) नहीं किया जा सकता है
    /// </summary>
    public partial class DBClient
    {
        #region METHODS

        /// <summary>
        /// Runs a multi-batch SQL script and returns a text report, also shown through Notifier
        /// unless SuppressNotifications is set. The script is trimmed, then checked for the
        /// %EXECPATCH% marker or for any DELETE, then FORCEERASE words are rewritten. The text is
        /// split into batches, and each non-empty batch runs on one shared command. Results are
        /// gathered per batch, so one failing batch does not stop the rest. The returned string is
        /// empty when the script is blocked or the connection fails, and is otherwise one of three
        /// report shapes chosen by how many batches ran.
        /// </summary>
        public static string ExecutePatchCode(string PatchCode, int CommandTimeOut = 30, bool SuppressNotifications = false)
        {
            // Stays empty on the blocked-DELETE path and on the outer catch path, so callers can
            // tell those cases from a run that produced a report.
            string status = string.Empty;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(PatchCode, conn))
                    {
                        // The same command object is reused for every batch below, so this timeout
                        // in seconds applies to each batch on its own and not to the script as a
                        // whole.
                        cmd.CommandTimeout = CommandTimeOut;

                        // Trimming happens before lowerText is made, so offsets found in lowerText
                        // match PatchCode. This lets the marker be cut off by length alone.
                        PatchCode = PatchCode.Trim();
                        string lowerText = PatchCode.ToLower();
                        // Compared against the lowercased text, so %EXECPATCH%, %ExecPatch% and
                        // other casings are all recognised. Its length of 11 characters is what
                        // Substring removes.
                        string prefix = "%execpatch%";

                        // A batch ends at "__GO__" anywhere in the text, or at a line that holds
                        // only GO (in any case), as in sqlcmd. A "GO" inside a word such as
                        // CATEGORY does not end a batch. For example, "A __GO__ B" gives "A " and
                        // " B".
                        string delimiter = @"__GO__|^\s*GO\s*$";

                        // For example, "%EXECPATCH% DELETE FROM T" becomes " DELETE FROM T" and
                        // skips the DELETE guard. The marker only counts at the very start of the
                        // trimmed script, not later in it.
                        if (lowerText.StartsWith(prefix))
                        {
                            PatchCode = PatchCode.Substring(prefix.Length);
                        }
                        else
                        {
                            // This is a plain substring test on the lowercased script, so the
                            // letters delete anywhere trigger the block. That includes text inside
                            // another word, a comment or a string literal, not just a DELETE
                            // keyword.
                            if (lowerText.Contains("delete"))
                            {
                                if (!SuppressNotifications)
                                {
                                    Notifier.Show("Running DELETE query directly is prohibited. " +
                                "Either insert %EXECPATCH% before your query or replace each DELETE statement with FORCEERASE", "Prohibited!");
                                }

                                // Returning from inside the using blocks disposes the connection
                                // but skips the ConnectionState assignment, so the state keeps
                                // whatever value an earlier call left.
                                return string.Empty;
                            }
                        }

                        // The rewrite runs after the DELETE guard, so the DELETE statements it
                        // produces are never tested against that guard. The test uses lowerText,
                        // so any casing of forceerase matches.
                        if (lowerText.Contains("forceerase"))
                        {
                            PatchCode = PatchCode.ReplaceCaseInsensitive("forceerase", "DELETE");
                        }

                        // After trimming, empty and whitespace-only pieces are empty strings, and
                        // the IsNullOrEmpty test below skips those.
                        String[] queryList = Regex.Split(PatchCode, delimiter, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        queryList = queryList.Select(s => s.Trim()).ToArray();

                        // Gets one entry for each non-empty batch that was attempted, whether it
                        // succeeded or failed. Its Count therefore equals the number of batches
                        // run and picks the report shape below.
                        List<string> query_results = new List<string>();

                        foreach (string query in queryList)
                        {
                            if(!string.IsNullOrEmpty(query))
                            {
                                // Only the text changes between batches. No parameters are
                                // attached, so every value in a patch script must be written into
                                // the SQL itself.
                                cmd.CommandText = query;
                                try
                                {
                                    // Each batch commits or fails on its own. This method wraps no
                                    // transaction around them, so batches before a failure keep
                                    // their effect unless the script manages transactions itself.
                                    int query_status = cmd.ExecuteNonQuery();
                                    query_results.Add("Query execution successful. Query affected " + query_status + " rows");
                                }
                                catch (Exception exc)
                                {
                                    // The failure entry carries the batch text, the exception
                                    // message, the inner exception (which adds nothing when it is
                                    // null) and the stack trace. This lets the report point to the
                                    // exact batch that broke.
                                    query_results.Add("Query execution failed.\r\n\r\nAdditional details:\r\n" + "Query: " + query + "\r\n" + exc.Message + "\r\n" + exc.InnerException + "\r\n" + exc.StackTrace);
                                }
                            }
                        }

                        //Form result message
                        if(query_results.Count > 1)
                        {
                            // For three batches where the second fails, the report starts "Total 3
                            // query batches executed." and then lists "Batch 1:", "Batch 2:" and
                            // "Batch 3:". Each label is followed by that batch's success line or
                            // failure details, numbered from 1 in run order.
                            status = string.Format("Total {0} query batches executed.\r\n\r\n", query_results.Count);
                            for(int i = 0; i < query_results.Count; i++)
                            {
                                status += string.Format("Batch {0}: ", i+1) + "\r\n" + query_results[i] + "\r\n\r\n";
                            }

                            if(!SuppressNotifications)
                            {
                                Notifier.ShowCopyable(status, "Message", stay: false);
                            }
                        }
                        else if(query_results.Count == 1)
                        {
                            // With a single batch, the report is just its own success or failure
                            // line, with no header or batch number.
                            status = query_results[0];

                            if (!SuppressNotifications)
                            {
                                Notifier.ShowCopyable(status, "Message", stay: false);
                            }
                        }
                        else
                        {
                            // Reached when every piece is empty after trimming, for example a
                            // script made only of delimiters such as "__GO__ __GO__". In that case
                            // nothing is sent to the server.
                            status = "Nothing executed";

                            if (!SuppressNotifications)
                            {
                                Notifier.Show(status);
                            }
                        }
                    }

                    // Reached after all batches have run, whatever their results were, because
                    // batch failures are caught inside the loop.
                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                // Failing to open the connection lands here. It is logged, and the method returns
                // an empty string with no notification, the same result as a blocked DELETE script.
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + PatchCode, exc);

                ConnectionState = ConnectionState.Broken;
            }

            // The returned report is also the text shown in the notification, so callers that
            // suppress notifications can show or log it themselves.
            return status;
        }

        /// <summary>
        /// Returns the affected row count. If the command itself fails, or the connection cannot be
        /// opened, it returns ErrorCodes.NonQueryExecutionFailureCode.
        /// </summary>
        public static int ExecuteNonQuery(string query, params SqlParameter[] sqlparameters)
        {
            // Holds the affected-row count from the server, or
            // ErrorCodes.NonQueryExecutionFailureCode when any failure path sets it.
            int status = 0;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            // Parameters are attached only when some were passed. Clearing first
                            // leaves the collection holding exactly the caller's parameters.
                            if(sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            // For statements that report no row count, the server's value is
                            // passed through unchanged, so callers should compare against the
                            // failure code rather than testing for a positive count.
                            status = cmd.ExecuteNonQuery();
                        }
                        catch(Exception exc)
                        {
                            // Command failures and connection failures give the same code here, so
                            // a caller cannot tell them apart from the return value alone.
                            status = ErrorCodes.NonQueryExecutionFailureCode;

                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                            // Only this path, a failure of the command itself, calls
                            // ShowFullMessage on the exception. The outer catch below only logs.
                            exc.ShowFullMessage();
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch(Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                // Also covers failures while building the log text or posting it from the inner
                // catch, since those would escape to here.
                status = ErrorCodes.NonQueryExecutionFailureCode;
                ConnectionState = ConnectionState.Broken;
            }

            return status;
        }

        public static bool AddTuple(string table, Data_Structures.Tuple tuple)
        {
            bool status = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    // The command is created with this empty text. The real statement is assembled
                    // afterwards and set as CommandText just before it runs.
                    string query = string.Empty;

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            // The table name is concatenated without quoting or brackets, so it
                            // must already be a valid table reference.
                            query = "BEGIN TRANSACTION\r\n" + "INSERT INTO " + table;

                            // The column list and the value list are built in step, so the nth
                            // column name always pairs with the nth placeholder.
                            string keystring = "(";
                            string fieldstring = "(";

                            // With no fields, both lists stay "()", giving "INSERT INTO table()
                            // VALUES()". What happens then is left to the server.
                            if (tuple.Fields.Count > 0)
                            {
                                int i = 0;
                                // Each kind of value has its own counter, so placeholder numbers
                                // restart per kind. For fields Name="A", Born=a DateTime, Photo=a
                                // Bitmap and Age=5, the lists become (Name,Born,Photo,Age) and
                                // (@value1,@datetime1,@image1,@value2).
                                int image_index = 1;
                                int datetime_index = 1;
                                int value_index = 1;

                                foreach (System.Collections.DictionaryEntry entry in tuple.Fields)
                                {
                                    // The key's ToString text is used as the column name
                                    // unchanged.
                                    keystring += entry.Key.ToString();

                                    // A null value takes the last branch and is written as NULL.
                                    Type current_type = entry.Value == null ? typeof(DBNull) : entry.Value.GetType();

                                    // String and DateTime are compared exactly. An image is tested
                                    // with "is", as Image is abstract and a value is a Bitmap or
                                    // Metafile.
                                    if (current_type == typeof(string))
                                    {
                                        // Strings go through AddWithValue, so the SQL type is
                                        // inferred from the .NET string value.
                                        cmd.Parameters.AddWithValue("@value" + value_index, entry.Value.ToString());
                                        fieldstring += "@value" + value_index;

                                        value_index++;
                                    }
                                    else if (current_type == typeof(DateTime))
                                    {
                                        // DateTime values get an explicit SqlDbType.DateTime
                                        // parameter, so their type is not left to inference.
                                        cmd.Parameters.Add("@datetime" + datetime_index, SqlDbType.DateTime);
                                        cmd.Parameters["@datetime" + datetime_index].Value = entry.Value;
                                        fieldstring += "@datetime" + datetime_index;

                                        datetime_index++;
                                    }
                                    else if (entry.Value is Image)
                                    {
                                        // Images are sent as SqlDbType.Image with the bytes from
                                        // GetBytes.
                                        cmd.Parameters.Add("@image" + image_index, SqlDbType.Image);
                                        cmd.Parameters["@image" + image_index].Value = ((Image)entry.Value).GetBytes();
                                        fieldstring += "@image" + image_index;

                                        image_index++;
                                    }
                                    else
                                    {
                                        // Any other type, such as an int or a bool, is sent as its
                                        // ToString text, so Age=5 arrives as "5" and the server
                                        // converts it to the column type. Null becomes
                                        // DBNull.Value, which the server stores as NULL.
                                        cmd.Parameters.AddWithValue("@value" + value_index, entry.Value == null ? (object)DBNull.Value : entry.Value.ToString());
                                        fieldstring += "@value" + value_index;

                                        value_index++;
                                    }

                                    // i counts the fields already written, so a comma is added
                                    // after every entry except the last. For three fields that
                                    // gives "(a,b,c)".
                                    i++;
                                    if (i < tuple.Fields.Count)
                                    {
                                        keystring += ",";
                                        fieldstring += ",";
                                    }
                                }
                            }

                            keystring += ")";
                            fieldstring += ")";

                            query += keystring + " VALUES" + fieldstring + "\r\n";

                            // @@ERROR is read right after the INSERT, so a failed insert rolls
                            // back the transaction that this batch opened.
                            query += "IF @@ERROR=0 COMMIT TRANSACTION\r\n ELSE ROLLBACK TRANSACTION";

                            cmd.CommandText = query;
                            // The result is true only when the reported affected-row count is
                            // above zero.
                            status = (cmd.ExecuteNonQuery() > 0) ? true : false;
                        }
                        catch(Exception exc)
                        {
                            // Only "DBClient" is logged here, not the query or its values, and
                            // false is returned.
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient", exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                // Failures at this level are not logged. Apart from returning false, the only
                // trace is the Broken state.
                ConnectionState = ConnectionState.Broken;
            }

            return status;
        }

        /// <summary>
        /// Returns true when the query yields at least one row. It returns false both when there is
        /// no row and when anything fails, so false does not tell the two cases apart.
        /// </summary>
        public static bool HasRow(string query, params SqlParameter[] sqlparameters)
        {
            bool status = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            // SingleRow asks the provider for at most one row, which is all the
                            // single Read below needs.
                            SqlDataReader r = cmd.ExecuteReader(CommandBehavior.SingleRow);
                            // The first Read is true exactly when a first row exists. No column
                            // values are looked at.
                            status = r.Read();
                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return status;
        }

        /// <summary>
        /// Works like HasRow, except the reader is opened with SingleResult, which limits it to the
        /// first result set rather than to one row. The answer is still decided by the first Read
        /// only.
        /// </summary>
        public static bool HasField(string query, params SqlParameter[] sqlparameters)
        {
            bool status = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if(sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            SqlDataReader r = cmd.ExecuteReader(CommandBehavior.SingleResult);
                            status = r.Read();
                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return status;
        }

        /// <summary>
        /// Runs a query and returns its rows as a DataTable. On any failure the table filled here
        /// is still returned rather than null, holding whatever rows Fill added before the error,
        /// often none.
        /// </summary>
        public static DataTable GetTable(string query, params SqlParameter[] sqlparameters)
        {
            DataTable dt_result = null;
            // dt_result keeps a reference to this table so it can be handed back once the using
            // block ends.
            using (DataTable result = new DataTable())
            {
                try
                {
                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {
                        conn.Open();

                        using (SqlCommand cmd = new SqlCommand(query, conn))
                        {
                            try
                            {
                                if(sqlparameters.Length > 0)
                                {
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddRange(sqlparameters);
                                }

                                using (SqlDataAdapter ad = new SqlDataAdapter(cmd))
                                {
                                    // Fill creates the columns and rows from the first result set
                                    // of the command.
                                    ad.Fill(result);
                                }
                            }
                            catch (Exception exc)
                            {
                                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                            }
                        }

                        ConnectionState = ConnectionState.Connected;
                    }
                }
                catch (Exception exc)
                {
                    string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                    Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                    ConnectionState = ConnectionState.Broken;
                }

                // This assignment sits after the try and catch, so it runs on the success path and
                // on both failure paths.
                dt_result = result;
            }

            return dt_result;
        }

        /// <summary>
        /// Returns the first column of the first row of the query, or null when the query fails or
        /// yields no rows.
        /// </summary>
        public static object GetField(string query, params SqlParameter[] sqlparameters)
        {
            object result = null;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            // ExecuteScalar gives null when there is no row and DBNull.Value when
                            // the first cell is SQL NULL, so callers should check for both.
                            result = cmd.ExecuteScalar();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return result;
        }

        /// <summary>
        /// Reads every row of the query and collects the raw value of the named column, one entry
        /// per row. SQL NULL arrives as DBNull.Value.
        /// </summary>
        public static List<object> GetColumn(string query, string column_name, params SqlParameter[] sqlparameters)
        {
            List<object> field_set = new List<object>();

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            SqlDataReader r = cmd.ExecuteReader();

                            while (r.Read())
                            {
                                // Looking up a column name that the result lacks throws on the
                                // first row. Any error mid-read ends the loop, and the list keeps
                                // the rows gathered before it.
                                field_set.Add(r[column_name]);
                            }

                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return field_set;
        }

        /// <summary>
        /// Like GetColumn, but each value is passed through GetString before it is added, so the
        /// list holds strings in row order.
        /// </summary>
        public static List<string> GetColumnAsStringList(string query, string column_name, params SqlParameter[] sqlparameters)
        {
            List<string> field_set = new List<string>();

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            SqlDataReader r = cmd.ExecuteReader();

                            while (r.Read())
                            {
                                // An error on any row stops reading, and the list returned holds
                                // only the rows read before it.
                                field_set.Add(r[column_name].GetString());
                            }

                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return field_set;
        }

        /// <summary>
        /// Passing an int after the column name picks this overload. Without it, the call resolves
        /// to the overload below, which drops rows instead.
        /// </summary>
        public static List<int> GetColumnAsIntegerList(string query, string column_name, int default_value, params SqlParameter[] sqlparameters)
        {
            List<int> field_set = new List<int>();

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            SqlDataReader r = cmd.ExecuteReader();

                            while (r.Read())
                            {
                                // Each row read adds exactly one entry here, so the list length
                                // matches the number of rows read, with default_value passed to
                                // ToInt for the conversion.
                                field_set.Add(r[column_name].GetString().ToInt(default_value));
                            }

                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return field_set;
        }

        /// <summary>
        /// Returns only the values that int.TryParse accepts, so the list can be shorter than the
        /// row count and no placeholder marks a skipped row.
        /// </summary>
        public static List<int> GetColumnAsIntegerList(string query, string column_name, params SqlParameter[] sqlparameters)
        {
            List<int> field_set = new List<int>();

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            SqlDataReader r = cmd.ExecuteReader();

                            while (r.Read())
                            {
                                int val = 0;

                                // For column texts "3", "x" and "7", this gives [3, 7]. The "x"
                                // row is dropped rather than replaced by a default.
                                if (int.TryParse(r[column_name].GetString(), out val))
                                {
                                    field_set.Add(val);
                                }
                            }

                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return field_set;
        }

        public static List<double> GetColumnAsDoubleList(string query, string column_name, double default_value, params SqlParameter[] sqlparameters)
        {
            List<double> field_set = new List<double>();

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            SqlDataReader r = cmd.ExecuteReader();

                            while (r.Read())
                            {
                                // An error on any row ends the loop, and the rows already
                                // converted are returned.
                                field_set.Add(r[column_name].GetString().ToDouble(default_value));
                            }

                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return field_set;
        }

        /// <summary>
        /// Keeps only values that double.TryParse accepts, so unparsable rows vanish and later
        /// values move up in the list.
        /// </summary>
        public static List<double> GetColumnAsDoubleList(string query, string column_name, params SqlParameter[] sqlparameters)
        {
            List<double> field_set = new List<double>();

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            SqlDataReader r = cmd.ExecuteReader();

                            while (r.Read())
                            {
                                double val = 0;

                                // double.TryParse uses the current culture's number format, so
                                // text such as "1.5" is read according to that culture's decimal
                                // separator.
                                if (double.TryParse(r[column_name].GetString(), out val))
                                {
                                    field_set.Add(val);
                                }

                            }

                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return field_set;
        }

        /// <summary>
        /// Adds one bool per row read, converted from the column's string form by ToBool with
        /// default_value.
        /// </summary>
        public static List<bool> GetColumnAsBoolList(string query, string column_name, bool default_value, params SqlParameter[] sqlparameters)
        {
            List<bool> field_set = new List<bool>();

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            SqlDataReader r = cmd.ExecuteReader();

                            while (r.Read())
                            {
                                // The list length equals the number of rows read before any error
                                // stopped the loop.
                                field_set.Add(r[column_name].GetString().ToBool(default_value));
                            }

                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return field_set;
        }

        /// <summary>
        /// Wraps the query's results in a DBDataReader, passing -1 where the other overload passes
        /// the caller's max_row. It returns null if building the reader or opening the connection
        /// fails.
        /// </summary>
        public static DBDataReader ExecuteReader(string query, params SqlParameter[] sqlparameters)
        {
            DBDataReader reader = null;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            // The command and its connection are disposed as soon as this method
                            // returns, so the DBDataReader is built while both are still open.
                            reader = new DBDataReader(cmd, -1);
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return reader;
        }

        /// <summary>
        /// Same as the overload above, except the caller's max_row is handed to DBDataReader in
        /// place of -1.
        /// </summary>
        public static DBDataReader ExecuteReader(string query, int max_row, params SqlParameter[] sqlparameters)
        {
            DBDataReader reader = null;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(sqlparameters);
                            }

                            // As above, the reader is built before the using blocks dispose the
                            // command and connection.
                            reader = new DBDataReader(cmd, max_row);
                        }
                        catch (Exception exc)
                        {
                            string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string logText = "DBClient | On query: " + query + System.Environment.NewLine + "Parameters: " + System.Environment.NewLine + sqlparameters.List();
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", logText, exc);

                ConnectionState = ConnectionState.Broken;
            }

            return reader;
        }

        /// <summary>
        /// Tries to execute MasterReset stored procedure
        /// and returns true upon success
        /// </summary>
        public static bool MasterReset()
        {
            // The procedure gets one fixed string argument written into the text. Nothing from the
            // caller reaches the query.
            string query = "EXEC dbo.MasterReset 'MASTER_RESET_KEY_PLACEHOLDER'";

            // Success is judged only by inequality with the failure code, which ExecuteNonQuery
            // also returns when the connection cannot be opened.
            return ExecuteNonQuery(query) != ErrorCodes.NonQueryExecutionFailureCode;
        }

        /// <summary>
        /// Tries to execute ShrinkDatabase stored procedure
        /// and returns true upon success
        /// </summary>
        public static bool ShrinkDatabase()
        {
            // Runs with no parameters through ExecuteNonQuery, so it shares that method's logging
            // and its error dialog on command failure.
            string query = "EXEC dbo.ShrinkDatabase";

            return ExecuteNonQuery(query) != ErrorCodes.NonQueryExecutionFailureCode;
        }

        /// <summary>
        /// Stores one image under image_id by calling the AddImage stored procedure with the id and
        /// the image bytes. It returns true when the call completes without an exception, whatever
        /// row count the server reports.
        /// </summary>
        public static bool AddImage(string image_id, Image image)
        {
            bool status = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    string query = "EXEC dbo.AddImage @image_id, @image";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        // The parameters are built before the inner try, so an exception while
                        // adding them or while getting the bytes lands in the outer catch and
                        // marks the state Broken.
                        cmd.Parameters.AddWithValue("@image_id", image_id);
                        cmd.Parameters.Add("@image", SqlDbType.Image);
                        cmd.Parameters["@image"].Value = image.GetBytes();

                        try
                        {
                            // The affected-row count is ignored. Success here means only that the
                            // procedure ran without raising an error.
                            cmd.ExecuteNonQuery();
                            status = true;
                        }
                        catch (Exception exc)
                        {
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient", exc);
                        }
                    }

                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch(Exception exc)
            {
                Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient", exc);

                ConnectionState = ConnectionState.Broken;
            }

            return status;
        }

        /// <summary>
        /// Fills the Varsity properties from the first row returned by the LoadVarsityInfo
        /// table-valued function. When there is no row or an error occurs, the properties keep
        /// their earlier values.
        /// </summary>
        public static void LoadVarsityInfo()
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    // The function is read with SELECT * and columns are picked by name below, so
                    // the result must contain each named column.
                    string query = "SELECT * FROM dbo.LoadVarsityInfo()";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        try
                        {
                            SqlDataReader r = cmd.ExecuteReader();
                            // Only the first row is used. A missing column throws partway through,
                            // so any properties already set keep their new values while the later
                            // ones are left unchanged.
                            if (r.Read())
                            {
                                Varsity.Name = r["varsity_name"].GetString();
                                Varsity.ShortName = r["varsity_shortname"].GetString();
                                Varsity.Address = r["varsity_address"].GetString();

                                Varsity.WebURL = r["varsity_web"].GetString();
                                Varsity.EmailID = r["varsity_email"].GetString();

                                Varsity.TelephoneNumber = r["varsity_telephone"].GetString();
                                Varsity.FaxNumber = r["varsity_fax"].GetString();
                            }
                            // Closes the reader before the command and connection are disposed.
                            r.Close();
                        }
                        catch (Exception exc)
                        {
                            Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On load varsity info", exc);
                        }
                    }

                    // Errors while reading are logged above, and the state still
                    // becomes Connected. Only a failure to open or to create the command marks it
                    // as Broken.
                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                // Nothing is logged on this path. The Broken state is the only sign that loading
                // did not happen.
                ConnectionState = ConnectionState.Broken;
            }
        }

        #endregion
    }
}
