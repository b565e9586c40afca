/*
 * Reads and writes course examiner assignments through DBClient's shared query helpers.
 * LoadCourseExaminerPanel clears a panel's four examiner slots. It then reads the course_examiners
 * rows for the panel's batch and course and places each row whose order is 1 to 4 into the
 * matching slot, after calling that examiner's own LoadDetails. LoadCourseExaminerDetails fills
 * the question-setter, evaluation, remarks and billing fields from the details table, keyed by the
 * examiner's RefID. When it reads no row, it asks a stored procedure to create one. The set,
 * remove, finalize and remarks methods each run one stored procedure and report either the new
 * index or whether the helper returned its failure code.
 */
using System;
using System.Linq;
using System.Text;
using MIBENIX.Data_Structures;
using System.Data.SqlClient;
using LORVOTIA;
using LORVOTIA.Extensions;
using MIBENIX.Application_Classes;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        /// <summary>
        /// Loads the examiners of a course panel from database.
        /// After a successful load, <see cref="CourseExaminerPanel.IsLoaded"/> is set to true.
        /// </summary>
        public static void LoadCourseExaminerPanel(CourseExaminerPanel panel)
        {
            // IsLoaded is cleared first so that it stays false when the reader is null and nothing
            // is read.
            panel.IsLoaded = false;

            // The slots are emptied so that an order with no row in the database ends up null, not
            // holding an examiner from an earlier load of the same panel.
            panel.Examiner1 = null;
            panel.Examiner2 = null;
            panel.Examiner3 = null;
            panel.Examiner4 = null;

            const string q = @"SELECT * FROM course_examiners WHERE batch_id = @batch_id AND course_id = @course_id;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@batch_id", panel.Course.BatchID),
                new SqlParameter("@course_id", panel.Course.CourseID)
            };

            #region connection with database
            // A null reader is the only failure signal here; the panel then keeps empty slots and
            // IsLoaded false.
            DBDataReader reader = DBClient.ExecuteReader(q, parameters);
            if (reader != null)
            {
                while (reader.Read())
                {
                    try
                    {
                        // A missing or non-numeric examiner_order becomes -1 and is skipped, as is
                        // any order outside 1..4; for example, a row with order 5 is ignored. If
                        // two rows share an order, the one read last takes the slot.
                        int order = reader["examiner_order"].GetString().ToInt(-1);
                        if (order > 0 && order <= 4)
                        {
                            CourseExaminer examiner = new CourseExaminer();
                            examiner.ExaminerOrder = order;
                            examiner.RefID = reader["id"].ToString().ToInt(0);

                            int _examiner_id = reader["examiner_id"].ToString().ToInt(0);
                            bool _is_external = reader["is_external"].ToString().ToBool(false);
                            // The same id gives a different class depending on the flag; for
                            // example, id 7 becomes ExternalTeacher(7) when is_external is true
                            // and Teacher(7) otherwise.
                            if (_is_external) { examiner.Examiner = new ExternalTeacher(_examiner_id); }
                            else { examiner.Examiner = new Teacher(_examiner_id); }

                            examiner.IsExternal = _is_external;
                            examiner.IsFinalized = reader["is_finalized"].GetString().ToBool(false);
                            // Details are loaded before the examiner is placed, so a slot never
                            // holds an examiner whose LoadDetails has not run.
                            examiner.LoadDetails();
                            switch (order)
                            {
                                case 1:
                                    panel.Examiner1 = examiner;
                                    break;
                                case 2:
                                    panel.Examiner2 = examiner;
                                    break;
                                case 3:
                                    panel.Examiner3 = examiner;
                                    break;
                                case 4:
                                    panel.Examiner4 = examiner;
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one row is logged and the loop moves on, so that row's slot
                        // stays null while the other rows still load.
                        UIMessengerService.PostState("Logger", "LogException", "On load course examiner panel", ex);
                    }
                }
                // This is reached whenever the reader was obtained, even with zero rows or with
                // every row failing; it means the query ran, not that any slot is filled.
                panel.IsLoaded = true;
                reader.Close();
            }
            #endregion
        }

        /// <summary>
        /// Loads the details of an examiner. Examiner is uniquely identified by its Reference ID.
        /// </summary>
        /// <param name="examiner">The examiner to load information</param>
        public static void LoadCourseExaminerDetails(CourseExaminer examiner)
        {
            const string q = @"SELECT * FROM course_examiners_details WHERE ref = @ref;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@ref", examiner.RefID)
            };

            #region connection with database
            DBDataReader reader = DBClient.ExecuteReader(q, parameters);
            // Only the first matching row is used. A null reader and an empty result both go to
            // the else branch.
            if (reader != null && reader.Read())
            {
                try
                {
                    // Missing or non-numeric values become -1, so -1 in these three fields means
                    // the value is unknown.
                    examiner.QuestionSetterOrder = reader["qs_type"].GetString().ToInt(-1);
                    examiner.EvaluationOrder = reader["evaluated_as"].GetString().ToInt(-1);
                    examiner.EvaluationCount = reader["evaluation_count"].GetString().ToInt(-1);
                    examiner.Remarks = reader["remarks"].GetString();

                    #region billing info

                    //init billing group
                    if (examiner.BillingInfo == null) { examiner.BillingInfo = new CourseExaminerBillingInfo(); }

                    // An existing BillingInfo is reused and its fields are overwritten; the RefID
                    // is copied so that later saves target the same row.
                    examiner.BillingInfo.RefID = examiner.RefID;
                    //the database connection has been made. setting autosave to true will cause another attempt to database when updating properties
                    examiner.BillingInfo.AutosaveChangesToDatabase = false;
                    // Bill and payment amounts fall back to -1 when the column is empty or not a
                    // number, so -1 stands for not recorded.
                    examiner.BillingInfo.HasBilled = reader["has_billed"].GetString().ToBool(false);
                    examiner.BillingInfo.BillAmount = reader["bill_amount"].GetString().ToDouble(-1);
                    examiner.BillingInfo.BillReference = reader["bill_ref"].GetString();
                    examiner.BillingInfo.BilledOn = reader["billed_on"].GetString().ToDateTime();
                    examiner.BillingInfo.IsPaid = reader["is_paid"].GetString().ToBool(false);
                    examiner.BillingInfo.PaymentAmount = reader["payment_amount"].GetString().ToDouble(-1);
                    examiner.BillingInfo.PaymentReference = reader["payment_ref"].GetString();
                    examiner.BillingInfo.PaidOn = reader["paid_on"].GetString().ToDateTime();
                    #endregion
                }
                catch { }
                // If parsing stops part-way, the exception is swallowed: fields assigned before
                // the failure keep their new values and later ones keep their old values. The
                // reader is still closed.
                reader.Close();
            }
            else
            {
                //a record is missing from database. aquire the record.
                CheckCourseExaminerDetailsTableAffinity(examiner);
            }
            #endregion
        }

        /// <summary>
        /// Checks whether or not the row in database for the <paramref name="examiner"/> exists.
        /// If no corresponding row is found for the examiner then one is generated.
        /// </summary>
        public static void CheckCourseExaminerDetailsTableAffinity(CourseExaminer examiner)
        {
            const string q = @"EXEC [dbo].[CheckCourseExaminerDetailsTableAffinity] @ref";
            // The procedure's result is ignored, and the examiner's fields are not filled on this
            // call; only a later LoadCourseExaminerDetails reads the created row.
            DBClient.ExecuteNonQuery(q, new SqlParameter("@ref", examiner.RefID));
        }

        /// <summary>
        /// Asks database to set a course examiner for given batch and course.
        /// Returns the DB_Index of newly set examiner for success. Failure is indicated by any negative value.
        /// </summary>
        public static int SetCourseExaminer(int batch_id, string course_id, int examiner_order, int examiner_id, bool is_external)
        {
            int ret_val = -1;    //init return value with failure notification

            // @@IDENTITY returns the last identity value the session produced in any table, so the
            // index comes from whatever insert the procedure made last.
            const string q = @"EXEC dbo.SetCourseExaminer @batch_id, @course_id, @examiner_order, @examiner_id, @is_external;
                             SET @db_index = @@IDENTITY;";
            SqlParameter op_return_value = new SqlParameter("@db_index", System.Data.SqlDbType.Int);
            op_return_value.Direction = System.Data.ParameterDirection.Output;
            // -1 is preset so that an output the batch never sets still reads as the failure
            // value.
            op_return_value.Value = -1;     //initially not set (index starts at 0)
            SqlParameter[] parameters = new SqlParameter[]
            {
                op_return_value,
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@course_id", course_id),
                new SqlParameter("@examiner_order", examiner_order),
                new SqlParameter("@examiner_id", examiner_id),
                new SqlParameter("@is_external", is_external)
            };

            #region query execution
            // The index is read only when a positive row count comes back; a procedure that
            // affects no rows gives -1 even if it did set @db_index.
            if (DBClient.ExecuteNonQuery(q, parameters) > 0)
            {
                // If the output parameter is DBNull or not numeric this yields -1, the failure value.
                ret_val = op_return_value.Value.GetString().ToInt(-1);
            }
            #endregion

            return ret_val;
        }

        /// <summary>
        /// Removes the course examiner.
        /// Returns true for success.
        /// </summary>
        public static bool RemoveCourseExaminer(CourseExaminer examiner)
        {
            const string q = @"EXEC dbo.RemoveCourseExaminer @id;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@id", examiner.RefID)
            };

            // Any result other than the helper's failure code counts as success, including zero
            // affected rows when no examiner had that id.
            return DBClient.ExecuteNonQuery(q, parameters) != DBClient.ErrorCodes.NonQueryExecutionFailureCode;
        }

        public static bool SetCourseExaminerIsFinalized(CourseExaminer examiner, bool is_finalized)
        {
            const string q = @"EXEC dbo.SetCourseExaminerIsFinalized @id, @is_finalized;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@id", examiner.RefID),
                new SqlParameter("@is_finalized", is_finalized)
            };

            // As with removal, success only means the helper did not return its failure code, not
            // that a row changed.
            return DBClient.ExecuteNonQuery(q, parameters) != DBClient.ErrorCodes.NonQueryExecutionFailureCode;
        }

        /// <summary>
        /// Sets the CourseExaminer' remarks in the database.
        /// </summary>
        public static bool SetCourseExaminerRemarks(CourseExaminer examiner, string remarks)
        {
            // Both null and empty remarks are sent as SQL NULL, so an empty string is never
            // stored.
            const string q = @"EXEC dbo.SetCourseExaminerRemarks @id, @remarks;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@id", examiner.RefID),
                new SqlParameter("@remarks", string.IsNullOrEmpty(remarks)? System.Data.SqlTypes.SqlString.Null : (System.Data.SqlTypes.SqlString)remarks)
            };

            return DBClient.ExecuteNonQuery(q, parameters) != DBClient.ErrorCodes.NonQueryExecutionFailureCode;
        }
    }
}
