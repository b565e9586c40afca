/*
 * Denies every admin verification request unless a subclass overrides VerifyAdmin.
 */
namespace MIBENIX.DB_Manager
{
    public class AdminVerificationUIProvider
    {
        public virtual bool VerifyAdmin(bool super_admin_olny = false)
        {
            return false;
        }
    }
}
