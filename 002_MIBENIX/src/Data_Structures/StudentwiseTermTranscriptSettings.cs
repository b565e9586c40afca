/*
 * Keeps a student's term transcript footnote settings, saving each change through the inherited
 * SaveSettings and updating the field only when that save succeeds.
 */
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures {
	public class StudentwiseTermTranscriptSettings : StudentwiseSettingsManager {
		private bool _ShowFootnote;
		private string _Footnote = "*";

		public bool ShowFootnote {
			get { return this._ShowFootnote; }
			set {
				if (this.SaveSettings("ShowFootnote", value)) {
					this._ShowFootnote = value;
					this.NotifyPropertyChanged("ShowFootnote");
				}
			}
		}

		public string Footnote {
			get { return this._Footnote; }
			set {
				if (this.SaveSettings("Footnote", value)) {
					this._Footnote = value;
					this.NotifyPropertyChanged("Footnote");
				}
			}
		}

		public StudentwiseTermTranscriptSettings(Student student, int term = -1) {
			this.Student = student;
			// A positive term gives a per-term key; for example, term 3 gives Term_3_Transcript.
			// The default -1, or any value up to 0, uses the shared TermTranscript key.
			if (term > 0) this.DataKey = "Term_" + term.ToString() + "_Transcript";
			else this.DataKey = "TermTranscript";
			this.LoadAllSettings();
		}

		public override void LoadAllSettings() {
			this._ShowFootnote = this.GetSettings("ShowFootnote").ToBool(false);
			// Replaces the initial "*" with the stored footnote, trimmed of surrounding
			// whitespace.
			this._Footnote = this.GetSettings("Footnote").GetString().Trim();
			this.NotifyPropertyChanged("ShowFootnote");
			this.NotifyPropertyChanged("Footnote");
		}
	}
}
