/*
 * Reads and edits the dated events of each batch term stored in batch_term_schedules, and reads or
 * sets the last term whose results students may see. Reads map each row into a
 * BatchTermScheduleEvent through DBDataReader and swallow any exception, so callers get an empty
 * list, a partial list or null instead of an error. Writes wrap a single INSERT, UPDATE or DELETE
 * in a transaction that commits only when @@ERROR is 0. The insert returns the new id through an
 * output parameter, and tag colour indexes outside 0 to 9 are stored as 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;
using MIBENIX.Data_Structures;
using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        #region Events
        /// <summary>
        /// Builds one entry per term from 1 to batch.NumberOfTerms. A batch with 3 terms yields
        /// keys 1, 2 and 3 even when a term has no events, and a term count of 0 or less gives an
        /// empty dictionary. Any exception while adding a term leaves that key out.
        /// </summary>
        public static Dictionary<int, List<BatchTermScheduleEvent>> GetAllTermSchedules(Batch batch)
        {
            Dictionary<int, List<BatchTermScheduleEvent>> records = new Dictionary<int, List<BatchTermScheduleEvent>>();

            int nos = batch.NumberOfTerms;
            for (int t = 1; t <= nos; t++)
            {
                try
                {
                    records.Add(t, GetTermSchedules(batch, t));
                }
                catch { }
            }

            return records;
        }
        /// <summary>
        /// Returns the term's events ordered by event_date. On any exception, the events read so
        /// far are returned, so an empty list can mean no events or a failed read.
        /// </summary>
        public static List<BatchTermScheduleEvent> GetTermSchedules(Batch batch, int term)
        {
            List<BatchTermScheduleEvent> records = new List<BatchTermScheduleEvent>();

            string query_str = "SELECT * FROM batch_term_schedules WHERE batch_id = @batch_id AND term = @term ORDER BY event_date ASC";

            try
            {
                SqlParameter[] args = new SqlParameter[]
                {
                    new SqlParameter("@batch_id",      batch.BatchID),
                    new SqlParameter("@term",         term)
                };

                DBDataReader dbreader = ExecuteReader(query_str, args);

                if (dbreader != null)
                {
                    while (dbreader.Read())
                    {
                        // Batch and Term come from the arguments rather than the row, so each
                        // event refers to the caller's Batch object.
                        BatchTermScheduleEvent schedule = new BatchTermScheduleEvent();

                        schedule.EventID        = int.Parse(dbreader["id"].ToString());
                        schedule.Batch          = batch;
                        schedule.Term           = term;
                        schedule.EventName      = dbreader["event_name"].GetString();
                        schedule.EventDate      = dbreader["event_date"].GetString().ToDateTime();
                        schedule.EventEndDate   = dbreader["event_enddate"].GetString().ToDateTime();
                        schedule.TagColorIndex  = dbreader["tag_color_index"].GetString().ToInt(0);
                        schedule.Remarks        = dbreader["remarks"].GetString();

                        records.Add(schedule);
                    }

                    dbreader.Close();
                }
            }
            catch
            {

            }

            return records;
        }
        /// <summary>
        /// Returns the event matching batch, term and exact name, taking only the first row read.
        /// Returns null when nothing matches or the read fails.
        /// </summary>
        public static BatchTermScheduleEvent GetScheduledEventInfo(Batch batch, int term, string event_name)
        {
            BatchTermScheduleEvent schedule = null;

            string query_str = "SELECT * FROM batch_term_schedules WHERE batch_id = @batch_id AND term = @term AND event_name = @event_name";

            try
            {
                SqlParameter[] args = new SqlParameter[]
                {
                    new SqlParameter("@batch_id",      batch.BatchID),
                    new SqlParameter("@term",         term),
                    new SqlParameter("@event_name",     event_name)
                };

                DBDataReader dbreader = ExecuteReader(query_str, args);

                if (dbreader != null)
                {
                    if (dbreader.Read())
                    {
                        schedule = new BatchTermScheduleEvent();

                        schedule.EventID        = int.Parse(dbreader["id"].ToString());
                        schedule.Batch          = batch;
                        schedule.Term           = term;
                        schedule.EventName      = dbreader["event_name"].GetString();
                        schedule.EventDate      = dbreader["event_date"].GetString().ToDateTime();
                        schedule.EventEndDate   = dbreader["event_enddate"].GetString().ToDateTime();
                        schedule.TagColorIndex  = dbreader["tag_color_index"].GetString().ToInt(0);
                        schedule.Remarks        = dbreader["remarks"].GetString();
                    }

                    dbreader.Close();
                }
            }
            catch
            {

            }

            return schedule;
        }
        /// <summary>
        /// Requires schedule.EventDate to hold a value: .Value on an empty nullable throws
        /// InvalidOperationException before any database call.
        /// </summary>
        public static int AddTermScheduleEvent(BatchTermScheduleEvent schedule)
        {
            return AddTermScheduleEvent(schedule.Batch.BatchID, schedule.Term, schedule.EventName, schedule.EventDate.Value, schedule.EventEndDate, 
                schedule.TagColorIndex, schedule.Remarks);
        }
        /// <summary>
        /// Returns the new event id, or -1 when no row is affected or the output value cannot be
        /// read as an integer.
        /// </summary>
        public static int AddTermScheduleEvent(int batch_id, int term, string event_name, DateTime event_date, DateTime? event_enddate, int tag_color_index, string remarks)
        {
            int sid = -1;

            // @sid is set from @@IDENTITY after the commit or rollback and comes back through
            // sid_param.
            string query_str = @"BEGIN TRANSACTION

INSERT INTO batch_term_schedules(batch_id, term, event_name, event_date, event_enddate, tag_color_index, remarks)
VALUES(@batch_id, @term, @event_name, @event_date, @event_enddate, @tag_color_index, @remarks)

IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION
SET @sid = @@IDENTITY";

            SqlParameter sid_param = new SqlParameter("@sid", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };
            // Tag colours are limited to 0 to 9, so 12 or -1 is stored as 0 while 7 stays 7. Empty
            // remarks and a missing end date become NULL.
            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@batch_id",         batch_id),
                new SqlParameter("@term",             term),
                new SqlParameter("@event_name",       event_name),
                new SqlParameter("@event_date",       event_date),
                new SqlParameter("@event_enddate",    event_enddate == null ? SqlDateTime.Null : (SqlDateTime)event_enddate.Value),
                new SqlParameter("@tag_color_index",  tag_color_index < 0 || tag_color_index > 9 ? 0 : tag_color_index),
                new SqlParameter("@remarks",          String.IsNullOrEmpty(remarks) ? SqlString.Null : (SqlString)remarks), 
                sid_param
            };

            if (ExecuteNonQuery(query_str, args) > 0)
            {
                sid = sid_param.Value.GetString().ToInt(-1);
            }

            return sid;
        }
        /// <summary>
        /// Overwrites every editable column of event schedule_id, so callers must pass the
        /// unchanged values too. Returns true when at least one row is affected.
        /// </summary>
        public static bool EditTermScheduleEvent(int schedule_id, string new_event_name, DateTime new_datetime, DateTime? new_event_enddate, int new_tag_color_index, string new_remarks)
        {
            string query_str = @"BEGIN TRANSACTION

UPDATE batch_term_schedules
SET 
    event_name      = @event_name,
    event_date      = @event_date,
    event_enddate   = @event_enddate,
    tag_color_index = @tag_color_index,
    remarks         = @remarks
WHERE
    id = @sid

IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";

            // Uses the same colour clamp and NULL mapping as AddTermScheduleEvent.
            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@sid",              schedule_id),
                new SqlParameter("@event_name",       new_event_name),
                new SqlParameter("@event_date",       new_datetime),
                new SqlParameter("@event_enddate",    new_event_enddate == null ? SqlDateTime.Null : (SqlDateTime)new_event_enddate.Value),
                new SqlParameter("@tag_color_index",  new_tag_color_index < 0 || new_tag_color_index > 9 ? 0 : new_tag_color_index),
                new SqlParameter("@remarks",          String.IsNullOrEmpty(new_remarks) ? SqlString.Null : (SqlString)new_remarks)
            };

            return ExecuteNonQuery(query_str, args) > 0;
        }
        public static bool DeleteTermScheduleEvent(BatchTermScheduleEvent schedule)
        {
            return DeleteTermScheduleEvent(schedule.EventID);
        }
        /// <summary>
        /// Returns true when the delete reports affected rows, so an id that matches nothing
        /// returns false.
        /// </summary>
        public static bool DeleteTermScheduleEvent(int schedule_event_id)
        {
            string query_str = @"BEGIN TRANSACTION
DELETE FROM batch_term_schedules
WHERE
    id = @sid
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";

            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@sid",              schedule_event_id)
            };

            return ExecuteNonQuery(query_str, args) > 0;
        }
        #endregion
        #region Results
        public static int GetStudentResultVisibilityUptoTerm(Batch batch)
        {
            return GetStudentResultVisibilityUptoTerm(batch.BatchID);
        }
        /// <summary>
        /// Returns the stored term, or -1 when the column is NULL. ToInt(-1) also gives -1 for any
        /// value it cannot parse.
        /// </summary>
        public static int GetStudentResultVisibilityUptoTerm(int batch_id)
        {
            string query_str = @"SELECT ISNULL(results_visible_upto, -1) FROM result_visibility_for_students WHERE batch_id = @batch_id;";

            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@batch_id",      batch_id)
            };

            return GetField(query_str, args).GetString().ToInt(-1);
        }
        public static bool SetStudentResultVisibilityUptoTerm(Batch batch, int term)
        {
            return SetStudentResultVisibilityUptoTerm(batch.BatchID, term);
        }
        /// <summary>
        /// Leaves the write to the dbo.SetStudentResultVisibilityUptoTerm procedure and reports
        /// success when at least one row is affected.
        /// </summary>
        public static bool SetStudentResultVisibilityUptoTerm(int batch_id, int term)
        {
            string query_str = @"EXEC dbo.SetStudentResultVisibilityUptoTerm @batch_id, @term;";

            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@batch_id",      batch_id),
                new SqlParameter("@term",          term)
            };

            return ExecuteNonQuery(query_str, args) > 0;
        }
        #endregion
    }
}
