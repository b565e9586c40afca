/*
 * Holds the university's contact details as process-wide static properties. These are loaded
 * through DBClient the first time any member of Varsity is used, because the static constructor
 * sets every value to empty and then calls LoadInfo.
 */
using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    public class Varsity
    {
        public static string Name  {get; set; } // name of the varsity
        public static string ShortName { get; set; } // Short Name
        public static string Address  {get;set;}// Address
        public static string WebURL {get;set;} // Web URL
        public static string EmailID {get;set;}// Email ID
        public static string TelephoneNumber { get; set; }// Telephone Number 
        public static string FaxNumber { get; set; }// Fax Number 
        
        static Varsity()
        {
            Name = string.Empty;
            ShortName = string.Empty;
            WebURL = string.Empty;
            EmailID = string.Empty;
            Address = string.Empty;
            TelephoneNumber = string.Empty;
            FaxNumber = string.Empty;
            LoadInfo();
        }


        /// <summary>
        /// Writes all seven values in one DBClient call, in the order name, short name, address,
        /// web URL, email, telephone and fax.
        /// </summary>
        public static bool Save()
        {
            return DBClient.SaveVarsityInfo(Name, ShortName, Address, WebURL, EmailID, TelephoneNumber, FaxNumber);
        }

        /// <summary>
        /// Clears every value before loading, so any value the loader does not assign ends up empty
        /// instead of keeping its old content.
        /// </summary>
        public static void ReloadInfo()
        {
            Name = string.Empty;
            ShortName = string.Empty;
            WebURL = string.Empty;
            EmailID = string.Empty;
            Address = string.Empty;
            TelephoneNumber = string.Empty;
            FaxNumber = string.Empty;
            LoadInfo();
        }
        public static void LoadInfo()
        {
            DBClient.LoadVarsityInfo();
        }
    }
}
