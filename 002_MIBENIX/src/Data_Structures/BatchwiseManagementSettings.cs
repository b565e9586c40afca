/*
 * Holds a batch's switches for concentration, group and course-enrollment management, plus the
 * term each of the concentration and enrollment features starts from. The constructor stores the
 * batch and the "Batch.Management" key, then calls LoadAllSettings to fill every field from
 * GetSettings by property name. Each setter hands the new value to SaveSettings first and stores
 * and announces it only if that call returns true. LoadAllSettings writes the backing fields
 * directly, then raises change notifications for all five properties.
 */
using System;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
    public class BatchwiseManagementSettings : BatchwiseSettingsManager
    {
        private bool _IsConcentrationManagementEnabled;
        public bool IsConcentrationManagementEnabled
        {
            get { return _IsConcentrationManagementEnabled; }
            set
            {
                // If SaveSettings returns false, the field keeps its old value and no change event
                // is raised; the other four setters follow this same rule.
                if (SaveSettings("IsConcentrationManagementEnabled", value))
                {
                    _IsConcentrationManagementEnabled = value;
                    NotifyPropertyChanged("IsConcentrationManagementEnabled");
                }
            }
        }
        /// <summary>
        /// Starts at 1, the same value LoadAllSettings passes to ToInt, so the field before loading
        /// matches the value given to the conversion.
        /// </summary>
        private Int32 _ConcentrationManagementEnabledFromTerm = 1;
        public Int32 ConcentrationManagementEnabledFromTerm
        {
            get { return _ConcentrationManagementEnabledFromTerm; }
            set
            {
                if (SaveSettings("ConcentrationManagementEnabledFromTerm", value))
                {
                    _ConcentrationManagementEnabledFromTerm = value;
                    NotifyPropertyChanged("ConcentrationManagementEnabledFromTerm");
                }
            }
        }

        private bool _IsGroupManagementEnabled;
        public bool IsGroupManagementEnabled
        {
            get { return _IsGroupManagementEnabled; }
            set
            {
                if (SaveSettings("IsGroupManagementEnabled", value))
                {
                    _IsGroupManagementEnabled = value;
                    NotifyPropertyChanged("IsGroupManagementEnabled");
                }
            }
        }

        private bool _IsCourseEnrollmentManagementEnabled;
        public bool IsCourseEnrollmentManagementEnabled
        {
            get { return _IsCourseEnrollmentManagementEnabled; }
            set
            {
                if (SaveSettings("IsCourseEnrollmentManagementEnabled", value))
                {
                    _IsCourseEnrollmentManagementEnabled = value;
                    NotifyPropertyChanged("IsCourseEnrollmentManagementEnabled");
                }
            }
        }

        private Int32 _CourseEnrollmentManagementEnabledFromTerm = 1;
        public Int32 CourseEnrollmentManagementEnabledFromTerm
        {
            get { return _CourseEnrollmentManagementEnabledFromTerm; }
            set
            {
                if (SaveSettings("CourseEnrollmentManagementEnabledFromTerm", value))
                {
                    _CourseEnrollmentManagementEnabledFromTerm = value;
                    NotifyPropertyChanged("CourseEnrollmentManagementEnabledFromTerm");
                }
            }
        }

        public BatchwiseManagementSettings(Batch batch)
        {
            // These are assigned before LoadAllSettings is called; calling it first would run the
            // load while _Batch and DataKey were still unset.
            _Batch = batch;
            DataKey = "Batch.Management";
            LoadAllSettings();

        }
        public override void LoadAllSettings()
        {
            // Assigns backing fields rather than properties, so loading never calls SaveSettings
            // and never raises a change event while other fields are still unloaded.
            _IsConcentrationManagementEnabled = GetSettings("IsConcentrationManagementEnabled").ToBool(false);
            _ConcentrationManagementEnabledFromTerm = GetSettings("ConcentrationManagementEnabledFromTerm").ToInt(1);

            _IsGroupManagementEnabled = GetSettings("IsGroupManagementEnabled").ToBool(false);

            _IsCourseEnrollmentManagementEnabled = GetSettings("IsCourseEnrollmentManagementEnabled").ToBool(false);
            _CourseEnrollmentManagementEnabledFromTerm = GetSettings("CourseEnrollmentManagementEnabledFromTerm").ToInt(1);

            // Raised only after all five fields are read, so each listener sees the complete
            // loaded set.
            NotifyPropertyChanged("IsConcentrationManagementEnabled");
            NotifyPropertyChanged("ConcentrationManagementEnabledFromTerm");
            NotifyPropertyChanged("IsGroupManagementEnabled");
            NotifyPropertyChanged("IsCourseEnrollmentManagementEnabled");
            NotifyPropertyChanged("CourseEnrollmentManagementEnabledFromTerm");
        }

    }
}
