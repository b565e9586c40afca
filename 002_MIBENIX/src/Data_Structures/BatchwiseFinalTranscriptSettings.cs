/*
 * Keeps the final-transcript options of one batch in memory and writes each change through the
 * base class's SaveSettings, after the constructor has set DataKey to "RO.FinalTranscript". The
 * constructor records the batch, sets that key and calls LoadAllSettings. LoadAllSettings fills
 * every backing field from GetSettings and then raises one change notification per property. Each
 * setter saves first and updates its field and raises its notification only when the save returns
 * true, so the cached value follows the last successful save. Several string setters trim their
 * input before saving, and TermsPerPage is read with the batch's TermsPerYear as its argument.
 */
using System;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
  /// <summary>
  /// Holds twenty options. Each is a private field with a public property, and the stored key
  /// matches the property name except for TableCompactness.
  /// </summary>
  public class BatchwiseFinalTranscriptSettings : BatchwiseSettingsManager
  {
    //
    //
    //
    private bool _IncludeDepartmentName = false;
    public bool IncludeDepartmentName
    {
      get { return _IncludeDepartmentName; }
      set
      {
        // All setters in this class follow this order: save, then assign, then notify. If
        // SaveSettings returns false, the field keeps its old value and no event is raised.
        // Nothing compares the new value with the current one, so setting the same value again
        // saves again and notifies again.
        if (SaveSettings("IncludeDepartmentName", (object)value) == true)
        {
          _IncludeDepartmentName = value;
          NotifyPropertyChanged("IncludeDepartmentName");
        }//if
      }//set
    }
    //
    //
    //
    private bool _IncludeThesisProject = false;
    public bool IncludeThesisProject
    {
      get { return _IncludeThesisProject; }
      set
      {
        if (SaveSettings("IncludeThesisProject", (object)value) == true)
        {
          _IncludeThesisProject = value;
          NotifyPropertyChanged("IncludeThesisProject");
        }//if
      }//set
    }
    //
    //
    //
    private bool _IndicateExactAttendedBatch = false;
    public bool IndicateExactAttendedBatch
    {
      get { return _IndicateExactAttendedBatch; }
      set
      {
        if (SaveSettings("IndicateExactAttendedBatch", (object)value) == true)
        {
          _IndicateExactAttendedBatch = value;
          NotifyPropertyChanged("IndicateExactAttendedBatch");
        }//if
      }//set
    }
    //
    //
    //
    private bool _ShowDenominatedTermCredits = false;
    public bool ShowDenominatedTermCredits
    {
      get { return _ShowDenominatedTermCredits; }
      set
      {
        if (SaveSettings("ShowDenominatedTermCredits", (object)value) == true)
        {
          _ShowDenominatedTermCredits = value;
          NotifyPropertyChanged("ShowDenominatedTermCredits");
        }//if
      }//set
    }
    //
    //
    //
    private bool _ShowFailedCoursesAsIncomplete = false;
    public bool ShowFailedCoursesAsIncomplete
    {
      get { return _ShowFailedCoursesAsIncomplete; }
      set
      {
        if (SaveSettings("ShowFailedCoursesAsIncomplete", (object)value) == true)
        {
          _ShowFailedCoursesAsIncomplete = value;
          NotifyPropertyChanged("ShowFailedCoursesAsIncomplete");
        }//if
      }//set
    }
    //
    //
    //
    private bool _ShowTermExamDates = false;
    public bool ShowTermExamDates
    {
      get { return _ShowTermExamDates; }
      set
      {
        if (SaveSettings("ShowTermExamDates", (object)value) == true)
        {
          _ShowTermExamDates = value;
          NotifyPropertyChanged("ShowTermExamDates");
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
        // Unlike CustomDegreeTitle, the value is not trimmed here, while LoadAllSettings trims
        // what it reads back. " * " is therefore held as typed until the next load turns it into
        // "*". The same holds for ImprovementMarkingSymbol.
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
    //
    //
    //
    private string _TableCompactness = "Normal";
    public string TableCompactness
    {
      get { return _TableCompactness; }
      set
      {
        // The stored key is "TablesCompactness", while the notification uses the property name
        // "TableCompactness". LoadAllSettings reads the same "TablesCompactness" key, so a change
        // to one of the two keys must be made in both places.
        if (SaveSettings("TablesCompactness", value) == true)
        {
          _TableCompactness = value;
          NotifyPropertyChanged("TableCompactness");
        }//if
      }//set
    }
    //
    //
    //
    private int _TermsPerPage = 2;
    /// <summary>
    /// The initializer 2 does not survive construction. LoadAllSettings replaces it with the stored
    /// value, read with _Batch.TermsPerYear as the argument to ToInt.
    /// </summary>
    public int TermsPerPage
    {
      get { return _TermsPerPage; }
      set
      {
        if (SaveSettings("TermsPerPage", (object)value) == true)
        {
          _TermsPerPage = value;
          NotifyPropertyChanged("TermsPerPage");
        }//if
      }//set
    }
    //
    //
    //
    private bool _ShowUniqueTranscriptID = true;
    public bool ShowUniqueTranscriptID
    {
      get { return _ShowUniqueTranscriptID; }
      set
      {
        if (SaveSettings("ShowUniqueTranscriptID", (object)value) == true)
        {
          _ShowUniqueTranscriptID = value;
          NotifyPropertyChanged("ShowUniqueTranscriptID");
        }//if
      }//set
    }
    //
    //
    //
    private string _CustomDegreeTitle = string.Empty;
    public string CustomDegreeTitle
    {
      get { return _CustomDegreeTitle; }
      set
      {
        // The value is trimmed before it is saved, so "  BSc  " is stored and cached as "BSc". A
        // null value throws a NullReferenceException here, before SaveSettings is called. The same
        // pattern is used by the following three string properties and by ReportDateFormat.
        value = value.Trim();
        //
        if (SaveSettings("CustomDegreeTitle", value) == true)
        {
          _CustomDegreeTitle = value;
          NotifyPropertyChanged("CustomDegreeTitle");
        }//if
      }//set
    }
    //
    //
    //
    private string _FrontpageFieldsArrangement = string.Empty;
    public string FrontpageFieldsArrangement
    {
      get { return _FrontpageFieldsArrangement; }
      set
      {
        value = value.Trim();
        //
        if (SaveSettings("FrontpageFieldsArrangement", value) == true)
        {
          _FrontpageFieldsArrangement = value;
          NotifyPropertyChanged("FrontpageFieldsArrangement");
        }//if
      }//set
    }
    //
    //
    //
    private string _FinalTermExamScheduledOn = string.Empty;
    public string FinalTermExamScheduledOn
    {
      get { return _FinalTermExamScheduledOn; }
      set
      {
        value = value.Trim();
        //
        if (SaveSettings("FinalTermExamScheduledOn", value) == true)
        {
          _FinalTermExamScheduledOn = value;
          NotifyPropertyChanged("FinalTermExamScheduledOn");
        }//if
      }//set
    }
    //
    //
    //
    private string _FinalTermExamHeldIn = string.Empty;
    public string FinalTermExamHeldIn
    {
      get { return _FinalTermExamHeldIn; }
      set
      {
        value = value.Trim();
        //
        if (SaveSettings("FinalTermExamHeldIn", value) == true)
        {
          _FinalTermExamHeldIn = value;
          NotifyPropertyChanged("FinalTermExamHeldIn");
        }//if
      }//set
    }
    /// <summary>
    /// The setter trims like its neighbours, but LoadAllSettings reads this key without Trim. A
    /// value stored through the property is already trimmed.
    /// </summary>
    private string _ReportDateFormat = string.Empty;
    public string ReportDateFormat
    {
      get { return _ReportDateFormat; }
      set
      {
        value = value.Trim();

        if (SaveSettings("ReportDateFormat", value) == true)
        {
          _ReportDateFormat = value;
          NotifyPropertyChanged("ReportDateFormat");
        }//if
      }//set
    }
    #region Constructor
    //
    //
    //
    public BatchwiseFinalTranscriptSettings(Batch batch)
    {
      // The batch must be stored before LoadAllSettings runs, because the load reads
      // _Batch.TermsPerYear; a null batch throws there. DataKey is also assigned before the load
      // starts.
      _Batch = batch;
      //
      this.DataKey = "RO.FinalTranscript";
      //
      this.LoadAllSettings();
    }
    #endregion
    #region LoadAllSettings() - abstract method in BatchwiseSettingsManager.cs
    /// <summary>
    /// Writes straight to the backing fields instead of going through the setters, so loading never
    /// calls SaveSettings. Because of this, the notifications that the setters would raise are sent
    /// explicitly afterwards, once all fields hold their loaded values.
    /// </summary>
    public override void LoadAllSettings()
    {
      _IncludeDepartmentName = GetSettings("IncludeDepartmentName").ToBool(false);
      _IncludeThesisProject = GetSettings("IncludeThesisProject").ToBool(false);
      _IndicateExactAttendedBatch = GetSettings("IndicateExactAttendedBatch").ToBool(false);
      // The argument here (true) differs from the field initializer (false). The same is true for
      // ShowTermExamDates, SuppressAddingFootnoteForNoRepeats (initializer true, read with false)
      // and ShowUniqueTranscriptID (initializer true, read with false). Since the constructor
      // always loads, the field initializers are overwritten before any caller can read them.
      _ShowDenominatedTermCredits = GetSettings("ShowDenominatedTermCredits").ToBool(true);
      _ShowFailedCoursesAsIncomplete = GetSettings("ShowFailedCoursesAsIncomplete").ToBool(false);
      _ShowTermExamDates = GetSettings("ShowTermExamDates").ToBool(true);
      _MarkRepeatedCourses = GetSettings("MarkRepeatedCourses").ToBool(false);

      _BacklogMarkingSymbol = GetSettings("BacklogMarkingSymbol").GetString("*").Trim();
      _ImprovementMarkingSymbol = GetSettings("ImprovementMarkingSymbol").GetString("**").Trim();
      _AddFootnoteForMarkedRepeatedCourses = GetSettings("AddFootnoteForMarkedRepeatedCourses").ToBool(false);
      _SuppressAddingFootnoteForNoRepeats = GetSettings("SuppressAddingFootnoteForNoRepeats").ToBool(false);
      _FootnoteForMarkedRepeatedCourses = GetSettings("FootnoteForMarkedRepeatedCourses").GetString().Trim();
      // Read under the plural key "TablesCompactness", the same key the TableCompactness setter
      // writes.
      _TableCompactness = GetSettings("TablesCompactness").GetString("Normal").Trim();
      //
      _TermsPerPage = GetSettings("TermsPerPage").ToInt(_Batch.TermsPerYear);
      _ShowUniqueTranscriptID = GetSettings("ShowUniqueTranscriptID").ToBool(false);
      //
      _CustomDegreeTitle = GetSettings("CustomDegreeTitle").GetString().Trim();
      _FrontpageFieldsArrangement = GetSettings("FrontpageFieldsArrangement").GetString().Trim();
      _FinalTermExamScheduledOn = GetSettings("FinalTermExamScheduledOn").GetString().Trim();
      _FinalTermExamHeldIn = GetSettings("FinalTermExamHeldIn").GetString().Trim();
      // This is the one string read here without Trim.
      _ReportDateFormat = GetSettings("ReportDateFormat").GetString();
      //
      NotifyPropertyChanged("IncludeDepartmentName");
      NotifyPropertyChanged("IncludeThesisProject");
      NotifyPropertyChanged("IndicateExactAttendedBatch");
      NotifyPropertyChanged("ShowDenominatedTermCredits");
      NotifyPropertyChanged("ShowFailedCoursesAsIncomplete");
      NotifyPropertyChanged("ShowTermExamDates");
      NotifyPropertyChanged("MarkRepeatedCourses");
      //
      NotifyPropertyChanged("BacklogMarkingSymbol");
      NotifyPropertyChanged("ImprovementMarkingSymbol");
      NotifyPropertyChanged("AddFootnoteForMarkedRepeatedCourses");
      NotifyPropertyChanged("SuppressAddingFootnoteForNoRepeats");
      NotifyPropertyChanged("FootnoteForMarkedRepeatedCourses");
      // Raised under the property name that bindings observe, not under the storage key
      // "TablesCompactness".
      NotifyPropertyChanged("TableCompactness");
      //
      NotifyPropertyChanged("TermsPerPage");
      NotifyPropertyChanged("ShowUniqueTranscriptID");
      //
      NotifyPropertyChanged("CustomDegreeTitle");
      NotifyPropertyChanged("FrontpageFieldsArrangement");
      NotifyPropertyChanged("FinalTermExamScheduledOn");
      NotifyPropertyChanged("FinalTermExamHeldIn");
      NotifyPropertyChanged("ReportDateFormat");
    }//func
    #endregion
  }//class
}
