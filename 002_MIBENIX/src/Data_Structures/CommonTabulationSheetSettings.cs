/*
 * Caches two tabulation-sheet options in static fields, loads them in a static constructor and
 * saves each change under the "TabulationSheet" report's "ReportOptions" section. Setters cache
 * first and then save. ReloadSettings re-reads the store.
 */
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
  public class CommonTabulationSheetSettings
  {
    //
    //
    //
    private static bool _RoundTotalMarks;
    public static bool RoundTotalMarks
    {
      get { return CommonTabulationSheetSettings._RoundTotalMarks; }
      set
      {
        CommonTabulationSheetSettings._RoundTotalMarks = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("TabulationSheet", "ReportOptions", "RoundTotalMarks", value);
      }
    }
    //
    //
    //
    private static bool _IndicateRounding;
    public static bool IndicateRounding
    {
      get { return CommonTabulationSheetSettings._IndicateRounding; }
      set
      {
        CommonTabulationSheetSettings._IndicateRounding = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("TabulationSheet", "ReportOptions", "IndicateRounding", value);
      }
    }
    //
    //
    //
    static CommonTabulationSheetSettings()
    {
      // These starting values are overwritten immediately by LoadSettings. That load reads
      // RoundTotalMarks with true and IndicateRounding with false, the reverse of the values
      // assigned here.
      _RoundTotalMarks = false;
      _IndicateRounding = true;
      //
      LoadSettings();
    }
    //
    //
    //
    private static void LoadSettings()
    {
      _RoundTotalMarks = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("TabulationSheet", "ReportOptions", "RoundTotalMarks").ToBool(true);
      _IndicateRounding = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("TabulationSheet", "ReportOptions", "IndicateRounding").ToBool(false);
    }
    //
    //
    //
    public static void ReloadSettings()
    {
      CommonTabulationSheetSettings.LoadSettings();
    }
  }//class
}
