/*
 * Caches five term-transcript options shared across the application in static fields. A static
 * constructor assigns starting values and then loads the stored ones from the "TermTranscript"
 * report's "ReportOptions" section. Each setter updates the field and then saves, without checking
 * any result. ReloadSettings lets callers pick up values changed in the store since the type was
 * first used.
 */
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
  public class CommonTermTranscriptSettings
  {
    //
    //
    //
    private static bool _IndicateExactAttendedBatch;
    public static bool IndicateExactAttendedBatch
    {
      get { return CommonTermTranscriptSettings._IndicateExactAttendedBatch; }
      set
      {
        // The cached value changes even if the save does not succeed, because nothing here reads a
        // result from SaveSettings.
        CommonTermTranscriptSettings._IndicateExactAttendedBatch = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("TermTranscript", "ReportOptions", "IndicateExactAttendedBatch", value);
      }
    }
    //
    //
    //
    private static bool _ExcludeIncompletedCourses;
    public static bool ExcludeIncompletedCourses
    {
      get { return CommonTermTranscriptSettings._ExcludeIncompletedCourses; }
      set
      {
        CommonTermTranscriptSettings._ExcludeIncompletedCourses = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("TermTranscript", "ReportOptions", "ExcludeIncompletedCourses", value);
      }
    }
    //
    //
    //
    private static bool _ShowFailedCoursesAsIncomplete;
    public static bool ShowFailedCoursesAsIncomplete
    {
      get { return CommonTermTranscriptSettings._ShowFailedCoursesAsIncomplete; }
      set
      {
        CommonTermTranscriptSettings._ShowFailedCoursesAsIncomplete = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("TermTranscript", "ReportOptions", "ShowFailedCoursesAsIncomplete", value);
      }
    }
    //
    //
    //
    private static bool _ShowGradingScheme;
    public static bool ShowGradingScheme
    {
      get { return CommonTermTranscriptSettings._ShowGradingScheme; }
      set
      {
        CommonTermTranscriptSettings._ShowGradingScheme = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("TermTranscript", "ReportOptions", "ShowGradingScheme", value);
      }
    }
    //
    //
    //
    private static bool _ShowCreditsCompletedPercentage;
    public static bool ShowCreditsCompletedPercentage
    {
      get { return CommonTermTranscriptSettings._ShowCreditsCompletedPercentage; }
      set
      {
        CommonTermTranscriptSettings._ShowCreditsCompletedPercentage = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("TermTranscript", "ReportOptions", "ShowCreditsCompletedPercentage", value);
      }
    }
    //
    //
    //
    static CommonTermTranscriptSettings()
    {
      // These assignments use the same values that LoadSettings passes to ToBool. They are
      // replaced by the loaded values a moment later.
      _IndicateExactAttendedBatch = false;
      //
      _ExcludeIncompletedCourses = true;
      _ShowFailedCoursesAsIncomplete = false;
      _ShowGradingScheme = true;
      _ShowCreditsCompletedPercentage = true;
      //
      LoadSettings();
    }
    //
    //
    //
    private static void LoadSettings()
    {
      // All five reads use the "TermTranscript" / "ReportOptions" pair, the same pair the setters
      // write. A key renamed in one place must be renamed in the other.
      _IndicateExactAttendedBatch = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("TermTranscript", "ReportOptions", "IndicateExactAttendedBatch").ToBool(false);
      //
      _ExcludeIncompletedCourses = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("TermTranscript", "ReportOptions", "ExcludeIncompletedCourses").ToBool(true);
      _ShowFailedCoursesAsIncomplete = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("TermTranscript", "ReportOptions", "ShowFailedCoursesAsIncomplete").ToBool(false);
      _ShowGradingScheme = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("TermTranscript", "ReportOptions", "ShowGradingScheme").ToBool(true);
      _ShowCreditsCompletedPercentage = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("TermTranscript", "ReportOptions", "ShowCreditsCompletedPercentage").ToBool(true);
    }
    //
    //
    //
    public static void ReloadSettings()
    {
      // Replaces all five cached fields with the values currently stored, with no change
      // notification.
      CommonTermTranscriptSettings.LoadSettings();
    }
  }//class
}
