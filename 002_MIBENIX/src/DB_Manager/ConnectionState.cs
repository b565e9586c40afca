/*
 * Two-value connection status; Connected is the first member, so it is the default.
 */
namespace MIBENIX.DB_Manager
{
    public enum ConnectionState
    {
        Connected, Broken
    }
}
