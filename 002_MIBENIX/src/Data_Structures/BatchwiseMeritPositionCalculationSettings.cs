/*
 * Holds one batch's merit-position calculation settings, read from and written to storage through
 * the GetSettings and SaveSettings members of BatchwiseSettingsManager. The constructor records
 * the batch and a data key, then LoadAllSettings fills every backing field directly and raises a
 * change notification for each property. When AutosaveChangesToDatabase is on, each property
 * setter saves first and keeps the old value if the save fails. Two student ID lists, one for
 * manual exclusion and one for exemption, are stored as comma-separated text and rebuilt into
 * Student objects on load. IsEqual, CopyFrom and CopyTo work on the eleven flag and limit
 * properties other than ShowMeritPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using LORVOTIA.Extensions;
using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    public class BatchwiseMeritPositionCalculationSettings : BatchwiseSettingsManager
    {
        /// <summary>
        /// The constructor's LoadAllSettings call overwrites this initial value, and true is also
        /// the default it passes for this key.
        /// </summary>
        private bool _ShowMeritPosition = true;
        public bool ShowMeritPosition
        {
            get { return _ShowMeritPosition; }
            // With autosave on, the value is saved before the field changes; if SaveSettings
            // returns false the setter returns early, so the field keeps its old value and no
            // notification is raised. With autosave off, only the field changes and nothing is
            // stored. Every property setter below follows this same order.
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("ShowMeritPosition", value))
                    return;

                _ShowMeritPosition = value;

                NotifyPropertyChanged("ShowMeritPosition");
            }
        }

        private bool _CalculateMeritPositionConcentrationWise;
        public bool CalculateMeritPositionConcentrationWise
        {
            get { return _CalculateMeritPositionConcentrationWise; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("CalculateMeritPositionConcentrationWise", value))
                    return;

                _CalculateMeritPositionConcentrationWise = value;

                NotifyPropertyChanged("CalculateMeritPositionConcentrationWise");
            }
        }

        private bool _CountNumberOfStudentsConcentrationWise;
        public bool CountNumberOfStudentsConcentrationWise
        {
            get { return _CountNumberOfStudentsConcentrationWise; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("CountNumberOfStudentsConcentrationWise", value))
                    return;

                _CountNumberOfStudentsConcentrationWise = value;

                NotifyPropertyChanged("CountNumberOfStudentsConcentrationWise");
            }
        }

        private bool _ExcludeStudentsWithPosteriorMeritPosition;
        public bool ExcludeStudentsWithPosteriorMeritPosition
        {
            get { return _ExcludeStudentsWithPosteriorMeritPosition; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("ExcludeStudentsWithPosteriorMeritPosition", value))
                    return;

                _ExcludeStudentsWithPosteriorMeritPosition = value;

                NotifyPropertyChanged("ExcludeStudentsWithPosteriorMeritPosition");
            }
        }

        /// <summary>
        /// The constructor's LoadAllSettings call replaces this initial int.MaxValue with the
        /// stored value or 100, so a new instance does not show int.MaxValue.
        /// </summary>
        private int _MaximumMeritPositionVisibility = int.MaxValue;
        public int MaximumMeritPositionVisibility
        {
            get { return _MaximumMeritPositionVisibility; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("MaximumMeritPositionVisibility", value))
                    return;

                _MaximumMeritPositionVisibility = value;

                NotifyPropertyChanged("MaximumMeritPositionVisibility");
            }
        }

        private bool _ExcludeStudentsWithIncompleteCoursesFromMeritCalculation;
        public bool ExcludeStudentsWithIncompleteCoursesFromMeritCalculation
        {
            get { return _ExcludeStudentsWithIncompleteCoursesFromMeritCalculation; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("ExcludeStudentsWithIncompleteCoursesFromMeritCalculation", value))
                    return;

                _ExcludeStudentsWithIncompleteCoursesFromMeritCalculation = value;

                NotifyPropertyChanged("ExcludeStudentsWithIncompleteCoursesFromMeritCalculation");
            }
        }

        private bool _ExcludeStudentsWithRepeatsFromMeritCalculation;
        public bool ExcludeStudentsWithRepeatsFromMeritCalculation
        {
            get { return _ExcludeStudentsWithRepeatsFromMeritCalculation; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("ExcludeStudentsWithRepeatsFromMeritCalculation", value))
                    return;

                _ExcludeStudentsWithRepeatsFromMeritCalculation = value;

                NotifyPropertyChanged("ExcludeStudentsWithRepeatsFromMeritCalculation");
            }
        }

        private bool _DontCountImproversAsRepeaters;
        public bool DontCountImproversAsRepeaters
        {
            get { return _DontCountImproversAsRepeaters; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("DontCountImproversAsRepeaters", value))
                    return;

                _DontCountImproversAsRepeaters = value;

                NotifyPropertyChanged("DontCountImproversAsRepeaters");
            }
        }

        private bool _ExcludeManuallySelectedStudentsFromMeritCalculation;
        public bool ExcludeManuallySelectedStudentsFromMeritCalculation
        {
            get { return _ExcludeManuallySelectedStudentsFromMeritCalculation; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("ExcludeManuallySelectedStudentsFromMeritCalculation", value))
                    return;

                _ExcludeManuallySelectedStudentsFromMeritCalculation = value;

                NotifyPropertyChanged("ExcludeManuallySelectedStudentsFromMeritCalculation");
            }
        }
        /// <summary>
        /// Null until GetManuallyExcludedStudentsList loads it or SaveManuallyExcludedStudentsList
        /// stores a list successfully; LoadAllSettings, IsEqual and the copy methods do not touch
        /// it.
        /// </summary>
        public List<Student> ExcludedStudents;

        private bool _ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation;
        public bool ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation
        {
            get { return _ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation", value))
                    return;

                _ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation = value;

                NotifyPropertyChanged("ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation");
            }
        }
        /// <summary>
        /// Null until GetExclusionExceptionList loads it or SaveManuallyExemptedStudentsList stores
        /// a list successfully; LoadAllSettings, IsEqual and the copy methods do not touch it.
        /// </summary>
        public List<Student> ExemptedStudents;

        private double _MinRequiredCreditsForMeritInclusion;
        public double MinRequiredCreditsForMeritInclusion
        {
            get { return _MinRequiredCreditsForMeritInclusion; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("MinRequiredCreditsForMeritInclusion", value))
                    return;

                _MinRequiredCreditsForMeritInclusion = value;

                NotifyPropertyChanged("MinRequiredCreditsForMeritInclusion");
            }
        }

        /// <summary>
        /// As with the visibility limit, the constructor's load replaces double.MaxValue, here with
        /// the stored value or the batch's total curriculum credits.
        /// </summary>
        private double _MaxAllowedRepeatedCreditsForMeritInclusion = double.MaxValue;
        public double MaxAllowedRepeatedCreditsForMeritInclusion
        {
            get { return _MaxAllowedRepeatedCreditsForMeritInclusion; }
            set
            {
                if (AutosaveChangesToDatabase && !SaveSettings("MaxAllowedRepeatedCreditsForMeritInclusion", value))
                    return;

                _MaxAllowedRepeatedCreditsForMeritInclusion = value;

                NotifyPropertyChanged("MaxAllowedRepeatedCreditsForMeritInclusion");
            }
        }

        /// <summary>
        /// _Batch is assigned before LoadAllSettings because loading reads Batch.BatchID for the
        /// repeated-credits default, and DataKey is also set before loading. Because
        /// LoadAllSettings assigns every property's backing field, the field initializers above do
        /// not survive construction.
        /// </summary>
        public BatchwiseMeritPositionCalculationSettings(Batch batch)
        {
            _Batch = batch;
            DataKey = "RO.MeritCalculation";
            LoadAllSettings();
        }

        /// <summary>
        /// Assigns backing fields rather than properties, so loading does not save the values back.
        /// Each conversion call carries that setting's default, such as true for ShowMeritPosition
        /// and 100 for the visibility limit. Notifications are raised only after every field is
        /// set, so a listener reading one property sees the others already loaded.
        /// </summary>
        public override void LoadAllSettings()
        {
            _ShowMeritPosition = GetSettings("ShowMeritPosition").ToBool(true);
            _CalculateMeritPositionConcentrationWise = GetSettings("CalculateMeritPositionConcentrationWise").ToBool(false);
            _CountNumberOfStudentsConcentrationWise = GetSettings("CountNumberOfStudentsConcentrationWise").ToBool(false);
            _ExcludeStudentsWithPosteriorMeritPosition = GetSettings("ExcludeStudentsWithPosteriorMeritPosition").ToBool(false);
            _MaximumMeritPositionVisibility = GetSettings("MaximumMeritPositionVisibility").ToInt(100);

            _ExcludeStudentsWithIncompleteCoursesFromMeritCalculation = GetSettings("ExcludeStudentsWithIncompleteCoursesFromMeritCalculation").ToBool(false);
            _ExcludeStudentsWithRepeatsFromMeritCalculation = GetSettings("ExcludeStudentsWithRepeatsFromMeritCalculation").ToBool(false);
            _DontCountImproversAsRepeaters = GetSettings("DontCountImproversAsRepeaters").ToBool(false);
            _ExcludeManuallySelectedStudentsFromMeritCalculation = GetSettings("ExcludeManuallySelectedStudentsFromMeritCalculation").ToBool(false);
            _ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation = GetSettings("ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation").ToBool(false);
            _MinRequiredCreditsForMeritInclusion = GetSettings("MinRequiredCreditsForMeritInclusion").ToDouble(0);
            
            // Looked up from the database on every load and passed as the default for
            // MaxAllowedRepeatedCreditsForMeritInclusion.
            double DefaultValueOfMaxAllowedRepeatedCreditsForMeritInclusion = DBClient.GetTotalCurriculumCredits(Batch.BatchID);
            _MaxAllowedRepeatedCreditsForMeritInclusion = GetSettings("MaxAllowedRepeatedCreditsForMeritInclusion")
                                                            .ToDouble(DefaultValueOfMaxAllowedRepeatedCreditsForMeritInclusion);
            
            // Raised for all twelve properties, ShowMeritPosition included, because
            // LoadAllSettings bypassed the setters that normally notify.
            NotifyPropertyChanged("ShowMeritPosition");
            NotifyPropertyChanged("CalculateMeritPositionConcentrationWise");
            NotifyPropertyChanged("CountNumberOfStudentsConcentrationWise");
            NotifyPropertyChanged("ExcludeStudentsWithPosteriorMeritPosition");
            NotifyPropertyChanged("MaximumMeritPositionVisibility");
            NotifyPropertyChanged("ExcludeStudentsWithIncompleteCoursesFromMeritCalculation");
            NotifyPropertyChanged("MinRequiredCreditsForMeritInclusion");
            NotifyPropertyChanged("ExcludeStudentsWithRepeatsFromMeritCalculation");
            NotifyPropertyChanged("MaxAllowedRepeatedCreditsForMeritInclusion");
            NotifyPropertyChanged("DontCountImproversAsRepeaters");
            NotifyPropertyChanged("ExcludeManuallySelectedStudentsFromMeritCalculation");
            NotifyPropertyChanged("ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation");
        }

        /// <summary>
        /// Rebuilds the exclusion list from a comma-separated ID string and also stores it in
        /// ExcludedStudents, replacing any earlier list. Example: "12, ,0,7" splits into "12", " ",
        /// "0" and "7"; the blank entry trims to empty and is skipped, 0 fails the positive check,
        /// and 12 and 7 become Student objects only if DoesStudentExists confirms them. Repeated
        /// IDs are not merged, so "5,5" gives two entries.
        /// </summary>
        public List<Student> GetManuallyExcludedStudentsList()
        {
            List<Student> StudentList = new List<Student>();
            string SettingsKey = "ExcludedStudentsFromMeritCalculation";

            string StudentsSettingsKeyValue = GetSettings(SettingsKey);

            foreach (string entry in StudentsSettingsKeyValue.Split(','))
            {
                string idText = entry.Trim();

                if (string.IsNullOrEmpty(idText))
                    continue;

                // -1 is passed as the default, and any result of zero or below is skipped by the
                // next check.
                int studentsId = idText.ToInt(-1);

                if (studentsId <= 0)
                    continue;
                // One database check per ID, so IDs of students not found are dropped one by one
                // instead of failing the whole load.
                if (!DBClient.DoesStudentExists(studentsId))
                    continue;

                Student student = new Student(studentsId, true);
                StudentList.Add(student);
            }

            ExcludedStudents = StudentList;

            return StudentList;
        }
        /// <summary>
        /// Writes the DB_Index values joined by commas with no spaces, the format the loader splits
        /// again. An empty list saves an empty string, which loads back as an empty list. This save
        /// runs whether or not AutosaveChangesToDatabase is on.
        /// </summary>
        public void SaveManuallyExcludedStudentsList(List<Student> students)
        {
            string[] studentIds = students.Select((Student s) => s.DB_Index.ToString()).ToArray();
            string StudentIdsJoinedString = string.Join(",", studentIds);

            string SettingsKey = "ExcludedStudentsFromMeritCalculation";
            // ExcludedStudents changes only when the save succeeds. It then refers to the caller's
            // own list instance, so later edits to that list show through.
            if (SaveSettings(SettingsKey, StudentIdsJoinedString))
                ExcludedStudents = students;
        }

        /// <summary>
        /// Same parsing and filtering as GetManuallyExcludedStudentsList, but reads the
        /// exception-list key and stores the result in ExemptedStudents.
        /// </summary>
        public List<Student> GetExclusionExceptionList()
        {
            List<Student> StudentList = new List<Student>();
            string SettingsKey = "MeritPositionCalculationExclusionExceptionList";

            string StudentsSettingsKeyValue = GetSettings(SettingsKey);

            foreach (string entry in StudentsSettingsKeyValue.Split(','))
            {
                string idText = entry.Trim();

                if (string.IsNullOrEmpty(idText))
                    continue;

                int studentsId = idText.ToInt(-1);

                if (studentsId <= 0)
                    continue;
                if (!DBClient.DoesStudentExists(studentsId))
                    continue;

                Student student = new Student(studentsId, true);
                StudentList.Add(student);
            }

            ExemptedStudents = StudentList;

            return StudentList;
        }
        /// <summary>
        /// Mirrors SaveManuallyExcludedStudentsList for the exception-list key; ExemptedStudents is
        /// replaced only after a successful save.
        /// </summary>
        public void SaveManuallyExemptedStudentsList(List<Student> students)
        {
            string[] studentIds = students.Select((Student s) => s.DB_Index.ToString()).ToArray();
            string StudentIdsJoinedString = string.Join(",", studentIds);

            string SettingsKey = "MeritPositionCalculationExclusionExceptionList";
            if (SaveSettings(SettingsKey, StudentIdsJoinedString))
                ExemptedStudents = students;
        }
        
        /// <summary>
        /// Compares the eleven settings that the copy methods transfer. ShowMeritPosition and the
        /// two student lists are not part of the comparison, so objects that differ only there
        /// count as equal. The two credit limits are doubles compared with ==, so they must match
        /// exactly. A null argument throws NullReferenceException.
        /// </summary>
        public bool IsEqual(BatchwiseMeritPositionCalculationSettings mpcs)
        {
            return  CalculateMeritPositionConcentrationWise == mpcs.CalculateMeritPositionConcentrationWise &&
                    CountNumberOfStudentsConcentrationWise == mpcs.CountNumberOfStudentsConcentrationWise &&
                    ExcludeStudentsWithPosteriorMeritPosition == mpcs.ExcludeStudentsWithPosteriorMeritPosition &&
                    MaximumMeritPositionVisibility == mpcs.MaximumMeritPositionVisibility &&
                    ExcludeStudentsWithIncompleteCoursesFromMeritCalculation == mpcs.ExcludeStudentsWithIncompleteCoursesFromMeritCalculation &&
                    MinRequiredCreditsForMeritInclusion == mpcs.MinRequiredCreditsForMeritInclusion &&
                    ExcludeStudentsWithRepeatsFromMeritCalculation == mpcs.ExcludeStudentsWithRepeatsFromMeritCalculation &&
                    MaxAllowedRepeatedCreditsForMeritInclusion == mpcs.MaxAllowedRepeatedCreditsForMeritInclusion &&
                    DontCountImproversAsRepeaters == mpcs.DontCountImproversAsRepeaters &&
                    ExcludeManuallySelectedStudentsFromMeritCalculation == mpcs.ExcludeManuallySelectedStudentsFromMeritCalculation &&
                    ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation == mpcs.ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation;
        }

        /// <summary>
        /// Assigns through this object's setters, so with AutosaveChangesToDatabase on, each value
        /// is saved one at a time. A failed save leaves that property unchanged while the rest
        /// still copy. ShowMeritPosition and the student lists stay as they were.
        /// </summary>
        public void CopyFrom(BatchwiseMeritPositionCalculationSettings mpcs)
        {
            CalculateMeritPositionConcentrationWise = mpcs.CalculateMeritPositionConcentrationWise;
            CountNumberOfStudentsConcentrationWise = mpcs.CountNumberOfStudentsConcentrationWise;
            ExcludeStudentsWithPosteriorMeritPosition = mpcs.ExcludeStudentsWithPosteriorMeritPosition;
            MaximumMeritPositionVisibility = mpcs.MaximumMeritPositionVisibility;
            ExcludeStudentsWithIncompleteCoursesFromMeritCalculation = mpcs.ExcludeStudentsWithIncompleteCoursesFromMeritCalculation;
            MinRequiredCreditsForMeritInclusion = mpcs.MinRequiredCreditsForMeritInclusion;
            ExcludeStudentsWithRepeatsFromMeritCalculation = mpcs.ExcludeStudentsWithRepeatsFromMeritCalculation;
            MaxAllowedRepeatedCreditsForMeritInclusion = mpcs.MaxAllowedRepeatedCreditsForMeritInclusion;
            DontCountImproversAsRepeaters = mpcs.DontCountImproversAsRepeaters;
            ExcludeManuallySelectedStudentsFromMeritCalculation = mpcs.ExcludeManuallySelectedStudentsFromMeritCalculation;
            ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation = mpcs.ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation;
        }

        /// <summary>
        /// Same transfer in the other direction, through the target's setters, so the target's own
        /// AutosaveChangesToDatabase decides whether values are stored.
        /// </summary>
        public void CopyTo(BatchwiseMeritPositionCalculationSettings mpcs)
        {
            mpcs.CalculateMeritPositionConcentrationWise = CalculateMeritPositionConcentrationWise;
            mpcs.CountNumberOfStudentsConcentrationWise = CountNumberOfStudentsConcentrationWise;
            mpcs.ExcludeStudentsWithPosteriorMeritPosition = ExcludeStudentsWithPosteriorMeritPosition;
            mpcs.MaximumMeritPositionVisibility = MaximumMeritPositionVisibility;
            mpcs.ExcludeStudentsWithIncompleteCoursesFromMeritCalculation = ExcludeStudentsWithIncompleteCoursesFromMeritCalculation;
            mpcs.MinRequiredCreditsForMeritInclusion = MinRequiredCreditsForMeritInclusion;
            mpcs.ExcludeStudentsWithRepeatsFromMeritCalculation = ExcludeStudentsWithRepeatsFromMeritCalculation;
            mpcs.MaxAllowedRepeatedCreditsForMeritInclusion = MaxAllowedRepeatedCreditsForMeritInclusion;
            mpcs.DontCountImproversAsRepeaters = DontCountImproversAsRepeaters;
            mpcs.ExcludeManuallySelectedStudentsFromMeritCalculation = ExcludeManuallySelectedStudentsFromMeritCalculation;
            mpcs.ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation = ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation;
        }
    }
}
