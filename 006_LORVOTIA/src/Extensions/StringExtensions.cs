using System;
using System.Text.RegularExpressions;

namespace LORVOTIA.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Parses an integer; default_value when the text is not one.
		/// </summary>
		public static int ToInt(this string text, int default_value = 0)
		{
			int result;
			return int.TryParse(text, out result) ? result : default_value;
		}

		/// <summary>
		/// Parses a number; default_value when the text is not one.
		/// </summary>
		public static double ToDouble(this string text, double default_value = 0)
		{
			double result;
			return double.TryParse(text, out result) ? result : default_value;
		}

		/// <summary>
		/// Parses "True"/"False" (any case) or the bit text "1"/"0"; default_value for anything else.
		/// </summary>
		public static bool ToBool(this string text, bool default_value = false)
		{
			bool result;
			if (bool.TryParse(text, out result))
				return result;

			int number;
			return int.TryParse(text, out number) ? number != 0 : default_value;
		}

		/// <summary>
		/// Parses a date and time; null when the text is empty or not a date.
		/// </summary>
		public static DateTime? ToDateTime(this string text)
		{
			DateTime result;
			return DateTime.TryParse(text, out result) ? result : (DateTime?)null;
		}

		/// <summary>
		/// Replaces every occurrence of old_value, in any case, with new_value.
		/// </summary>
		public static string ReplaceCaseInsensitive(this string text, string old_value, string new_value)
		{
			return Regex.Replace(text, Regex.Escape(old_value), new_value.Replace("$", "$$"), RegexOptions.IgnoreCase);
		}
	}
}
