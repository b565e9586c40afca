using System;

namespace MIBENIX.Application_Classes
{
  public class Extensions
  {
  }//class
  //
  //
  //
  public static class StringExtensions
  {
    //
    // Escapes the characters that are reserved in XML.
    //
    public static string MakeXmlSafe(this string input)
    {
      // Null and empty input come back unchanged. The ampersand is replaced first so that the
      // entities added after it are not escaped a second time; "a&<" becomes "a&amp;&lt;".
      if (string.IsNullOrEmpty(input) == true) { return input; }
      //
      return input.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
    }
    //
    // Turns escaped XML characters back into plain ones.
    //
    public static string XmlDecode(this string input)
    {
      // Null and empty input come back unchanged. The ampersand is restored last, so "&amp;lt;"
      // becomes "&lt;" and not "<".
      if (string.IsNullOrEmpty(input) == true) { return input; }
      //
      return input.Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
    }
  }//class
}
