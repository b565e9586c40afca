namespace LORVOTIA.Extensions
{
	public static class IntExtensions
	{
		/// <summary>
		/// English ordinal: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st, ...
		/// </summary>
		public static string ToOrdinal(this int number)
		{
			int last_two = number % 100;
			if (last_two >= 11 && last_two <= 13)
				return number + "th";

			switch (number % 10)
			{
				case 1: return number + "st";
				case 2: return number + "nd";
				case 3: return number + "rd";
				default: return number + "th";
			}
		}
	}
}
