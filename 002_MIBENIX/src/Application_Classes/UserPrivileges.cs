/*
 * Builds a fixed, process-wide catalogue of access privileges, keyed by privilege ID, in a static
 * constructor that runs once before the dictionary is first used. Each Privilege carries a display
 * group, a label and a description, and may name another privilege it depends on. Dependencies
 * form short chains. Entries with no Dependency sit at level 0, entries that depend on a root sit
 * at level 1, and entries that depend on a level-1 entry sit at level 2. Every dependency is added
 * before the entries that point at it.
 */
using System.Collections.Generic;

namespace MIBENIX.Application_Classes {
	/// <summary>
	/// A single grantable permission: ID is the lookup key, PrivilegeGroup and Text are labels for
	/// display, and Dependency links it to a prerequisite privilege.
	/// </summary>
	public class Privilege {
		public string ID { get; set; }
		/// <summary>
		/// Category label; the catalogue below uses six values: Student profile, Teacher profile,
		/// Courses, Batches, Reports and Administrative.
		/// </summary>
		public string PrivilegeGroup { get; set; }
		public string Text { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Holds the ID of the prerequisite privilege, or the empty string when there is none; in
		/// the catalogue below it always matches a key already added to the dictionary.
		/// </summary>
		public string Dependency { get; set; }
		/// <summary>
		/// Depth in the dependency chain: 0 for roots, otherwise one more than the level of the
		/// privilege named in Dependency. For example, add_edit_students_notes is 2 because
		/// view_students_notes is 1.
		/// </summary>
		public int DependencyLevel { get; set; }

		/// <summary>
		/// Starts every string at empty rather than null and the level at 0, so an initializer that
		/// sets only ID, group, text and description yields a root privilege.
		/// </summary>
		public Privilege() {
			ID = string.Empty;
			PrivilegeGroup = string.Empty;
			Text = string.Empty;
			Description = string.Empty;
			Dependency = string.Empty;
			DependencyLevel = 0;
		}
	}

	/// <summary>
	/// Holds the static privilege catalogue and declares no instance members, so it is reached
	/// through Privileges.
	/// </summary>
	public class UserPrivileges {
		/// <summary>
		/// Shared by every caller for the life of the process; the key is the privilege ID, and
		/// each value's ID field repeats the same string.
		/// </summary>
		public static Dictionary<string, Privilege> Privileges = new Dictionary<string, Privilege>();

