/*
 * Converts between blood group text and the BloodGroups enum. ToBloodGroup reads either the symbol
 * form or the member-style name, and ToNormal gives back the symbol. BloodGroup.List holds the
 * eight symbols ToNormal produces, so each one round-trips: "ab-" upper-cases to "AB-", becomes
 * AB_Negative, and comes back as "AB-".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MIBENIX.Data_Structures
{
    public static class BloodGroupExtension
    {
        public static BloodGroups ToBloodGroup( this string s)
        {
            BloodGroups bg = BloodGroups.Unknown;
            // Matching is case-insensitive because the input is upper-cased first. A null string
            // throws here. Any unmatched text, such as "AB" or "A +", falls through every case and
            // returns Unknown.
            switch (s.ToUpper())
            {
                case @"A+":
                case @"A_POSITIVE":
                    bg = BloodGroups.A_Positive;
                    break;
                case @"A-":
                case @"A_NEGATIVE":
                    bg = BloodGroups.A_Negative;
                    break;
                case @"B+":
                case @"B_POSITIVE":
                    bg = BloodGroups.B_Positive;
                    break;
                case @"B-":
                case @"B_NEGATIVE":
                    bg = BloodGroups.B_Negative;
                    break;
                case @"AB+":
                case @"AB_POSITIVE":
                    bg = BloodGroups.AB_Positive;
                    break;
                case @"AB-":
                case @"AB_NEGATIVE":
                    bg = BloodGroups.AB_Negative;
                    break;
                case @"O+":
                case @"O_POSITIVE":
                    bg = BloodGroups.O_Positive;
                    break;
                case @"O-":
                case @"O_NEGATIVE":
                    bg = BloodGroups.O_Negative;
                    break;

            }
            return bg;
        }

        public static string ToNormal( this BloodGroups bg )
        {
            // Unknown returns the word "Unknown", which ToBloodGroup does not accept, so it parses
            // back to Unknown through the default. An enum value not listed below returns this
            // empty string.
            string result = string.Empty;
            switch (bg)
            {
                case BloodGroups.A_Negative:
                    result = "A-";
                    break;
                case BloodGroups.A_Positive:
                    result = "A+";
                    break;
                case BloodGroups.AB_Negative:
                    result = "AB-";
                    break;
                case BloodGroups.AB_Positive:
                    result = "AB+";
                    break;
                case BloodGroups.B_Negative:
                    result = "B-";
                    break;
                case BloodGroups.B_Positive:
                    result = "B+";
                    break;
                case BloodGroups.O_Negative:
                    result = "O-";
                    break;
                case BloodGroups.O_Positive:
                    result = "O+";
                    break;
                case BloodGroups.Unknown:
                    result = "Unknown";
                    break;

            }
            return result;
        }

    }
    public class BloodGroup
    {
        /// <summary>
        /// Public, static and mutable, so any change to it is seen by every later reader.
        /// </summary>
        public static List<string> List = new List<string>() { "A+",
            "A-",
            "B+",
            "B-",
            "AB+",
            "AB-",
            "O+",
            "O-" };
    }
}
