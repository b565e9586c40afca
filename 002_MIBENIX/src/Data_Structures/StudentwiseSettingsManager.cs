using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using LORVOTIA.WPF;
using LORVOTIA.Extensions;
using MIBENIX.DB_Manager;
using System.ComponentModel;

namespace MIBENIX.Data_Structures
{
    public class StudentwiseSettingsManager : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged props

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyname)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null reference.
            var pc = PropertyChanged;
            if (pc != null)
                pc(this, new PropertyChangedEventArgs(propertyname));
        }

        #endregion //INotifyPropertyChanged props


        public bool AutosaveChangesToDatabase = true;     // set to false until loading finished


        // The DataKey to be used for loading and saving Class-Course-based settings

        protected string DataKey
        {
            get; set;
        }


        // The Student to whom all the settings are specific

        protected Student _Student = null;
        public Student Student
        {
            get
            {
                return _Student;
            }
            set
            {
                // Assigned before Reload so that LoadAllSettings reads the new student's settings.
                // Assigning the same student again still reloads.
                _Student = value;
                Reload();
                // Raised only after the reload, so bound screens see settings that already belong
                // to the new student.
                NotifyPropertyChanged("Student");
            }
        }


        // ================================ For Reloading and Saving Settings ================================

        public virtual void LoadAllSettings()
        {
            // This method should be defined by the child class assigning Student-specific settings for the student object
        }

        public void Reload()
        {
            LoadAllSettings();
        }

        // Save or Create setting in the database

        public bool SaveSettings(string property, object value)
        {
            // Without a student nothing is written and false is returned.
            if (Student == null) return false;
            return MIBENIX.DB_Manager.StudentwiseSettingsManager.SaveSettings(Student.DB_Index, DataKey, property, value);
        }

        // Returns the value of the setting in the database

        public string GetSettings(string property)
        {
            // With no student this returns an empty string, so callers cannot tell it apart from a
            // stored empty value.
            if (Student == null) return string.Empty;
            return MIBENIX.DB_Manager.StudentwiseSettingsManager.GetSettings(Student.DB_Index, DataKey, property);
        }

        public bool HasSettings(string property)
        {
            if (Student == null) return false;
            return MIBENIX.DB_Manager.StudentwiseSettingsManager.HasSettings(Student.DB_Index, DataKey, property);
        }

    }
}
