using System;
using System.Collections.Generic;

namespace LORVOTIA.WPF.Helpers
{
    /// <summary>
    /// Ziskavanie zoznamu hodnot enumu.
    /// </summary>
    public class EnumHelper
    {
        /// <summary>
        /// Veziem typ enumu v argumente a vraciam jeho hodnoty ako generic list.
        /// </summary>
        public static List<T> EnumToList<T>()
        {
            Type enumType = typeof(T);
            // Only types deriving directly from System.Enum pass this check; any other type
            // argument throws before any value is read.
            if (enumType.BaseType != typeof(Enum))
            {
                throw new ArgumentException("T must be of type System.Enum");
            }
            Array enumValArray = Enum.GetValues(enumType);
            List<T> enumValList = new List<T>(enumValArray.Length);
            // Each value is unboxed as int, so this loop assumes an int-backed enum; values of
            // another underlying type fail the cast.
            foreach (int val in enumValArray)
            {
                // Values with several names share one number, so parsing the number back yields
                // one name, and each duplicate value still adds its own entry.
                enumValList.Add((T)Enum.Parse(enumType, val.ToString()));
            }
            return enumValList;
        }
        /// <summary>
        /// Tento kod sluzi na ziskanie popisov hodnot enumu (alebo ich nazvov) a vratenie ako generic list.
        /// </summary>
        public static List<string> EnumToStringList<T>()
        {
            Type enumType = typeof(T);
            if (enumType.BaseType != typeof(Enum))
            {
                throw new ArgumentException("T must be of type System.Enum");
            }
            Array enumValArray = Enum.GetValues(enumType);
            List<string> enumValList = new List<string>(enumValArray.Length);
            foreach (var item in enumValArray)
            {
                var fieldInfo = enumType.GetField(item.ToString());
                var attributes = fieldInfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                
                // The first DescriptionAttribute wins; a field without one falls back to its
                // member name.
                string description = !(attributes.Length > 0) ? item.ToString() : ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description;

                enumValList.Add(description);
            }

            return enumValList;
        }
    }
}
