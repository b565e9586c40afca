/*
 * Keeps five result-sheet display options for one batch, using the base class's DataKey-based
 * storage with "RO.ResultSheet" as its DataKey. The constructor stores the batch, sets the key and
 * loads. Loading writes the fields directly and then notifies for each property. A setter commits
 * its field and raises its notification only after SaveSettings returns true.
 */
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
  public class BatchwiseResultSheetSettings : BatchwiseSettingsManager
  {
    //
    //
    //
    private bool _IncludeConcentrationDescription = false;
    public bool IncludeConcentrationDescription
    {
      get { return _IncludeConcentrationDescription; }
      set
      {
        // This pattern repeats in all five properties. If the save returns false, the field and
        // the notification are both skipped. There is no equality check, so an unchanged value is
        // saved and announced again.
        if (SaveSettings("IncludeConcentrationDescription", (object)value) == true)
        {
          _IncludeConcentrationDescription = value;
          NotifyPropertyChanged("IncludeConcentrationDescription");
        }//if
      }//set
    }
    //
    //
    //
    private bool _IncludeGroupDescription = false;
    public bool IncludeGroupDescription
    {
      get { return _IncludeGroupDescription; }
      set
      {
        if (SaveSettings("IncludeGroupDescription", (object)value) == true)
        {
          _IncludeGroupDescription = value;
          NotifyPropertyChanged("IncludeGroupDescription");
        }//if
      }//set
    }
    //
    //
    //
    private bool _ShowCreditsCompletedColumn = false;
    public bool ShowCreditsCompletedColumn
    {
      get { return _ShowCreditsCompletedColumn; }
      set
      {
        if (SaveSettings("ShowCreditsCompletedColumn", (object)value) == true)
        {
          _ShowCreditsCompletedColumn = value;
          NotifyPropertyChanged("ShowCreditsCompletedColumn");
        }//if
      }//set
    }
    //
    //
    //
    private bool _ShowTotalCreditsAndCGPA = false;
    public bool ShowTotalCreditsAndCGPA
    {
      get { return _ShowTotalCreditsAndCGPA; }
      set
      {
        if (SaveSettings("ShowTotalCreditsAndCGPA", (object)value) == true)
        {
          _ShowTotalCreditsAndCGPA = value;
          NotifyPropertyChanged("ShowTotalCreditsAndCGPA");
        }//if
      }//set
    }
    //
    //
    //
    private bool _ShowMeritPosition = false;
    public bool ShowMeritPosition
    {
      get { return _ShowMeritPosition; }
      set
      {
        if (SaveSettings("ShowMeritPosition", (object)value) == true)
        {
          _ShowMeritPosition = value;
          NotifyPropertyChanged("ShowMeritPosition");
        }//if
      }//set
    }
    #region Constructor
    //
    //
    //
    public BatchwiseResultSheetSettings(Batch batch)
    {
      // The batch and DataKey are assigned before LoadAllSettings runs.
      _Batch = batch;
      //
      this.DataKey = "RO.ResultSheet";
      //
      this.LoadAllSettings();
    }
    #endregion
    #region LoadAllSettings() - abstract method in BatchwiseSettingsManager.cs
    public override void LoadAllSettings()
    {
      // IncludeConcentrationDescription and ShowCreditsCompletedColumn are read with true,
      // although their field initializers are false. Because the constructor always loads, the
      // value passed here decides their starting state.
      _IncludeConcentrationDescription = GetSettings("IncludeConcentrationDescription").ToBool(true);
      _IncludeGroupDescription = GetSettings("IncludeGroupDescription").ToBool(false);
      _ShowCreditsCompletedColumn = GetSettings("ShowCreditsCompletedColumn").ToBool(true);
      _ShowTotalCreditsAndCGPA = GetSettings("ShowTotalCreditsAndCGPA").ToBool(false);
      _ShowMeritPosition = GetSettings("ShowMeritPosition").ToBool(false);
      //
      NotifyPropertyChanged("IncludeConcentrationDescription");
      NotifyPropertyChanged("IncludeGroupDescription");
      NotifyPropertyChanged("ShowCreditsCompletedColumn");
      NotifyPropertyChanged("ShowTotalCreditsAndCGPA");
      NotifyPropertyChanged("ShowMeritPosition");
    }//func
    #endregion
  }//class
}
