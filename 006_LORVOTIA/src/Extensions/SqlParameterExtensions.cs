using System;
using System.Data.SqlClient;
using System.Text;

namespace LORVOTIA.Extensions
{
	public static class SqlParameterExtensions
	{
		/// <summary>
		/// Lists the parameters as "name = value", one per line, for logs.
		/// </summary>
		public static string List(this SqlParameter[] parameters)
		{
			if (parameters == null)
				return string.Empty;

			StringBuilder list = new StringBuilder();
			foreach (SqlParameter parameter in parameters)
			{
				if (parameter != null)
					list.AppendLine(parameter.ParameterName + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : parameter.Value.ToString()));
			}

			return list.ToString();
		}
	}
}
