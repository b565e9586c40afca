/*
 * Keeps result-processing options in static fields and static properties, and writes each change
 * through SettingsManager under a group name and key. The static constructor runs LoadSettings,
 * which reads every key, falls back to a default when the stored text cannot be used, and resets
 * out-of-range values. Several properties have no field of their own and forward to
 * RoundingService or MeritPositionCalculator, so setting them changes state those classes share.
 * Some values are loaded through the public setters, which also write the value back to the
 * settings store.
 */
using System;

using MIBENIX.DB_Manager;

using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
    public class ResultProcessingSettings
    {
        private static bool _IncludeReadmittersTo = true;
        private static bool _IncludeReadmittersFrom = false;
        private static bool _IncludeYearDroppersTo = true;
        private static bool _IncludeYearDroppersFrom = false;
        private static double _MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer = 0.2;
        private static string _FinalExaminersMarksComparisonType = "GE";
        private static double _MinimumRequiredCGPA = 2.2;

        public static bool IncludeReadmittersTo
        {
            get
            {
                return _IncludeReadmittersTo;
            }
            set
            {
                _IncludeReadmittersTo = value;
                SaveSettings("ResultProcessing", "IncludeReadmittersTo", _IncludeReadmittersTo);
            }
        }
        public static bool IncludeReadmittersFrom
        {
            get
            {
                return _IncludeReadmittersFrom;
            }
            set
            {
                _IncludeReadmittersFrom = value;
                SaveSettings("ResultProcessing", "IncludeReadmittersFrom", _IncludeReadmittersFrom);
            }
        }

        public static bool IncludeYearDroppersTo
        {
            get
            {
                return _IncludeYearDroppersTo;
            }
            set
            {
                _IncludeYearDroppersTo = value;
                SaveSettings("ResultProcessing", "IncludeYearDroppersTo", _IncludeYearDroppersTo);
            }
        }
        public static bool IncludeYearDroppersFrom
        {
            get
            {
                return _IncludeYearDroppersFrom;
            }
            set
            {
                _IncludeYearDroppersFrom = value;
                SaveSettings("ResultProcessing", "IncludeYearDroppersFrom", _IncludeYearDroppersFrom);
            }
        }

        public static double MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer
        {
            get
            {
                return _MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer;
            }
            set
            {
                // Accepts 0.1 to 0.5 inclusive; any other value, such as 0.7, is replaced by 0.2,
                // and that replacement is what gets saved.
                if (value >= 0.1 && value <= 0.5)
                    _MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer = value;
                else
                    _MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer = 0.2;

                // The stored key differs from the property name; LoadSettings reads the same key,
                // so the two must change together.
                SaveSettings("ResultProcessing", "MinDiffBtn1Ex&2ExToCall3Ex",
                    _MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer);
            }
        }
        public static string FinalExaminersMarksComparisonType
        {
            get
            {
                return _FinalExaminersMarksComparisonType;
            }
            set
            {
                // The value is upper-cased first, so the check ignores case: "g" is stored as "G",
                // while anything else, such as "GT", becomes "GE".
                string data = value.ToUpper();
                if (data == "GE" || data == "G")
                    _FinalExaminersMarksComparisonType = data;
                else
                    _FinalExaminersMarksComparisonType = "GE";

                SaveSettings("ResultProcessing", "FinalExaminersMarksComparison", _FinalExaminersMarksComparisonType);
            }
        }
        /// <summary>
        /// No backing field here: the value lives in RoundingService, and the enum name is saved as
        /// text, which Enum.Parse in LoadSettings reads back.
        /// </summary>
        public static RoundingService.Modes MarksRoundingMode
        {
            get
            {
                return RoundingService.MarksRoundingMode;
            }
            set
            {
                RoundingService.MarksRoundingMode = value;
                SaveSettings("ResultProcessing", "MarksRoundingMode",
                    value.ToString());
            }
        }
        public static RoundingService.Modes GradePointRoundingMode
        {
            get
            {
                return RoundingService.GradePointRoundingMode;
            }
            set
            {
                RoundingService.GradePointRoundingMode = value;
                SaveSettings("ResultProcessing", "GradePointRoundingMode",
                    value.ToString());
            }
        }
        public static int GradePointDecimalPlaces
        {
            get
            {
                return RoundingService.GradePointDecimalPlaces;
            }
            set
            {
                // Negative values are dropped without notice, leaving both RoundingService's
                // current value and the stored setting unchanged.
                if (value >= 0)
                {
                    RoundingService.GradePointDecimalPlaces = value;
                    SaveSettings("ResultProcessing", "GradePointDecimalPlaces", value.ToString());
                }
            }
        }
        public static bool RoundCGPABeforeMeritCalculation
        {
            get
            {
                return MeritPositionCalculator.RoundCGPABeforeCalculation;
            }
            set
            {
                // Saves only on an actual change, so assigning the current value writes nothing to
                // the store.
                if (value != MeritPositionCalculator.RoundCGPABeforeCalculation)
                {
                    MeritPositionCalculator.RoundCGPABeforeCalculation = value;
                    SaveSettings("MeritPositionCalculator", "RoundCGPABeforeCalculation", value.ToString());
                }
            }
        }
        public static bool KeepSortedByStudentIDWhileMeritCalculationByRoundingCGPA
        {
            get
            {
                return MeritPositionCalculator.KeepSortedByStudentID;
            }
            set
            {
                if (value != MeritPositionCalculator.KeepSortedByStudentID)
                {
                    MeritPositionCalculator.KeepSortedByStudentID = value;
                    SaveSettings("MeritPositionCalculator", "KeepSortedByStudentID", value.ToString());
                }
            }
        }

        public static double MinimumRequiredCGPA
        {
            get { return _MinimumRequiredCGPA; }
            // Saved under the key MinimumAttainableCGPA, which LoadSettings also reads; unlike the
            // examiner difference, there is no range check.
            set
            {
                _MinimumRequiredCGPA = value;
                SaveSettings("ResultProcessing", "MinimumAttainableCGPA", value.ToString());
            }
        }

        /// <summary>
        /// Runs once, before the first use of any static member, so the first read of any property
        /// already sees the stored values.
        /// </summary>
        static ResultProcessingSettings()
        {
            LoadSettings();
        }

        private static void LoadSettings()
        {
            _IncludeReadmittersTo = GetSettings("ResultProcessing", "IncludeReadmittersTo").GetString().ToBool(true);
            _IncludeReadmittersFrom = GetSettings("ResultProcessing", "IncludeReadmittersFrom").GetString().ToBool(false);

            _IncludeYearDroppersTo = GetSettings("ResultProcessing", "IncludeYearDroppersTo").GetString().ToBool(true);
            _IncludeYearDroppersFrom = GetSettings("ResultProcessing", "IncludeYearDroppersFrom").GetString().ToBool(false);

            _MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer = GetSettings("ResultProcessing", "MinDiffBtn1Ex&2ExToCall3Ex").GetString().ToDouble(0.2);
            // An out-of-range stored value is reset through the property rather than the field, so
            // the corrected 0.2 is also written back to the store.
            if (_MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer < 0.1 ||
                _MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer > 0.5)
            {
                MinimumDifferenceBetween1stAnd2ndExaminerToCall3rdExaminer = 0.2;
            }

            _FinalExaminersMarksComparisonType = GetSettings("ResultProcessing", "FinalExaminersMarksComparison").GetString().ToUpper();
            // Only "GE" or "G" are kept; anything else is reset through the property, which saves
            // "GE".
            if (_FinalExaminersMarksComparisonType != "GE" && _FinalExaminersMarksComparisonType != "G")
                FinalExaminersMarksComparisonType = "GE";

            // Enum.Parse ignores case and throws on text that names no mode, and the catch turns
            // that into Normal; either way the value goes through the property, so it is saved
            // again on every load.
            try
            {
                MarksRoundingMode = (RoundingService.Modes)Enum.Parse(typeof(RoundingService.Modes),
                    GetSettings("ResultProcessing", "MarksRoundingMode").GetString(), true);
            }
            catch
            {
                MarksRoundingMode = RoundingService.Modes.Normal;
            }

            try
            {
                GradePointRoundingMode = (RoundingService.Modes)Enum.Parse(typeof(RoundingService.Modes),
                    GetSettings("ResultProcessing", "GradePointRoundingMode").GetString(), true);
            }
            catch
            {
                GradePointRoundingMode = RoundingService.Modes.Normal;
            }

            // Set through the property, so a negative stored number is ignored and RoundingService
            // keeps the value it already holds.
            GradePointDecimalPlaces = GetSettings("ResultProcessing", "GradePointDecimalPlaces").GetString().ToInt(2);

            // These properties save only on change, so a load that matches the calculator's
            // current state writes nothing.
            RoundCGPABeforeMeritCalculation =
                GetSettings("MeritPositionCalculator", "RoundCGPABeforeCalculation").GetString().ToBool(true);

            KeepSortedByStudentIDWhileMeritCalculationByRoundingCGPA =
                GetSettings("MeritPositionCalculator", "KeepSortedByStudentID").GetString().ToBool(true);

            _MinimumRequiredCGPA = GetSettings("ResultProcessing", "MinimumAttainableCGPA").GetString().ToDouble(2.20);
        }

        /// <summary>
        /// Repeats the full load, so values changed in the store after startup replace the cached
        /// ones.
        /// </summary>
        public static void ReloadSettings()
        {
            LoadSettings();
        }

        /// <summary>
        /// Has no body; calling it still forces the static constructor, and so LoadSettings, to run
        /// if it has not yet.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// Every read and write in this class passes through these two wrappers to SettingsManager
        /// with a group name and key.
        /// </summary>
        private static object GetSettings(string settings_group, string property)
        {
            return SettingsManager.GetSettings(settings_group, property);
        }
        private static void SaveSettings(string settings_group, string property, object value)
        {
            SettingsManager.SetSettings(settings_group, property, value);
        }
    }
}
