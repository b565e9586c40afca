/*
 * Exposes the user, teacher and student login switches as static flags; every get and set calls
 * straight through to AuC, so nothing is cached here.
 */
using MIBENIX.DB_Manager;

namespace MIBENIX.Application_Classes {
	public class AppUserSettings  {
		public static bool IsUserLoginEnabled {
			get { return AuC.IsUserLoginEnabled(); }
			set { AuC.SetUserLoginAbility(value); }
		}

		public static bool IsTeacherLoginEnabled {
			get { return AuC.IsTeacherLoginEnabled(); }
			set { AuC.SetTeacherLoginAbility(value); }
		}

		public static bool IsStudentLoginEnabled {
			get { return AuC.IsStudentLoginEnabled(); }
			set { AuC.SetStudentLoginAbility(value); }
		}
	}
}
