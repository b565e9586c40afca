using System.Xml.Linq;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// Loads remote connection profiles from XML files of the form
    /// &lt;remote_connection_profile&gt; with the elements server, primary_database,
    /// credential_database, authentication ("Windows" or "SQL"), user_id and password.
    /// </summary>
    public static class RemoteConnectionProfileManager
    {
        /// <summary>
        /// Returns the profile stored in the file at path, or null when the file is missing or
        /// is not a profile. A missing element reads as an empty string.
        /// </summary>
        public static RemoteConnectionProfile LoadProfile(string path)
        {
            try
            {
                XElement xroot = XDocument.Load(path).Element("remote_connection_profile");
                if (xroot == null) return null;

                // Like DBClient.IsWindowsAuthenticationMode, only "WINDOWS" (in any case) selects
                // integrated security.
                string authentication = (string)xroot.Element("authentication") ?? string.Empty;

                return new RemoteConnectionProfile((string)xroot.Element("server") ?? string.Empty,
                                                   (string)xroot.Element("primary_database") ?? string.Empty,
                                                   (string)xroot.Element("credential_database") ?? string.Empty,
                                                   authentication.ToUpper() == "WINDOWS",
                                                   (string)xroot.Element("user_id") ?? string.Empty,
                                                   (string)xroot.Element("password") ?? string.Empty);
            }
            catch
            {
                return null;
            }
        }
    }
}
