using System;
using System.Collections.Generic;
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
        /// Loads committee for an exam from database.
        /// Typically after a successful load, <see cref="ExamCommittee.IsLoaded"/> is set to true.
        /// If the load has failed then the property is set to false.
        /// </summary>
        public static void LoadExamCommittee(ExamCommittee committee)
        {
            // Reset first so a failed query leaves IsLoaded false with no chairman and empty
            // member lists.
            committee.IsLoaded = false;

            committee.Chairman = null;
            // Existing lists are cleared rather than replaced, so other holders of the same list
            // see the reload.
            if (committee.InternalMembers == null) { committee.InternalMembers = new List<ExamCommitteeMember>(); }
            else { committee.InternalMembers.Clear(); }
            if (committee.ExternalMembers == null) { committee.ExternalMembers = new List<ExamCommitteeMember>(); }
            else { committee.ExternalMembers.Clear(); }

            const string q = @"SELECT * FROM exam_committee_members WHERE batch_id = @batch_id AND term = @term;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@batch_id", committee.Batch.BatchID),
                new SqlParameter("@term", committee.Term)
            };

            #region connection with database
            // A null reader means the query did not run; the committee stays unloaded.
            DBDataReader reader = DBClient.ExecuteReader(q, parameters);
            if (reader != null)
            {
                while (reader.Read())
                {
                    try
                    {
                        ExamCommitteeMember member = new ExamCommitteeMember();
                        member.RefID = reader["id"].ToString().ToInt(0);

                        // A non-numeric member_id becomes 0, and the member is still added.
                        int _member_id = reader["member_id"].ToString().ToInt(0);
                        bool _is_external = reader["is_external"].ToString().ToBool(false);
                        if (_is_external) { member.Member = new ExternalTeacher(_member_id); }
                        else { member.Member = new Teacher(_member_id); }

                        member.IsExternal = _is_external;
                        member.IsFinalized = reader["is_finalized"].GetString().ToBool(false);
                        // LoadInfo runs before the role switch, so a member whose info load throws
                        // is never added.
                        member.LoadInfo();  //load info from its corresponding teachers_info table
                        string role = reader["role"].GetString();
                        // Any role other than Chairman, including an empty or misspelt one, is
                        // treated as an ordinary member.
                        switch (role)
                        {
                            case "Member":
                            default:
                                {
                                    // A missing rank becomes 0, which sorts ahead of ranked
                                    // members.
                                    member.Rank = reader["rank"].ToString().ToInt(0);
                                    member.Role = ExamCommitteeMemberRoles.Member;
                                    if (member.IsExternal) committee.ExternalMembers.Add(member);
                                    else committee.InternalMembers.Add(member);

                                    #region order committee members

                                    // Both lists are sorted again after each added row, so they
                                    // stay ordered by rank as rows come in; List.Sort is not
                                    // stable, so equal ranks may change order.
                                    if (committee.InternalMembers.Count > 1)
                                    {
                                        committee.InternalMembers.Sort((m1, m2) => { return m1.Rank.CompareTo(m2.Rank); });
                                    }

                                    if (committee.ExternalMembers.Count > 1)
                                    {
                                        committee.ExternalMembers.Sort((m1, m2) => { return m1.Rank.CompareTo(m2.Rank); });
                                    }
                                    #endregion
                                }
                                break;
                            case "Chairman":
                                member.Role = ExamCommitteeMemberRoles.Chairman;
                                // A second Chairman row replaces the first; only the last one read
                                // is kept.
                                committee.Chairman = member;
                                break;

                        }
                    }
                    catch (Exception ex)
                    {
                        // A bad row is logged and skipped so the rest of the committee still
                        // loads.
                        UIMessengerService.PostState("Logger", "LogException", "On load exam commmittee", ex);
                    }
                }
                // Set after the loop even when no rows came back, so an empty committee counts as
                // loaded.
                committee.IsLoaded = true;
                reader.Close();
            }
            #endregion
        }

        /// <summary>
        /// Loads the committee member's info. Member is uniquely identified by its Reference ID. 
        /// Call <see cref="LoadExamCommittee(ExamCommittee)"/> to iterate through members who are in a committee and retrieve their reference ids.
        /// </summary>
        /// <param name="member">The member to load information</param>
        public static void LoadExamCommitteeMemerInfo(ExamCommitteeMember member)
        {
            // This reads the member row itself, not the details table; the id column is the
            // member's RefID.
            const string q = @"SELECT * FROM exam_committee_members WHERE id = @ref;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@ref", member.RefID)
            };

            #region connection with database
            DBDataReader reader = DBClient.ExecuteReader(q, parameters);
            if (reader != null && reader.Read())
            {
                try
                {
                    int _member_id = reader["member_id"].ToString().ToInt(0);
                    bool _is_external = reader["is_external"].ToString().ToBool(false);
                    if (_is_external) { member.Member = new ExternalTeacher(_member_id); }
                    else { member.Member = new Teacher(_member_id); }

                    member.IsExternal = _is_external;
                    member.IsFinalized = reader["is_finalized"].GetString().ToBool(false);

                    string role = reader["role"].GetString();
                    // Same role mapping as LoadExamCommittee: anything that is not Chairman
                    // becomes Member with a rank.
                    switch (role)
                    {
                        case "Member":
                        case "Externel member":
                        default:
                            member.Rank = reader["rank"].ToString().ToInt(0);
                            member.Role = ExamCommitteeMemberRoles.Member;
                            break;
                        case "Chairman":
                            member.Role = ExamCommitteeMemberRoles.Chairman;
                            break;
                    }
                }
                catch (Exception ex) { UIMessengerService.PostState("Logger", "LogException", "On load exam committee member info", ex); }
                reader.Close();
            }
            else
            {
                //a record is missing from database. aquire the record.
                CheckExamCommitteeMemberDetailsTableAffinity(member);
            }
            #endregion
        }

        /// <summary>
        /// Loads the committee member's details. Member is uniquely identified by its Reference ID. 
        /// Call <see cref="LoadExamCommittee(ExamCommittee)"/> to iterate through members who are in a committee and retrieve their reference ids.
        /// </summary>
        /// <param name="member">The member to load information</param>
        public static void LoadExamCommitteeMemberDetails(ExamCommitteeMember member)
        {
            const string q = @"SELECT * FROM exam_committee_member_details WHERE ref = @ref;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@ref", member.RefID)
            };

            #region connection with database
            DBDataReader reader = DBClient.ExecuteReader(q, parameters);
            if (reader != null && reader.Read())
            {
                try
                {
                    // A missing flag reads as false.
                    member.IsTabulator = reader["is_tabulator"].GetString().ToBool(false);
                    member.Remarks = reader["remarks"].GetString();

                    #region billing info

                    //init billing group
                    if (member.BillingInfo == null) { member.BillingInfo = new ExamCommitteeMemberBillingInfo(); }

                    // The billing group is keyed by the member's RefID, so later saves go to this
                    // member's details row.
                    member.BillingInfo.RefID = member.RefID;
                    //the database connection has been made. setting autosave to true will cause another attempt to database when updating properties
                    member.BillingInfo.AutosaveChangesToDatabase = false;
                    member.BillingInfo.HasBilled = reader["has_billed"].GetString().ToBool(false);
                    // Amounts default to -1 when missing, which keeps a stored 0 apart from no
                    // value.
                    member.BillingInfo.BillAmount = reader["bill_amount"].GetString().ToDouble(-1);
                    member.BillingInfo.BillReference = reader["bill_ref"].GetString();
                    member.BillingInfo.BilledOn = reader["billed_on"].GetString().ToDateTime();
                    member.BillingInfo.IsPaid = reader["is_paid"].GetString().ToBool(false);
                    member.BillingInfo.PaymentAmount = reader["payment_amount"].GetString().ToDouble(-1);
                    member.BillingInfo.PaymentReference = reader["payment_ref"].GetString();
                    member.BillingInfo.PaidOn = reader["paid_on"].GetString().ToDateTime();
                    #endregion
                }
                catch (Exception ex) { UIMessengerService.PostState("Logger", "LogException", "On load exam committee member details", ex); }
                reader.Close();
            }
            else
            {
                //a record is missing from database. aquire the record.
                CheckExamCommitteeMemberDetailsTableAffinity(member);
            }
            #endregion
        }

        /// <summary>
        /// Checks whether or not the row in database for the <paramref name="member"/> exists.
        /// It no corresponding row is found for the member then one is generated.
        /// This method is safe to call everytime after a <see cref="LoadExamCommitteeMemberDetails(ExamCommitteeMember)"/> fails.
        /// </summary>
        public static void CheckExamCommitteeMemberDetailsTableAffinity(ExamCommitteeMember member)
        {
            const string q = @"EXEC dbo.CheckExamCommitteeMemberDetailsTableAffinity @ref";
            // The result is ignored, so a failure here does not show.
            DBClient.ExecuteNonQuery(q, new SqlParameter("@ref", member.RefID));
        }

        /// <summary>
        /// Asks database to set an exam committee member for given batch and term.
        /// Returns the DB_Index of newly set examiner for success. Failure is indicated by any negative value.
        /// </summary>
        public static int SetExamCommitteeMember(int batch_id, int term, int member_id, bool is_external, string role, int rank = 0)
        {
            // The value stays -1 unless the command reports affected rows.
            int ret_val = -1;    //init return value with failure notification

            const string q = @"EXEC dbo.SetExamCommitteeMember @batch_id, @term, @member_id, @is_external, @role, @rank;
                             SET @db_index = @@IDENTITY;";
            SqlParameter op_return_value = new SqlParameter("@db_index", System.Data.SqlDbType.Int);
            op_return_value.Direction = System.Data.ParameterDirection.Output;
            op_return_value.Value = -1;     //initially not set (index starts at 0)
            SqlParameter[] parameters = new SqlParameter[]
            {
                op_return_value,
                new SqlParameter("@batch_id", batch_id),
                new SqlParameter("@term", term),
                new SqlParameter("@member_id", member_id),
                new SqlParameter("@is_external", is_external),
                new SqlParameter("@role", role),
                new SqlParameter("@rank", rank)
            };

            #region query execution
            if (DBClient.ExecuteNonQuery(q, parameters) > 0)
            {
                // A DBNull or non-numeric output yields 0, not a negative value.
                ret_val = op_return_value.Value.GetString().ToInt(0);
            }
            #endregion

            return ret_val;
        }

        /// <summary>
        /// Removes the committee member.
        /// Returns true for success.
        /// </summary>
        public static bool RemoveExamCommitteeMember(ExamCommitteeMember member)
        {
            const string q = @"EXEC dbo.RemoveExamCommitteeMember @id;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@id", member.RefID)
            };

            // Any count other than the failure code counts as success, including 0 rows affected.
            return DBClient.ExecuteNonQuery(q, parameters) != DBClient.ErrorCodes.NonQueryExecutionFailureCode;
        }

        /// <summary>
        /// Stores the finalised flag for the member row given by RefID; true unless execution
        /// fails.
        /// </summary>
        public static bool SetExamCommitteeMemberIsFinalized(ExamCommitteeMember member, bool is_finalized)
        {
            const string q = @"EXEC dbo.SetExamCommitteeMemberIsFinalized @id, @is_finalized;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@id", member.RefID),
                new SqlParameter("@is_finalized", is_finalized)
            };

            return DBClient.ExecuteNonQuery(q, parameters) != DBClient.ErrorCodes.NonQueryExecutionFailureCode;
        }

        /// <summary>
        /// Sets the ExamCommitteeMember' remarks in the database.
        /// </summary>
        public static bool SetExamCommitteeMemberRemarks(ExamCommitteeMember member, string remarks)
        {
            const string q = @"EXEC dbo.SetExamCommitteeMemberRemarks @id, @remarks;";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@id", member.RefID),
                new SqlParameter("@remarks", string.IsNullOrEmpty(remarks)? System.Data.SqlTypes.SqlString.Null : (System.Data.SqlTypes.SqlString)remarks)
            };

            return DBClient.ExecuteNonQuery(q, parameters) != DBClient.ErrorCodes.NonQueryExecutionFailureCode;
        }
    }
}
