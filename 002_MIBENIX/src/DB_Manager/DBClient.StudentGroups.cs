/*
 * Reads and creates the grouping data of a batch. Group types in batches_group_types belong to a
 * batch, groups in batches_groups belong to a type, and students_group_membership links students
 * to groups. The readers walk a DBDataReader into StudentGroupType or StudentGroup objects that
 * keep a reference to their parent batch or type. They log failures through UIMessengerService and
 * return what they read. Overloads taking Batch, StudentGroupType or StudentGroup forward their
 * ids, and AddStudentGroupType inserts a type and returns its new id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

using MIBENIX.Data_Structures;

using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        public static bool HasStudentGroups(Batch batch)
        {
            return HasStudentGroups(batch.BatchID);
        }

        /// <summary>
        /// Returns true only when a group exists under one of the batch's types, so a batch whose
        /// types have no groups yet gives false.
        /// </summary>
        public static bool HasStudentGroups(int batch_id)
        {
            string Query = "SELECT * FROM batches_groups WHERE group_type_id IN " +
                           "(SELECT group_type_id FROM batches_group_types WHERE batch_id = @batch_id)";

            return HasRow(Query, new SqlParameter("@batch_id", batch_id));
        }

        public static bool HasStudentGroupWithName(string group_name, StudentGroupType type)
        {
            return HasStudentGroupWithName(group_name, type.TypeID);
        }

        /// <summary>
        /// The name is checked within one group type, so the same name under a different type does
        /// not count.
        /// </summary>
        public static bool HasStudentGroupWithName(string group_name, int group_type_id)
        {
            string Query = "SELECT * FROM batches_groups WHERE group_type_id = @gtid AND group_name = @gn";

            SqlParameter[] Parameters = new SqlParameter[] {
                new SqlParameter("@gtid", group_type_id),
                new SqlParameter("@gn", group_name)
            };

            return HasRow(Query, Parameters);
        }

        public static List<StudentGroupType> GetStudentGroupTypes(Batch batch, bool academic_only = false)
        {
            List<StudentGroupType> types = new List<StudentGroupType>();
            string Query = String.Empty;

            if (academic_only) {
                // LIKE without a wildcard acts as an equality test on domain, under the column's
                // collation.
                Query = "SELECT * FROM batches_group_types WHERE batch_id = @batch_id AND domain LIKE 'Academic'";
            } else {
                Query = "SELECT * FROM batches_group_types WHERE batch_id = @batch_id";
            }

            // Any failure while reading is logged, and a database error returns the types read
            // so far, or an empty list, not an exception.
            try {
                // batch is first dereferenced here, inside the try, so a null batch is caught and
                // logged and an empty list is returned.
                DBDataReader Reader = ExecuteReader(Query, new SqlParameter("@batch_id", batch.BatchID));
                if (Reader != null)
                {
                    while (Reader.Read())
                    {
                        StudentGroupType type = new StudentGroupType();
                        type.Batch = batch;
                        // 0 is the ToInt fallback when the id does not convert.
                        type.TypeID = Convert.ToString(Reader["group_type_id"]).ToInt(0);
                        type.TypeName = Convert.ToString(Reader["type_name"]);
                        type.IsMutuallyExlusive = Convert.ToString(Reader["is_mutually_exclusive"]).ToBool(false);
                        type.TypeDomain = Convert.ToString(Reader["domain"]);
                        type.Description = Convert.ToString(Reader["description"]);

                        types.Add(type);
                    }
                    Reader.Close();
                }
            } catch (Exception exc) { Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + Query, exc); }
            
           
            return types;
        }

       


        public static List<StudentGroup> GetStudentGroups(StudentGroupType type)
        {
            List<StudentGroup> groups = new List<StudentGroup>();
            string Query = "SELECT * FROM batches_groups WHERE group_type_id = @gtid";

            try
            {
                // A null type is dereferenced inside the try as well, so it ends in a logged error
                // and an empty list.
                DBDataReader Reader = ExecuteReader(Query, new SqlParameter("@gtid", type.TypeID));
                if (Reader != null)
                {
                    while (Reader.Read())
                    {
                        StudentGroup group = new StudentGroup();
                        group.GroupType = type;
                        group.GroupID = Convert.ToString(Reader["group_id"]).ToInt(0);
                        group.GroupName = Convert.ToString(Reader["group_name"]);
                        // Priority falls back to 1, not 0, when the column does not convert.
                        group.Priority = Convert.ToString(Reader["priority"]).ToInt(1);
                        group.Description = Convert.ToString(Reader["description"]);

                        groups.Add(group);
                    }
                    Reader.Close();

                }
            } catch (Exception exc) { Application_Classes.UIMessengerService.PostState("Logger", "LogException", "DBClient | On query: " + Query, exc); }
           
            return groups;
        }


        public static List<int> GetGroupMemberIDs(StudentGroup sg)
        {
            return GetGroupMemberIDs(sg.GroupID);
        }

        /// <summary>
        /// Returns the student_id values of the group's membership rows.
        /// </summary>
        public static List<int> GetGroupMemberIDs(int group_id)
        {
            string Query = "SELECT student_id FROM students_group_membership WHERE group_id = @gr_id";

            return GetColumnAsIntegerList(Query, "student_id", new SqlParameter("@gr_id", group_id));
        }


        /// <summary>
        /// Adds a student group type to a batch. If success the corresponding new TypeID is returned, else -1 is returned.
        /// </summary>
        public static int AddStudentGroupType(int batch_id, string type_name, bool is_mutually_exclusive, string domain, string description = "")
        {
            int type_id = -1;

            // The insert runs in its own transaction, committed only when @@ERROR is 0. @@IDENTITY
            // is the last identity value generated in the session, including by any trigger, and
            // it is copied to the output parameter @nid.
            string Procedure = @"BEGIN TRANSACTION

INSERT INTO batches_group_types(batch_id, type_name, is_mutually_exclusive, domain, description)
VALUES(@bid, @tn, @ime, @dom, @desc)

IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION
SET @nid = @@IDENTITY";

            // The output parameter starts at -1, and its value is read back only after a positive
            // affected count.
            SqlParameter ReturnParameter = new SqlParameter("@nid", SqlDbType.Int);
            ReturnParameter.Direction    = ParameterDirection.Output;
            ReturnParameter.Value        = -1;

            SqlParameter[] Parameters = new SqlParameter[] {
                new SqlParameter("@bid", batch_id),
                new SqlParameter("@tn", type_name),
                new SqlParameter("@ime", is_mutually_exclusive),
                new SqlParameter("@dom", domain),
                new SqlParameter("@desc", String.IsNullOrEmpty(description) ? SqlString.Null : description),
                ReturnParameter
            };

            if (ExecuteNonQuery(Procedure, Parameters) > 0) {
                // A NULL @nid becomes an empty string and then -1, the same value returned when
                // nothing was inserted.
                type_id = Convert.ToString(ReturnParameter.Value).ToInt(-1);
            }

            return type_id;
        }

    }
}
