/*
 * Holds application-wide report options in static fields, such as paper size, header suppression,
 * header logo choice and the university contact block. All of these are read from and written to
 * DB_Manager.ReportSettingsManager under the "Any" report. A static constructor loads them on
 * first use, and ReloadSettings reads them again on demand. Setters update the cached field first
 * and then save, without looking at any result of the save. Defaults are filled in for an empty
 * logo choice and an empty contact text. The contact text is built with
 * FormatVarsityContactTextForReport.
 */
using System;
using System.IO;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
  public class CommonReportSettings
  {
    //
    // Print Options
    //
    private static string _DefaultPaperSize = string.Empty;
    /// <summary>
    /// Being static, the value is shared by every caller in the process. The field is set before
    /// the save and stays set whatever the save does, unlike the batchwise settings classes, which
    /// commit only after a successful save.
    /// </summary>
    public static string DefaultPaperSize
    {
      get { return CommonReportSettings._DefaultPaperSize; }
      set
      {
        CommonReportSettings._DefaultPaperSize = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("Any", "PrintOptions", "DefaultPaperSize", value);
      }
    }
    private static bool _SuppressHeaders = false;
    public static bool SuppressHeaders
    {
      get { return CommonReportSettings._SuppressHeaders; }
      set
      {
        CommonReportSettings._SuppressHeaders = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("Any", "PrintOptions", "SuppressHeaders", value);
      }
    }
    //
    //
    //
    private static bool _SuppressVarsityContact = false;
    public static bool SuppressVarsityContact
    {
      get { return CommonReportSettings._SuppressVarsityContact; }
      set
      {
        CommonReportSettings._SuppressVarsityContact = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("Any", "ReportOptions", "SuppressVarsityContact", value);
      }
    }
    //
    //
    //
    private static string _ReportHeaderLogo = string.Empty;
    public static string ReportHeaderLogo
    {
      get { return CommonReportSettings._ReportHeaderLogo; }
      set
      {
        CommonReportSettings._ReportHeaderLogo = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("Any", "ReportOptions", "ReportHeaderLogo", value);
      }
    }
    /// <summary>
    /// "LogoWireframe" selects the wireframe bitmap. Any other value, including the "LogoFilled"
    /// default set during loading, selects the other file. The path is the application base
    /// directory plus a relative "Logo\" file name. An empty string is returned when that file does
    /// not exist, so callers must handle the no-logo case.
    /// </summary>
    public static string ReportHeaderLogoPath
    {
      get
      {
        string logo = string.Empty;
        if (CommonReportSettings._ReportHeaderLogo == "LogoWireframe")
        {
          logo = AppDomain.CurrentDomain.BaseDirectory + @"Logo\SOLVEVAN_Logo_Wireframe.bmp";
        }
        else
        {
          logo = AppDomain.CurrentDomain.BaseDirectory + @"Logo\SOLVEVAN_Logo.bmp";
        }
        //
        if (File.Exists(logo) == false) { return string.Empty; }
        //
        return logo;
      }
    }
    //
    //
    //
    private static string _ReportHeaderVarsityContactText = string.Empty;
    public static string ReportHeaderVarsityContactText
    {
      get { return CommonReportSettings._ReportHeaderVarsityContactText; }
      set
      {
        CommonReportSettings._ReportHeaderVarsityContactText = value;
        MIBENIX.DB_Manager.ReportSettingsManager.SaveSettings("Any", "ReportOptions", "VarsityContactText", value);
      }
    }
    //
    //
    //
    static CommonReportSettings()
    {
      // As a static constructor, this runs once before the first access to any static member. If
      // LoadSettings throws here, the type fails to initialize and later uses of it also fail.
      LoadSettings();
    }
    //
    //
    //
    private static void LoadSettings()
    {
      //
      _DefaultPaperSize = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("Any", "PrintOptions", "DefaultPaperSize");
      //
      _SuppressHeaders = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("Any", "PrintOptions", "SuppressHeaders").ToBool(false);
      //
      //
      _SuppressVarsityContact = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("Any", "ReportOptions", "SuppressVarsityContact").ToBool(false);
      //
      _ReportHeaderLogo = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("Any", "ReportOptions", "ReportHeaderLogo");
      // An empty or missing stored choice falls back to "LogoFilled". That value is only cached,
      // not saved.
      if (string.IsNullOrEmpty(_ReportHeaderLogo) == true)
      {
        _ReportHeaderLogo = "LogoFilled";
      }//if
      //
      _ReportHeaderVarsityContactText = MIBENIX.DB_Manager.ReportSettingsManager.GetSettings("Any", "ReportOptions", "VarsityContactText");
      if (string.IsNullOrEmpty(_ReportHeaderVarsityContactText) == true)
      {
        // When no text is stored, the contact block is built from the Varsity telephone, fax and
        // web fields in that order. This default is cached but not written back to the store.
        string[] lines = new string[]
        {
          "TEL: " + Varsity.TelephoneNumber,
          "FAX: " + Varsity.FaxNumber,
          Varsity.WebURL
        };
        _ReportHeaderVarsityContactText = FormatVarsityContactTextForReport(lines);
      }
    }
    //
    //
    //
    public static void ReloadSettings()
    {
      // Re-reads every stored value and replaces the cached fields, including reapplying the two
      // fallbacks.
      CommonReportSettings.LoadSettings();
    }
    //
    //
    //
    public static string FormatVarsityContactTextForReport(string[] lines)
    {
      // Joins the lines with "<br>" placed only between entries. For example, {"TEL: 1", "FAX: 2",
      // "web"} gives "TEL: 1<br>FAX: 2<br>web". An empty array gives an empty string, and a null
      // array throws when Length is read.
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      //
      string delimiter = "<br>";
      string delimitable = "{0}";
      for (int nLoop = 0; nLoop < lines.Length; ++nLoop)
      {
        sb.Append(string.Format(delimitable, lines[nLoop]));
        //
        if (nLoop < lines.Length - 1)
        {
          sb.Append(delimiter);
        }//if
      }
      //
      return sb.ToString();
    }
  }//class
}
