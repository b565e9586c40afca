using System.Data.SqlClient;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// A saved remote SQL Server connection: the server, the primary and the credential database
    /// names and the authentication to use. Loaded by RemoteConnectionProfileManager.
    /// </summary>
    public class RemoteConnectionProfile
    {
        private readonly string Server;
        private readonly bool IsWindowsAuthentication;
        private readonly string UserID;
        private readonly string Password;

        internal RemoteConnectionProfile(string server, string primary_database, string credential_database,
                                         bool windows_authentication, string user_id, string password)
        {
            Server = server;
            PrimaryDatabaseName = primary_database;
            CredentialDatabaseName = credential_database;
            IsWindowsAuthentication = windows_authentication;
            UserID = user_id;
            Password = password;
        }

        public string PrimaryDatabaseName { get; private set; }

        public string CredentialDatabaseName { get; private set; }

        /// <summary>
        /// True when the server and both database names are given and, unless Windows
        /// authentication is used, a user id.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(Server) &&
                       !string.IsNullOrEmpty(PrimaryDatabaseName) &&
                       !string.IsNullOrEmpty(CredentialDatabaseName) &&
                       (IsWindowsAuthentication || !string.IsNullOrEmpty(UserID));
            }
        }

        public string GetPrimaryDatabaseConnectionString()
        {
            return GetConnectionString(PrimaryDatabaseName);
        }

        public string GetCredentialDatabaseConnectionString()
        {
            return GetConnectionString(CredentialDatabaseName);
        }

        /// <summary>
        /// Built like DBClient.LocalConnectionString, with the profile's server in place of the
        /// local instance.
        /// </summary>
        private string GetConnectionString(string database)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            csb.DataSource = Server;
            csb.InitialCatalog = database;
            if (IsWindowsAuthentication)
            {
                csb.IntegratedSecurity = true;
            }
            else
            {
                csb.UserID = UserID;
                csb.Password = Password;
            }
            csb.ConnectTimeout = DBClient.DefaultConnectionTimeout;

            return csb.ConnectionString;
        }
    }
}
