/*
 * Provides static access to the SQL Server credential database: it picks a connection string, runs
 * parameterised commands, and maps rows for administrators, users, teachers, students, settings
 * and the event log into application objects. The static constructor chooses a local, remote or
 * attached-file connection string from registry settings, and the data methods then open a
 * short-lived connection from ConnectionString on each call. Most data methods set ConnectionState
 * to Broken when the connection cannot be opened, and to Connected once it opened, even if the
 * query itself then failed; each assignment posts a state message to the main window. Account
 * operations are mostly thin wrappers that name a stored procedure or scalar function and reduce
 * the outcome to a bool through ExecuteNonQuery or to text through GetField. Backup, restore and
 * backup-header reading build SMO objects from the same connection string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Xml;
using LORVOTIA.Extensions;
using LORVOTIA.WPF.Extensions;
using MIBENIX.Application_Classes;
using LORVOTIA.Notification;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System.Management;
using MIBENIX.Data_Structures;
using UserType = MIBENIX.Application_Classes.UserType;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// Every member is static, so the chosen connection string and the connection state are shared
    /// by all callers in the process. The static constructor runs before the first member access
    /// and fixes the initial connection string, and nothing here re-reads the registry afterwards
    /// unless a caller assigns ConnectionString again.
    /// </summary>
    public class AuC
    {        
        /// <summary>
        /// Controller to the view responsible for verification of administrators
        /// </summary>
        public static AdminVerificationUIProvider AdminVerificationUIProvider;

        /// <summary>
        /// Passed as the key to Encrypt for each student password this class sends: login check,
        /// new account, password change and reset. Teacher, user and administrator passwords are
        /// sent without this step.
        /// </summary>
        internal const string PasswordEncryptionKey = "YOUR_ENCRYPTION_KEY";

        #region       >>>Connection

        /// <summary>
        /// Backing field for ConnectionState, written after each connection attempt by the data
        /// methods below.
        /// </summary>
        private static ConnectionState _ConnectionState;

        public static ConnectionState ConnectionState
        {
            get { return _ConnectionState; }
            // Every assignment posts a message, even when the value has not changed: Broken posts
            // the failure notification with its text, and any other value posts
            // DatabaseConnectionOK with empty text. Because the data methods assign this on each
            // call, each call of those methods produces one UI post.
            set
            {
                _ConnectionState = value;
                if (_ConnectionState == ConnectionState.Broken)
                {
                    UIMessengerService.PostState("MainWindow", "DatabaseConnectionFailedNotification", "OOPS! Credential database connection seems to be broken!", null);
                }
                else
                    UIMessengerService.PostState("MainWindow", "DatabaseConnectionOK", "", null);
            }
        }

        /// <summary>
        /// Number of days added to a backup's expiration date: 365 * 12 = 4380, so a backup made
        /// now is given an expiration 4380 days later.
        /// </summary>
        public static int DatabaseExpirationPeriod = 365 * 12; // twelve years

        /// <summary>
        /// Resolves the credential catalog name from settings alone, without opening a connection.
        /// Outside client mode the fixed catalog name is returned. In client mode a missing
        /// ServerLocation is first written back as Local; Local, or any unrecognised value, uses
        /// LocalDatabaseName, and Remote uses the profile's catalog only when the profile path is
        /// set and the loaded profile is valid, otherwise keeping the fixed name.
        /// </summary>
        public static string DatabaseName
        {
            get
            {
                string database = "MIBENIXCredentials";
                string app_mode = RegistryHelper.GetSettings("ApplicationMode");
                // The mode comparison goes through ToLower, so Client and CLIENT both count; any
                // other mode keeps the fixed catalog name.
                if (app_mode.ToLower() == "client")//client mode
                {
                    string server_location = RegistryHelper.GetSettings("DB", "ServerLocation");
                    if (string.IsNullOrEmpty(server_location))
                    {
                        // The default is persisted, so later reads of the setting see Local
                        // instead of an empty value.
                        RegistryHelper.SetSettings("DB", "ServerLocation", "Local");
                        server_location = "Local";
                    }
                    switch (server_location.ToLower())
                    {
                        case "local":
                        // The default label shares the local branch, so a misspelt location such
                        // as Remot quietly resolves to the local database.
                        default:
                            database = LocalDatabaseName;
                            break;
                        case "remote":
                            {
                                string remote_profile_path = RegistryHelper.GetSettings("DB", "RemoteConnectionProfile");
                                if (!string.IsNullOrEmpty(remote_profile_path))
                                {
                                    // A profile path that is set but fails to load or is not valid
                                    // leaves the fixed catalog name in place.
                                    RemoteConnectionProfile remote_cp = RemoteConnectionProfileManager.LoadProfile(remote_profile_path);
                                    if (remote_cp != null && remote_cp.IsValid)
                                    {
                                        database = remote_cp.CredentialDatabaseName;
                                    }
                                }
                                break;
                            }
                    }
                }             
                return database;
            }
        }

        /// <summary>
        /// Registry-backed catalog name on the local server. A missing or empty setting reads back
        /// as the fixed default name. The setter only writes the registry value; it does not
        /// rebuild ConnectionString, so the new name takes effect only for strings built
        /// afterwards.
        /// </summary>
        public static string LocalDatabaseName
        {
            get
            {
                string database = RegistryHelper.GetSettings("DB", "LocalCredentialsDatabaseName");
                if (string.IsNullOrEmpty(database))
                    database = "MIBENIXCredentials";
                return database;
            }
            set { RegistryHelper.SetSettings("DB", "LocalCredentialsDatabaseName", value); }
        }
        
        public static string LocalServerInstance
        {
            get { return DBClient.LocalServerInstance; }
        }

        public static string LocalUserID
        {
            get { return DBClient.LocalUserID; }
        }

        public static string LocalPassword
        {
            get { return DBClient.LocalPassword; }
        }

        /// <summary>
        /// Connection timeout in seconds from the registry, with 5 handed to ToInt as the fallback
        /// value. It is copied into the default and local connection strings at the moment they are
        /// built, so a change affects only strings built afterwards.
        /// </summary>
        public static int DefaultConnectionTimeout
        {
            get {
                return RegistryHelper.GetSettings("DB", "DefaultConnectionTimeout").ToInt(5);
            }
            set { RegistryHelper.SetSettings("DB", "DefaultConnectionTimeout", value); }
        }
       
        public static bool IsWindowsAuthenticationMode
        {
            get { return DBClient.IsWindowsAuthenticationMode; }
        }

        private static string _ConnectionString=string.Empty;

        /// <summary>
        /// Connection string used by almost every method here; it starts empty. The setter drops
        /// the value without any error unless SecurityService reports the caller as authenticated,
        /// so an assignment can leave the previous string in place.
        /// </summary>
        public static string ConnectionString
        {
            get { return _ConnectionString; }
            set
            {
                if (SecurityService.IsAPIInvokerAuthenticated)
                    _ConnectionString = value;
            }
        }
        
        /// <summary>
        /// Used outside client mode: a SQL Express user instance that attaches the credential .mdf
        /// file from the application's DataDirectory with Windows authentication. No InitialCatalog
        /// is set, so the catalog name comes from the attached file.
        /// </summary>
        public static string DefaultConnectionString
        {
            get {
                SqlConnectionStringBuilder sb=new SqlConnectionStringBuilder();
                sb.DataSource=".\\SQLEXPRESS";
                sb.AttachDBFilename="|DataDirectory|\\MIBENIXCredentials.mdf";
                sb.IntegratedSecurity=true;
                sb.UserInstance = true;
                sb.ConnectTimeout = DefaultConnectionTimeout;
                return sb.ConnectionString; 
            }
        }

        /// <summary>
        /// Builds a connection to a named instance on this machine, the data source being a dot, a
        /// backslash and the instance name, so an instance named SQLEXPRESS becomes .\SQLEXPRESS.
        /// The catalog is LocalDatabaseName. When Windows authentication is on, no user ID or
        /// password is placed in the string at all.
        /// </summary>
        public static string LocalConnectionString
        {
            get 
            {
                SqlConnectionStringBuilder cs_builder = new SqlConnectionStringBuilder();
                cs_builder.DataSource = ".\\" + LocalServerInstance;
                cs_builder.InitialCatalog = LocalDatabaseName;
                if (IsWindowsAuthenticationMode)
                    cs_builder.IntegratedSecurity = true;
                else
                {
                    cs_builder.UserID = LocalUserID;
                    cs_builder.Password = LocalPassword;
                }
                cs_builder.ConnectTimeout = DefaultConnectionTimeout;
                return cs_builder.ConnectionString;              
            }
        }

        /// <summary>
        /// Reads the remote profile path from the registry, loads that profile, and returns its
        /// credential-database connection string only when the profile loads and reports itself
        /// valid; in every other case the result is an empty string.
        /// </summary>
        public static string RemoteConnectionString
        {
            get
            {
                string remote_cs = string.Empty;
                string remote_profile_path = RegistryHelper.GetSettings("DB", "RemoteConnectionProfile");
                if (!string.IsNullOrEmpty(remote_profile_path))
                {
                    RemoteConnectionProfile remote_cp = RemoteConnectionProfileManager.LoadProfile(remote_profile_path);
                    if (remote_cp != null && remote_cp.IsValid)
                    {
                        remote_cs = remote_cp.GetCredentialDatabaseConnectionString();
                    }
                }               
                return remote_cs;
            }
        }

        /// <summary>
        /// Runs once, before the first use of any member, and applies the same mode and location
        /// rules as DatabaseName to pick the initial ConnectionString. If the caller is not
        /// authenticated at that moment nothing is assigned, and since the setter checks
        /// authentication too, ConnectionString stays empty until an assignment is made while
        /// authenticated.
        /// </summary>
        static AuC()
        {
            if (SecurityService.IsAPIInvokerAuthenticated)
            {
                string app_mode = RegistryHelper.GetSettings("ApplicationMode");
                if (app_mode.ToLower() == "client")//client mode
                {
                    string server_location = RegistryHelper.GetSettings("DB", "ServerLocation");
                    if (string.IsNullOrEmpty(server_location))
                    {
                        // Writes the Local default back to the registry in the same way as
                        // DatabaseName, so both agree on the location.
                        RegistryHelper.SetSettings("DB", "ServerLocation", "Local");
                        server_location = "Local";
                    }
                    switch (server_location.ToLower())
                    {
                        case "local":
                        default:
                            ConnectionString = LocalConnectionString;
                            break;
                        case "remote":
                            // When the remote profile is missing or invalid an empty string is
                            // stored; opening a SqlConnection with an empty string throws, so the
                            // data methods then report Broken.
                            ConnectionString = RemoteConnectionString;
                            break;
                    }
                }
                else
                {
                    // Any mode other than client uses the attached-file user-instance string.
                    ConnectionString = DefaultConnectionString;
                }
            }
        }

        /// <summary>
        /// Checks reachability by opening a connection, which the using block closes right away. An
        /// empty argument tests the current ConnectionString instead. A failure shows an error
        /// dialog with the exception message and inner exception and returns false; ConnectionState
        /// is not touched here.
        /// </summary>
        public static bool TestConnection(string connection_string="")
        {
            if (string.IsNullOrEmpty(connection_string))
                connection_string = ConnectionString;
            using (SqlConnection cn = new SqlConnection(connection_string))
            {
                try
                {
                    cn.Open();
                    return true;
                }
                catch (Exception ex)
                {
                    // The inner exception is appended through string concatenation, so a null
                    // inner exception simply adds nothing after the line break.
                    Notifier.ShowErrorMessage(ex.Message + "\r\n" + ex.InnerException, "Connection failed.");
                    return false;
                }
            }
        }

        #endregion

        #region       >>>Basic DB access
        /// <summary>
        /// Runs a command and returns the affected row count, or 0 when anything fails, which is
        /// why the wrappers below read a count above zero as success. Two catch levels separate the
        /// causes: a failure to open marks the connection Broken, while a failing command is logged
        /// with its text and parameters and still leaves the state Connected.
        /// </summary>
        public static int ExecuteNonQuery(string query, params SqlParameter[] sqlparameters)
        {
            int rs = 0;
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            // Parameters are attached only when some were passed; ToArray copies
                            // the array, but the SqlParameter objects added to the command are the
                            // caller's own instances.
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            rs = cm.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // The log entry carries the query text and the listed parameters, so a
                            // failed procedure call can be traced to its inputs.
                            UIMessengerService.PostState("Logger", "LogException", "AuC | On query: " + query + Environment.NewLine + "Parameters: " + Environment.NewLine + sqlparameters.List(), ex);
                        }
                    }
                    // Reached whenever the connection opened, including after a logged command
                    // failure, so Connected describes the link to the server, not the outcome of
                    // the query.
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        public static bool AddTuple(string table, MIBENIX.Data_Structures.Tuple tuple)
        {
            bool rs = false;
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = String.Empty;

                    // The command is created with empty text so parameters can be attached while
                    // the statement is assembled; the finished text is set just before execution.
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            // The query variable is assigned inside the inner try, so the log
                            // entry in the catch below shows however much of the statement had
                            // been built when it failed.
                            query = "BEGIN TRANSACTION\r\nINSERT INTO " + table;
                            string fields_query = "(";
                            string values_query = "(";
                            if (tuple.Fields.Count > 0)
                            {
                                int field_counter = 0;
                                // DateTime and image values get their own counters starting at 1,
                                // while strings and all other values are named after the field's
                                // position. For fields name='A', born=a DateTime, photo=an Image
                                // and age=5 the lists become (name,born,photo,age) and
                                // (@value0,@datetime1,@image1,@value3).
                                int image_paramter_index = 1;
                                int date_time_param_index = 1;
                                foreach (System.Collections.DictionaryEntry fv in tuple.Fields)
                                {
                                    fields_query += fv.Key.ToString();
                                    // A null value is given the DBNull type so it skips the
                                    // string, date and image branches and is sent as SQL NULL by
                                    // the last branch.
                                    Type field_type = fv.Value == null ? typeof(DBNull) : fv.Value.GetType();
                                    // The string test compares the exact runtime type, while the
                                    // image test uses is, so derived image types such as Bitmap
                                    // also take the image branch.
                                    if (field_type == typeof(string))
                                    {
                                        cm.Parameters.AddWithValue("@value" + field_counter, fv.Value.ToString());
                                        values_query += "@value" + field_counter;
                                    }
                                    else if (field_type == typeof(DateTime))
                                    {
                                        // DateTime values are typed explicitly as
                                        // SqlDbType.DateTime instead of being inferred from the
                                        // value.
                                        cm.Parameters.Add("@datetime" + date_time_param_index, SqlDbType.DateTime);
                                        cm.Parameters["@datetime" + date_time_param_index].Value = fv.Value;
                                        values_query += "@datetime" + date_time_param_index;
                                        date_time_param_index++;
                                    }
                                    else if (fv.Value is System.Drawing.Image)
                                    {
                                        cm.Parameters.Add("@image" + image_paramter_index, SqlDbType.Image);
                                        // Image bytes come from the GetBytes extension and are
                                        // sent as SqlDbType.Image.
                                        cm.Parameters["@image" + image_paramter_index].Value = ((System.Drawing.Image)fv.Value).GetBytes();
                                        values_query += "@image" + image_paramter_index;
                                        image_paramter_index++;
                                    }
                                    else
                                    {
                                        // Any other type, numbers included, is sent as its
                                        // ToString text and left to the server to convert; for
                                        // example the integer 5 is sent as the string 5.
                                        cm.Parameters.AddWithValue("@value" + field_counter, fv.Value == null ? (object)DBNull.Value : fv.Value.ToString());
                                        values_query += "@value" + field_counter;
                                    }

                                    field_counter++;
                                    // A comma is added only while more fields follow, so the last
                                    // entry leaves no trailing separator.
                                    if (field_counter < tuple.Fields.Count)
                                    {
                                        fields_query += ",";
                                        values_query += ",";
                                    }
                                }
                            }
                            // With no fields both lists stay as (), the server rejects the
                            // statement, the inner catch logs it and the method returns false.
                            fields_query += ")";
                            values_query += ")";
                            query += fields_query + " VALUES" + values_query + "\r\n";
                            // The commit or rollback is decided by @@ERROR from the INSERT, the
                            // only statement inside the transaction.
                            query += "IF @@ERROR=0 COMMIT TRANSACTION\r\n ELSE ROLLBACK TRANSACTION";
                            cm.CommandText = query;
                            // The count from ExecuteNonQuery decides the result: one inserted row
                            // gives 1 and therefore true.
                            rs = cm.ExecuteNonQuery() > 0;
                        }
                        catch (Exception ex)
                        {
                            // Unlike ExecuteNonQuery, only the SQL text is logged here, not the
                            // parameter values.
                            UIMessengerService.PostState("Logger", "LogException", "AuC | On query: " + query, ex);
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Returns true when the query yields at least one row; CommandBehavior.SingleRow tells the
        /// provider only the first row is wanted. A failing query is swallowed and reported as
        /// false, so false means either no row or an error, and only a failure to open reaches
        /// ConnectionState as Broken.
        /// </summary>
        public static bool HasRow(string query, params SqlParameter[] sqlparameters)
        {
            bool rs = false;
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader(CommandBehavior.SingleRow);
                            // Read returns true only when a row exists, which is the whole answer;
                            // the row's values are never looked at.
                            rs = dr.Read();
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;              
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Same contract as HasRow but reading only the first result set; DoesAdminExists and
        /// DoesUserExists use this one, so their true result just means that first result set had a
        /// row.
        /// </summary>
        public static bool HasField(string query, params SqlParameter[] sqlparameters)
        {
            bool rs = false;
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader(CommandBehavior.SingleResult);
                            rs = dr.Read();
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;                
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Fills a DataTable from the query and returns it. Because rs is assigned after both try
        /// blocks, the result is never null: it is an empty table when the connection or query
        /// fails.
        /// </summary>
        public static DataTable GetTable(string query, params SqlParameter[] sqlparameters)
        {
            DataTable rs = null;
            using (DataTable d_table = new DataTable())
            {
                try
                {
                    using (SqlConnection cn = new SqlConnection(ConnectionString))
                    {
                        cn.Open();
                        using (SqlCommand cm = new SqlCommand(query, cn))
                        {
                            try
                            {
                                if (sqlparameters.Length > 0)
                                {
                                    cm.Parameters.Clear();
                                    cm.Parameters.AddRange(sqlparameters.ToArray());
                                }
                                using (SqlDataAdapter da = new SqlDataAdapter(cm))
                                {
                                    // The adapter reuses the already opened connection, so Fill
                                    // does not open or close a connection of its own.
                                    da.Fill(d_table);
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        ConnectionState = DB_Manager.ConnectionState.Connected;
                    }
                }
                catch (Exception ex)
                {
                    ConnectionState = DB_Manager.ConnectionState.Broken;
                }
                rs = d_table;
            }
            return rs;
        }
        
        /// <summary>
        /// Returns the first column of the first row through ExecuteScalar: null when the query
        /// returns no rows, fails, or cannot connect, and DBNull.Value when that cell is NULL.
        /// Callers here pass the result on to GetString, so both cases reach that extension.
        /// </summary>
        public static object GetField(string query, params SqlParameter[] sqlparameters)
        {
            object rs = null;
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            rs = cm.ExecuteScalar();
                        }
                        catch (Exception ex)
                        {
                            UIMessengerService.PostState("Logger", "LogException", "AuC | On query: " + query + Environment.NewLine + "Parameters: " + Environment.NewLine + sqlparameters.List(), ex);
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }
        
        /// <summary>
        /// Collects the named column from every row as raw objects, DBNull values included. An
        /// error part way, such as a column name that is not in the result, stops the reading and
        /// returns whatever was gathered; for a missing column that is an empty list, since the
        /// first row already throws.
        /// </summary>
        public static List<object> GetColumn(string query, string column_name, params SqlParameter[] sqlparameters)
        {
            List<object> rs = new List<object>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                // The column is looked up by name on each row, so the query may
                                // return other columns in any order.
                                rs.Add(dr[column_name]);
                            }
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Same as GetColumn, but each value passes through GetString before being added.
        /// </summary>
        public static List<string> GetColumnAsStringList(string query, string column_name, params SqlParameter[] sqlparameters)
        {
            List<string> rs = new List<string>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                rs.Add((dr[column_name]).GetString());
                            }
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Adds one entry per row: each value goes through GetString and then ToInt with
        /// default_value as its fallback, so positions in the list line up with rows. For values 3,
        /// x and 7 this overload returns three entries, while the overload without a default
        /// returns 3 and 7 only.
        /// </summary>
        public static List<int> GetColumnAsIntegerList(string query, string column_name, int default_value, params SqlParameter[] sqlparameters)
        {
            List<int> rs = new List<int>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                rs.Add(((dr[column_name]).GetString()).ToInt(default_value));
                            }
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Adds only values that int.TryParse accepts and skips the rest, so the list can be
        /// shorter than the row count and its positions no longer match rows.
        /// </summary>
        public static List<int> GetColumnAsIntegerList(string query, string column_name, params SqlParameter[] sqlparameters)
        {
            List<int> rs = new List<int>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                int i = 0;
                                if (int.TryParse((dr[column_name]).GetString(),out i))
                                    rs.Add(i);
                            }
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        public static List<double> GetColumnAsDoubleList(string query, string column_name, double default_value, params SqlParameter[] sqlparameters)
        {
            List<double> rs = new List<double>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                rs.Add(((dr[column_name]).GetString()).ToDouble(default_value));
                            }
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Keeps only values that double.TryParse accepts; that parse follows the current culture's
        /// number format, so the same text can be read differently on machines with different
        /// regional settings.
        /// </summary>
        public static List<double> GetColumnAsDoubleList(string query, string column_name, params SqlParameter[] sqlparameters)
        {
            List<double> rs = new List<double>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                double d = 0;
                                if (double.TryParse((dr[column_name]).GetString(),out d))
                                {
                                    rs.Add(d);
                                }
                            }
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// One entry per row, each value's text handed to ToBool with default_value as the
        /// fallback.
        /// </summary>
        public static List<bool> GetColumnAsBoolList(string query, string column_name, bool default_value, params SqlParameter[] sqlparameters)
        {
            List<bool> rs = new List<bool>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                rs.Add(((dr[column_name]).GetString()).ToBool(default_value));
                            }
                            dr.Close();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }
        
        /// <summary>
        /// Wraps the command in a DBDataReader, passing -1 as the row-limit argument, while the
        /// connection is still open. The using blocks close the connection and dispose the command
        /// as soon as the constructor returns. The result is null when the connection cannot be
        /// opened or the construction throws.
        /// </summary>
        public static DBDataReader ExecuteReader(string query, params SqlParameter[] sqlparameters)
        {
            DBDataReader rs = null;
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            rs = new DBDataReader(cm,-1);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Same as the overload above, with the caller's max_row passed to DBDataReader instead of
        /// -1.
        /// </summary>
        public static DBDataReader ExecuteReader(string query, int max_row, params SqlParameter[] sqlparameters)
        {
            DBDataReader rs = null;
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            if (sqlparameters.Length > 0)
                            {
                                cm.Parameters.Clear();
                                cm.Parameters.AddRange(sqlparameters.ToArray());
                            }
                            rs = new DBDataReader(cm, max_row);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }
        
        /// <summary>
        /// Stores a setting through the SaveSettings procedure and returns true whenever the
        /// command runs without an exception, regardless of the row count, unlike the wrappers that
        /// test for a count above zero. AddWithValue infers the SQL type of value from its runtime
        /// type.
        /// </summary>
        public static bool SaveSettings(string property, object value)
        {
            bool rs = false;
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = "EXEC dbo.SaveSettings @property, @value";

                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        cm.Parameters.AddWithValue("@property", property);
                        cm.Parameters.AddWithValue("@value", value);
                        try
                        {
                            cm.ExecuteNonQuery();
                            rs = true;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Reads one value from the settings table by property name. A missing property, a failed
        /// query and a failed connection all return an empty string, so callers cannot tell them
        /// apart; when several rows match only the first one read is used.
        /// </summary>
        public static string GetSettings(string property)
        {
            string rs = string.Empty;  
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = "SELECT value FROM settings WHERE property = @property";

                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            cm.Parameters.AddWithValue("@property", property);
                            SqlDataReader dr_settings = cm.ExecuteReader();
                            if (dr_settings.Read())
                            {
                                rs = dr_settings["value"].GetString();
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }catch(Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Reads the guest-login flag from the settings table; no row, a failure or unreadable text
        /// all end with false passed to ToBool as the fallback.
        /// </summary>
        public static bool IsGuestLoginEnabled()
        {
            string query = "SELECT value FROM settings WHERE property = 'is_guest_login_enabled'";
            return (GetField(query).GetString()).ToBool(false);
        }
        #endregion

        #region       >>>Administrator

        #region       ->Utilities

        /// <summary>
        /// Shows the administrator verification UI and returns true if the administrator is confirmed
        /// </summary>
        /// <param name="super_admin_olny">only super administrators are allowed</param>
        /// <returns></returns>
        public static bool VerifyAdmin(bool super_admin_olny = false)
        {
            bool confirmation = false;
            // A missing provider is reported as a critical error and counts as not verified, so
            // callers get false rather than an exception.
            if (AdminVerificationUIProvider == null)
            {
                Notifier.ShowErrorMessage(
                    "No admin verification UI provider is set.",
                    "Critical error");
            }
            else
            {
                confirmation = AdminVerificationUIProvider.VerifyAdmin(super_admin_olny);
            }
            return confirmation;
        }

        /// <summary>
        /// Builds AppUser objects for administrators whose is_super_admin is 0, so the super
        /// administrator never appears in this list. Each row is mapped on its own: a row that
        /// throws is skipped, and a query error returns the administrators mapped before it.
        /// </summary>
        public static List<AppUser> GetAdministratorsList()
        {
            List<AppUser> administrators_list = new List<AppUser>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = "SELECT * FROM administrators WHERE is_super_admin = 0";

                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            SqlDataReader dr = cm.ExecuteReader();

                            while (dr.Read())
                            {
                                try
                                {
                                    AppUser admin = new AppUser(UserType.Administrator);
                                    admin.UserID = dr["admin_id"].GetString();
                                    admin.ScreenName = dr["screen_name"].GetString();
                                    try
                                    {
                                        // A NULL avatar arrives as DBNull, so the byte[] cast
                                        // throws and lands in the catch below just like bytes that
                                        // do not decode as an image; the default photo is used
                                        // only when one has been set.
                                        using (MemoryStream ms = new MemoryStream((byte[])dr["avatar"]))
                                        {
                                            Image i = Image.FromStream(ms);
                                            admin.Avatar = (BitmapImage)i.ToImageSource();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (AppUser.DefaultAdminPhoto != null)
                                            admin.Avatar = AppUser.DefaultAdminPhoto;
                                    }
                                    bool is_enabled = false;
                                    // The enabled value is read through its text: a bit column
                                    // gives True or False, which bool.TryParse accepts, while NULL
                                    // gives an empty string and leaves the account disabled.
                                    bool.TryParse(dr["enabled"].ToString(), out is_enabled);
                                    admin.IsEnabled = is_enabled;
                                    administrators_list.Add(admin);
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return administrators_list;
        }

        /// <summary>
        /// Existence check by administrator ID through HasField; a query error also comes back as
        /// false.
        /// </summary>
        public static bool DoesAdminExists(string AdminID)
        {
            string query = "SELECT * FROM administrators WHERE admin_id = @admin_id";

            return HasField(query,
                new SqlParameter("@admin_id", AdminID)
                );
        }
        #endregion

        #region       ->Login

        /// <summary>
        /// Asks the VerifySuperAdmin scalar function to check the ID and password and returns its
        /// result as text; what that text means is defined by the function. A failure returns
        /// whatever GetString yields for null.
        /// </summary>
        public static string VerifySuperAdminLogin(string admin_id, string password)
        {
            string query = "SELECT dbo.VerifySuperAdmin(@admin_id, @password)";
            SqlParameter[] parameters = {
                new SqlParameter("@admin_id",admin_id),
                new SqlParameter("@password",password) 
            };
            return (GetField(query, parameters).GetString());
        }

        /// <summary>
        /// Same as the super administrator check, against the VerifyAdmin function.
        /// </summary>
        public static string VerifyAdminLogin(string admin_id, string password)
        {
            string query = "SELECT dbo.VerifyAdmin(@admin_id, @password)";
            SqlParameter[] parameters = {
                new SqlParameter("@admin_id",admin_id),
                new SqlParameter("@password",password)
            };
            return (GetField(query, parameters).GetString());
        }
        #endregion

        #region       ->Account management

        /// <summary>
        /// Reads the first administrator row flagged is_super_admin = 1. When there is none, or the
        /// query fails, the returned AppUser still exists but has no ID, screen name or avatar set
        /// by this method.
        /// </summary>
        public static AppUser GetSuperAdminAccountInfo()
        {
            AppUser rs = new AppUser(UserType.Administrator);
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = "SELECT * FROM administrators WHERE is_super_admin = 1";

                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            SqlDataReader dr = cm.ExecuteReader();

                            if (dr.Read())
                            {
                                rs.UserID = dr["admin_id"].GetString();
                                rs.ScreenName = dr["screen_name"].GetString();                                
                                try
                                {
                                    using (MemoryStream ms = new MemoryStream((byte[])dr["avatar"]))
                                    {
                                        Image i = Image.FromStream(ms);
                                        rs.Avatar = (BitmapImage)i.ToImageSource();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (AppUser.DefaultAdminPhoto != null)
                                        rs.Avatar = AppUser.DefaultAdminPhoto;
                                }
                            }
                            dr.Close();
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return rs;
        }

        /// <summary>
        /// Creates an administrator through the AddAdministrator procedure; the password is passed
        /// as given, and anything done to it is up to the procedure. True only when the procedure
        /// reports affected rows.
        /// </summary>
        public static bool AddAdministrator(string AdminID, string Password, string ScreenName)
        {
            string query = "EXEC dbo.AddAdministrator @admin_id, @password, @screen_name;";

            SqlParameter[] parameters = {
                new SqlParameter("@admin_id", AdminID),
                new SqlParameter("@password", Password),
                new SqlParameter("@screen_name", ScreenName)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// The SQL takes old ID, old password, new ID and new password in that order, which differs
        /// from the method's argument order; the parameters are bound by name, so both orders stay
        /// consistent.
        /// </summary>
        public static bool ChangeAdminCredentials(string OldAdminID, string NewAdminID, string OldPassword, string NewPassword)
        {
            string query = "EXEC dbo.ChangeAdminCredentials @old_admin_id, @old_password, @new_admin_id, @new_password";

            SqlParameter[] parameters = {
                new SqlParameter("@old_admin_id", OldAdminID),
                new SqlParameter("@old_password", OldPassword),
                new SqlParameter("@new_admin_id", NewAdminID),
                new SqlParameter("@new_password", NewPassword)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Renames an administrator through the ChangeAdminID procedure; true only when rows were
        /// affected.
        /// </summary>
        public static bool ChangeAdminID(string OldAdminID, string NewAdminID)
        {
            string query = "EXEC dbo.ChangeAdminID @old_admin_id,  @new_admin_id";

            SqlParameter[] parameters = {
                new SqlParameter("@old_admin_id", OldAdminID),
                new SqlParameter("@new_admin_id", NewAdminID)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// The old password is sent along so the procedure can check it before storing the new one.
        /// </summary>
        public static bool ChangeAdminPassword(string AdminID, string OldPassword, string NewPassword)
        {
            string query = "EXEC dbo.ChangeAdminPassword @admin_id, @old_password, @new_password";

            SqlParameter[] parameters = {
                new SqlParameter("@admin_id", AdminID),
                new SqlParameter("@old_password", OldPassword),
                new SqlParameter("@new_password", NewPassword)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        public static bool ResetAdminPassword(string AdminID, string Password="1234")
        {
            string query = "BEGIN TRANSACTION\r\n" +
            "UPDATE administrators SET password = HASHBYTES('MD5', @password) WHERE admin_id = @admin_id; \r\n" +
            "IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            SqlParameter[] parameters = {
                new SqlParameter("@admin_id", AdminID),
                new SqlParameter("@password", SqlDbType.VarChar){Value=Password}
            };

            // An unknown admin ID updates no rows, so the result is false without any error.
            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Enables or disables an administrator; the bool is inferred as a bit parameter.
        /// </summary>
        public static bool ChangeAdminStatus(string AdminID, bool Enabled)
        {
            string query = "EXEC dbo.ChangeAdminStatus @admin_id, @enabled;";

            SqlParameter[] parameters = {
                new SqlParameter("@admin_id", AdminID),
                new SqlParameter("@enabled", Enabled)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// The is_super_admin = 0 condition means a super administrator's ID deletes nothing and
        /// returns false, just like an unknown ID.
        /// </summary>
        public static bool DeleteAdministrator(string AdminID)
        {
            string query = "BEGIN TRANSACTION; " +
            "DELETE FROM administrators WHERE admin_id = @admin_id AND is_super_admin = 0; " +
            "IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            SqlParameter[] parameters = {
                new SqlParameter("@admin_id", AdminID)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Returns the screen name as text through GetString; an unknown ID gives whatever
        /// GetString yields for null.
        /// </summary>
        public static string GetAdminScreenName(string AdminID)
        {
            string query = "SELECT screen_name FROM administrators WHERE admin_id = @admin_id";

            return GetField(query, new SqlParameter("@admin_id", AdminID)).GetString();
        }

        /// <summary>
        /// Returns the stored avatar decoded into a WPF image, or DefaultAdminPhoto when the ID is
        /// unknown, the avatar is NULL or the bytes do not decode. If no default photo is set in
        /// those cases, a new empty BitmapImage is returned instead of null.
        /// </summary>
        public static ImageSource GetAdminAvatar(string AdminID)
        {
            BitmapImage avatar = new BitmapImage();

            string query = "SELECT avatar FROM administrators WHERE admin_id = @admin_id";
            object o = GetField(query, new SqlParameter("@admin_id", AdminID));
            if (o != null)
            {
                try
                {
                    using (MemoryStream ms = new MemoryStream((byte[])o))
                    {
                        Image i = Image.FromStream(ms);
                        // ToImageSource is cast to BitmapImage; any other ImageSource type would
                        // throw here and go to the default-photo fallback.
                        avatar = (BitmapImage)i.ToImageSource();
                    }
                }
                catch (Exception ex)
                {
                    if (AppUser.DefaultAdminPhoto != null)
                        avatar = AppUser.DefaultAdminPhoto;
                }
            }
            else if (AppUser.DefaultAdminPhoto != null)
            {
                avatar = AppUser.DefaultAdminPhoto;
            }
            return avatar;
        }

        /// <summary>
        /// The stored flag passes through GetString and ToBool with false as the fallback, which is
        /// also the answer for an unknown ID, where GetField returns null.
        /// </summary>
        public static bool IsSuperAdmin(string AdminID)
        {
            string query = "SELECT is_super_admin FROM administrators WHERE admin_id = @admin_id";

            return (GetField(query, new SqlParameter("@admin_id", AdminID)).GetString().ToBool(false));
        }

        public static bool SetAdminScreenName(string AdminID, string ScreenName)
        {
            // The tab after the procedure name is ordinary whitespace to SQL Server.
            string query = "EXEC dbo.SetAdminScreenName\t@admin_id, @screen_name";

            SqlParameter[] parameters = {
                new SqlParameter("@admin_id", AdminID),
                new SqlParameter("@screen_name", ScreenName)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// A null image is sent as SQL NULL through SqlBytes.Null; otherwise the GetBytes output is
        /// sent as SqlDbType.Image.
        /// </summary>
        public static bool SetAdminAvatar(string AdminID, Image Avatar)
        {
            string query = "EXEC dbo.SetAdminAvatar\t@admin_id, @avatar";

            SqlParameter param_avatar = new SqlParameter("@avatar", SqlDbType.Image);

            if (Avatar == null)
            {
                param_avatar.Value = System.Data.SqlTypes.SqlBytes.Null;
            }
            else
                param_avatar.Value = Avatar.GetBytes();

            SqlParameter[] parameters = {
                new SqlParameter("@admin_id", AdminID),
                param_avatar
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }        

        #endregion

        #endregion

        #region       >>>User

        /// <summary>
        /// Works like GetAdministratorsList, but over every row of users, typed PrivilegedUser and
        /// falling back to DefaultUserPhoto. LoadPrivileges runs once per user while this reader is
        /// still open, and any exception it throws drops that user from the list.
        /// </summary>
        public static List<AppUser> GetUsersList()
        {
            List<AppUser> users_list = new List<AppUser>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = "SELECT * FROM users";

                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            SqlDataReader dr = cm.ExecuteReader();

                            while (dr.Read())
                            {
                                try
                                {
                                    AppUser user = new AppUser(UserType.PrivilegedUser);
                                    user.UserID = dr["user_id"].GetString();
                                    user.ScreenName = dr["screen_name"].GetString();
                                    try
                                    {
                                        using (MemoryStream ms = new MemoryStream((byte[])dr["avatar"]))
                                        {
                                            Image i = Image.FromStream(ms);
                                            user.Avatar = (BitmapImage)i.ToImageSource();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (AppUser.DefaultUserPhoto != null)
                                            user.Avatar = AppUser.DefaultUserPhoto;
                                    }
                                    bool is_enabled = false;
                                    bool.TryParse(dr["enabled"].ToString(), out is_enabled);
                                    user.IsEnabled = is_enabled;
                                    // Privileges are loaded before the user is added, so an
                                    // exception here skips the user rather than listing them with
                                    // no privileges.
                                    user.LoadPrivileges();
                                    users_list.Add(user);
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return users_list;
        }    

        /// <summary>
        /// Reads the user-login flag from the settings table, with false for no row, a failure or
        /// unreadable text.
        /// </summary>
        public static bool IsUserLoginEnabled()
        {
            string query = "SELECT value FROM settings WHERE property = 'is_user_login_enabled'";

            return (GetField(query).GetString()).ToBool(false);
        }

        /// <summary>
        /// The flag is sent as the text True or False from bool.ToString, not as a bit.
        /// </summary>
        public static bool SetUserLoginAbility(bool IsLoginEnabled)
        {
            string query = "EXEC dbo.SetUserLoginAbility @login_enabled";

            SqlParameter[] parameters = {
                new SqlParameter("@login_enabled", IsLoginEnabled.ToString())
             };
            return ExecuteNonQuery(query, parameters) > 0;
        }
        #region       ->Login
        /// <summary>
        /// Checks a user ID and password with the VerifyUser scalar function and returns its result
        /// as text.
        /// </summary>
        public static string VerifyUserLogin(string user_id, string password)
        {
            string query = "SELECT dbo.VerifyUser(@user_id, @password)";

            SqlParameter[] parameters = {
                new SqlParameter("@user_id",user_id),
                new SqlParameter("@password",password)
            };

            return (GetField(query, parameters).GetString());
        }
        #endregion

        #region       ->Account management

        /// <summary>
        /// Existence check by user ID through HasField; a query error also comes back as false.
        /// </summary>
        public static bool DoesUserExists(string UserID)
        {
            string query = "SELECT * FROM users WHERE user_id = @user_id";

            return HasField(query,
                new SqlParameter("@user_id", UserID)
                );
        }

        /// <summary>
        /// Privileges travel as an Xml-typed parameter, so the text must be well-formed XML for the
        /// server to accept it; a rejected call is logged and returns false like any other command
        /// error.
        /// </summary>
        public static bool AddUser(string UserID, string Password, string ScreenName, string PrivilegesXML)
        {
            string query = "EXEC dbo.AddUser @user_id, @password, @screen_name, @privileges";

            SqlParameter[] parameters = {
                new SqlParameter("@user_id", UserID),
                new SqlParameter("@password", Password),
                new SqlParameter("@screen_name", ScreenName),
                new SqlParameter("@privileges", PrivilegesXML){ SqlDbType = System.Data.SqlDbType.Xml}
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// As with administrators, the SQL order is old ID, old password, new ID, new password,
        /// bound by name.
        /// </summary>
        public static bool ChangeUserCredentials(string OldUserID, string NewUserID, string OldPassword, string NewPassword)
        {
            string query = "EXEC dbo.ChangeUserCredentials @old_user_id, @old_password, @new_user_id, @new_password";

            SqlParameter[] parameters = {
                new SqlParameter("@old_user_id", OldUserID),
                new SqlParameter("@old_password", OldPassword),
                new SqlParameter("@new_user_id", NewUserID),
                new SqlParameter("@new_password", NewPassword)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Renames a user through the ChangeUserID procedure; true only when rows were affected.
        /// </summary>
        public static bool ChangeUserID(string OldUserID, string NewUserID)
        {
            string query = "EXEC dbo.ChangeUserID @old_user_id,  @new_user_id";

            SqlParameter[] parameters = {
                new SqlParameter("@old_user_id", OldUserID),
                new SqlParameter("@new_user_id", NewUserID)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// The old password is sent along so the procedure can check it before storing the new one.
        /// </summary>
        public static bool ChangeUserPassword(string UserID, string OldPassword, string NewPassword)
        {
            string query = "EXEC dbo.ChangeUserPassword @user_id, @old_password, @new_password";

            SqlParameter[] parameters = {
                new SqlParameter("@user_id", UserID),
                new SqlParameter("@old_password", OldPassword),
                new SqlParameter("@new_password", NewPassword)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Same server-side MD5 reset as for administrators, but the password parameter has no
        /// explicit type; a .NET string is inferred as NVarChar, so HASHBYTES works on its UTF-16
        /// bytes rather than single-byte characters.
        /// </summary>
        public static bool ResetUserPassword(string UserID, string Password="123456")
        {
            string query = "BEGIN TRANSACTION; \r\n" +
                            "UPDATE users SET password = HASHBYTES('MD5',@password) WHERE user_id = @user_id; \r\n" +
                            "IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            SqlParameter[] parameters = {
                new SqlParameter("@user_id", UserID),
                new SqlParameter("@password", Password)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Enables or disables a user; the bool is inferred as a bit parameter.
        /// </summary>
        public static bool ChangeUserStatus(string UserID, bool Enabled)
        {
            string query = "EXEC dbo.ChangeUserStatus @user_id, @enabled;";

            SqlParameter[] parameters = {
                new SqlParameter("@user_id", UserID),
                new SqlParameter("@enabled", Enabled)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Unlike DeleteAdministrator there is no extra guard condition: any row matching the user
        /// ID is removed inside the transaction.
        /// </summary>
        public static bool DeleteUser(string UserID)
        {
            string query = "BEGIN TRANSACTION; \r\n" +
                            "DELETE FROM users WHERE user_id = @user_id; \r\n" +
                            "IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            SqlParameter[] parameters = {
                new SqlParameter("@user_id", UserID)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Returns the user's screen name as text; an unknown ID gives whatever GetString yields
        /// for null.
        /// </summary>
        public static string GetUserScreenName(string UserID)
        {
            string query = "SELECT screen_name FROM users WHERE user_id = @user_id";

            return GetField(query, new SqlParameter("@user_id", UserID)).GetString();
        }

        /// <summary>
        /// Same decode-or-fallback rules as GetAdminAvatar, using DefaultUserPhoto, and again a new
        /// empty BitmapImage when no default is set.
        /// </summary>
        public static ImageSource GetUserAvatar(string UserID)
        {
            BitmapImage avatar = new BitmapImage();

            string query = "SELECT avatar FROM users WHERE user_id = @user_id";
            object o = GetField(query, new SqlParameter("@user_id", UserID));
            if (o != null)
            {
                try
                {
                    using (MemoryStream ms = new MemoryStream((byte[])o))
                    {
                        Image i = Image.FromStream(ms);
                        avatar = (BitmapImage)i.ToImageSource();
                    }
                }
                catch (Exception ex)
                {
                    if (AppUser.DefaultUserPhoto != null)
                        avatar = AppUser.DefaultUserPhoto;
                }
            }
            else if (AppUser.DefaultUserPhoto != null)
            {
                avatar = AppUser.DefaultUserPhoto;
            }
            return avatar;
        }
        /// <summary>
        /// Renames the user's display name through the SetUserScreenName procedure.
        /// </summary>
        public static bool SetUserScreenName(string UserID, string ScreenName)
        {
            string query = "EXEC dbo.SetUserScreenName @user_id, @screen_name";

            SqlParameter[] parameters = {
                new SqlParameter("@user_id", UserID),
                new SqlParameter("@screen_name", ScreenName)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// A null image is sent as SQL NULL; otherwise the GetBytes output is sent as
        /// SqlDbType.Image.
        /// </summary>
        public static bool SetUserAvatar(string UserID, Image Avatar)
        {
            string query = "EXEC dbo.SetUserAvatar\t@user_id, @avatar";

            SqlParameter param_avatar = new SqlParameter("@avatar", SqlDbType.Image);

            if (Avatar == null)
            {
                param_avatar.Value = System.Data.SqlTypes.SqlBytes.Null;
            }
            else
                param_avatar.Value = Avatar.GetBytes();

            SqlParameter[] parameters = {
                new SqlParameter("@user_id", UserID),
                param_avatar
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        #endregion

        #region       ->User privileges

        /// <summary>
        /// Reads privilege keys from the LoadUserPrivileges table function and keeps only keys
        /// present in UserPrivileges.Privileges, each once, in first-seen order. For rows A, A and
        /// Z where Z is not a known key, the result is just A. A failure returns the keys collected
        /// so far.
        /// </summary>
        public static List<string> LoadUserPrivileges(string user_id)
        {
            List<string> privileges = new List<string>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = "Select privilege FROM dbo.LoadUserPrivileges(@user_id)";

                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        // The user ID parameter is typed VarChar explicitly here instead of being
                        // inferred from the string.
                        cm.Parameters.Add("@user_id", SqlDbType.VarChar);
                        cm.Parameters["@user_id"].Value = user_id;
                        try
                        {
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                string privilege_key = dr["privilege"].ToString();
                                // The Contains check on the list is linear, which keeps duplicates
                                // out while preserving the order rows arrived in.
                                if (UserPrivileges.Privileges.ContainsKey(privilege_key) && !privileges.Contains(privilege_key))
                                    privileges.Add(privilege_key);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return privileges;
        }

        /// <summary>
        /// Replaces a user's privileges with the given XML, sent as an Xml-typed parameter.
        /// </summary>
        public static bool SetUserPrivileges(string UserID, string PrivilegesXML)
        {
            string query = "EXEC dbo.SetUserPrivileges @user_id, @privileges";

            SqlParameter[] parameters = {
                new SqlParameter("@user_id", UserID),
                new SqlParameter("@privileges", PrivilegesXML){ SqlDbType = SqlDbType.Xml}
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }
        #endregion

        #endregion

        #region       >>>Teacher

        /// <summary>
        /// Reads the teacher-login flag from the settings table, with false for no row, a failure
        /// or unreadable text.
        /// </summary>
        public static bool IsTeacherLoginEnabled()
        {
            string query = "SELECT value FROM settings WHERE property = 'is_teacher_login_enabled'";
            return (GetField(query).GetString()).ToBool(false);
        }

        /// <summary>
        /// The flag is sent as the text True or False, as for users.
        /// </summary>
        public static bool SetTeacherLoginAbility(bool IsLoginEnabled)
        {
            string query = "EXEC dbo.SetTeacherLoginAbility\t@login_enabled";
            SqlParameter[] parameters = {
                new SqlParameter("@login_enabled", IsLoginEnabled.ToString())
             };
            return ExecuteNonQuery(query, parameters) > 0;
        }

        #region       ->Login
        /// <summary>
        /// Teachers are identified by an integer index, typed Int, instead of an ID string; the
        /// password is sent as given, without the Encrypt step used for students.
        /// </summary>
        public static string VerifyTeacherLogin(int index, string password)
        {
            string query = "SELECT dbo.VerifyTeacher(@teacher_index, @password)";

            SqlParameter[] parameters = {
                new SqlParameter("@teacher_index",index){ SqlDbType= System.Data.SqlDbType.Int},
                new SqlParameter("@password",password)
            };

            return (GetField(query, parameters).GetString());
        }
        #endregion

        #region       ->Teacher privileges

        /// <summary>
        /// Same filtering and de-duplication as LoadUserPrivileges, checked against
        /// TeacherPrivileges.Privileges. The function takes no argument, matching
        /// SetTeachersPrivileges, which stores one set under the teacher role.
        /// </summary>
        public static List<string> LoadTeachersPrivileges()
        {
            List<string> privileges = new List<string>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = "Select privilege FROM dbo.LoadTeachersPrivileges()";

                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                string privilege_key = dr["privilege"].ToString();
                                if (TeacherPrivileges.Privileges.ContainsKey(privilege_key) && !privileges.Contains(privilege_key))
                                    privileges.Add(privilege_key);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return privileges;
        }

        /// <summary>
        /// The role is fixed in the SQL as the literal teacher; SetStudentsPrivileges calls the
        /// same procedure with student.
        /// </summary>
        public static bool SetTeachersPrivileges(string PrivilegesXML)
        {
            string query = "EXEC dbo.SetPrivileges 'teacher', @privileges";

            SqlParameter[] parameters = {
                new SqlParameter("@privileges", PrivilegesXML){ SqlDbType = System.Data.SqlDbType.Xml}
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }
        #endregion

        #region       ->Account management

        /// <summary>
        /// Creates the login for the teacher record with the given index; the password is passed as
        /// given.
        /// </summary>
        public static bool AddTeacherAccount(int db_index, string Password = "123456")
        {
            string query = "EXEC dbo.AddTeacherAccount @index, @password;";
            SqlParameter[] parameters = {
                new SqlParameter("@index", db_index),
                new SqlParameter("@password", Password)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// The old password is sent along for the procedure to check; neither password is encrypted
        /// here.
        /// </summary>
        public static bool ChangeTeacherPassword(int Index, string OldPassword, string NewPassword)
        {
            string query = "EXEC dbo.ChangeTeacherPassword @index, @old_password, @new_password";

            SqlParameter[] parameters = {
                new SqlParameter("@index", Index),
                new SqlParameter("@old_password", OldPassword),
                new SqlParameter("@new_password", NewPassword)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Sets a new password for the teacher index through the ResetTeacherPassword procedure,
        /// without the old one.
        /// </summary>
        public static bool ResetTeahcerPassword(int Index, string Password="123456")
        {
            string query = "EXEC dbo.ResetTeacherPassword @index, @password";

            SqlParameter[] parameters = {
                new SqlParameter("@index", Index),
                new SqlParameter("@password", Password)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Enables or disables a teacher login by index.
        /// </summary>
        public static bool ChangeTeacherStatus(int Index, bool Enabled)
        {
            string query = "EXEC dbo.ChangeTeacherStatus @index, @enabled;";

            SqlParameter[] parameters = {
                new SqlParameter("@index", Index),
                new SqlParameter("@enabled", Enabled)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }
        
        /// <summary>
        /// Deletes every teacher account whose index is not in the given list, which is passed as a
        /// table-valued parameter of type dbo.IntArrayType. For indices 3 and 5, the accounts for 3
        /// and 5 stay and all others go. The result is true only when at least one row was deleted,
        /// so a list that already covers every account returns false.
        /// </summary>
        public static bool DeleteUnreferencedTeacherAccounts(List<int> TeacherIndices)
        {
            string query = "BEGIN TRANSACTION\r\n" +
                            " DELETE FROM teacher_accounts " +
                            " WHERE teacher_index NOT IN \r\n" +
                            " (SELECT t2d.item FROM @t2d as t2d)\r\n" +
            "IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            var metaData = new Microsoft.SqlServer.Server.SqlMetaData("Item", SqlDbType.Int);
            // Select is lazy: the records are produced when SqlClient enumerates the parameter
            // during execution, and every record shares the single Item column definition.
            var sqlDataRecords = TeacherIndices.Select(t =>
                                            {
                                                var sqlDataRecord = new Microsoft.SqlServer.Server.SqlDataRecord(metaData);
                                                sqlDataRecord.SetInt32(0, t);
                                                return sqlDataRecord;
                                            });

            SqlParameter[] parameters = {
                new SqlParameter("@t2d", sqlDataRecords) { SqlDbType = SqlDbType.Structured, TypeName = "dbo.IntArrayType" }
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }
        #endregion

        #endregion

        #region       >>>Students

        /// <summary>
        /// Reads the student-login flag from the settings table, with false for no row, a failure
        /// or unreadable text.
        /// </summary>
        public static bool IsStudentLoginEnabled()
        {
            string query = "SELECT value FROM settings WHERE property = 'is_student_login_enabled'";
            return (GetField(query).GetString()).ToBool(false);
        }

        /// <summary>
        /// The flag is sent as the text True or False, as for users and teachers.
        /// </summary>
        public static bool SetStudentLoginAbility(bool IsLoginEnabled)
        {
            string query = "EXEC dbo.SetStudentLoginAbility\t@login_enabled";
            SqlParameter[] parameters = {
                new SqlParameter("@login_enabled", IsLoginEnabled.ToString())
             };
            return ExecuteNonQuery(query, parameters) > 0;
        }

        #region       ->Login
        /// <summary>
        /// Unlike the teacher check, the password passes through Encrypt with PasswordEncryptionKey
        /// before it is sent; AddStudentAccount, ChangeStudentPassword and ResetStudentPassword
        /// apply the same key, so all four send the password in the same form.
        /// </summary>
        public static string VerifyStudentLogin(int index, string password)
        {
            string query = "SELECT dbo.VerifyStudent(@student_index, @password)";

            SqlParameter[] parameters = {
                new SqlParameter("@student_index",index){ SqlDbType= System.Data.SqlDbType.Int},
                new SqlParameter("@password",password.Encrypt(PasswordEncryptionKey))
            };

            return (GetField(query, parameters).GetString());
        }
        #endregion

        #region       ->Student privileges

        /// <summary>
        /// Same filtering and de-duplication as the teacher version, checked against
        /// StudentPrivileges.Privileges.
        /// </summary>
        public static List<string> LoadStudentsPrivileges()
        {
            List<string> privileges = new List<string>();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();

                    string query = "Select privilege FROM dbo.LoadStudentsPrivileges()";

                    using (SqlCommand cm = new SqlCommand(query, cn))
                    {
                        try
                        {
                            SqlDataReader dr = cm.ExecuteReader();
                            while (dr.Read())
                            {
                                string privilege_key = dr["privilege"].ToString();
                                if (StudentPrivileges.Privileges.ContainsKey(privilege_key) && !privileges.Contains(privilege_key))
                                    privileges.Add(privilege_key);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    ConnectionState = DB_Manager.ConnectionState.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = DB_Manager.ConnectionState.Broken;
            }
            return privileges;
        }

        /// <summary>
        /// The role is fixed in the SQL as the literal student.
        /// </summary>
        public static bool SetStudentsPrivileges(string PrivilegesXML)
        {
            string query = "EXEC dbo.SetPrivileges 'student', @privileges";

            SqlParameter[] parameters = {
                new SqlParameter("@privileges", PrivilegesXML){ SqlDbType = System.Data.SqlDbType.Xml}
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }
        #endregion

        #region       ->Account management

        /// <summary>
        /// Creates the login for the student record with the given index; the password is encrypted
        /// with PasswordEncryptionKey before being sent, as in the other student methods.
        /// </summary>
        public static bool AddStudentAccount(int db_index, string Password = "123456")
        {
            string query = "EXEC dbo.AddStudentAccount @index, @password;";
            SqlParameter[] parameters = {
                new SqlParameter("@index", db_index),
                new SqlParameter("@password", LORVOTIA.Extensions.
                SecurityExtensions.Encrypt(Password, PasswordEncryptionKey))
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Both the old and the new password are encrypted with the same key, so the procedure
        /// compares and stores values in the form the login check sends.
        /// </summary>
        public static bool ChangeStudentPassword(int Index, string OldPassword, string NewPassword)
        {
            string query = "EXEC dbo.ChangeStudentPassword @index, @old_password, @new_password";

            SqlParameter[] parameters = {
                new SqlParameter("@index", Index),
                new SqlParameter("@old_password", OldPassword.Encrypt(PasswordEncryptionKey)),
                new SqlParameter("@new_password", NewPassword.Encrypt(PasswordEncryptionKey))
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// The reset value is encrypted with the same key before being sent.
        /// </summary>
        public static bool ResetStudentPassword(int Index, string Password="123456")
        {
            string query = "EXEC dbo.ResetStudentPassword @index, @password";

            SqlParameter[] parameters = {
                new SqlParameter("@index", Index),
                new SqlParameter("@password", Password.Encrypt(PasswordEncryptionKey))
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }

        /// <summary>
        /// Enables or disables a student login by index.
        /// </summary>
        public static bool ChangeStudentStatus(int Index, bool Enabled)
        {
            string query = "EXEC dbo.ChangeStudentStatus @index, @enabled;";

            SqlParameter[] parameters = {
                new SqlParameter("@index", Index),
                new SqlParameter("@enabled", Enabled)
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }
      
        /// <summary>
        /// Same table-valued delete as DeleteUnreferencedTeacherAccounts, applied to student
        /// accounts: indices not in the list lose their accounts, and true means at least one row
        /// was deleted.
        /// </summary>
        public static bool DeleteUnreferencedStudentAccounts(List<int> StudentIndices)
        {
            string query = "BEGIN TRANSACTION\r\n" +
                            " DELETE FROM student_accounts " +
                            " WHERE student_index NOT IN \r\n" +
                            " (SELECT s2d.item FROM @s2d as s2d)\r\n" +
            "IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";

            var metaData = new Microsoft.SqlServer.Server.SqlMetaData("Item", SqlDbType.Int);
            var sqlDataRecords = StudentIndices.Select(t =>
                                            {
                                                var sqlDataRecord = new Microsoft.SqlServer.Server.SqlDataRecord(metaData);
                                                sqlDataRecord.SetInt32(0, t);
                                                return sqlDataRecord;
                                            });

            SqlParameter[] parameters = {
                new SqlParameter("@s2d", sqlDataRecords) { SqlDbType = SqlDbType.Structured, TypeName = "dbo.IntArrayType" }
            };

            return (ExecuteNonQuery(query, parameters) > 0);
        }
        #endregion

        #endregion     

        #region       >>>Events log

        /// <summary>
        /// Appends one event row through the AddEventToLog procedure; all five values are sent as
        /// given, with their SQL types inferred from the strings.
        /// </summary>
        public static bool AddEventToLog(string EventType,
            string UserType, string UserID,
            string DeviceInfo, string ExtraInfo
            )
        {
            string query = "EXEC dbo.AddEventToLog @et, @ut, @uid, @di, @ei";

            SqlParameter[] parameters = {
                new SqlParameter("@et", EventType),
                new SqlParameter("@ut", UserType),
                new SqlParameter("@uid", UserID),
                new SqlParameter("@di", DeviceInfo),
                new SqlParameter("@ei", ExtraInfo)
            };

            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// Returns a data table containing events with the given criteria
        /// </summary>
        /// <param name="EventType"></param>
        /// <param name="UserType"></param>
        /// <param name="UserID"></param>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="page_number">If the number is 0, it will return all</param>
        /// <returns></returns>
        public static DataTable LoadEventLog(string EventType,
                    string UserType, string UserID,
                    DateTime? FromDate, DateTime? ToDate, int page_number)
        {
            string query = "SELECT * FROM dbo.LoadEventLog (@et, @ut, @uid, @df, @dt, @pn)";

            // A missing bound falls back to the current date: FromDate goes through EarliestHour
            // and ToDate through LatestHour, and a null bound uses DateTime.Now in their place, so
            // two nulls use today's date for both ends.
            SqlParameter[] parameters = {
                new SqlParameter("@et", EventType),
                new SqlParameter("@ut", UserType),
                new SqlParameter("@uid", UserID),
                new SqlParameter("@df", (FromDate.HasValue?FromDate.Value.EarliestHour() : DateTime.Now.EarliestHour())),
                new SqlParameter("@dt", (ToDate.HasValue?ToDate.Value.LatestHour() : DateTime.Now.LatestHour())),
                new SqlParameter("@pn", page_number)
            };
            // GetTable never returns null, so a failed query yields an empty table rather than an
            // error.
            return GetTable(query, parameters);
        }

        /// <summary>
        /// Counts the events matching the same filters and date handling as LoadEventLog, without a
        /// page number; any failure comes back as 0 through ToInt.
        /// </summary>
        public static int CountEventLog(string EventType,
                    string UserType, string UserID,
                    DateTime? FromDate, DateTime? ToDate)
        {
            string query = "SELECT dbo.CountEventLog(@et, @ut, @uid, @df, @dt)";

            SqlParameter[] parameters = {
                new SqlParameter("@et", EventType),
                new SqlParameter("@ut", UserType),
                new SqlParameter("@uid", UserID),
                new SqlParameter("@df", (FromDate.HasValue?FromDate.Value.EarliestHour() : DateTime.Now.EarliestHour())),
                new SqlParameter("@dt", (ToDate.HasValue?ToDate.Value.LatestHour() : DateTime.Now.LatestHour()))
            };
            return GetField(query, parameters).GetString().ToInt(0);
        }

        #endregion

        #region       >>>Database

        /// <summary>
        /// Compares the DBSyncKey stored in this credential database's settings table with the
        /// DBSyncKey held by SettingsManager under DB. Both must be non-empty after trimming and
        /// match exactly, case included, so a missing key on either side counts as a mismatch.
        /// </summary>
        public static bool CheckIntegrityWithMainDatabase()
        {
            bool rs = false;
            string local_key=GetSettings("DBSyncKey").Trim();
            string db_key=SettingsManager.GetSettings("DB", "DBSyncKey").Trim();
            if (!string.IsNullOrEmpty(local_key) && !string.IsNullOrEmpty(db_key) && local_key == db_key)
            {
                rs = true;
            }
            return rs;
        }

        /// <summary>
        /// Performs a full SMO backup of the database ConnectionString points at into a single
        /// file. The databaseName argument is replaced by the connection's current catalog before
        /// use, so the value passed in has no effect. Returns true once SqlBackup returns, and
        /// false, after ShowOnDebug, on any exception.
        /// </summary>
        public static bool BackupDatabase(string description, string databaseName,string media_password, string destinationPath)
        {
            try
            {
                // Folder permissions are set first so SQL Server's local groups have full control
                // of the destination folder before the server writes the file there; a missing
                // folder is created on the way.
                SetFolderPermissions((new FileInfo(destinationPath)).DirectoryName);
                // Define a Backup object variable. 
                Backup sqlBackup = new Backup();

                // Specify the type of backup, the description, the name, and the database to be backed up.
                sqlBackup.Action = BackupActionType.Database;
                sqlBackup.BackupSetDescription = description;
                sqlBackup.BackupSetName = "Archive";
                // With no media password the backup is written without one; when one is set, the
                // same password has to be given to RestoreBackup.
                if(!string.IsNullOrEmpty(media_password))
                    sqlBackup.SetPassword(media_password);
                // Declare a BackupDeviceItem by supplying the backup device file name in the constructor, and the type of device is a file.
                BackupDeviceItem deviceItem = new BackupDeviceItem(destinationPath, DeviceType.File);

                // Connect to the database server
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    // The plain connection is opened only to learn the catalog name; for the
                    // attached-file string that is the name the server gave the attached database.
                    cn.Open();
                    // Reflect the database to be backed up in the BackupDatabaseName property of the Database conected object
                    databaseName = cn.Database;
                    // Get the Database object for the connected database.
                    ServerConnection serverConnection = new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = cn.Database, AttachDBFilename = string.Empty, Encrypt = false }.ConnectionString));
                    Server server=new Server(serverConnection);
                    // The catalog name is looked up in the server's database collection and its
                    // Name is used, so the backup targets exactly the database SMO knows by that
                    // name.
                    Database db = server.Databases[databaseName];
                    // Back up the full database.
                    sqlBackup.Database = db.Name;

                    // Specify appropriate options to create independent backups.
                    sqlBackup.Initialize = true;
                    // Checksum verifies pages as they are written, and ContinueAfterError keeps
                    // the backup going past checksum errors instead of stopping.
                    sqlBackup.Checksum = true;
                    sqlBackup.ContinueAfterError = true;

                    // Add the device to the Backup object.
                    sqlBackup.Devices.Add(deviceItem);
                    // Set the Incremental property to False to specify that this is a full database backup.
                    sqlBackup.Incremental = false;

                    // Expiration is now plus DatabaseExpirationPeriod days, which is 4380 days
                    // with the default value.
                    sqlBackup.ExpirationDate = DateTime.Now.AddDays(DatabaseExpirationPeriod);
                    //Specify that the log must be truncated after the backup is complete.
                    sqlBackup.LogTruncation = BackupTruncateLogType.Truncate;
                    // Initialize, set above, overwrites any backup sets already in the file, so
                    // each file holds one backup; FormatMedia stays false, so the media header is
                    // not rewritten.
                    sqlBackup.FormatMedia = false;
                    // Wire up the event handler and then perform the backup.
                    sqlBackup.PercentComplete += new PercentCompleteEventHandler(SQLBackup_PercentComplete);
                    // Progress is reported at every 1 percent step, so the handler can be called
                    // up to 100 times.
                    sqlBackup.PercentCompleteNotification = 1;
                    sqlBackup.Complete += new Microsoft.SqlServer.Management.Common.ServerMessageEventHandler(SQLBackup_Complete);
                    sqlBackup.SqlBackup(server);
                }
                return true;
            }
            catch (Exception ex)
            {
                ex.ShowOnDebug();
                return false;
            }
        }

        /// <summary>
        /// Caller-supplied handlers for backup progress and completion; BackupDatabase wraps them
        /// in new delegates on each call, so changes apply from the next backup on.
        /// </summary>
        public static PercentCompleteEventHandler SQLBackup_PercentComplete;
        public static Microsoft.SqlServer.Management.Common.ServerMessageEventHandler SQLBackup_Complete;

        /// <summary>
        /// This function sets the folder permissions. It refers to Win32_Group through WMI to find all groups on the system. 
        /// At the time of writing WMI was the only known way to find the exact groups on the system, without making assumptions 
        /// or referring to SIDs by name.
        /// </summary>
        /// <param name="Folder"></param>
        public static void SetFolderPermissions(string Folder)
        {
            // Check that the required directory has been created
            DirectoryInfo d = new DirectoryInfo(Folder);
            // The folder is created if missing so the access rules below always have a target; a
            // failure to create it is not caught here and reaches the caller.
            if (!d.Exists)
            {
                d.Create();
            }
            // The WQL filter limits the search to groups in the current user's domain, with the
            // domain name placed inside quotes in the query text.
            SelectQuery query = new SelectQuery("Win32_Group", "Domain='" + Environment.UserDomainName + "'");

            try
            {
                // Get directory info
                DirectoryInfo Dir = new DirectoryInfo(Folder);
                // Get directory security
                System.Security.AccessControl.DirectorySecurity dirAC = Dir.GetAccessControl();
                // Search all groups on the system matching Win32 query to find all groups
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    // Loop through all groups
                    foreach (ManagementObject group in searcher.Get())
                    {
                        // Account names are built from the user's domain but matched against the
                        // machine name, so a group qualifies only when the two are equal, as for a
                        // local logon, and its name begins with SQL.
                        string account = Environment.UserDomainName + "\\" + group["Name"];
                        // Only groups whose name starts with SQL on this machine
                        if (account.StartsWith(Environment.MachineName + "\\SQL"))
                        {
                            // Grant full access full to the compiled account reference.
                            dirAC.AddAccessRule(
                                new System.Security.AccessControl.FileSystemAccessRule(account,
                                    System.Security.AccessControl.FileSystemRights.FullControl,
                                    System.Security.AccessControl.AccessControlType.Allow
                                    ));
                        }
                    }
                    // The rules are written back once after the loop, so all grants are applied
                    // together in a single call.
                    Dir.SetAccessControl(dirAC);
                }
            }
            catch (Exception ex)
            {
                // Failures after the folder exists are printed to the console only, and the
                // calling backup goes ahead either way.
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Replaces the database ConnectionString points at with the contents of a backup file.
        /// Order matters: other sessions on the database are killed, the method's own connection
        /// moves to master so it does not hold the database, SMO kills any processes still left,
        /// and only then does the restore run with ReplaceDatabase. Afterwards every connection
        /// pool is cleared, because pooled connections to the database were ended on the server.
        /// </summary>
        public static bool RestoreBackup(string backupfile, string media_password)
        {
            try
            {
                // Sessions are killed for DatabaseName, which is resolved from settings, while the
                // restore itself targets the connection's actual catalog read below.
                KillAllExistingConnections(DatabaseName);
                using(SqlConnection con=new SqlConnection(ConnectionString))
                {
                    con.Open();
                    string database_name = con.Database;

                    // Switching to master also makes con.Database return master, so the SMO
                    // connection below opens on master rather than on the database being restored.
                    con.ChangeDatabase("master");

                    ServerConnection SvrConnection = new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = con.Database, AttachDBFilename = string.Empty, Encrypt = false }.ConnectionString));

                    Server sv = new Server(SvrConnection);
                    try
                    {
                        // Errors from KillAllProcesses are ignored, and the restore below is
                        // attempted regardless.
                        sv.KillAllProcesses(database_name);
                    }
                    catch
                    {

                    }
                        
                    BackupDeviceItem bd = new BackupDeviceItem(backupfile, DeviceType.File);

                    // Define a Restore object variable.
                    Restore rs = new Restore();
                    // Set the NoRecovery property to false. 
                    rs.Devices.Add(bd);              
                    // NoRecovery false leaves the database online after the restore, and
                    // ReplaceDatabase lets it overwrite the existing database of that name.
                    rs.NoRecovery = false;
                    rs.ReplaceDatabase = true;

                    rs.Database = database_name;
                    if (!string.IsNullOrEmpty(media_password))
                        rs.SetPassword(media_password);
                   
                    // Progress is reported at every 1 percent step, as in BackupDatabase.
                    rs.PercentCompleteNotification = 1;
                    // As with the backup handlers, SQLRestore_Complete and
                    // SQLRestore_PercentComplete must be assigned before calling, since wrapping a
                    // null delegate throws and the method then returns false.
                    rs.Complete += new Microsoft.SqlServer.Management.Common.ServerMessageEventHandler(SQLRestore_Complete);
                    rs.PercentComplete += new PercentCompleteEventHandler(SQLRestore_PercentComplete);
                    rs.SqlRestore(sv); 
                }
                // Clearing every pool makes the next open build a fresh physical connection
                // instead of reusing one the server already ended.
                SqlConnection.ClearAllPools();
                return (true);
            }
            catch (Exception ex)
            {
                // A wrong media password is recognised only by the text password failure in the
                // inner exception and gets its own message; every other error goes to ShowOnDebug.
                if (ex.InnerException != null && ex.InnerException.ToString().Contains("password failure"))
                {
                    Notifier.ShowErrorMessage("Media password didnot match", "Password failure");
                }
                else
                    ex.ShowOnDebug();
                return (false);
            }
        }

        /// <summary>
        /// Caller-supplied handlers for restore completion and progress, wrapped in new delegates
        /// on each RestoreBackup call.
        /// </summary>
        public static Microsoft.SqlServer.Management.Common.ServerMessageEventHandler SQLRestore_Complete;
        public static PercentCompleteEventHandler SQLRestore_PercentComplete;

        /// <summary>
        /// Ends every session connected to the named database by walking master.dbo.sysprocesses in
        /// ascending spid order and issuing KILL through dynamic SQL, because KILL does not accept
        /// a variable. For spids 52, 57 and 60 it kills 52, then looks for the smallest spid above
        /// 52, and so on until none remain. The batch first switches to master so this method's own
        /// session is not among those listed.
        /// </summary>
        public static void KillAllExistingConnections(string database_name)
        {
            using (SqlConnection cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                string sql = "USE master " +
                "DECLARE @dbname sysname " +
                "SET @dbname = @database_name "+
                "DECLARE @spid int, @kill varchar(20) " +
                "SELECT @spid = min(spid) from master.dbo.sysprocesses where dbid = db_id(@dbname) "+
                "WHILE @spid IS NOT NULL " +
                "BEGIN " +
                "SET @kill = 'KILL ' + CONVERT(varchar(10), @spid) " +
                "EXECUTE (@kill) " +
                "SELECT @spid = min(spid) from master.dbo.sysprocesses where dbid = db_id(@dbname) AND spid > @spid " +
                "END";

                using (SqlCommand cm = new SqlCommand(sql,cn))
                {
                    // A null name becomes an empty string, for which db_id finds no database, so
                    // the loop starts with a NULL spid and kills nothing.
                    cm.Parameters.AddWithValue("@database_name", database_name ?? string.Empty);
                    try
                    {
                        // SQL errors from the batch are ignored, but a failure to open the
                        // connection above is not caught here and reaches the caller.
                        cm.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads the header of a backup file through SMO's ReadBackupHeader on a master connection,
        /// without restoring anything; the Restore object is configured as for a restore, but only
        /// its header read is used. Any failure, including a failure to connect, returns null
        /// instead of a table.
        /// </summary>
        public static DataTable GetBackupHeaderTable(string backupfile)
        {
            DataTable header_table=null;
            // The connection string is read once into a local, so the plain and SMO connections
            // below are built from the same value.
            string cn_string = ConnectionString;
            try
            {
                using (SqlConnection con = new SqlConnection(cn_string))
                {
                    con.Open();
                    string database_name = con.Database;

                    // As in RestoreBackup, changing to master first makes the SMO connection below
                    // open on master.
                    con.ChangeDatabase("master");

                    ServerConnection SvrConnection = new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(cn_string) { InitialCatalog = con.Database, AttachDBFilename = string.Empty, Encrypt = false }.ConnectionString));

                    Server sv = new Server(SvrConnection);

                    BackupDeviceItem bd = new BackupDeviceItem(backupfile, DeviceType.File);

                    // Define a Restore object variable.
                    Restore rs = new Restore();
                    // Set the NoRecovery property to false. 
                    rs.Devices.Add(bd);
                    rs.NoRecovery = false;
                    rs.ReplaceDatabase = true;

                    rs.Database = database_name;
                    header_table = rs.ReadBackupHeader(sv);
                }
            }
            catch
            {
            }
            return header_table;
        }
        #endregion
    }
}
