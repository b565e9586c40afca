using System.Linq;
using System.Reflection;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// Guards the API against anonymous users of the DLL: connection settings are accepted only
    /// from an application signed with the same key as MIBENIX.API.
    /// </summary>
    public static class SecurityService
    {
        /// <summary>
        /// Secret text that stored passwords are encrypted with.
        /// </summary>
        public const string SecurityKey = "YOUR_SECURITY_KEY";

        /// <summary>
        /// True only when the entry assembly has the same public key token as MIBENIX.API. An
        /// unsigned MIBENIX.API, or an unsigned or unknown invoker, is never authenticated.
        /// </summary>
        public static bool IsAPIInvokerAuthenticated
        {
            get
            {
                byte[] api_token = typeof(SecurityService).Assembly.GetName().GetPublicKeyToken();
                if (api_token == null || api_token.Length == 0) return false;

                Assembly invoker = Assembly.GetEntryAssembly();
                if (invoker == null) return false;

                byte[] invoker_token = invoker.GetName().GetPublicKeyToken();
                return invoker_token != null && invoker_token.SequenceEqual(api_token);
            }
        }
    }
}
