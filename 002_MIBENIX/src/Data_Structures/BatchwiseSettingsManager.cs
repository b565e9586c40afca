using System.ComponentModel;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Base of the Batchwise*Settings classes: each derived class sets _Batch and DataKey and
    /// reads its settings in LoadAllSettings. Values are kept in the batchwise settings store of
    /// MIBENIX.DB_Manager, keyed by the batch id, DataKey and the property name.
    /// </summary>
    public abstract class BatchwiseSettingsManager : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged props

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyname)
        {
            var pc = PropertyChanged;
            if (pc != null)
                pc(this, new PropertyChangedEventArgs(propertyname));
        }

        #endregion //INotifyPropertyChanged props


        public bool AutosaveChangesToDatabase = true;     // set to false until loading finished


        // The DataKey to be used for loading and saving batch-based settings

        protected string DataKey
        {
            get; set;
        }


        // The Batch to which all the settings are specific

        protected Batch _Batch = null;
        public Batch Batch
        {
            get
            {
                return _Batch;
            }
        }


        // ================================ For Reloading and Saving Settings ================================

        /// <summary>
        /// Defined by the derived class: reads every setting of the batch into its fields.
        /// </summary>
        public abstract void LoadAllSettings();

        // Save or Create setting in the database

        public bool SaveSettings(string property, object value)
        {
            // Without a batch nothing is written and false is returned.
            if (_Batch == null) return false;
            return MIBENIX.DB_Manager.BatchwiseSettingsManager.SaveSettings(_Batch.BatchID, DataKey, property, value);
        }

        // Returns the value of the setting in the database, or an empty string

        public string GetSettings(string property)
        {
            if (_Batch == null) return string.Empty;
            return MIBENIX.DB_Manager.BatchwiseSettingsManager.GetSettings(_Batch.BatchID, DataKey, property);
        }
    }
}