		/// <summary>
		/// Uses Dictionary.Add, which throws on a repeated key, so a duplicate ID here would make
		/// the type fail to initialize and every later access to Privileges would throw.
		/// </summary>
		static UserPrivileges() {
			// Root of the student profile chain: every other student profile entry depends on it,
			// either directly or through a level-1 entry.
			Privileges.Add("view_students_academic_info", new Privilege() { ID = "view_students_academic_info", PrivilegeGroup = "Student profile", Text = "Can view students' academic info", Description = "Having this privilege, the user can view students' academic info" });
			// Level 1 under view_students_academic_info; the extracurricular, notes, theses,
			// previous records, internship, seminar and result view entries follow the same
			// pattern.
			Privileges.Add("view_students_personal_info", new Privilege() { ID = "view_students_personal_info", PrivilegeGroup = "Student profile", Text = "Can view students' personal info", Description = "Having this privilege, the user can view students' personal info", Dependency = "view_students_academic_info", DependencyLevel = 1 });
			Privileges.Add("view_students_extracurricular_info", new Privilege() { ID = "view_students_extracurricular_info", PrivilegeGroup = "Student profile", Text = "Can view students' extracurricular info", Description = "Having this privilege, the user can view students' extracurricular info", Dependency = "view_students_academic_info", DependencyLevel = 1 });
			Privileges.Add("view_students_notes", new Privilege() { ID = "view_students_notes", PrivilegeGroup = "Student profile", Text = "Can view notes about students", Description = "Having this privilege, the user can view notes about students", Dependency = "view_students_academic_info", DependencyLevel = 1 });
			// Level 2: the chain runs from add_edit_students_notes to view_students_notes and then
			// to view_students_academic_info.
			Privileges.Add("add_edit_students_notes", new Privilege() { ID = "add_edit_students_notes", PrivilegeGroup = "Student profile", Text = "Can add and edit notes about students", Description = "Having this privilege, the user can add and edit notes about students", Dependency = "view_students_notes", DependencyLevel = 2 });
			Privileges.Add("view_students_theses_projects", new Privilege() { ID = "view_students_theses_projects", PrivilegeGroup = "Student profile", Text = "Can view theses/projects of students", Description = "Having this privilege, the user can view students' theses and projects", Dependency = "view_students_academic_info", DependencyLevel = 1 });
			// Each edit entry in this group points at its matching view entry rather than at the
			// root, which is why it sits at level 2.
			Privileges.Add("edit_students_theses_projects", new Privilege() { ID = "edit_students_theses_projects", PrivilegeGroup = "Student profile", Text = "Can edit theses/projects of students", Description = "Having this privilege, the user can edit students' theses and projects", Dependency = "view_students_theses_projects", DependencyLevel = 2 });
			Privileges.Add("view_students_previous_academic_records", new Privilege() { ID = "view_students_previous_academic_records", PrivilegeGroup = "Student profile", Text = "Can view previous academic records of students", Description = "Having this privilege, the user can view students' previous academic records", Dependency = "view_students_academic_info", DependencyLevel = 1 });
			Privileges.Add("edit_students_previous_academic_records", new Privilege() { ID = "edit_students_previous_academic_records", PrivilegeGroup = "Student profile", Text = "Can edit previous academic records of students", Description = "Having this privilege, the user can edit students' previous academic records", Dependency = "view_students_previous_academic_records", DependencyLevel = 2 });
			Privileges.Add("view_students_internship_training_records", new Privilege() { ID = "view_students_internship_training_records", PrivilegeGroup = "Student profile", Text = "Can view internship/training records of students", Description = "Having this privilege, the user can view students' internship/training records", Dependency = "view_students_academic_info", DependencyLevel = 1 });
			Privileges.Add("edit_students_internship_training_records", new Privilege() { ID = "edit_students_internship_training_records", PrivilegeGroup = "Student profile", Text = "Can edit internship/training records of students", Description = "Having this privilege, the user can edit students' internship/training records", Dependency = "view_students_internship_training_records", DependencyLevel = 2 });
			Privileges.Add("view_students_seminar_workshop_records", new Privilege() { ID = "view_students_seminar_workshop_records", PrivilegeGroup = "Student profile", Text = "Can view seminar/workshop records of students", Description = "Having this privilege, the user can view students' seminar/workshop records", Dependency = "view_students_academic_info", DependencyLevel = 1 });
			Privileges.Add("edit_students_seminar_workshop_records", new Privilege() { ID = "edit_students_seminar_workshop_records", PrivilegeGroup = "Student profile", Text = "Can edit seminar/workshop records of students", Description = "Having this privilege, the user can edit students' seminar/workshop records", Dependency = "view_students_seminar_workshop_records", DependencyLevel = 2 });

			// Still in the student profile group and depends on the root directly, so it stays at
			// level 1 and has no edit counterpart.
			Privileges.Add("view_students_result", new Privilege() { ID = "view_students_result", PrivilegeGroup = "Student profile", Text = "Can view students' result", Description = "Having this privilege, the user can view students' result", Dependency = "view_students_academic_info", DependencyLevel = 1 });

			// Teacher lists use a simple view and print-or-export pair: the view entry is a root
			// and the export entry is level 1.
			Privileges.Add("view_teachers_list", new Privilege() { ID = "view_teachers_list", PrivilegeGroup = "Teacher profile", Text = "Can view teachers' list", Description = "Having this privilege, the user can view teachers' list" });
			Privileges.Add("print_or_export_teachers_list", new Privilege() { ID = "print_or_export_teachers_list", PrivilegeGroup = "Teacher profile", Text = "Can print or export teachers' list", Description = "Having this privilege, the user can print or export teachers' list", Dependency = "view_teachers_list", DependencyLevel = 1 });

			// External teachers have their own independent pair with no link to
			// view_teachers_list.
			Privileges.Add("view_external_teachers_list", new Privilege() { ID = "view_external_teachers_list", PrivilegeGroup = "Teacher profile", Text = "Can view external teachers' list", Description = "Having this privilege, the user can view external teachers' list" });
			Privileges.Add("print_or_export_external_teachers_list", new Privilege() { ID = "print_or_export_external_teachers_list", PrivilegeGroup = "Teacher profile", Text = "Can print or export external teachers' list", Description = "Having this privilege, the user can print or export external teachers' list", Dependency = "view_external_teachers_list", DependencyLevel = 1 });

			// Course list privileges follow the same two-entry pattern of a root and a level-1
			// entry.
			Privileges.Add("view_course_list", new Privilege() { ID = "view_course_list", PrivilegeGroup = "Courses", Text = "Can view course list", Description = "Having this privilege, the user can view course list" });
			Privileges.Add("print_or_export_course_list", new Privilege() { ID = "print_or_export_course_list", PrivilegeGroup = "Courses", Text = "Can print or export course list", Description = "Having this privilege, the user can print or export course list", Dependency = "view_course_list", DependencyLevel = 1 });

			// The Batches group begins with the students' list pair; the curriculum entry below is
			// the root that the remaining batch entries hang from.
			Privileges.Add("view_batches_students_list", new Privilege() { ID = "view_batches_students_list", PrivilegeGroup = "Batches", Text = "Can view batches' students' list", Description = "Having this privilege, the user can view batches' students' list" });
			Privileges.Add("print_or_export_batches_students_list", new Privilege() { ID = "print_or_export_batches_students_list", PrivilegeGroup = "Batches", Text = "Can print or export batches' students' list", Description = "Having this privilege, the user can print or export batches' students' list", Dependency = "view_batches_students_list", DependencyLevel = 1 });

			Privileges.Add("view_batches_curriculum", new Privilege() { ID = "view_batches_curriculum", PrivilegeGroup = "Batches", Text = "Can view batches' currriculum", Description = "Having this privilege, the user can view batches' curriculum" });
			Privileges.Add("print_or_export_batches_curriculum", new Privilege() { ID = "print_or_export_batches_curriculum", PrivilegeGroup = "Batches", Text = "Can print or export batches' curriculums", Description = "Having this privilege, the user can print or export batches' curriculums", Dependency = "view_batches_curriculum", DependencyLevel = 1 });

			// Result analysis needs only curriculum viewing, not course results, so it is level 1.
			Privileges.Add("view_batches_result_analysis", new Privilege() { ID = "view_batches_result_analysis", PrivilegeGroup = "Batches", Text = "Can view batches' result analysis", Description = "Having this privilege, the user can view batches' result analysis", Dependency = "view_batches_curriculum", DependencyLevel = 1 });

			// Editing the marks distribution schema depends directly on viewing the curriculum, so
			// it stays at level 1 even though it is an edit.
			Privileges.Add("edit_course_marks_distribution_schema", new Privilege() { ID = "edit_course_marks_distribution_schema", PrivilegeGroup = "Batches", Text = "Can edit batches' course marks distribution schema", Description = "Having this privilege, the user can edit marks distribution schema of all courses of a batch", Dependency = "view_batches_curriculum", DependencyLevel = 1 });

			Privileges.Add("view_course_results", new Privilege() { ID = "view_course_results", PrivilegeGroup = "Batches", Text = "Can view batches' course results", Description = "Having this privilege, the user can view results of all courses of a batch", Dependency = "view_batches_curriculum", DependencyLevel = 1 });
			// Level 2 because it depends on view_course_results, which itself depends on
			// view_batches_curriculum.
			Privileges.Add("print_or_export_course_results", new Privilege() { ID = "print_or_export_course_results", PrivilegeGroup = "Batches", Text = "Can print or export batches' course results", Description = "Having this privilege, the user can print or export results of all courses of a batch", Dependency = "view_course_results", DependencyLevel = 2 });

			// Root of the transcript chain in Reports; the final transcript entries below depend
			// on it.
			Privileges.Add("view_term_transcript", new Privilege() { ID = "view_term_transcript", PrivilegeGroup = "Reports", Text = "Can view term transcript", Description = "Having this privilege, the user can view students' term transcript" });
			Privileges.Add("print_or_export_term_transcript", new Privilege() { ID = "print_or_export_term_transcript", PrivilegeGroup = "Reports", Text = "Can print or export term transcript", Description = "Having this privilege, the user can print or export students' term transcript", Dependency = "view_term_transcript", DependencyLevel = 1 });

			// Viewing the final transcript depends on viewing the term transcript, which makes it
			// level 1 and its export entry level 2.
			Privileges.Add("view_final_transcript", new Privilege() { ID = "view_final_transcript", PrivilegeGroup = "Reports", Text = "Can view final transcript", Description = "Having this privilege, the user can view students' final transcript", Dependency = "view_term_transcript", DependencyLevel = 1 });
			Privileges.Add("print_or_export_final_transcript", new Privilege() { ID = "print_or_export_final_transcript", PrivilegeGroup = "Reports", Text = "Can print or export final transcript", Description = "Having this privilege, the user can print or export students' final transcript", Dependency = "view_final_transcript", DependencyLevel = 2 });

			// The result sheet and tabulation sheet pairs are independent roots within Reports,
			// each with a level-1 export entry.
			Privileges.Add("view_result_sheet", new Privilege() { ID = "view_result_sheet", PrivilegeGroup = "Reports", Text = "Can view result sheet", Description = "Having this privilege, the user can view students' result sheet" });
			Privileges.Add("print_or_export_result_sheet", new Privilege() { ID = "print_or_export_result_sheet", PrivilegeGroup = "Reports", Text = "Can print or export result sheet", Description = "Having this privilege, the user can print or export students' result sheet", Dependency = "view_result_sheet", DependencyLevel = 1 });

			Privileges.Add("view_tabulation_sheet", new Privilege() { ID = "view_tabulation_sheet", PrivilegeGroup = "Reports", Text = "Can view tabulation sheet", Description = "Having this privilege, the user can view courses'tabulation sheet" });
			Privileges.Add("print_or_export_tabulation_sheet", new Privilege() { ID = "print_or_export_tabulation_sheet", PrivilegeGroup = "Reports", Text = "Can print or export tabulation sheet", Description = "Having this privilege, the user can print or export courses'tabulation sheet", Dependency = "view_tabulation_sheet", DependencyLevel = 1 });

			// Administrative entries form three-step chains at levels 0, 1 and 2: view, then
			// add/edit/delete, then edit details.
			Privileges.Add("view_course_examiners", new Privilege() { ID = "view_course_examiners", PrivilegeGroup = "Administrative", Text = "Can view course examiners' panels", Description = "Having this privilege, the user can view course examiners' panels" });
			Privileges.Add("edit_course_examiners", new Privilege() { ID = "edit_course_examiners", PrivilegeGroup = "Administrative", Text = "Can add, edit or delete course examiners", Description = "Having this privilege, the user can add, edit or delete course examiners", Dependency = "view_course_examiners", DependencyLevel = 1 });
			// Depends on edit_course_examiners rather than on the view entry, so editing details
			// sits one level deeper.
			Privileges.Add("edit_course_examiners_details", new Privilege() { ID = "edit_course_examiners_details", PrivilegeGroup = "Administrative", Text = "Can edit course examiners' details", Description = "Having this privilege, the user can edit course examiners' details", Dependency = "edit_course_examiners", DependencyLevel = 2 });

			// Exam committees repeat the same view, edit and edit-details chain as course
			// examiners.
			Privileges.Add("view_exam_committees", new Privilege() { ID = "view_exam_committees", PrivilegeGroup = "Administrative", Text = "Can view exam committees", Description = "Having this privilege, the user can view exam committes" });
			Privileges.Add("edit_exam_committees", new Privilege() { ID = "edit_exam_committees", PrivilegeGroup = "Administrative", Text = "Can add, edit or delete exam committee members", Description = "Having this privilege, the user can add, edit or delete exam committee members", Dependency = "view_exam_committees", DependencyLevel = 1 });
			Privileges.Add("edit_exam_committee_member_details", new Privilege() { ID = "edit_exam_committee_member_details", PrivilegeGroup = "Administrative", Text = "Can edit exam committee members' details", Description = "Having this privilege, the user can edit exam committee members' details", Dependency = "edit_exam_committees", DependencyLevel = 2 });

		}
	}
}
