using System;
using System.Xml;

namespace LORVOTIA.Extensions
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// Gets the text of a database value (reader field, scalar, parameter value) or of an XML node.
		/// Null, DBNull and empty text give default_value, so callers can chain ToInt, ToBool, Trim, ...
		/// </summary>
		public static string GetString(this object value, string default_value = "")
		{
			if (value == null || value == DBNull.Value)
				return default_value;

			// An XmlAttribute's own ToString is its type name; its text is what callers want.
			XmlNode node = value as XmlNode;
			string text = (node != null) ? node.InnerText : value.ToString();

			return string.IsNullOrEmpty(text) ? default_value : text;
		}
	}
}
