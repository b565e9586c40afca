/*
 * Builds the catalogue of privileges that can be granted to teachers. It is a static dictionary
 * filled once by the static constructor, and each key equals its entry's ID. Many entries name a
 * Dependency, which is the key of another privilege, and a DependencyLevel equal to the length of
 * that chain: depending on an entry with no dependency gives level 1, and depending on a level 1
 * entry gives level 2. Every dependency key is added earlier in the constructor than the entry
 * that names it, so each chain resolves within this dictionary once initialisation finishes.
 */
using System.Collections.Generic;

namespace MIBENIX.Application_Classes
{
    /// <summary>
    /// Holds no instance state, and all data sits in the static Privileges dictionary.
    /// </summary>
    public class TeacherPrivileges
    {
        /// <summary>
        /// This field is public and writable, so later additions or replacements affect every
        /// caller that reads the teacher catalogue.
        /// </summary>
        public static Dictionary<string, Privilege> Privileges;
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so a second entry with an existing identifier
        /// would stop the type from initialising and make every later use of TeacherPrivileges
        /// fail.
        /// </summary>
        static TeacherPrivileges()
        {
            Privileges = new Dictionary<string, Privilege>();

            // This is the root of the student-profile tree and has no Dependency. Every other
            // entry in this group hangs off it, either directly or through one intermediate view
            // privilege.
            Privileges.Add("view_students_academic_info", new Privilege
            {
                ID = "view_students_academic_info",
                PrivilegeGroup = "Student profile",
                Text = "Can view students' academic info",
                Description = "Having this privilege, the teachers can view students' academic info"
            });

            // It is level 1 because its dependency, view_students_academic_info, has no dependency
            // of its own.
            Privileges.Add("view_students_personal_info", new Privilege
            {
                ID = "view_students_personal_info",
                PrivilegeGroup = "Student profile",
                Text = "Can view students' personal info",
                Description = "Having this privilege, the teachers can view students' personal info",
                Dependency = "view_students_academic_info",
                DependencyLevel = 1
            });

            // Has the same shape as the personal-info entry: one step below the academic-info
            // root.
            Privileges.Add("view_students_extracurricular_info", new Privilege
            {
                ID = "view_students_extracurricular_info",
                PrivilegeGroup = "Student profile",
                Text = "Can view students' extracurricular info",
                Description = "Having this privilege, the teachers can view students' extracurricular info",
                Dependency = "view_students_academic_info",
                DependencyLevel = 1
            });

            // Viewing notes is a level 1 child of academic info, and it is itself the parent of
            // add_students_notes below.
            Privileges.Add("view_students_notes", new Privilege
            {
                ID = "view_students_notes",
                PrivilegeGroup = "Student profile",
                Text = "Can view notes about students",
                Description = "Having this privilege, the teachers can view notes about students",
                Dependency = "view_students_academic_info",
                DependencyLevel = 1
            });
            // The level is 2 because add_students_notes depends on view_students_notes (level 1),
            // which depends on view_students_academic_info (no dependency), giving a chain of two
            // steps.
            Privileges.Add("add_students_notes", new Privilege
            {
                ID = "add_students_notes",
                PrivilegeGroup = "Student profile",
                Text = "Can add notes about students",
                Description = "Having this privilege, the teachers can add notes about students",
                Dependency = "view_students_notes",
                DependencyLevel = 2
            });

            // Starts a view/edit pair, with the view entry sitting at level 1 under academic info.
            Privileges.Add("view_students_theses_projects", new Privilege
            {
                ID = "view_students_theses_projects",
                PrivilegeGroup = "Student profile",
                Text = "Can view theses/projects of students",
                Description = "Having this privilege, the teachers can view students' theses and projects info",
                Dependency = "view_students_academic_info",
                DependencyLevel = 1
            });
            // The edit entry depends on the matching view entry rather than on the root, so its
            // level is one more than the view's, which makes it 2.
            Privileges.Add("edit_students_theses_projects", new Privilege
            {
                ID = "edit_students_theses_projects",
                PrivilegeGroup = "Student profile",
                Text = "Can edit theses/projects of students",
                Description = "Having this privilege, the teachers can edit students' theses and projects info",
                Dependency = "view_students_theses_projects",
                DependencyLevel = 2
            });

            // Another level 1 view under academic info, paired with the edit entry that follows
            // it.
            Privileges.Add("view_students_previous_academic_records", new Privilege
            {
                ID = "view_students_previous_academic_records",
                PrivilegeGroup = "Student profile",
                Text = "Can view previous academic records of students",
                Description = "Having this privilege, the teachers can view students' previous academic records",
                Dependency = "view_students_academic_info",
                DependencyLevel = 1
            });
            // Reaches level 2 through view_students_previous_academic_records. It is a different
            // key in a different dictionary from the student's own
            // can_edit_previous_academic_records privilege.
            Privileges.Add("edit_students_previous_academic_records", new Privilege
            {
                ID = "edit_students_previous_academic_records",
                PrivilegeGroup = "Student profile",
                Text = "Can edit previous academic records of students",
                Description = "Having this privilege, the teachers can edit students' previous academic records",
                Dependency = "view_students_previous_academic_records",
                DependencyLevel = 2
            });

            // A level 1 view for internship and training records, and the parent of the next
            // entry.
            Privileges.Add("view_students_internship_training_records", new Privilege
            {
                ID = "view_students_internship_training_records",
                PrivilegeGroup = "Student profile",
                Text = "Can view internship/training records of students",
                Description = "Having this privilege, the teachers can view students' internship/training records",
                Dependency = "view_students_academic_info",
                DependencyLevel = 1
            });
            // A level 2 edit that follows the same view-then-edit chain as the theses and
            // previous-records entries.
            Privileges.Add("edit_students_internship_training_records", new Privilege
            {
                ID = "edit_students_internship_training_records",
                PrivilegeGroup = "Student profile",
                Text = "Can edit internship/training records of students",
                Description = "Having this privilege, the teachers can edit students' internship/training records",
                Dependency = "view_students_internship_training_records",
                DependencyLevel = 2
            });

            // A level 1 view for seminar and workshop records.
            Privileges.Add("view_students_seminar_workshop_records", new Privilege
            {
                ID = "view_students_seminar_workshop_records",
                PrivilegeGroup = "Student profile",
                Text = "Can view seminar/workshop records of students",
                Description = "Having this privilege, the teachers can view students' seminar/workshop records",
                Dependency = "view_students_academic_info",
                DependencyLevel = 1
            });
            // A level 2 edit whose dependency is the seminar/workshop view just above, so that
            // view key must stay defined earlier in the constructor.
            Privileges.Add("edit_students_seminar_workshop_records", new Privilege
            {
                ID = "edit_students_seminar_workshop_records",
                PrivilegeGroup = "Student profile",
                Text = "Can edit seminar/workshop records of students",
                Description = "Having this privilege, the teachers can edit students' seminar/workshop records",
                Dependency = "view_students_seminar_workshop_records",
                DependencyLevel = 2
            });
            // The last student-profile entry: a level 1 view with no edit counterpart in this
            // catalogue.
            Privileges.Add("view_students_result", new Privilege
            {
                ID = "view_students_result",
                PrivilegeGroup = "Student profile",
                Text = "Can view students' result",
                Description = "Having this privilege, the teachers can view students' result",

                Dependency = "view_students_academic_info",
                DependencyLevel = 1
            });


            // Teacher profile entries come in root/child pairs, where a view privilege with no
            // dependency is followed by a print-or-export privilege at level 1.
            Privileges.Add("view_teachers_list", new Privilege
            {
                ID = "view_teachers_list",
                PrivilegeGroup = "Teacher profile",
                Text = "Can view teachers' list",
                Description = "Having this privilege, the teachers can view teachers' list"
            });
            // It is level 1 because view_teachers_list has no dependency.
            Privileges.Add("print_or_export_teachers_list", new Privilege
            {
                ID = "print_or_export_teachers_list",
                PrivilegeGroup = "Teacher profile",
                Text = "Can print or export teachers' list",
                Description = "Having this privilege, the teachers can print or export teachers' list",
                Dependency = "view_teachers_list",
                DependencyLevel = 1
            });

            // The root for the external teachers' list, with no link to the internal list above.
            Privileges.Add("view_external_teachers_list", new Privilege
            {
                ID = "view_external_teachers_list",
                PrivilegeGroup = "Teacher profile",
                Text = "Can view external teachers' list",
                Description = "Having this privilege, the teachers can view external teachers' list"
            });
            // Depends only on the external list view, not on view_teachers_list.
            Privileges.Add("print_or_export_external_teachers_list", new Privilege
            {
                ID = "print_or_export_external_teachers_list",
                PrivilegeGroup = "Teacher profile",
                Text = "Can print or export external teachers' list",
                Description = "Having this privilege, the teachers can print or export external teachers' list",
                Dependency = "view_external_teachers_list",
                DependencyLevel = 1
            });

            // The root of the Courses group, with no dependency.
            Privileges.Add("view_course_list", new Privilege
            {
                ID = "view_course_list",
                PrivilegeGroup = "Courses",
                Text = "Can view course list",
                Description = "Having this privilege, the teachers can view course list"
            });
            // A level 1 child of view_course_list.
            Privileges.Add("print_or_export_course_list", new Privilege
            {
                ID = "print_or_export_course_list",
                PrivilegeGroup = "Courses",
                Text = "Can print or export course list",
                Description = "Having this privilege, the teachers can print or export course list",
                Dependency = "view_course_list",
                DependencyLevel = 1
            });

            // The Batches group has two roots: this students' list view and
            // view_batches_curriculum.
            Privileges.Add("view_batches_students_list", new Privilege
            {
                ID = "view_batches_students_list",
                PrivilegeGroup = "Batches",
                Text = "Can view batches' students' list",
                Description = "Having this privilege, the teachers can view batches' students' list"
            });
            // A level 1 child of the batch students' list view.
            Privileges.Add("print_or_export_batches_students_list", new Privilege
            {
                ID = "print_or_export_batches_students_list",
                PrivilegeGroup = "Batches",
                Text = "Can print or export batches' students' list",
                Description = "Having this privilege, the teachers can print or export batches' students' list",
                Dependency = "view_batches_students_list",
                DependencyLevel = 1
            });

            // The second Batches root, on which three of the following entries depend directly.
            Privileges.Add("view_batches_curriculum", new Privilege
            {
                ID = "view_batches_curriculum",
                PrivilegeGroup = "Batches",
                Text = "Can view batches' currriculum",
                Description = "Having this privilege, the teachers can view batches' curriculum"
            });
            // A level 1 export privilege under the curriculum view.
            Privileges.Add("print_or_export_batches_curriculum", new Privilege
            {
                ID = "print_or_export_batches_curriculum",
                PrivilegeGroup = "Batches",
                Text = "Can print or export batches' curriculum",
                Description = "Having this privilege, the teachers can print or export batches' curriculum",
                Dependency = "view_batches_curriculum",
                DependencyLevel = 1
            });
            // Result analysis is a level 1 child of the curriculum view, not of any results
            // privilege.
            Privileges.Add("view_batches_result_analysis", new Privilege
            {
                ID = "view_batches_result_analysis",
                PrivilegeGroup = "Batches",
                Text = "Can view batches' result analysis",
                Description = "Having this privilege, the teachers can view batches' result analysis",
                Dependency = "view_batches_curriculum",
                DependencyLevel = 1
            });
            // Filed under Batches and depends on the curriculum view at level 1. Its Description
            // covers the results of every course of a batch.
            Privileges.Add("view_course_results", new Privilege
            {
                ID = "view_course_results",
                PrivilegeGroup = "Batches",
                Text = "Can view batches' course results",
                Description = "Having this privilege, the teachers can view results of all courses of a batch",
                Dependency = "view_batches_curriculum",
                DependencyLevel = 1
            });
            // The level is 2 because it depends on view_course_results (level 1), which depends on
            // view_batches_curriculum (no dependency).
            Privileges.Add("print_or_export_course_results", new Privilege
            {
                ID = "print_or_export_course_results",
                PrivilegeGroup = "Batches",
                Text = "Can print or export batches' course results",
                Description = "Having this privilege, the teachers can print or export results of all courses of a batch",
                Dependency = "view_course_results",
                DependencyLevel = 2
            });
            // Has no dependency, so it is a root within the Batches group.
            // enter_own_courses_marks, in the Results group, depends on it.
            Privileges.Add("edit_own_courses_marks_distribution_schemas", new Privilege
            {
                ID = "edit_own_courses_marks_distribution_schemas",
                PrivilegeGroup = "Batches",
                Text = "Can edit own courses' marks distribution schemas",
                Description = "Having this privilege, the teachers can edit their own courses' marks distribution schemas",
            });

            // The only entry in the Results group. Its dependency lies in a different group, which
            // shows that dependencies are followed by key and can cross group boundaries.
            Privileges.Add("enter_own_courses_marks", new Privilege
            {
                ID = "enter_own_courses_marks",
                PrivilegeGroup = "Results",
                Text = "Can enter own courses' marks",
                Description = "Having this privilege, the teachers can enter their own courses' marks",
                Dependency = "edit_own_courses_marks_distribution_schemas",
                DependencyLevel = 1
            });

            // The Reports group has four view roots, each followed by a level 1 print-or-export
            // child.
            Privileges.Add("view_term_transcript", new Privilege
            {
                ID = "view_term_transcript",
                PrivilegeGroup = "Reports",
                Text = "Can view term transcript",
                Description = "Having this privilege, the teachers can view students' term transcript"
            });
            // A level 1 child of the term transcript view.
            Privileges.Add("print_or_export_term_transcript", new Privilege
            {
                ID = "print_or_export_term_transcript",
                PrivilegeGroup = "Reports",
                Text = "Can print or export term transcript",
                Description = "Having this privilege, the teachers can print or export students' term transcript",
                Dependency = "view_term_transcript",
                DependencyLevel = 1
            });

            // The root for the final transcript, separate from the term transcript chain.
            Privileges.Add("view_final_transcript", new Privilege
            {
                ID = "view_final_transcript",
                PrivilegeGroup = "Reports",
                Text = "Can view final transcript",
                Description = "Having this privilege, the teachers can view students' final transcript"
            });
            // A level 1 child of the final transcript view.
            Privileges.Add("print_or_export_final_transcript", new Privilege
            {
                ID = "print_or_export_final_transcript",
                PrivilegeGroup = "Reports",
                Text = "Can print or export final transcript",
                Description = "Having this privilege, the teachers can print or export students' final transcript",
                Dependency = "view_final_transcript",
                DependencyLevel = 1
            });
                        
            // The root for the result sheet.
            Privileges.Add("view_result_sheet", new Privilege
            {
                ID = "view_result_sheet",
                PrivilegeGroup = "Reports",
                Text = "Can view result sheet",
                Description = "Having this privilege, the teachers can view students' result sheet"
            });
            // A level 1 child of the result sheet view.
            Privileges.Add("print_or_export_result_sheet", new Privilege
            {
                ID = "print_or_export_result_sheet",
                PrivilegeGroup = "Reports",
                Text = "Can print or export result sheet",
                Description = "Having this privilege, the teachers can print or export students' result sheet",
                Dependency = "view_result_sheet",
                DependencyLevel = 1
            });

            // The root for the tabulation sheet.
            Privileges.Add("view_tabulation_sheet", new Privilege
            {
                ID = "view_tabulation_sheet",
                PrivilegeGroup = "Reports",
                Text = "Can view tabulation sheet",
                Description = "Having this privilege, the teachers can view courses'tabulation sheet"
            });
            // A level 1 child of the tabulation sheet view.
            Privileges.Add("print_or_export_tabulation_sheet", new Privilege
            {
                ID = "print_or_export_tabulation_sheet",
                PrivilegeGroup = "Reports",
                Text = "Can print or export tabulation sheet",
                Description = "Having this privilege, the teachers can print or export courses'tabulation sheet",
                Dependency = "view_tabulation_sheet",
                DependencyLevel = 1
            });


            // The Administrative group holds two trees of three levels each. A view sits at the
            // top, add/edit/delete sits at level 1, and two level 2 entries both point at that
            // middle entry.
            Privileges.Add("view_course_examiners", new Privilege
            {
                ID = "view_course_examiners",
                PrivilegeGroup = "Administrative",
                Text = "Can view course examiners' panels",
                Description = "Having this privilege, the teachers can view course examiners' panels"
            });
            // Level 1, depending on view_course_examiners.
            Privileges.Add("edit_course_examiners", new Privilege
            {
                ID = "edit_course_examiners",
                PrivilegeGroup = "Administrative",
                Text = "Can add, edit or delete course examiners",
                Description = "Having this privilege, the teachers can add, edit or delete course examiners",
                Dependency = "view_course_examiners",
                DependencyLevel = 1
            });
            // Level 2, traced as edit_course_examiners (level 1) and then view_course_examiners at
            // the top.
            Privileges.Add("edit_course_examiners_details", new Privilege
            {
                ID = "edit_course_examiners_details",
                PrivilegeGroup = "Administrative",
                Text = "Can edit course examiners' details",
                Description = "Having this privilege, the teachers can edit course examiners' details",
                Dependency = "edit_course_examiners",
                DependencyLevel = 2
            });
            // A sibling of the previous entry that shares the same level 1 parent, so neither of
            // the two depends on the other.
            Privileges.Add("edit_own_details_as_course_examiner", new Privilege
            {
                ID = "edit_own_details_as_course_examiner",
                PrivilegeGroup = "Administrative",
                Text = "Can edit own details as course examiner",
                Description = "Having this privilege, the teachers can edit their own details as course examiner",
                Dependency = "edit_course_examiners",
                DependencyLevel = 2
            });

            // The root of the exam committee tree, which has the same shape as the course examiner
            // tree above.
            Privileges.Add("view_exam_committees", new Privilege
            {
                ID = "view_exam_committees",
                PrivilegeGroup = "Administrative",
                Text = "Can view exam committees",
                Description = "Having this privilege, the teachers can view exam committes"
            });
            // A level 1 child of the exam committee view.
            Privileges.Add("edit_exam_committees", new Privilege
            {
                ID = "edit_exam_committees",
                PrivilegeGroup = "Administrative",
                Text = "Can add, edit or delete exam committee members",
                Description = "Having this privilege, the teachers can add, edit or delete exam committee members",
                Dependency = "view_exam_committees",
                DependencyLevel = 1
            });
            // A level 2 entry under edit_exam_committees.
            Privileges.Add("edit_exam_committee_member_details", new Privilege
            {
                ID = "edit_exam_committee_member_details",
                PrivilegeGroup = "Administrative",
                Text = "Can edit exam committee members' details",
                Description = "Having this privilege, the user can edit exam committee members' details",
                Dependency = "edit_exam_committees",
                DependencyLevel = 2
            });
            // The second level 2 child of edit_exam_committees, matching
            // edit_own_details_as_course_examiner in the course examiner tree.
            Privileges.Add("edit_own_details_as_exam_committee_member", new Privilege
            {
                ID = "edit_own_details_as_exam_committee_member",
                PrivilegeGroup = "Administrative",
                Text = "Can edit own details as exam committee member",
                Description = "Having this privilege, the teachers can edit their own details as exam committee member",
                Dependency = "edit_exam_committees",
                DependencyLevel = 2
            });
        }
    }
}
