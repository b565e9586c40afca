/*
 * Chooses a SQL Server connection string from registry settings, compares dotted version strings,
 * backs up and restores the database through SQL Server Management Objects (SMO), and runs ad-hoc
 * SQL whose results are shown in message boxes. The static constructor runs first. Only when
 * SecurityService reports an authenticated caller does it pick the default, local or remote
 * connection string and load the backup settings, and every later call reads that shared
 * ConnectionString. Backup, restore and header reading each open a SqlClient connection to learn
 * the database name, then build an SMO Server over a second connection derived from the same
 * string. ExecuteQuery and the ConnectionState setter work together: a completed run sets
 * Connected, an outer failure sets Broken, and each assignment posts a UI message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MIBENIX.Application_Classes;
using MIBENIX.Data_Structures;
using LORVOTIA.Extensions;
using LORVOTIA.Notification;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        #region SQL Events - Initialized by SQL Manager

        /// <summary>
        /// These static handlers are assigned from outside. BackupDatabase and RestoreBackup wrap
        /// their current values in new handler delegates and attach them to each SMO operation, so
        /// they are expected to be set before those methods are called.
        /// </summary>
        public static Microsoft.SqlServer.Management.Smo.PercentCompleteEventHandler SQLBackup_PercentComplete;

        public static Microsoft.SqlServer.Management.Common.ServerMessageEventHandler SQLBackup_Complete;

        public static Microsoft.SqlServer.Management.Common.ServerMessageEventHandler SQLRestore_Complete;

        public static Microsoft.SqlServer.Management.Smo.PercentCompleteEventHandler SQLRestore_PercentComplete;

        #endregion SQL Events - Initialized by SQL Manager

        #region Version Management

        /// <summary>
        /// Returns the raw text stored under the DB section and the database_version key, without
        /// parsing; CompareDatabaseVersions or GetNewerDatabaseVersion do the comparing.
        /// </summary>
        public static string GetPrimaryDatabaseVersion()
        {
            return SettingsManager.GetSettings("DB", "database_version");
        }

        /// <summary>
        /// Independent of version number format (number of parts)
        /// </summary>
        ///
        public static string GetNewerDatabaseVersion(string version1, string version2)
        {
            // Each dotted part is trimmed and converted through ToInt with 0 as its argument, so
            // "1. 4 .2" becomes {1, 4, 2}.
            string[] points = version1.Split('.');
            int[] v1 = points.Select(s => s.Trim().ToInt(0)).ToArray();

            points = version2.Split('.');
            int[] v2 = points.Select(s => s.Trim().ToInt(0)).ToArray();

            // Versions with different part counts are never compared: "1.2" against "1.2.0" yields
            // an empty string rather than treating the missing part as zero.
            if (v1.Length != v2.Length)
            {
                //Number of points in two versions do not match. Can't determine
                return string.Empty;
            }

            // Parts are compared left to right and the first unequal part decides. For "1.10.0"
            // against "1.9.5", the second parts give 10 > 9 and version1 is returned, so the order
            // is numeric, not textual.
            for (int i = 0; i < v1.Length; i++)
            {
                if (v1[i] > v2[i])
                {
                    return version1;
                }
                else if (v2[i] > v1[i])
                {
                    return version2;
                }
            }

            // Equal versions return version1, so the caller gets the first argument back when no
            // part differs.
            return version1;
        }

        /// <summary>
        /// Independent of version number format (number of parts)
        /// </summary>
        ///
        public static int CompareDatabaseVersions(string version1, string version2)
        {
            // Parsing matches GetNewerDatabaseVersion exactly, so the two methods agree on which
            // version is newer.
            string[] points = version1.Split('.');
            int[] v1 = points.Select(s => s.Trim().ToInt(0)).ToArray();

            points = version2.Split('.');
            int[] v2 = points.Select(s => s.Trim().ToInt(0)).ToArray();

            // -2 marks differing part counts, so callers must not read every negative result as
            // "version2 is newer"; only -1 means that.
            if (v1.Length != v2.Length)
            {
                //Number of points in two versions do not match. Can't determine so returns -2
                return -2;
            }

            // Example: "2.0.3" against "2.1.0" has equal first parts, then 0 < 1 in the second
            // part, so the result is -1.
            for (int i = 0; i < v1.Length; i++)
            {
                //Version 1 is newer = 1
                if (v1[i] > v2[i])
                {
                    return 1;
                }//Version 2 is newer = -1
                else if (v2[i] > v1[i])
                {
                    return -1;
                }
            }

            //Both versions are equal
            return 0;
        }

        #endregion Version Management

        #region Backup & Restore

        /// <summary>
        /// Creates a compressed and checksummed backup of database at given path. Backup file name is generated
        /// automatically at destination path
        /// </summary>
        /// <param name="description">A description file (128 character max, optional)</param>
        /// <param name="databaseName">Current database name</param>
        /// <param name="destinationPath">Destination folder</param>

        public static bool BackupDatabase(string description, string databaseName, string media_password,
                                          string destinationPath)
        {
            //Ensure we have full permission to all folders in path before creating backup
            try
            {
                // Permissions are set on the destination folder before SQL Server writes the file
                // there; any exception from this extension method is caught below and reported.
                var path = new DirectoryInfo(destinationPath);
                path.SetFullPermissions();

                var sdate = DateTime.Now;
                // Builds a yyyyMMdd_HHmmss stamp from the local clock; hour, minute and second are
                // appended with no separators between them.
                string dateAndTime = sdate.Date.ToString("yyyyMMdd") +
                                     "_" + sdate.ToString("HH") + sdate.ToString("mm") + sdate.ToString("ss");

                //Determine databse file name
                string dbFileName = databaseName;
                //Use short name as backup file name, if defined
                if (!string.IsNullOrEmpty(Department.ShortName))
                {
                    // Department.ShortName replaces the database name as the file prefix. Names
                    // over 8 characters are cut to their first 8, so an 11-character name keeps
                    // characters 0 to 7.
                    dbFileName = Department.ShortName;
                    if (dbFileName.Length > 8)
                    {
                        //Short name is longer than 8 characters??? Probably wrong name. Getting first 8 letters
                        dbFileName = dbFileName.Substring(0, 8);
                    }
                }
                // The final path is destination\prefix_yyyyMMdd_HHmmss.bak. Backups started within
                // the same second share a name, and Initialize = true below then overwrites that
                // file.
                destinationPath = destinationPath + "\\" + dbFileName + "_" + dateAndTime + ".bak";

                var backupLocationDevice = new Microsoft.SqlServer.Management.Smo.BackupDeviceItem(destinationPath,
                                                                                                    Microsoft.SqlServer
                                                                                                             .Management
                                                                                                             .Smo
                                                                                                             .
                                                                                             DeviceType.File);
                var sqlBackup = new Microsoft.SqlServer.Management.Smo.Backup();

                sqlBackup.Action = Microsoft.SqlServer.Management.Smo.BackupActionType.Database;
                sqlBackup.BackupSetDescription = description;
                sqlBackup.BackupSetName = "Archive";

                //Set password
                if (!string.IsNullOrEmpty(media_password))
                {
                    // A null or empty password leaves the media set without a password; a
                    // non-empty one has to be given to RestoreBackup again to read it back.
                    sqlBackup.SetPassword(media_password);
                }

                using (var connection = new SqlConnection(ConnectionString))
                {
                    connection.Open();
                    // The databaseName argument is replaced by the catalog the connection actually
                    // opened. The argument therefore only affects the file name, and only when
                    // Department.ShortName is empty.
                    databaseName = connection.Database;
                    // SMO gets its own Microsoft.Data.SqlClient connection, built from the same
                    // string with the current catalog, any attached file name cleared and
                    // encryption turned off.
                    var serverConnection = new Microsoft.SqlServer.Management.Common.ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = connection.Database, AttachDBFilename = string.Empty, Encrypt = false }.ConnectionString));
                    var server = new Microsoft.SqlServer.Management.Smo.Server(serverConnection);
                    // The SMO database object is looked up by name, and only its Name is used to
                    // target the backup.
                    var database = server.Databases[databaseName];
                    sqlBackup.Database = database.Name;

                    // Initialize makes the backup overwrite existing backup sets on the device
                    // instead of appending to them.
                    sqlBackup.Initialize = true;
                    // Do the backup with Checksum and Continue options
                    sqlBackup.Checksum = true;
                    sqlBackup.ContinueAfterError = true;

                    sqlBackup.Devices.Add(backupLocationDevice);
                    // Full database backup rather than a differential one.
                    sqlBackup.Incremental = false;
                    //DatabaseExpirationPeriod is in days
                    sqlBackup.ExpirationDate = DateTime.Now.AddDays(DatabaseExpirationPeriod);
                    sqlBackup.LogTruncation = Microsoft.SqlServer.Management.Smo.BackupTruncateLogType.Truncate;
                    //Do not format media (Replaces by default)
                    sqlBackup.FormatMedia = false;

                    sqlBackup.PercentComplete +=
                        new Microsoft.SqlServer.Management.Smo.PercentCompleteEventHandler(SQLBackup_PercentComplete);
                    // Progress is reported every 1 percent, so the attached handler can run up to
                    // 100 times per backup.
                    sqlBackup.PercentCompleteNotification = 1;

                    //Event Handler
                    sqlBackup.Complete +=
                        new Microsoft.SqlServer.Management.Common.ServerMessageEventHandler(SQLBackup_Complete);

                    // SqlBackup runs synchronously, so true is returned only after the backup
                    // completes without an exception.
                    sqlBackup.SqlBackup(server);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, from setting permissions through SMO, is shown to the user and
                // turned into false rather than rethrown.
                Notifier.ShowErrorMessage("An unexpected error ocuurred.\r\nOriginal error:\r\n" + ex.Message +
                                          "\r\nInner Exception:\r\n" + ex.InnerException, "Error");
                return false;
            }
        }

        /// Restores a database from given backup file
        /// NOTE: This does not work if database_name is changed!
        ///
        public static bool RestoreBackup(string backupfile, string media_password)
        {
            // The connection string is read once into a local, so every step of this restore uses
            // the same target.
            string connectionString = ConnectionString;

            try
            {
                // Sessions are first killed by the name from the DatabaseName property, which
                // comes from registry settings. SMO's KillAllProcesses below targets the catalog
                // that the connection string actually opens.
                KillAllExistingConnections(DatabaseName);

                string databaseName;
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    // The catalog named by the connection string is remembered as the restore
                    // target before the connection switches away from it.
                    databaseName = connection.Database;
                    // Switching to master first gives the SMO connection built next master as its
                    // catalog, so it holds no session inside the database being replaced.
                    connection.ChangeDatabase("master");
                    var serverConnection = new Microsoft.SqlServer.Management.Common.ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(connectionString) { InitialCatalog = connection.Database, AttachDBFilename = string.Empty, Encrypt = false }.ConnectionString));
                    var server = new Microsoft.SqlServer.Management.Smo.Server(serverConnection);

                    //Close existing connections
                    try
                    {
                        // Errors here are ignored. A restore with ReplaceDatabase needs exclusive
                        // access, so any sessions left open make SqlRestore fail, and the catch
                        // below reports that.
                        server.KillAllProcesses(databaseName);
                    }
                    catch
                    {
                        ;
                    }

                    var backupLocationDevice = new Microsoft.SqlServer.Management.Smo.BackupDeviceItem(backupfile,
                                                                                                        Microsoft.SqlServer
                                                                                                                 .
                                                                                                                 Management
                                                                                                                 .Smo
                                                                                                                 .DeviceType
                                                                                                                 .File);
                    var sqlRestore = new Microsoft.SqlServer.Management.Smo.Restore();

                    sqlRestore.Devices.Add(backupLocationDevice);
                    // NoRecovery false brings the database online once the restore ends;
                    // ReplaceDatabase overwrites the existing database of the same name.
                    sqlRestore.NoRecovery = false;
                    sqlRestore.ReplaceDatabase = true;
                    sqlRestore.Database = databaseName;

                    //Set password for media set
                    if (!string.IsNullOrEmpty(media_password))
                    {
                        sqlRestore.SetPassword(media_password);
                    }

                    // Progress is reported every 1 percent; both the completion and the progress
                    // handlers come from the static fields set elsewhere.
                    sqlRestore.PercentCompleteNotification = 1;
                    sqlRestore.Complete +=
                        new Microsoft.SqlServer.Management.Common.ServerMessageEventHandler(SQLRestore_Complete);
                    sqlRestore.PercentComplete +=
                        new Microsoft.SqlServer.Management.Smo.PercentCompleteEventHandler(SQLRestore_PercentComplete);

                    //do the restore
                    sqlRestore.SqlRestore(server);
                }
                // Pooled connections opened before the restore refer to sessions that were killed;
                // clearing every pool makes the next Open create fresh connections.
                SqlConnection.ClearAllPools();
                return true;
            }
            catch (Exception ex)
            {
                // A wrong media password is recognised by searching the inner exception's text for
                // "password failure" and gets a short message; every other error shows full
                // details.
                if (ex.InnerException != null && ex.InnerException.ToString().Contains("password failure"))
                {
                    Notifier.ShowErrorMessage("Media password did not match", "Password failure");
                }
                else
                {
                    Notifier.ShowErrorMessage("An unexpected error ocuurred.\r\nOriginal error:\r\n" + ex.Message +
                                              "\r\nInner Exception:\r\n" + ex.InnerException, "Error");
                }
                return false;
            }
        }

        /// <summary>
        /// Find and kill all other active connections
        /// </summary>
        /// <param name="database_name"></param>
        public static void KillAllExistingConnections(string database_name)
        {
            // A separate connection from the shared string sends the kill batch. The leading USE
            // master moves this session out of the target database, so it is not among the
            // sessions it matches.
            using (var Con = new SqlConnection(ConnectionString))
            {
                Con.Open();
                // The batch walks sysprocesses in ascending spid order. It takes the lowest spid
                // in the database, issues KILL for it, then takes the lowest spid above that one,
                // until none remain. Spids 53, 57 and 60 are killed in that order.
                string procQuery =
                    "USE master DECLARE @dbname sysname SET @dbname = @database_name DECLARE @spid int, @kill varchar(20)" +
                    " SELECT @spid = min(spid) from master.dbo.sysprocesses where dbid = db_id(@dbname) WHILE @spid IS NOT NULL" +
                    " BEGIN" +
                    " SET @kill = 'KILL ' + CONVERT(varchar(10), @spid)" +
                    " EXECUTE (@kill)" +
                    " SELECT @spid = min(spid) from master.dbo.sysprocesses where dbid = db_id(@dbname) AND spid > @spid" +
                    " END";
                using (SqlCommand com = new SqlCommand(procQuery, Con))
                {
                    // The name is passed as a parameter and resolved to an id with db_id inside
                    // the batch; a null name is sent as DBNull.
                    com.Parameters.AddWithValue("@database_name", (object)database_name ?? DBNull.Value);
                    try
                    {
                        // Any error, such as lacking permission to KILL, is swallowed, so callers
                        // like RestoreBackup carry on either way.
                        com.ExecuteNonQuery();
                    }
                    catch
                    {
                        ;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the table SMO reads from the backup file's header, which describes the backup
        /// sets it holds. It returns null when connecting or reading fails, so callers must check
        /// for null.
        /// </summary>
        public static DataTable GetBackupHeaderTable(string backupfile)
        {
            DataTable headerTable = null;
            string connectionString = ConnectionString;
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    string dbname = connection.Database;
                    // As in RestoreBackup, the SMO connection uses master as its catalog, while
                    // dbname keeps the original catalog for the Restore object.
                    connection.ChangeDatabase("master");
                    var serverConnection = new Microsoft.SqlServer.Management.Common.ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(connectionString) { InitialCatalog = connection.Database, AttachDBFilename = string.Empty, Encrypt = false }.ConnectionString));
                    var server = new Microsoft.SqlServer.Management.Smo.Server(serverConnection);

                    var backupLocationDevice = new Microsoft.SqlServer.Management.Smo.BackupDeviceItem(backupfile,
                                                                                                        Microsoft.SqlServer
                                                                                                                 .
                                                                                                                 Management
                                                                                                                 .Smo
                                                                                                                 .DeviceType
                                                                                                                 .File);
                    var sqlDBRestore = new Microsoft.SqlServer.Management.Smo.Restore();

                    sqlDBRestore.Devices.Add(backupLocationDevice);
                    sqlDBRestore.NoRecovery = false;
                    sqlDBRestore.ReplaceDatabase = true;
                    sqlDBRestore.Database = dbname;

                    // ReadBackupHeader only reads the file's header; no restore is performed.
                    headerTable = sqlDBRestore.ReadBackupHeader(server);
                }
            }
            catch
            {
                ;
            }
            return headerTable;
        }

        #endregion Backup & Restore

        #region Properties

        /// <summary>
        /// Starts at the enum default, Closed, until the first assignment through the property.
        /// </summary>
        private static ConnectionState _ConnectionState;

        public static ConnectionState ConnectionState
        {
            get { return _ConnectionState; }
            // Every assignment posts a state to MainWindow, even when the value is unchanged.
            // Broken posts the failure notification, and any other state, Closed included, posts
            // DatabaseConnectionOK.
            set
            {
                _ConnectionState = value;
                if (_ConnectionState == ConnectionState.Broken)
                {
                    UIMessengerService.PostState("MainWindow", "DatabaseConnectionFailedNotification",
                                                   "OOPS! Database connection seems to be broken!", null);
                }
                else
                {
                    UIMessengerService.PostState("MainWindow", "DatabaseConnectionOK", "", null);
                }
            }
        }

        /// <summary>
        /// Worked out from registry settings on each read, not cached. Non-client modes give
        /// "NRCDB". Client mode gives LocalDatabaseName for any location other than remote. For
        /// remote it gives the profile's PrimaryDatabaseName, falling back to "NRCDB" when no
        /// profile name is stored, loading returns null, or the profile is invalid.
        /// </summary>
        public static string DatabaseName
        {
            get
            {
                string databaseName = "NRCDB"; //Default naming

                string applicationMode = RegistryHelper.GetSettings("ApplicationMode");
                if (applicationMode.ToLower() == "client")
                {
                    string serverLocation = RegistryHelper.GetSettings("DB", "ServerLocation");

                    // A missing ServerLocation is written back as Local, so reading this property
                    // can change the registry.
                    if (string.IsNullOrEmpty(serverLocation))
                    {
                        //Assume local by default
                        RegistryHelper.SetSettings("DB", "ServerLocation", "Local");
                        serverLocation = "Local";
                    }

                    // Compared in lowercase, so "Remote" and "REMOTE" both match; every other
                    // value counts as local.
                    switch (serverLocation.ToLower())
                    {
                        case "remote":
                            //Remote instance is set when client is changed to remote
                            string remoteProfileName = RegistryHelper.GetSettings("DB", "RemoteConnectionProfile");
                            if (!string.IsNullOrEmpty(remoteProfileName))
                            {
                                var remoteProfile = RemoteConnectionProfileManager.LoadProfile(remoteProfileName);
                                if (remoteProfile != null)
                                {
                                    if (remoteProfile.IsValid)
                                    {
                                        databaseName = remoteProfile.PrimaryDatabaseName;
                                    }
                                }
                            }
                            break;

                        default:
                            databaseName = LocalDatabaseName;
                            break;
                    }
                }

                return databaseName;
            }
        }

        public static string BackupLocation { get; set; }

        //Backup Related Variables
        public static DateTime LastBackupDate { get; set; }

        public static int DatabaseExpirationPeriod { get; set; }

        public static bool DeleteBackupAfterExpiration { get; set; }

        //Flag to check if executed query should be run in remote connection
        public static bool RemoteConnection { get; set; }

        /// <summary>
        /// Falls back to SQLEXPRESS when the registry value is empty. The setter writes straight to
        /// the registry, so the next LocalConnectionString read picks up the change.
        /// </summary>
        public static string LocalServerInstance
        {
            get
            {
                string si = RegistryHelper.GetSettings("DB", "LocalServerInstance");
                if (string.IsNullOrEmpty(si))
                {
                    si = "SQLEXPRESS";
                }
                return si;
            }

            set
            {
                RegistryHelper.SetSettings("DB", "LocalServerInstance", value);
            }
        }

        /// <summary>
        /// Falls back to NRCDB when unset; read by LocalConnectionString and, in local client mode,
        /// by DatabaseName.
        /// </summary>
        public static string LocalDatabaseName
        {
            get
            {
                string dname = RegistryHelper.GetSettings("DB", "LocalPrimaryDatabaseName");
                if (string.IsNullOrEmpty(dname))
                {
                    dname = "NRCDB";
                }
                return dname;
            }

            set
            {
                RegistryHelper.SetSettings("DB", "LocalPrimaryDatabaseName", value);
            }
        }

        public static string LocalUserID
        {
            get { return RegistryHelper.GetSettings("DB", "LocalUserID"); }
            set { RegistryHelper.SetSettings("DB", "LocalUserID", value); }
        }

        /// <summary>
        /// Kept encrypted in the registry with SecurityService.SecurityKey. The getter decrypts on
        /// each read and the setter encrypts before writing, so both depend on the same key.
        /// </summary>
        public static string LocalPassword
        {
            get
            {
                return RegistryHelper.GetSettings("DB", "LocalPassword").Decrypt(SecurityService.SecurityKey);
            }
            set { RegistryHelper.SetSettings("DB", "LocalPassword", value.Encrypt(SecurityService.SecurityKey)); }
        }

        /// <summary>
        /// Used as the ConnectTimeout in seconds for both DefaultConnectionString and
        /// LocalConnectionString; the registry text is converted through ToInt(5).
        /// </summary>
        public static int DefaultConnectionTimeout
        {
            get
            {
                return RegistryHelper.GetSettings("DB", "DefaultConnectionTimeout").ToInt(5);
            }
            set { RegistryHelper.SetSettings("DB", "DefaultConnectionTimeout", value); }
        }

        /// <summary>
        /// True only when Server.AuthenticationMode reads WINDOWS in any letter case; any other
        /// value makes LocalConnectionString use the stored user ID and password.
        /// </summary>
        public static bool IsWindowsAuthenticationMode
        {
            get
            {
                var mode = RegistryHelper.GetSettings("DB", "Server.AuthenticationMode").ToUpper();

                return (mode == "WINDOWS");
            }
        }

        /// <summary>
        /// Uses the AppDomain's DataDirectory value, made absolute with Path.GetFullPath, when it
        /// is set, and otherwise the application base directory. SqlClient resolves |DataDirectory|
        /// in DefaultConnectionString from that same AppDomain value.
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                string reference_path = string.Empty;
                var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory");
                if (dataDirectory != null)
                {
                    reference_path = AppDomain.CurrentDomain.GetData("DataDirectory").ToString();
                    reference_path = Path.GetFullPath(reference_path);
                }
                else
                {
                    reference_path = AppDomain.CurrentDomain.BaseDirectory;
                }
                return reference_path;
            }
        }

        private static string _ConnectionString;

        /// <summary>
        /// Reads always succeed, but writes are dropped unless
        /// SecurityService.IsAPIInvokerAuthenticated is true, so an unauthenticated caller keeps
        /// the empty string from the static constructor.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                return _ConnectionString;
            }
            set
            {
                if (SecurityService.IsAPIInvokerAuthenticated)
                {
                    _ConnectionString = value;
                }
            }
        }

        /// <summary>
        /// Targets the local SQLEXPRESS instance as a user instance with integrated security and
        /// attaches NRCDB.mdf from |DataDirectory|; the static constructor uses it when the
        /// application mode is not client.
        /// </summary>
        public static string DefaultConnectionString
        {
            get
            {
                SqlConnectionStringBuilder Constr = new SqlConnectionStringBuilder()
                {
                    DataSource = @".\SQLEXPRESS",
                    AttachDBFilename = "|DataDirectory|\\NRCDB.mdf",
                    IntegratedSecurity = true,
                    UserInstance = true,
                    ConnectTimeout = DefaultConnectionTimeout
                };

                return Constr.ConnectionString;
            }
        }

        public static string LocalConnectionString
        {
            get
            {
                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                // The data source has the form .\instance on the local machine, for example
                // .\SQLEXPRESS with the default instance name.
                csb.DataSource = @".\" + LocalServerInstance;
                csb.InitialCatalog = LocalDatabaseName;
                // Windows mode uses integrated security; otherwise the stored user ID and the
                // decrypted password are placed in the string.
                if (IsWindowsAuthenticationMode)
                {
                    csb.IntegratedSecurity = true;
                }
                else
                {
                    csb.UserID = LocalUserID;
                    csb.Password = LocalPassword;
                }
                csb.ConnectTimeout = DefaultConnectionTimeout;

                return csb.ConnectionString;
            }
        }

        /// Gets connection string for remote server database credentials saved in registry and read by reg helper
        ///
        public static string RemoteConnectionString
        {
            // Empty when no remote profile name is stored, when loading returns null, or when the
            // profile is not valid; otherwise the profile builds the string.
            get
            {
                string cString = string.Empty;

                string remoteProfileName = RegistryHelper.GetSettings("DB", "RemoteConnectionProfile");
                if (!string.IsNullOrEmpty(remoteProfileName))
                {
                    var remoteProfile = RemoteConnectionProfileManager.LoadProfile(remoteProfileName);
                    if (remoteProfile != null)
                    {
                        if (remoteProfile.IsValid)
                        {
                            cString = remoteProfile.GetPrimaryDatabaseConnectionString();
                        }
                    }
                }

                return cString;
            }
        }

        #endregion Properties

        /// <summary>
        /// Runs once, before any DBClient member is first used. An unauthenticated caller gets only
        /// the empty connection string, and the other settings keep their type defaults (null,
        /// default DateTime, 0, false).
        /// </summary>
        static DBClient()
        {
            _ConnectionString = string.Empty;
            //Constructor is disabled if SecurityService.IsAPIInvokerAuthenticated = false (i.e. anonymous user of MIBENIX.dll) 
            //So properties can't be set through this high-level Interface but internal members are accessible and can be modified
            if (!SecurityService.IsAPIInvokerAuthenticated)
            {
                return;
            }

            BackupLocation = string.Empty;
            LastBackupDate = DateTime.MinValue;
            // Holds 4320 (180 * 24); BackupDatabase passes this value to AddDays when setting the
            // backup set's expiration date.
            DatabaseExpirationPeriod = 180 * 24;
            DeleteBackupAfterExpiration = false;
            RemoteConnection = false;

            //Which connection string should we use?

            string applicationMode = RegistryHelper.GetSettings("ApplicationMode");
            // The location rules match DatabaseName's, so for local and valid remote setups the
            // connection string and the reported database name point the same way.
            if (applicationMode.ToLower() == "client")
            {
                string serverLocation = RegistryHelper.GetSettings("DB", "ServerLocation");

                if (string.IsNullOrEmpty(serverLocation))
                {
                    //Assume local by default
                    RegistryHelper.SetSettings("DB", "ServerLocation", "Local");
                    serverLocation = "Local";
                }

                switch (serverLocation.ToLower())
                {
                    case "remote":
                        //Remote instance is set when client is changed to remote
                        ConnectionString = RemoteConnectionString;
                        break;

                    default:
                        ConnectionString = LocalConnectionString;
                        break;
                }
            }
            else
            {
                //We're running as server or mobile app with local server instance
                //Still there's no way to verify so don't throw exception or warning
                ConnectionString = DefaultConnectionString;
            }

            // Backup settings are read after the connection string. A missing or unparsable
            // last-backup date leaves LastBackupDate at MinValue, because the parse exception is
            // swallowed.
            BackupLocation = RegistryHelper.GetSettings("DB", "Backup location");
            try
            {
                LastBackupDate = DateTime.Parse(RegistryHelper.GetSettings("DB", "Last database backup date"));
            }
            catch { }
        }

        #region Connection&SQL Query

        /// <summary>
        /// The parameter hides the ConnectionString property, so this tests the string passed in,
        /// not the stored one. Opening the connection is the whole test, and the connection is
        /// disposed on return.
        /// </summary>
        public static bool TestConnection(string ConnectionString, bool show_message = true)
        {
            using (SqlConnection sqlconn = new SqlConnection(ConnectionString))
            {
                try
                {
                    sqlconn.Open();
                    return true;
                }
                catch (Exception ex)
                {
                    // With show_message false a failure only returns false, for silent checks.
                    if (show_message)
                    {
                        Notifier.ShowErrorMessage(ex.Message + "\r\n" + ex.InnerException, "Connection failed.");
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Executes given SQL query and shows the result in a message box.
        /// This function should be used only for testing and Querying purposes!
        /// </summary>
        /// <param name="Query"></param>
        /// <param name="queryType"></param>
        /// <param name="CommandTimeOut"></param>
        public static void ExecuteQuery(string Query, string QueryType, int CommandTimeOut = 30)
        {
            // QueryType must match "Non Query", "Scalar", "Reader" or "Adapter" exactly, including
            // case. Any other value runs nothing but still marks the connection Connected.
            try
            {
                using (var conn = new SqlConnection(DBClient.ConnectionString))
                {
                    conn.Open();
                    using (SqlCommand com = new SqlCommand(Query, conn))
                    {
                        com.CommandTimeout = CommandTimeOut;
                        Query = Query.Trim();
                        // Checks run on a lowercased copy, while Query keeps its original casing
                        // for execution.
                        string qBuffer = Query.ToLower();

                        switch (QueryType)
                        {
                            case "Non Query":
                                #region Non Query

                                //Prepend %execpatch% or %execpatch% (not case sensitive) to Query to allow deleting or executing patches
                                if (qBuffer.StartsWith("%execpatch%"))
                                {
                                    //Split GO statements and run individually
                                    Query = Query.Substring("%execpatch%".Length);
                                    //Run as patch
                                }
                                else
                                {
                                    // The check is a plain substring search, so any text
                                    // containing delete, even inside a name, is refused unless the
                                    // %execpatch% prefix is present. This early return also skips
                                    // setting ConnectionState.
                                    if (qBuffer.Contains("delete"))
                                    {
                                        Notifier.Show("Running DELETE query directly is prohibited. Either insert %EXECPATCH% before your query or replace each DELETE statement with FORCEERASE", "Prohibited!");
                                        return;
                                    }
                                }

                                // FORCEERASE becomes DELETE in any letter case, with or without
                                // the patch prefix; the test uses qBuffer, which still includes
                                // the prefix when one was given.
                                if (qBuffer.Contains("forceerase"))
                                {
                                    //Replace FORCEERASE with DELETE!!!
                                    Query = Query.ReplaceCaseInsensitive("forceerase", "DELETE");
                                }

                                //Split query into multiple parts if there's any GO statement
                                var sections = Regex.Split(Query, @"__GO__|^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                                // The split happens on __GO__ anywhere or on a line holding only
                                // GO. "UPDATE a ...\nGO\nUPDATE b ..." gives two trimmed batches,
                                // and empty pieces are skipped below.
                                sections = sections.Select(s => s.Trim()).ToArray();
                                List<string> results = new List<string>();

                                //Execute the batches in order
                                foreach (var section in sections)
                                {
                                    if (string.IsNullOrEmpty(section))
                                    {
                                        continue;
                                    }
                                    try
                                    {
                                        // Every batch reuses one command and changes only its
                                        // text. A failing batch is logged and the next still runs,
                                        // so earlier batches stay applied.
                                        com.CommandText = section;
                                        int count = com.ExecuteNonQuery();
                                        results.Add("Query execution successful. Query affected " + count + " rows");
                                    }
                                    catch (Exception ex)
                                    {
                                        results.Add("Query execution failed.\r\n\r\nAdditional details:\r\nQuery: "
                                                    + section + "\r\n"
                                                    + ex.Message + "\r\n"
                                                    + ex.InnerException + "\r\n"
                                                    + ex.StackTrace);
                                    }
                                }

                                // Three executed batches give one copyable message that states a
                                // total of 3 and lists entries Batch 1 to Batch 3.
                                if (results.Count > 1)
                                {
                                    //Multiple batches are executed
                                    //Create a composite message to give user feedback
                                    string resultString = string.Format("Total {0} query batches executed.\r\n\r\n", results.Count);
                                    for (int i = 0; i < results.Count; i++)
                                    {
                                        resultString += string.Format("Batch {0}: ", i + 1) + "\r\n" + results[i] + "\r\n\r\n";
                                    }

                                    Notifier.ShowCopyable(resultString, "Message");
                                }
                                else if (results.Count == 1)
                                {
                                    Notifier.ShowCopyable(results[0], "Message");
                                }
                                else
                                {
                                    Notifier.Show("Nothing executed");
                                }
                                #endregion Non Query
                                break;

                            case "Scalar":
                                #region Scalar
                                try
                                {
                                    // A null or non-binary result makes the byte[] cast or the
                                    // MemoryStream constructor throw, and binary data that is not
                                    // an image makes FromStream throw; all of these go to the text
                                    // display in the inner catch.
                                    var res = com.ExecuteScalar();
                                    //See if object is an image
                                    try
                                    {
                                        var theImage = Image.FromStream(new MemoryStream((byte[])res));
                                        if (theImage != null)
                                        {
                                            theImage.Show();
                                        }
                                        else
                                        {
                                            Notifier.Show(res.ToString());
                                        }
                                    }
                                    catch
                                    {
                                        //Res may be null
                                        if (res != null)
                                        {
                                            Notifier.Show(res.ToString(), "Query result ");
                                        }
                                        else
                                        {
                                            Notifier.Show("Object is null", "Query result");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Notifier.ShowCopyable("Sql command execution returned the following error:\r\n" + ex.Message + "\r\nStack Trace: \r\n" + ex.StackTrace, "Message");
                                }
                                #endregion Scalar
                                break;

                            case "Reader":
                                #region Reader
                                try
                                {
                                    // Every field of every row gets its own message or image
                                    // window, so 3 rows of 4 columns show 12 of them in turn.
                                    var reader = com.ExecuteReader();
                                    if (reader.HasRows)
                                    {
                                        int recordCount = 1;
                                        while (reader.Read())
                                        {
                                            for (int colIndex = 0; colIndex < reader.FieldCount; colIndex++)
                                            {
                                                var currentobj = reader[colIndex];
                                                if (currentobj == null)
                                                {
                                                    Notifier.Show("Object is null", "Query result (Record: " + recordCount + ", Field: " + (colIndex + 1) + ")");
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        // Non-binary fields throw on the cast and land in
                                                        // the catch below, which shows them as text.
                                                        var theImage = Image.FromStream(new MemoryStream((byte[])currentobj));
                                                        if (theImage != null)
                                                        {
                                                            theImage.Show();
                                                        }
                                                        else
                                                        {
                                                            Notifier.Show(currentobj.ToString(), "Query result (Record: " + recordCount + ", Field: " + (colIndex + 1) + ")");
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        Notifier.Show(currentobj.ToString(), "Query result (Record: " + recordCount + ", Field: " + (colIndex + 1) + ")");
                                                    }
                                                }
                                            }

                                            recordCount += 1;
                                        }
                                        reader.Close();
                                    }
                                    else
                                        Notifier.Show("The query returned no result.", "No result");
                                }
                                catch (Exception ex)
                                {
                                    Notifier.ShowCopyable("Sql command execution returned the following error:\r\n" + ex.Message + "\r\nStack Trace: \r\n" + ex.StackTrace, "Error");
                                }
                                #endregion Reader
                                break;

                            case "Adapter":
                                #region Adapter
                                try
                                {
                                    // Fills a DataTable from the same command and displays it
                                    // through the Show extension method.
                                    using (var dTable = new DataTable())
                                    {
                                        using (var dAdapter = new SqlDataAdapter(com))
                                        {
                                            dAdapter.Fill(dTable);
                                            dTable.Show();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Notifier.ShowCopyable("Sql command execution returned the following error:\r\n" + ex.Message + "\r\nStack Trace: \r\n" + ex.StackTrace, "Message");
                                }
                                #endregion Adapter
                                break;

                            default:
                                break;
                        }
                    }
                    // Reached after any handled outcome, including batches that failed inside
                    // their own catch, so Connected here means the connection opened, not that the
                    // SQL succeeded.
                    ConnectionState = ConnectionState.Connected;
                }
            }
            catch
            {
                // Only failures outside the per-mode handlers, such as Open failing, set Broken
                // and so post the failure notification.
                ConnectionState = ConnectionState.Broken;
            }
        }

        #endregion Connection&SQL Query
    }
}
