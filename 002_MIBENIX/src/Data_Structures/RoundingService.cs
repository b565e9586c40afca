using System;

namespace MIBENIX.Data_Structures
{
    public class RoundingService
    {
        #region Fields

        public static Modes Mode = Modes.Normal;

        #endregion Fields

        #region Methods

        public static Modes MarksRoundingMode = Modes.Normal;

        public static Modes GradePointRoundingMode = Modes.Normal;
        public static int MaxDecimalPlaces = 2;
        public static int GradePointDecimalPlaces = 2;
        /// <summary>
        /// Runs ResultProcessingSettings.Init before any static member is first used, so the modes
        /// and decimal places below can be replaced by configured values.
        /// </summary>
        static RoundingService()
        {
            ResultProcessingSettings.Init();

        }
        /// <summary>
        /// Rounds a double precision floating point number
        /// </summary>
        /// <param name="d">Number to round</param>
        /// <param name="decimals">Number of decimals to which we should round</param>
        /// <returns></returns>
        public static double Round(double d, int decimals = 0)
        {
            // Zero is returned unchanged by every mode, so the result keeps the sign of a negative
            // zero.
            if (d == 0)
            {
                return d;
            }
            double result = 0;
            // Uses the general Mode, not MarksRoundingMode or GradePointRoundingMode.
            switch (Mode)
            {
                case Modes.Optimistic:
                    result = RoundOptimistic(d, decimals);
                    break;
                case Modes.Strict:
                    result = RoundStrict(d, decimals);
                    break;
                case Modes.Normal:
                    result = RoundNormal(d, decimals);
                    break;
                case Modes.Bankers:
                    result = RoundBankers(d, decimals);
                    break;
            }
            return result;
        }

        public static double RoundMarks(double d, int decimals = 0 )
        {
            if (d == 0)
            {
                return d;
            }
            double result = 0;
            switch (MarksRoundingMode)
            {
                case Modes.Optimistic:
                    result = RoundOptimistic(d, decimals);
                    break;
                case Modes.Strict:
                    result = RoundStrict(d, decimals);
                    break;
                case Modes.Normal:
                    result = RoundNormal(d, decimals);
                    break;
                case Modes.Bankers:
                    result = RoundBankers(d, decimals);
                    break;
            }
            return result;
        }
        public static double RoundGradePoint(double d)
        {
            if (d == 0)
            {
                return d;
            }
            double result = 0;
            // Precision always comes from GradePointDecimalPlaces; callers cannot pass their own.
            int decimals = GradePointDecimalPlaces;
            switch (GradePointRoundingMode)
            {
                case Modes.Optimistic:
                    result = RoundOptimistic(d, decimals);
                    break;
                case Modes.Strict:
                    result = RoundStrict(d, decimals);
                    break;
                case Modes.Normal:
                    result = RoundNormal(d, decimals);
                    break;
                case Modes.Bankers:
                    result = RoundBankers(d, decimals);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Rounds a double precision floating point number to <b>ceiling</b>. 
        /// <example>
        /// For example, 1.1 becomes 2. -1.1 becomes -1.
        /// </example>
        /// </summary>
        /// <param name="d">Number to round</param>
        /// <param name="decimals">Number of decimals to which we should round</param>
        /// <returns></returns>
        public static double RoundOptimistic( double d, int decimals = 0 )
        {
            if (d == 0)
            {
                return d;
            }
            // Zero or negative decimals round to a whole number; more than 10 is capped at 10.
            if ( decimals <= 0 )
            {
                return Math.Ceiling( d );
            }
            if ( decimals > 10 )
            {
                decimals = 10;
            }
            // Works in decimal so a value such as 2.675 is scaled exactly and is not pushed across
            // a step by binary error.
            var tenToX = (decimal)Math.Pow( 10, decimals );
            // Example: 3.141 at 2 decimals is 314.1, ceiling 315, divided by 100 gives 3.15; -1.11
            // at 1 decimal gives -1.1.
            return (double)(Math.Ceiling(((decimal)d) * tenToX) / tenToX);
        }
        /// <summary>
        /// Rounds a double precision floating point number to floor
        /// <example>
        /// For example, 1.1 becomes 1. -1.1 becomes -2.
        /// </example>
        /// </summary>
        /// <param name="d">Number to round</param>
        /// <param name="decimals">Number of decimals to which we should round</param>
        /// <returns></returns>
        public static double RoundStrict( double d, int decimals = 0 )
        {
            if (d == 0)
            {
                return d;
            }
            if ( decimals <= 0 )
            {
                return Math.Floor( d );
            }
            if ( decimals > 10 )
            {
                decimals = 10;
            }
            var tenToX = (decimal) Math.Pow( 10, decimals );
            // Example: 3.149 at 2 decimals gives 3.14; -1.11 at 1 decimal gives -1.2.
            return (double)(Math.Floor(((decimal)d) * tenToX) / tenToX);
        }
        /// <summary>
        /// Rounds a double precision floating point number to the nearest integer, up for midpoint
        /// <example>
        /// For example, 2.5 becomes 3, while 3.5 becomes 4.
        /// </example>
        /// </summary>
        /// <param name="d">Number to round</param>
        /// <param name="decimals">Number of decimals to which we should round</param>
        /// <returns></returns>
        public static double RoundNormal( double d, int decimals = 0 )
        {
            if (d == 0)
            {
                return d;
            }
            // The decimal conversion avoids binary error at midpoints: 2.345 at 2 decimals gives
            // 2.35. decimals outside 0..28 throws here.
            return (double)Math.Round(((decimal)d), decimals, MidpointRounding.AwayFromZero);
        }
        /// <summary>
        /// Rounds a double precision floating point number to the nearest integer, towards even for midpoint
        /// <example>
        /// For example, 2.5 becomes 2, while 3.5 becomes 4.
        /// </example>
        /// </summary>
        /// <param name="d">Number to round</param>
        /// <param name="decimals">Number of decimals to which we should round</param>
        /// <returns></returns>
        public static double RoundBankers( double d, int decimals = 0 )
        {
            if (d == 0)
            {
                return d;
            }
            // Midpoints go to the even digit: 2.345 gives 2.34 and 2.355 gives 2.36.
            return (double)Math.Round(((decimal)d), decimals, MidpointRounding.ToEven);
        }

        public static string FormatGPAsString(double gp)
        {
            // With 2 places the format is "F2", so 3.5 is shown as "3.50". The current culture
            // decides the decimal separator.
            string s = string.Format("F{0}", GradePointDecimalPlaces);
            return gp.ToString(s);
            
        }
        public static string FormatGPAsString(double gp, int decimal_places )
        {
            string s = string.Format("F{0}", decimal_places);
            return gp.ToString(s);

        }

        #endregion Methods

        #region Nested Classes (1)

        public enum Modes
        {
            Bankers,
            Normal,
            Optimistic,
            Strict
        };
 
        #endregion Nested Classes
    }
}
