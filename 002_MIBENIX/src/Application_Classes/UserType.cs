/*
 * Names three user roles plus All, each with display text in a Description attribute.
 */
using System.ComponentModel;

namespace MIBENIX.Application_Classes
{
    public enum UserType
    {
        [Description("Administrator")]
        Administrator,
        [Description("Privileged User")]
        PrivilegedUser,
        [Description("Teacher")]
        Teacher,
        [Description("All")]
        All
    }
}
