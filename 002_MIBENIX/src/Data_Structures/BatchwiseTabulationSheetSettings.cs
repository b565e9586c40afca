/*
 * Keeps three per-batch switches for the tabulation sheet and persists each change through the
 * inherited SaveSettings under the RO.TabulationSheet key. A setter updates its field and raises a
 * change notification only when SaveSettings returns true, so a failed save leaves the old value
 * in place.
 */
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures {
	public class BatchwiseTabulationSheetSettings : BatchwiseSettingsManager {
		private bool _IncludeConcentrationDescription;
		private bool _IncludeGroupDescription;
		private bool _IncludeCourseTeachers;

		public bool IncludeConcentrationDescription {
			get { return this._IncludeConcentrationDescription; }
			set {
				if (this.SaveSettings("IncludeConcentrationDescription", value)) {
					this._IncludeConcentrationDescription = value;
					this.NotifyPropertyChanged("IncludeConcentrationDescription");
				}
			}
		}

		public bool IncludeGroupDescription {
			get { return this._IncludeGroupDescription; }
			set {
				if (this.SaveSettings("IncludeGroupDescription", value)) {
					this._IncludeGroupDescription = value;
					this.NotifyPropertyChanged("IncludeGroupDescription");
				}
			}
		}

		public bool IncludeCourseTeachers {
			get { return this._IncludeCourseTeachers; }
			set {
				if (this.SaveSettings("IncludeCourseTeachers", value)) {
					this._IncludeCourseTeachers = value;
					this.NotifyPropertyChanged("IncludeCourseTeachers");
				}
			}
		}

		/// <summary>
		/// Batch and DataKey are assigned before LoadAllSettings runs its GetSettings calls.
		/// </summary>
		public BatchwiseTabulationSheetSettings(Batch batch) {
			this._Batch = batch;
			this.DataKey = "RO.TabulationSheet";
			this.LoadAllSettings();
		}

		/// <summary>
		/// Writes the backing fields directly instead of going through the setters, so loading does
		/// not save the values back. The ToBool arguments give the fallbacks: concentration
		/// description on, group description and course teachers off.
		/// </summary>
		public override void LoadAllSettings() {
			this._IncludeConcentrationDescription = this.GetSettings("IncludeConcentrationDescription").ToBool(true);
			this._IncludeGroupDescription = this.GetSettings("IncludeGroupDescription").ToBool(false);
			this._IncludeCourseTeachers = this.GetSettings("IncludeCourseTeachers").ToBool(false);
			this.NotifyPropertyChanged("IncludeConcentrationDescription");
			this.NotifyPropertyChanged("IncludeGroupDescription");
			this.NotifyPropertyChanged("IncludeCourseTeachers");
		}
	}
}
