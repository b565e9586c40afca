/*
 * Static data-access methods on the partial DBClient cover three areas: student groups and their
 * group types, batch concentrations with student membership, and the courses listed in each
 * concentration's curriculum. Each method builds parameterized T-SQL and hands it to shared
 * helpers (ExecuteNonQuery, HasRow, GetField, ExecuteReader, GetColumnAsIntegerList, GetTable) on
 * the same class. Overloads that take objects only pull out an id and delegate to the int
 * overload. Most writes run inside a transaction checked with @@ERROR, and inserts return the new
 * identity through an output parameter. Membership and curriculum setters only change rows when
 * they need to, and reader-based loads swallow exceptions, returning null, an empty list or an
 * unchanged object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

using MIBENIX.Data_Structures;

using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        #region My student batch groups
        /// <summary>
        /// Overwrites all four editable columns of the group type row keyed by type_id in one
        /// transaction. The result is true only when the update reports at least one affected row,
        /// so an unknown type_id gives false rather than an error.
        /// </summary>
        public static bool EditStudentGroupType(int type_id, string type_name, bool is_mutually_exclusive, string domain, string description = "")
        {
            string query = @"BEGIN TRANSACTION

UPDATE batches_group_types
SET 
    type_name             = @tn,
    is_mutually_exclusive = @ime,
    domain                = @dom,
    description           = @desc
WHERE
    group_type_id = @gtid

IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            // A null or empty description is sent as SQL NULL, so the column holds NULL instead of
            // an empty string; the other values are passed as given.
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@gtid", type_id),
                    new SqlParameter("@tn", type_name),
                    new SqlParameter("@ime", is_mutually_exclusive),
                    new SqlParameter("@dom", domain),
                    new SqlParameter("@desc", string.IsNullOrEmpty(description) ? SqlString.Null : description)
                };
            return ExecuteNonQuery(query, parameters) > 0;
        }
        /// <summary>
        /// Only the TypeID of the object is used; none of its other properties reach the query.
        /// </summary>
        public static bool DeleteStudentGroupType(StudentGroupType group_type)
        {
            return DeleteStudentGroupType(group_type.TypeID);
        }
        public static bool DeleteStudentGroupType(int type_id)
        {
            // This statement removes only the batches_group_types row; it does not touch groups of
            // that type, so what happens to them is decided by the database schema.
            string query = @"BEGIN TRANSACTION
DELETE FROM batches_group_types
WHERE
    group_type_id = @gtid
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";

            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@gtid", type_id)
                };
            // True means at least one row was deleted, so a missing id yields false.
            return ExecuteNonQuery(query, parameters) > 0;
        }
        /// <summary>
        /// Inserts a group under a group type and returns its new identity, or -1 when nothing was
        /// inserted; priority is stored as given, with no range check here.
        /// </summary>
        public static int AddStudentGroup(int group_type_id, string group_name, int priority, string description = "")
        {
            int new_id = -1;
            // After the commit, @@IDENTITY (the last identity value generated in the session) is
            // copied into the output parameter @nid.
            string query = @"BEGIN TRANSACTION
INSERT INTO batches_groups(group_type_id, group_name, priority, description)
VALUES(@gtid, @gn, @prio, @desc)
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION
SET @nid = @@IDENTITY";

            // Seeded with -1 so that, if the SET never assigns a usable value, the value read back
            // still converts to -1.
            SqlParameter id = new SqlParameter("@nid", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@gtid", group_type_id),
                    new SqlParameter("@gn", group_name),
                    new SqlParameter("@prio", priority),
                    new SqlParameter("@desc", string.IsNullOrEmpty(description) ? SqlString.Null : description),
                    id
                };
            // Example: the insert affects 1 row and the identity is 15, so @nid comes back as 15
            // and 15 is returned. If 0 rows are reported, the output value is ignored and -1 is
            // returned.
            if (ExecuteNonQuery(query, parameters) > 0)
            {
                // The output value is turned into text and parsed, with -1 given as ToInt's
                // fallback for a value that does not convert.
                new_id = id.Value.GetString().ToInt(-1);
            }
            return new_id;
        }
        /// <summary>
        /// Updates name, priority and description but never group_type_id, so this method cannot
        /// move a group to another type.
        /// </summary>
        public static bool EditStudentGroup(int group_id, string group_name, int priority, string description = "")
        {
            string query = @"BEGIN TRANSACTION

UPDATE batches_groups
SET 
    group_name  = @gn,
    priority    = @prio,
    description = @desc
WHERE
    group_id = @gid

IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@gid", group_id),
                    new SqlParameter("@gn", group_name),
                    new SqlParameter("@prio", priority),
                    new SqlParameter("@desc", string.IsNullOrEmpty(description) ? SqlString.Null : description)
                };
            return ExecuteNonQuery(query, parameters) > 0;
        }
        public static bool DeleteStudentGroup(StudentGroup group)
        {
            return DeleteStudentGroup(group.GroupID);
        }
        public static bool DeleteStudentGroup(int group_id)
        {
            // Only the batches_groups row is deleted; membership rows that reference the group are
            // not removed by this statement.
            string query = @"BEGIN TRANSACTION
DELETE FROM batches_groups
WHERE
    group_id = @gid
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";

            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@gid", group_id)
                };
            return ExecuteNonQuery(query, parameters) > 0;
        }
        public static bool SetGroupMembership(Student student, StudentGroup group, bool is_member)
        {
            // Uses the student's DB_Index and the group's GroupID as the key pair.
            return SetGroupMembership(student.DB_Index, group.GroupID, is_member);
        }
        /// <summary>
        /// Makes membership match is_member: the pair is inserted only when absent and deleted only
        /// when present, so repeated calls with the same flag change nothing.
        /// </summary>
        public static bool SetGroupMembership(int student_index, int group_id, bool is_member)
        {
            string query = string.Empty;
            // The two branches differ only in SQL text; both use the same @sid and @gid parameters
            // built below.
            if (is_member)
            {
                query = @"BEGIN TRANSACTION
IF NOT EXISTS(SELECT * FROM students_group_membership WHERE student_id = @sid AND group_id = @gid)
BEGIN
    INSERT INTO students_group_membership(student_id, group_id) VALUES(@sid, @gid)
END
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            }
            else
            {
                query = @"BEGIN TRANSACTION
IF EXISTS(SELECT * FROM students_group_membership WHERE student_id = @sid AND group_id = @gid)
BEGIN
    DELETE FROM students_group_membership WHERE student_id = @sid AND group_id = @gid
END
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            }

            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@gid", group_id),
                    new SqlParameter("@sid", student_index)
                };
            // Compared against the failure code rather than tested with > 0 because a request that
            // is already satisfied affects zero rows and must still count as success. Example:
            // student 8 is already in group 3 and is_member is true, so no insert runs, 0 rows are
            // affected, and true is returned.
            return (ExecuteNonQuery(query, parameters) != ErrorCodes.NonQueryExecutionFailureCode);
        }
        public static bool IsGroupMember(Student student, StudentGroup group)
        {
            return IsGroupMember(student.DB_Index, group.GroupID);
        }
        public static bool IsGroupMember(int student_index, int group_id)
        {
            // Membership is just the existence of a row for the pair; no other column is
            // consulted.
            string query = @"SELECT * FROM students_group_membership WHERE student_id = @sid AND group_id = @gid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@gid", group_id),
                    new SqlParameter("@sid", student_index)
                };
            return HasRow(query, parameters);
        }
        #endregion

        #region Concentrations
        public static bool HasAnyConcentrations(Batch batch)
        {
            string query = @"SELECT * FROM batches_concentrations WHERE batch_id = @batch_id";
            // True when the batch owns at least one concentration; only the batch's BatchID is
            // used.
            return HasRow(query, new SqlParameter("@batch_id", batch.BatchID));
        }
        /// <summary>
        /// The name is matched with SQL equality, so case and padding follow SQL Server's
        /// comparison rules for the column. AddBatchConcentration and EditBatchConcentration do no
        /// name check of their own.
        /// </summary>
        public static bool HasBatchConcentrationWithName(string concentration_name, int batch_id)
        {
            string query = @"SELECT * FROM batches_concentrations WHERE batch_id = @bid AND concentration_name = @cn";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@bid", batch_id),
                    new SqlParameter("@cn", concentration_name)
                };
            return HasRow(query, parameters);
        }
        /// <summary>
        /// Checks that the concentration id belongs to the given batch, not merely that it exists.
        /// </summary>
        public static bool HasBatchConcentrationWithID(int concentration_id, int batch_id)
        {
            string query = @"SELECT * FROM batches_concentrations WHERE batch_id = @bid AND concentration_id = @cid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@bid", batch_id),
                    new SqlParameter("@cid", concentration_id)
                };
            return HasRow(query, parameters);
        }
        /// <summary>
        /// Fills batch id, name and description into an existing object, looked up by its
        /// ConcentrationID. If no row matches, the reader is null, or an exception occurs, the
        /// caller gets no signal. The object is left as it was, or only partly filled when the
        /// failure comes between assignments.
        /// </summary>
        public static void LoadConcentrationInfo(BatchConcentration bc)
        {
            string query = @"SELECT * FROM batches_concentrations WHERE concentration_id = @cid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", bc.ConcentrationID)
                };
            try
            {
                DBDataReader reader = ExecuteReader(query, parameters);
                if (reader != null)
                {
                    if (reader.Read())
                    {
                        // A batch_id that does not convert falls back to 0 through ToInt.
                        bc.BatchID = reader["batch_id"].GetString().ToInt(0);
                        bc.ConcentrationName = reader["concentration_name"].GetString();
                        bc.Description = reader["description"].GetString();
                    }
                    reader.Close();
                }
            }
            catch { }
        }
        /// <summary>
        /// Returns a new object only when a row is found. Otherwise it returns null, including when
        /// the query throws, because the catch below discards the exception.
        /// </summary>
        public static BatchConcentration LoadConcentrationInfo(int concentration_id)
        {
            BatchConcentration bc = null;
            string query = @"SELECT * FROM batches_concentrations WHERE concentration_id = @cid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id)
                };
            try
            {
                DBDataReader reader = ExecuteReader(query, parameters);
                if (reader != null)
                {
                    if (reader.Read())
                    {
                        bc = new BatchConcentration();
                        // ConcentrationID is taken from the argument rather than the row, since
                        // the WHERE clause already fixes it to that value.
                        bc.ConcentrationID = concentration_id;
                        bc.BatchID = reader["batch_id"].GetString().ToInt(0);
                        bc.ConcentrationName = reader["concentration_name"].GetString();
                        bc.Description = reader["description"].GetString();
                    }
                    reader.Close();
                }
            }
            catch { }
            return bc;
        }
        public static List<BatchConcentration> GetBatchConcentrations(Batch batch)
        {
            return GetBatchConcentrations(batch.BatchID);
        }
        /// <summary>
        /// Builds one object per row of the batch. The list is empty when there are no rows, when
        /// the reader is null or when the query fails; rows read before a failure stay in the list.
        /// </summary>
        public static List<BatchConcentration> GetBatchConcentrations(int batch_id)
        {
            List<BatchConcentration> concentrations = new List<BatchConcentration>();
            string query = @"SELECT * FROM batches_concentrations WHERE batch_id = @bid";
            try
            {
                DBDataReader reader = ExecuteReader(query, new SqlParameter("@bid", batch_id));
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        BatchConcentration bc = new BatchConcentration();
                        bc.ConcentrationID = reader["concentration_id"].GetString().ToInt(0);
                        // batch_id comes from the argument, which the WHERE filter guarantees
                        // matches the row, instead of being read back.
                        bc.BatchID = batch_id;
                        bc.ConcentrationName = reader["concentration_name"].GetString();
                        bc.Description = reader["description"].GetString();
                        concentrations.Add(bc);
                    }
                    reader.Close();
                }
            }
            catch { }
            return concentrations;
        }
        public static List<int> GetBatchConcentrationIDs(Batch batch)
        {
            return GetBatchConcentrationIDs(batch.BatchID);
        }
        public static List<int> GetBatchConcentrationIDs(int batch_id)
        {
            // Turning the column into integers is left entirely to GetColumnAsIntegerList.
            string query = @"SELECT concentration_id FROM batches_concentrations WHERE batch_id = @bid";
            return GetColumnAsIntegerList(query, "concentration_id", new SqlParameter("@bid", batch_id));
        }
        public static List<int> GetConcentrationMemberIDs(BatchConcentration bc)
        {
            return GetConcentrationMemberIDs(bc.ConcentrationID);
        }
        public static List<int> GetConcentrationMemberIDs(int concentration_id)
        {
            // Lists the student ids recorded in students_concentration_membership for one
            // concentration.
            string query = @"SELECT student_id FROM students_concentration_membership WHERE concentration_id = @cid";
            return GetColumnAsIntegerList(query, "student_id", new SqlParameter("@cid", concentration_id));
        }
        public static int AddBatchConcentration(int batch_id, string concentration_name, string description = "")
        {
            int new_id = -1;
            string query = @"BEGIN TRANSACTION

INSERT INTO batches_concentrations(batch_id, concentration_name, description)
VALUES(@bid, @cn, @desc)

IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION
SET @cid = @@IDENTITY";

            // The -1 seed keeps the result at -1 if no identity is assigned.
            SqlParameter id = new SqlParameter("@cid", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = -1 };
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@bid", batch_id),
                    new SqlParameter("@cn", concentration_name),
                    new SqlParameter("@desc", string.IsNullOrEmpty(description) ? SqlString.Null : description),
                    id
                };
            if (ExecuteNonQuery(query, parameters) > 0)
            {
                new_id = id.Value.GetString().ToInt(-1);
            }
            return new_id;
        }
        /// <summary>
        /// Renames and re-describes a concentration; batch_id is not updated, so the concentration
        /// stays with its batch.
        /// </summary>
        public static bool EditBatchConcentration(int concentration_id, string new_concentration_name, string description = "")
        {
            string query = @"BEGIN TRANSACTION

UPDATE batches_concentrations
SET 
    concentration_name = @ncn,
    description        = @desc
WHERE
    concentration_id = @cid

IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id),
                    new SqlParameter("@ncn", new_concentration_name),
                    new SqlParameter("@desc", string.IsNullOrEmpty(description) ? SqlString.Null : description)
                };
            return ExecuteNonQuery(query, parameters) > 0;
        }
        public static bool DeleteBatchConcentration(BatchConcentration concentration)
        {
            return DeleteBatchConcentration(concentration.ConcentrationID);
        }
        public static bool DeleteBatchConcentration(int concentration_id)
        {
            // Only the batches_concentrations row is deleted; membership and curriculum rows that
            // reference it are not removed by this statement.
            string query = @"BEGIN TRANSACTION
DELETE FROM batches_concentrations
WHERE
    concentration_id = @cid
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";

            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id)
                };
            return ExecuteNonQuery(query, parameters) > 0;
        }
        public static bool SetBatchConcentrationMembership(Student student, BatchConcentration concentration, bool is_member)
        {
            return SetBatchConcentrationMembership(student.DB_Index, concentration.ConcentrationID, is_member);
        }
        /// <summary>
        /// Uses the same insert-if-absent and delete-if-present shape as SetGroupMembership,
        /// against students_concentration_membership. Adding leaves the student's rows for other
        /// concentrations untouched.
        /// </summary>
        public static bool SetBatchConcentrationMembership(int student_index, int concentration_id, bool is_member)
        {
            string query = string.Empty;
            if (is_member)
            {
                query = @"BEGIN TRANSACTION
IF NOT EXISTS(SELECT * FROM students_concentration_membership WHERE student_id = @sid AND concentration_id = @cid)
BEGIN
    INSERT INTO students_concentration_membership(student_id, concentration_id) VALUES(@sid, @cid)
END
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            }
            else
            {
                query = @"BEGIN TRANSACTION
IF EXISTS(SELECT * FROM students_concentration_membership WHERE student_id = @sid AND concentration_id = @cid)
BEGIN
    DELETE FROM students_concentration_membership WHERE student_id = @sid AND concentration_id = @cid
END
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
            }

            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id),
                    new SqlParameter("@sid", student_index)
                };
            // A no-op affects zero rows but is still success, so only the failure code makes this
            // false.
            return (ExecuteNonQuery(query, parameters) != ErrorCodes.NonQueryExecutionFailureCode);
        }
        public static bool IsStudentMemberOfConcentration(Student student, BatchConcentration concentration)
        {
            return IsStudentMemberOfConcentration(student.DB_Index, concentration.ConcentrationID);
        }
        public static bool IsStudentMemberOfConcentration(int student_index, int concentration_id)
        {
            // True when a membership row exists for the pair.
            string query = @"SELECT * FROM students_concentration_membership WHERE student_id = @sid AND concentration_id = @cid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id),
                    new SqlParameter("@sid", student_index)
                };
            return HasRow(query, parameters);
        }
        public static int GetStudentConcentrationID(Student student)
        {
            return GetStudentConcentrationID(student.DB_Index);
        }
        /// <summary>
        /// In SQL, ISNULL turns a NULL concentration_id into -1; when the student has no row at
        /// all, the -1 comes from ToInt's fallback instead. Example: student 12 with a row for
        /// concentration 4 gives 4, and student 13 with no row gives -1.
        /// </summary>
        public static int GetStudentConcentrationID(int student_index)
        {
            string query = @"SELECT ISNULL(concentration_id, -1) FROM students_concentration_membership WHERE student_id = @sid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@sid", student_index)
                };
            return GetField(query, parameters).GetString().ToInt(-1);
        }
        public static string GetStudentConcentrationName(Student student)
        {
            return GetStudentConcentrationName(student.DB_Index);
        }
        public static string GetStudentConcentrationName(int student_index)
        {
            // When the student has no membership row, the subquery gives no row and the outer
            // query returns nothing, so the result comes from converting an empty field. If the
            // student has more than one membership row, the first returned row's name is used.
            string query = @"SELECT concentration_name FROM batches_concentrations WHERE concentration_id IN (SELECT ISNULL(concentration_id, -1) FROM students_concentration_membership WHERE student_id = @sid)";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@sid", student_index)
                };
            return GetField(query, parameters).GetString();
        }
        public static BatchConcentration GetStudentConcentration(Student student)
        {
            return GetStudentConcentration(student.DB_Index);
        }
        public static BatchConcentration GetStudentConcentration(int student_index)
        {
            BatchConcentration bc = null;
            // Without ISNULL, a student with no membership compares against NULL, matches nothing
            // and leaves bc null. With more than one membership row, the first returned
            // concentration is read.
            string query = @"SELECT * FROM batches_concentrations WHERE concentration_id IN (SELECT concentration_id FROM students_concentration_membership WHERE student_id = @sid)";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@sid", student_index)
                };
            // Exceptions are discarded, so a failed query also leaves bc null.
            try
            {
                DBDataReader reader = ExecuteReader(query, parameters);
                if (reader != null)
                {
                    if (reader.Read())
                    {
                        bc = new BatchConcentration();
                        bc.ConcentrationID = reader["concentration_id"].GetString().ToInt(0);
                        bc.BatchID = reader["batch_id"].GetString().ToInt(0);
                        bc.ConcentrationName = reader["concentration_name"].GetString();
                        bc.Description = reader["description"].GetString();
                    }
                    reader.Close();
                }
            }
            catch { }
            return bc;
        }

        /// <summary>
        /// Returns a table of (student_id, concentration_id) with one row per entry in std_indices,
        /// using -1 where the student has no membership. The LEFT JOIN keeps students without a
        /// row. A student with two memberships yields two rows, and a duplicated input index
        /// repeats its rows. Example: input [5, 9], with student 5 in concentration 2, gives rows
        /// (5, 2) and (9, -1).
        /// </summary>
        public static DataTable GetStudentConcentrationMembershipMatrix(List<int> std_indices)
        {
            string query = @"
SELECT s.item as student_id, ISNULL(scm.concentration_id, -1) as concentration_id FROM 
(SELECT item FROM @students) s
LEFT JOIN
(SELECT concentration_id, student_id FROM students_concentration_membership WHERE student_id IN (SELECT item FROM @students)) scm
on s.item = scm.student_id;
";
            // Each index becomes a one-column SqlDataRecord for the table type dbo.IntArrayType,
            // whose column the query reads as item.
            SqlMetaData meta = new SqlMetaData("item", SqlDbType.Int);
            // Select is lazy: Count() below enumerates it once, and sending the parameter
            // enumerates it again, building fresh records each time.
            var records = std_indices.Select(i =>
            {
                var rec = new SqlDataRecord(meta);
                rec.SetInt32(0, i);
                return rec;
            });
            // SqlClient rejects an empty SqlDataRecord sequence for a structured parameter, so an
            // empty input is sent as null instead.
            SqlParameter students_param = new SqlParameter("@students", SqlDbType.Structured)
            {
                TypeName = "dbo.IntArrayType",
                Value = records.Count() == 0 ? null : records
            };
            return GetTable(query, students_param);
        }

        /// <summary>
        /// Uses the same query and parameter building as the List&lt;int&gt; overload, with an
        /// array as input.
        /// </summary>
        public static DataTable GetStudentConcentrationMembershipMatrix(int[] std_indices)
        {
            string query = @"
SELECT s.item as student_id, ISNULL(scm.concentration_id, -1) as concentration_id FROM 
(SELECT item FROM @students) s
LEFT JOIN
(SELECT concentration_id, student_id FROM students_concentration_membership WHERE student_id IN (SELECT item FROM @students)) scm
on s.item = scm.student_id;
";
            SqlMetaData meta = new SqlMetaData("item", SqlDbType.Int);
            var records = std_indices.Select(i =>
            {
                var rec = new SqlDataRecord(meta);
                rec.SetInt32(0, i);
                return rec;
            });
            SqlParameter students_param = new SqlParameter("@students", SqlDbType.Structured)
            {
                TypeName = "dbo.IntArrayType",
                Value = records.Count() == 0 ? null : records
            };
            return GetTable(query, students_param);
        }
        #endregion
        #region Concentration Curriculum
        public static bool AddCourseToConcentrationCurriculum(BatchConcentration concentration, AssignedCourse ac)
        {
            // The AssignedCourse's DB_Index is used as the curriculum course id.
            return AddCourseToConcentrationCurriculum(concentration.ConcentrationID, ac.DB_Index);
        }
        /// <summary>
        /// Adds the (concentration, course) pair only if absent, without an explicit transaction.
        /// It also returns true when the pair already existed, since zero affected rows is not the
        /// failure code.
        /// </summary>
        public static bool AddCourseToConcentrationCurriculum(int concentration_id, int curriculum_course_index)
        {
            string query = @"
IF NOT EXISTS (SELECT * FROM concentration_curriculum WHERE concentration_id = @cid AND curriculum_course_id = @ccid)
BEGIN
    INSERT INTO concentration_curriculum(concentration_id, curriculum_course_id) VALUES(@cid, @ccid)
END 
";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id),
                    new SqlParameter("@ccid", curriculum_course_index)
                };
            return (ExecuteNonQuery(query, parameters) != ErrorCodes.NonQueryExecutionFailureCode);
        }
        public static bool DeleteCourseFromConcentrationCurriculum(BatchConcentration concentration, AssignedCourse ac)
        {
            return DeleteCourseFromConcentrationCurriculum(concentration.ConcentrationID, ac.DB_Index);
        }
        /// <summary>
        /// Removes the pair if present; a missing pair is still reported as success.
        /// </summary>
        public static bool DeleteCourseFromConcentrationCurriculum(int concentration_id, int curriculum_course_index)
        {
            string query = @"
IF EXISTS (SELECT * FROM concentration_curriculum WHERE concentration_id = @cid AND curriculum_course_id = @ccid)
BEGIN
    DELETE FROM concentration_curriculum WHERE concentration_id = @cid AND curriculum_course_id = @ccid
END 
";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id),
                    new SqlParameter("@ccid", curriculum_course_index)
                };
            return (ExecuteNonQuery(query, parameters) != ErrorCodes.NonQueryExecutionFailureCode);
        }
        public static bool IsCourseIncludedInConcentrationCurriculum(BatchConcentration concentration, AssignedCourse ac)
        {
            return IsCourseIncludedInConcentrationCurriculum(concentration.ConcentrationID, ac.DB_Index);
        }
        public static bool IsCourseIncludedInConcentrationCurriculum(int concentration_id, int curriculum_course_index)
        {
            string query = @"SELECT * FROM concentration_curriculum WHERE concentration_id = @cid AND curriculum_course_id = @ccid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id),
                    new SqlParameter("@ccid", curriculum_course_index)
                };
            return HasRow(query, parameters);
        }
        public static bool IsCourseExcludedFromConcentrationCurriculum(BatchConcentration concentration, AssignedCourse ac)
        {
            return IsCourseExcludedFromConcentrationCurriculum(concentration.ConcentrationID, ac.DB_Index);
        }
        /// <summary>
        /// A course listed in no concentration curriculum is open to all, so it is not excluded.
        /// Once it is listed for any concentration, every concentration not listed is excluded.
        /// Example: course 7 is listed only under concentration 3, so asking about 3 gives false
        /// and asking about 5 gives true; a course listed nowhere gives false for both.
        /// </summary>
        public static bool IsCourseExcludedFromConcentrationCurriculum(int concentration_id, int curriculum_course_index)
        {
            bool is_denied = false;
            string query = @"
SET @is_excluded = 0
IF EXISTS (SELECT * FROM concentration_curriculum WHERE curriculum_course_id = @ccid)
AND NOT EXISTS(SELECT * FROM concentration_curriculum WHERE concentration_id = @cid AND curriculum_course_id = @ccid)
BEGIN
    SET @is_excluded = 1
END
";
            // The bit output is seeded with 0, and the SQL sets it to 0 first as well, so a false
            // result does not depend on the seed.
            SqlParameter is_excluded = new SqlParameter("@is_excluded", SqlDbType.Bit) { Direction = ParameterDirection.Output, Value = 0 };
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@cid", concentration_id),
                    new SqlParameter("@ccid", curriculum_course_index),
                    is_excluded
                };
            if (ExecuteNonQuery(query, parameters) != ErrorCodes.NonQueryExecutionFailureCode)
            {
                // The bit is read back through its text form and parsed, with false as ToBool's
                // fallback; if execution fails, is_denied stays false.
                is_denied = is_excluded.Value.ToString().ToBool(false);
            }
            return is_denied;
        }
        public static bool IsCourseIncludedInAnyConcentrationsCurriculum(AssignedCourse ac)
        {
            return IsCourseIncludedInAnyConcentrationsCurriculum(ac.DB_Index);
        }
        public static bool IsCourseIncludedInAnyConcentrationsCurriculum(int curriculum_course_index)
        {
            // True when the course appears in at least one concentration curriculum.
            string query = @"SELECT * FROM concentration_curriculum WHERE curriculum_course_id = @ccid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@ccid", curriculum_course_index)
                };
            return HasRow(query, parameters);
        }
        public static List<int> GetConcentrationIDsTheCourseIsAssignedTo(AssignedCourse ac)
        {
            return GetConcentrationIDsTheCourseIsAssignedTo(ac.DB_Index);
        }
        public static List<int> GetConcentrationIDsTheCourseIsAssignedTo(int curriculum_course_index)
        {
            // Returns every concentration that lists the course; the list is empty when none do.
            string query = @"SELECT concentration_id FROM concentration_curriculum WHERE curriculum_course_id = @ccid";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@ccid", curriculum_course_index)
                };
            return GetColumnAsIntegerList(query, "concentration_id", parameters);
        }
        public static int GetSpecificConcentrationIDTheCourseIsAssignedTo(AssignedCourse ac)
        {
            return GetSpecificConcentrationIDTheCourseIsAssignedTo(ac.DB_Index);
        }
        /// <summary>
        /// Gives a concentration id only when the course is in exactly one concentration
        /// curriculum. Example: a course listed only under concentration 4 gives 4; a course listed
        /// under none, or under both 4 and 6, gives -1.
        /// </summary>
        public static int GetSpecificConcentrationIDTheCourseIsAssignedTo(int curriculum_course_index)
        {
            // @C counts all curriculum rows for the course. Only a count of exactly 1 takes the
            // branch that reads the id; every other count returns the constant -1.
            string query = @"
DECLARE @C INT;
SET @C = (SELECT COUNT(*) FROM concentration_curriculum WHERE curriculum_course_id = @ccid)
IF @C = 1
BEGIN
SELECT ISNULL(concentration_id, -1) as concentration_id FROM concentration_curriculum WHERE curriculum_course_id = @ccid 
END
ELSE
 SELECT -1 as concentration_id
";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@ccid", curriculum_course_index)
                };
            // The single field is parsed with -1 as the fallback when it does not convert.
            return GetField(query, parameters).GetString().ToInt(-1);
        }
        #endregion
    }
}
