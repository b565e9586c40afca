using System;

namespace LORVOTIA.Extensions
{
	public static class DateTimeExtensions
	{
		/// <summary>
		/// Start of the day: 00:00:00.000.
		/// </summary>
		public static DateTime EarliestHour(this DateTime date)
		{
			return date.Date;
		}

		/// <summary>
		/// End of the day: 23:59:59.997, the last instant of the day that SQL Server's datetime holds
		/// (a later one is rounded up to the next day).
		/// </summary>
		public static DateTime LatestHour(this DateTime date)
		{
			return date.Date.AddDays(1).AddMilliseconds(-3);
		}
	}
}
