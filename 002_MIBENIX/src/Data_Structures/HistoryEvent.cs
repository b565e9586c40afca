/*
 * Holds one history event record: an ID, key, data and description text, and a date and time that
 * may be absent.
 */
using System;

using LORVOTIA.Extensions;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    public class HistoryEvent
    {
        public int EventID { get; set; }
        public string EventKey { get; set; }
        public string EventData { get; set; }
        public string EventDescription { get; set; }
        public DateTime? EventDateTime { get; set; }

        public HistoryEvent() { }
    }
}
