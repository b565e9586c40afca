using System.Collections.Generic;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A residence hall (one row of the halls table), keyed by HallID.
    /// </summary>
    public class Hall
    {
        public string HallID { get; set; }
        public string HallName { get; set; }
        public string HallShortName { get; set; }
        /// <summary>
        /// Null means the hall takes students of either sex.
        /// </summary>
        public Sex? HallFor { get; set; }

        public Hall() { }

        /// <summary>
        /// Loads the hall with this ID at once. An unknown ID leaves only HallID set.
        /// </summary>
        public Hall(string hall_id)
        {
            this.HallID = hall_id;
            DBClient.LoadHallInfo(this);
        }

        public static List<Hall> GetHallList()
        {
            return DBClient.GetHallList();
        }
    }
}
