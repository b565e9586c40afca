/*
 * Builds a fixed catalogue of the privileges that can be granted to students. It is a static
 * dictionary keyed by a string identifier and filled once, when the class is first used. Each
 * entry repeats its key in ID and adds a PrivilegeGroup heading, a short Text label and a longer
 * Description. No entry here sets a Dependency on another privilege.
 */
using System.Collections.Generic;

namespace MIBENIX.Application_Classes
{
    public class StudentPrivileges
    {
        /// <summary>
        /// This public static field can be written, so anything that later adds or removes entries
        /// changes the catalogue for every reader in the process.
        /// </summary>
        public static Dictionary<string, Privilege> Privileges;
        /// <summary>
        /// Runs before the first access to Privileges. Dictionary.Add throws on a repeated key, so
        /// a duplicate identifier would make the type fail to initialise.
        /// </summary>
        static StudentPrivileges()
        {
            Privileges = new Dictionary<string, Privilege>();

            Privileges.Add("can_change_own_image", new Privilege
            {
                ID = "can_change_own_image",
                PrivilegeGroup = "Student profile",
                Text = "Can change own photo",
                Description = "Having this privilege, the students can change their own photos"
            });
            Privileges.Add("can_edit_personal_info", new Privilege
            {
                ID = "can_edit_personal_info",
                PrivilegeGroup = "Student profile",
                Text = "Can edit own personal info",
                Description = "Having this privilege, the students can edit their own personal info"
            });
            Privileges.Add("can_edit_extra_info", new Privilege
            {
                ID = "can_edit_extra_info",
                PrivilegeGroup = "Student profile",
                Text = "Can edit own extra-curricular info",
                Description = "Having this privilege, the students can edit their own extra-curricular info"
            });
            Privileges.Add("can_edit_previous_academic_records", new Privilege
            {
                ID = "can_edit_previous_academic_records",
                PrivilegeGroup = "Academic",
                Text = "Can edit own previous academic records",
                Description = "Having this privilege, the students can edit their own previous academic records"
            });
            // The first three entries use the "Student profile" group and the last two use
            // "Academic".
            Privileges.Add("can_view_own_result", new Privilege
            {
                ID = "can_view_own_result",
                PrivilegeGroup = "Academic",
                Text = "Can view own results",
                Description = "Having this privilege, the students can view their own results"
            });
        }
    }
}
