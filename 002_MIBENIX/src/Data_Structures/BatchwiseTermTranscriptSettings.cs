/*
 * Keeps the term-transcript options of one batch: concentration text, repeat-course marking
 * symbols, and the footnote for marked repeats. The class stores them through the base class's
 * DataKey-based storage after setting DataKey to "RO.TermTranscript". Setters save first and
 * commit the field and notification only when SaveSettings returns true. LoadAllSettings, which
 * the constructor calls, refills each field directly and then raises each property's notification,
 * so loading never writes anything back.
 */
using System;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
  public class BatchwiseTermTranscriptSettings : BatchwiseSettingsManager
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
        // Every property setter here works the same way. If the save returns false, the old value
        // and its bindings stay as they were. Repeating the current value saves again and notifies
        // again.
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
    private bool _MarkRepeatedCourses = false;
    public bool MarkRepeatedCourses
    {
      get { return _MarkRepeatedCourses; }
      set
      {
        if (SaveSettings("MarkRepeatedCourses", (object)value) == true)
        {
          _MarkRepeatedCourses = value;
          NotifyPropertyChanged("MarkRepeatedCourses");
        }//if
      }//set
    }
    //
    //
    //
    private string _BacklogMarkingSymbol = "*";
    public string BacklogMarkingSymbol
    {
      get { return _BacklogMarkingSymbol; }
      set
      {
        // The symbol is stored as given, but LoadAllSettings trims it on reading. A value with
        // surrounding spaces therefore loses them only after the next load.
        if (SaveSettings("BacklogMarkingSymbol", value) == true)
        {
          _BacklogMarkingSymbol = value;
          NotifyPropertyChanged("BacklogMarkingSymbol");
        }//if
      }//set
    }
    //
    //
    //
    private string _ImprovementMarkingSymbol = "**";
    public string ImprovementMarkingSymbol
    {
      get { return _ImprovementMarkingSymbol; }
      set
      {
        if (SaveSettings("ImprovementMarkingSymbol", value) == true)
        {
          _ImprovementMarkingSymbol = value;
          NotifyPropertyChanged("ImprovementMarkingSymbol");
        }//if
      }//set
    }
    //
    //
    //
    private bool _AddFootnoteForMarkedRepeatedCourses = false;
    public bool AddFootnoteForMarkedRepeatedCourses
    {
      get { return _AddFootnoteForMarkedRepeatedCourses; }
      set
      {
        if (SaveSettings("AddFootnoteForMarkedRepeatedCourses", (object)value) == true)
        {
          _AddFootnoteForMarkedRepeatedCourses = value;
          NotifyPropertyChanged("AddFootnoteForMarkedRepeatedCourses");
        }//if
      }//set
    }
    //
    //
    //
    private bool _SuppressAddingFootnoteForNoRepeats = true;
    /// <summary>
    /// The initializer true is replaced during construction, because LoadAllSettings reads this key
    /// with false as its argument.
    /// </summary>
    public bool SuppressAddingFootnoteForNoRepeats
    {
      get { return _SuppressAddingFootnoteForNoRepeats; }
      set
      {
        if (SaveSettings("SuppressAddingFootnoteForNoRepeats", (object)value) == true)
        {
          _SuppressAddingFootnoteForNoRepeats = value;
          NotifyPropertyChanged("SuppressAddingFootnoteForNoRepeats");
        }//if
      }//set
    }
    //
    //
    //
    private string _FootnoteForMarkedRepeatedCourses = string.Empty;
    public string FootnoteForMarkedRepeatedCourses
    {
      get { return _FootnoteForMarkedRepeatedCourses; }
      set
      {
        if (SaveSettings("FootnoteForMarkedRepeatedCourses", value) == true)
        {
          _FootnoteForMarkedRepeatedCourses = value;
          NotifyPropertyChanged("FootnoteForMarkedRepeatedCourses");
        }//if
      }//set
    }
    #region Constructor
    //
    //
    //
    public BatchwiseTermTranscriptSettings(Batch batch)
    {
      // The batch is stored and DataKey set before the load, which runs last.
      _Batch = batch;
      //
      this.DataKey = "RO.TermTranscript";
      //
      this.LoadAllSettings();
    }
    #endregion
    #region LoadAllSettings() - abstract method in BatchwiseSettingsManager.cs
    /// <summary>
    /// Assigns fields rather than properties, so none of the setters' SaveSettings calls run during
    /// a load. The notifications at the end refresh anything bound to the seven properties.
    /// </summary>
    public override void LoadAllSettings()
    {
      _IncludeConcentrationDescription = GetSettings("IncludeConcentrationDescription").ToBool(true);
      _MarkRepeatedCourses = GetSettings("MarkRepeatedCourses").ToBool(false);
      //
      _BacklogMarkingSymbol = GetSettings("BacklogMarkingSymbol").GetString("*").Trim();
      _ImprovementMarkingSymbol = GetSettings("ImprovementMarkingSymbol").GetString("**").Trim();
      //
      _AddFootnoteForMarkedRepeatedCourses = GetSettings("AddFootnoteForMarkedRepeatedCourses").ToBool(false);
      _SuppressAddingFootnoteForNoRepeats = GetSettings("SuppressAddingFootnoteForNoRepeats").ToBool(false);
      //
      _FootnoteForMarkedRepeatedCourses = GetSettings("FootnoteForMarkedRepeatedCourses").GetString().Trim();
      //
      NotifyPropertyChanged("IncludeConcentrationDescription");
      NotifyPropertyChanged("MarkRepeatedCourses");
      //
      NotifyPropertyChanged("BacklogMarkingSymbol");
      NotifyPropertyChanged("ImprovementMarkingSymbol");
      //
      NotifyPropertyChanged("AddFootnoteForMarkedRepeatedCourses");
      NotifyPropertyChanged("SuppressAddingFootnoteForNoRepeats");
      //
      NotifyPropertyChanged("FootnoteForMarkedRepeatedCourses");
    }//func
    #endregion
  }//class
}
