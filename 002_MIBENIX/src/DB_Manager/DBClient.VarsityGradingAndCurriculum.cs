using System;
using System.IO;
using System.Data;
using System.Data.SqlTypes;
using System.Xml;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORVOTIA.Extensions;

using MIBENIX.Data_Structures;

namespace MIBENIX.DB_Manager
{
    /// <summary>
    /// Class that provides static methods to operate with the database
    /// </summary>
    public partial class DBClient
    {

        #region varsity

            /// <summary>
            /// Saves the varsity info in the database. Overwrites the existing tuple if any
            /// </summary>
            /// <param name="varsity_name">Full name of the varsity</param>
            /// <param name="varsity_shortname">Short name of the varsity</param>
            /// <param name="varsity_address">Address of the varsity</param>
            /// <param name="varsity_web">Varsity's web</param>
            /// <param name="varsity_email">Vairsity's email</param>
            /// <param name="varsity_telephone">Varsity's telephone</param>
            /// <param name="varsity_fax">Varsity's Fax</param>
            /// <returns></returns>
            public static bool SaveVarsityInfo(string varsity_name, string varsity_shortname, string varsity_address, string varsity_web, string varsity_email, string varsity_telephone, string varsity_fax)
            {
                // The procedure decides whether to insert or overwrite. Success means at least one
                // row was affected.
                string sql = "EXEC dbo.SaveVarsityInfo @v_name, @v_shortname, @v_address, @v_web, @v_email, @v_telephone, @v_fax";
                var parameters = new SqlParameter[] { new SqlParameter("@v_name", varsity_name),
                                                      new SqlParameter("@v_shortname", varsity_shortname),
                                                      new SqlParameter("@v_address", varsity_address),
                                                      new SqlParameter("@v_web", varsity_web),
                                                      new SqlParameter("@v_email", varsity_email),
                                                      new SqlParameter("@v_telephone", varsity_telephone),
                                                      new SqlParameter("@v_fax", varsity_fax)};
                return (ExecuteNonQuery(sql, parameters) > 0);
            }

        #endregion  // varsity

        #region faculties and departments

            /// <summary>
            /// Adds given faculty to database. Overwrites if faculty data already exits
            /// </summary>
            /// <param name="department_type">Type of the department. Must be one the values : Faculty, School, Board, Department, Office</param>
            /// <param name="department_name">Full name of the faculty</param>
            /// <param name="department_shortname">Short name of the department</param>
            /// <param name="department_fulltitleformat">Full title format of department. To be used when printing in complete forms </param>
            /// <param name="department_shorttitleformat">Short title format of department. To be used when printing in short forms</param>
            /// <param name="department_id">ID of the department</param>
            /// <param name="faculty_name">The name of the faculty where the department is to be added</param>
            /// <param name="faculty_id">Id number of the faculty</param>
            /// <param name="department_head">An employee's folio number, who is the head of the department. Use <code>int.MinValue</code> if no person is assigned as the head</param>
            /// <returns>Returns true if faculty is added successfully, false otherwise</returns>            
            public static bool SaveDepartmentInfo(
                string department_type,
                string department_name,
                string department_shortname,
                string department_fulltitleformat,
                string department_shorttitleformat,
                string department_id,
                string faculty_name,
                string faculty_id,
                int department_head)
            {
                string sql = "EXEC dbo.SaveDepartmentInfo @d_type, @d_name, @d_shortname, @d_ftf, @d_stf, @d_id, @f_name, @f_id, @dept_head";
                // Any department_head of zero or less, including int.MinValue, is sent as SQL
                // NULL, so the department is saved with no head. Only positive folio numbers are
                // stored.
                var parameters = new SqlParameter[]
                {
                    new SqlParameter("@d_type", department_type),
                    new SqlParameter("@d_name", department_name),
                    new SqlParameter("@d_shortname", department_shortname),
                    new SqlParameter("@d_ftf", department_fulltitleformat),
                    new SqlParameter("@d_stf", department_shorttitleformat),
                    new SqlParameter("@d_id", department_id),
                    new SqlParameter("@f_name", faculty_name),
                    new SqlParameter("@f_id", faculty_id),
                    new SqlParameter("@dept_head", department_head > 0 ? (SqlInt32)department_head : SqlInt32.Null)
                };

                return (ExecuteNonQuery(sql, parameters) > 0);
            }            

        #endregion  // faculties and departments

        #region Grade Scales

            /// <summary>
            /// Returns the list of grade scale schema names
            /// </summary>
            /// <returns></returns>
            public static List<string> GetGradingSchemeNameList()
            {
                // The names come back in whatever order the table returns them.
                string sql = "SELECT schema_name From grade_scale_schemas";
                return GetColumnAsStringList(sql, "schema_name");
            }


            /// <summary>
            /// Loads the grading scheme info into the given <code>schema</code> instance
            /// </summary>
            /// <param name="schema"></param>
            public static void LoadGradingSchema(GradeScaleSchema schema)
            {
                string sql = "SELECT * FROM dbo.LoadGradingSchema(@schema_name);";

                // Grades are appended through AddGrade without clearing the schema first. Load
                // into an instance that holds no grades, or the old and new ranges mix.
                SqlParameter parameter_schemaname = new SqlParameter("@schema_name", schema.SchemaName);

                using (DataTable table = GetTable(sql, parameter_schemaname))
                {
                    for (int index = 0; index < table.Rows.Count; index++)
                    {
                        // A NULL or non-numeric range bound or grade point becomes 0 instead of
                        // failing the load.
                        int rs = table.Rows[index]["range_start"].GetString().ToInt(0);
                        int re = table.Rows[index]["range_end"].GetString().ToInt(0);
                        double gp = table.Rows[index]["grade_point"].GetString().ToDouble(0);
                        string gl = table.Rows[index]["grade_letter"].GetString();
                        schema.AddGrade(rs, re, gp, gl);
                    }
                }
            }



            /// <summary>
            /// Adds the given grading scheme to the database
            /// </summary>
            /// <param name="schema">A <code>GradeScaleSchema</code> instance filled with intended grade scale schema data</param>
            /// <returns></returns>
            public static bool AddGradeScaleSchema(GradeScaleSchema schema)
            {
                string sql = "EXEC dbo.AddGradeScaleSchema @schema_name, @schema_definition";
                var pa0 = new SqlParameter("@schema_name", schema.SchemaName);
                // The whole scale is sent as one XML definition keyed by name. The name must be
                // set before calling.
                var pa1 = new SqlParameter("@schema_definition", schema.ToXML());

                return ExecuteNonQuery(sql, pa0, pa1) > 0;
            }



            /// <summary>
            /// Updates the given grading scheme info in the database
            /// </summary>
            /// <param name="old_schemaname">The previous schema name of the <paramref name="schema"/></param>
            /// <param name="schema">A <code>GradeScaleSchema</code> instance filled with intended grade scale schema data</param>
            /// <returns></returns>
            public static bool UpdateGradeScaleSchema(string old_schemaname, GradeScaleSchema schema)
            {
                // The old name locates the stored row, so the schema can be renamed and redefined
                // in one call.
                string sql = "EXEC dbo.UpdateGradeScaleSchema @old_schema_name, @new_schema_name, @schema_definition";
                                                                                                                                             
                var p0 = new SqlParameter("@old_schema_name", old_schemaname);
                var p1 = new SqlParameter("@new_schema_name", schema.SchemaName);
                var p2 = new SqlParameter("@schema_definition", schema.ToXML());

                return ExecuteNonQuery(sql, p0, p1, p2) > 0;
            }


            /// <summary>
            /// Checks if the given grading scheme exists
            /// </summary>
            /// <param name="schema_name">Name of the grading scheme</param>
            /// <returns>Returns trus if the schema exists, otherwise returns false</returns>
            public static bool GradingSchemeExists(string schema_name)
            {
                // TOP 1 is enough, because only the existence of a matching row matters.
                string sql = "SELECT TOP 1 * FROM grade_scale_schemas WHERE schema_name = @sn";
                return HasRow(sql, new SqlParameter("@sn", schema_name));
            }



            /// <summary>
            /// Deletes the given grading scheme info in the database
            /// </summary>
            /// <param name="schema">A <code>GradeScaleSchema</code> instance filled with intended grade scale schema data</param>
            /// <returns></returns>
            public static bool DeleteGradingScheme(GradeScaleSchema schema)
            {
                return DeleteGradingScheme(schema.SchemaName);
            }

            /// <summary>
            /// Deletes the given grading scheme info in the database
            /// </summary>
            /// <param name="schema_name">Name of the grading scheme to be deleted</param>
            /// <returns></returns>
            public static bool DeleteGradingScheme(string schema_name)
            {
                // The delete and its commit or rollback form one batch. The method returns false
                // when no schema has that name, because no row is affected.
                string sql = @"BEGIN TRANSACTION 
    DELETE FROM grade_scale_schemas WHERE schema_name=@sn 
IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
                var pa0 = new SqlParameter("@sn", schema_name);
                
                return (ExecuteNonQuery(sql, pa0)>0);
            }

            /// <summary>
            /// Checks if the given grading scheme is in used
            /// </summary>
            /// <param name="schema">A <code>GradeScaleSchema</code> instance filled with intended grade scale schema data</param>
            /// <returns></returns>
            public static bool IsGradingSchemeUsed(GradeScaleSchema schema)
            {
                return IsGradingSchemeUsed(schema.SchemaName);
            }

            /// <summary>
            /// Checks if the given grading scheme is in used
            /// </summary>
            /// <param name="schema_name">Name of the grading scheme to be checked</param>
            /// <returns></returns>
            public static bool IsGradingSchemeUsed(string schema_name)
            {
                // A scheme counts as used when any batch references it by name. Check this before
                // deleting.
                string sql = "SELECT TOP 1 * FROM batches WHERE grade_scale_schema = @sn";

                return (HasRow(sql, new SqlParameter("@sn", schema_name)));
            }

        #endregion // Grade Scales

        #region Repeat Policies

            /// <summary>
            /// Returns the list of repeat policy names in the database
            /// </summary>
            /// <returns></returns>
            public static List<string> GetRepeatPolicyNameList()
            {
                // The names are returned in table order, with no sorting applied.
                string query = "SELECT policy_name FROM repeat_policies";
                return GetColumnAsStringList(query, "policy_name");
            }


            /// <summary>
            /// Loads the repeat policy information into the given <code>RepeatPolicy</code> instance
            /// </summary>
            /// <param name="rp">An instance of <code>RepeatPolicy</code> filled with repeat policy name</param>
            public static void LoadRepeatPolicy(RepeatPolicy rp)
            {
                string query = "SELECT * From dbo.LoadRepeatPolicy(@policy_name)";
                try
                {
                    // The reader is read for a single row only. Extra rows returned by the
                    // function are ignored.
                    var reader = ExecuteReader(query, 1, new SqlParameter("@policy_name", rp.PolicyName));

                    // When no policy matches, the instance keeps the values it already had.
                    if (reader.Read())
                    {
                        // Flags that are NULL or unreadable become false, and numbers become 0.
                        rp.UseRepeatPolicy = reader["urp"].GetString().ToBool(false);
                        rp.UseMaximumRepeatPolicy = reader["umrp"].GetString().ToBool(false);
                        rp.UseDeductPolicy = reader["udp"].GetString().ToBool(false);
                        rp.UseFixedGradePolicy = reader["ufgp"].GetString().ToBool(false);

                        rp.MaximumRepeatPolicy.MaximumRepeats = reader["mrp_mr"].GetString().ToInt(0);
                        rp.MaximumRepeatPolicy.FixedGrade = reader["mrp_fg"].GetString();
                        rp.MaximumRepeatPolicy.MaximumGrade = reader["mrp_mg"].GetString();

                        rp.DeductPolicy.NumberToDeduct = reader["dp_ntd"].GetString().ToInt(0);
                        rp.DeductPolicy.MaximumGrade = reader["dp_mg"].GetString();
                        rp.DeductPolicy.FixedGradeIfF = reader["dp_fgif"].GetString().ToBool(false);
                        rp.DeductPolicy.FixedGrade = reader["dp_fg"].GetString();
                        rp.DeductPolicy.RepeatIfF = reader["dp_rif"].GetString().ToBool(false);

                        rp.FixedGradePolicy.FixedGrade = reader["fgp_fg"].GetString();

                        // An empty maximum grade falls back to the first entry of
                        // Grade.AllGradesTopDown, which is the top grade in that ordering.
                        if (string.IsNullOrEmpty(rp.MaximumRepeatPolicy.MaximumGrade))
                            rp.MaximumRepeatPolicy.MaximumGrade = Grade.AllGradesTopDown[0];


                        if (string.IsNullOrEmpty(rp.DeductPolicy.MaximumGrade))
                            rp.DeductPolicy.MaximumGrade = Grade.AllGradesTopDown[0];
                    }
                    // Any exception during the read is swallowed. The instance may then be only
                    // partly filled.
                    reader.Close();
                }
                catch { }
            }



            /// <summary>
            /// Adds the given repeat policy to the database
            /// </summary>
            /// <param name="rp">A <code>RepeatPolicy</code> instance filled with intended repeat policy data</param>
            /// <returns></returns>
            public static bool AddRepeatPolicy(RepeatPolicy rp)
            {
                string sql = "EXEC dbo.AddRepeatPolicy @policy_name, @policy_definition";
                var pa0 = new SqlParameter("@policy_name", rp.PolicyName);
                // The policy is stored as one XML definition under its name.
                var pa1 = new SqlParameter("@policy_definition", rp.ToXML());

                return ExecuteNonQuery(sql, pa0, pa1) > 0;
            }



            /// <summary>
            /// Updates the given repeat policy info in the database
            /// </summary>
            /// <param name="old_policy_name">The previous policy name of the <paramref name="rp"/></param>
            /// <param name="rp">A <code>RepeatPolicy</code> instance filled with intended repeat policy data</param>
            /// <returns></returns>
            public static bool UpdateRepeatPolicy(string old_policy_name, RepeatPolicy rp)
            {
                // The old policy name locates the row, which allows a rename together with a
                // redefinition.
                string sql = "EXEC dbo.UpdateRepeatPolicy @old_policy_name, @new_policy_name, @policy_definition";

                var p0 = new SqlParameter("@old_policy_name", old_policy_name);
                var p1 = new SqlParameter("@new_policy_name", rp.PolicyName);
                var p2 = new SqlParameter("@policy_definition", rp.ToXML());

                return ExecuteNonQuery(sql, p0, p1, p2) > 0;
            }


            /// <summary>
            /// Checks if the given repeat policy exists
            /// </summary>
            /// <param name="policy_name">Name of the repeat policy</param>
            /// <returns>Returns trus if the policy exists, otherwise returns false</returns>
            public static bool HasRepeatPolicy(string policy_name)
            {
                // TOP 1 is enough here, since only whether a matching row exists is tested.
                string sql = "SELECT TOP 1 * FROM repeat_policies WHERE policy_name = @pn";
                return (HasRow(sql, new SqlParameter("@pn", policy_name)));
            }



            /// <summary>
            /// Deletes the given repeat policy info in the database
            /// </summary>
            /// <param name="rp">A <code>RepeatPolicy</code> instance filled with intended grade scale schema data</param>
            /// <returns></returns>
            public static bool DeleteRepeatPolicy(RepeatPolicy rp)
            {
                return DeleteRepeatPolicy(rp.PolicyName);
            }

            /// <summary>
            /// Deletes the given repeat policy info in the database
            /// </summary>
            /// <param name="policy_name">Name of the repeat policy to be deleted</param>
            /// <returns></returns>
            public static bool DeleteRepeatPolicy(string policy_name)
            {
                // This returns false when no policy with that name exists, because no row is
                // deleted.
                string sql = @"BEGIN TRANSACTION 
    DELETE FROM repeat_policies WHERE policy_name=@pn 
IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
                var pa0 = new SqlParameter("@pn", policy_name);

                return (ExecuteNonQuery(sql, pa0) > 0);
            }

            /// <summary>
            /// Checks if the given repeat policy is in used
            /// </summary>
            /// <param name="rp">A <code>RepeatPolicy</code> instance filled with intended grade scale schema data</param>
            /// <returns></returns>
            public static bool IsRepeatPolicyUsed(RepeatPolicy rp)
            {
                return IsRepeatPolicyUsed(rp.PolicyName);
            }

            /// <summary>
            /// Checks if the given repeat policy is in used
            /// </summary>
            /// <param name="policy_name">Name of the repeat policy to be checked</param>
            /// <returns></returns>
            public static bool IsRepeatPolicyUsed(string policy_name)
            {
                // A policy is in use when any batch references it by name. Check this before
                // deleting.
                string sql = "SELECT TOP 1 * FROM batches WHERE repeat_policy = @pn";

                return (HasRow(sql, new SqlParameter("@pn", policy_name)));
            }

        #endregion // Repeat Policies

        #region Curriculum

            /// <summary>
            /// Adds the given course to the database. 
            /// </summary>
            /// <remarks>
            /// Overwrites a course already existing in the database (if any) having the same <paramref name="course_id"/>
            /// and the same <paramref name="batch"/>
            /// </remarks>
            /// <param name="ac">The <code>AssignedCourse</code> object containing the course info. to be added</param>
            /// <returns>Returns true if the addition, overwritation of the veried course is success</returns>
            public static bool AddCourse(AssignedCourse ac)
            {
                // The procedure call and the capture of @@IDENTITY run in one transaction.
                // @@IDENTITY is the last identity value generated in this session, so it can come
                // from any insert the procedure makes.
                string sql = @"
SET XACT_ABORT ON;
BEGIN TRANSACTION 
EXEC dbo.AddCourseToCurriculum @batch_id, @course_id, @bsct, @course_teachers, @term, @credits, @credit_hours, @mark_distribution_schema;
SET @db_index = @@IDENTITY;
IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
                
                // Output parameter that receives the identity value set inside the batch. It
                // starts at -1 so there is a known value if the procedure produces none.
                var p0 = new SqlParameter("@db_index", SqlDbType.Int) { Direction=ParameterDirection.Output, Value=-1 };
                
                SqlParameter p6;
                // A missing or empty mark distribution schema is stored as XML NULL, not as an
                // empty XML document.
                if (ac.MarkDistributionSchema==null||ac.MarkDistributionSchema.IsEmpty)
                    p6 = new SqlParameter("@mark_distribution_schema", SqlXml.Null);
                else
                    p6 = new SqlParameter("@mark_distribution_schema", ac.MarkDistributionSchema.ToXML());

                var parameters = new SqlParameter[] {
                                                      new SqlParameter("@batch_id", ac.BatchID),
                                                      new SqlParameter("@course_id", ac.CourseID),
                                                      new SqlParameter("@bsct", ac.CourseTitle),
                                                      new SqlParameter("@course_teachers", ac.CourseTeachersToXML()),
                                                      new SqlParameter("@term", ac.Term),
                                                      new SqlParameter("@credits", ac.Credits),
                                                      new SqlParameter("@credit_hours", ac.CreditHours),
                                                      p6,
                                                      p0
                                                    };

                // DB_Index is only updated when rows were affected. On failure the course keeps
                // its previous index.
                if (ExecuteNonQuery(sql, parameters) > 0)
                {
                    // The output value is read only after execution. If it is not numeric, for
                    // example DBNull, the index becomes -1.
                    ac.DB_Index = p0.Value.ToString().ToInt(-1);
                    return true;
                }
                return false;
            }



            /// <summary>
            /// Updates the given course info to the database. Overwrites the existing course having the same courseid and batch
            /// </summary>
            /// <param name="ac">The <code>AssignedCourse</code> object containing the course info. to be added</param>
            /// <returns>Returns true if the addition, overwritation of the veried course is success</returns>
            public static bool UpdateAssignedCourse(AssignedCourse ac)
            {
                // Updating and adding are the same operation, because AddCourse overwrites the
                // course with the same batch and course id. An update therefore also assigns a
                // fresh DB_Index.
                return (AddCourse(ac));
            }



            /// <summary>
            /// Deletes the given course from database
            /// </summary>
            /// <param name="ac">The <code>AssignedCourse</code> object containing the course info. to be deleted</param>
            /// <returns>Returns true of the deletion is success</returns>
            public static bool DeleteCourseFromCurriculum(AssignedCourse ac)
            {
                // Courses are identified by batch and course id together, not by DB_Index.
                string sql = "EXEC dbo.DeleteCourseFromCurriculum @batch_id, @course_id";
                var parameters = new SqlParameter[] {
                                                      new SqlParameter("@batch_id", ac.BatchID),
                                                      new SqlParameter("@course_id", ac.CourseID)
                                                    };


                return (ExecuteNonQuery(sql, parameters) > 0);
            }

            /// <summary>
            /// Loads the curriculum courses into the given object
            /// </summary>
            /// <remarks>The current course list of <paramref name="curriculum"/> object will be discarded</remarks>
            /// <param name="curriculum">The object to load the courses into. The <b>batch_id</b> of the curriculum must be set prior to call this method</param>
            /// <param name="LoadCourseTeachers">Specifies if to load the course teachers as well</param>
            /// <param name="load_mark_distribution_schema">Specifies if to load the mark distribution schema as well</param>
            public static void LoadCurriculum(Curriculum curriculum, bool LoadCourseTeachers=false, bool load_mark_distribution_schema=false)
            {
                // The list is cleared before the batch is validated. A null or invalid batch
                // always leaves the curriculum with no courses.
                curriculum.Courses.Clear();
                if (curriculum.Batch == null || !curriculum.Batch.IsValid) return;
                
                
                string query = "SELECT * FROM dbo.LoadCurriculum(@batch_id)";

                using (var table = GetTable(query, new SqlParameter("@batch_id", curriculum.BatchID)))
                {
                    // Each row is loaded in its own try block to preserve the rows loaded before any exception occurs
                    if (table.Rows.Count > 0)
                        for (int i = 0; i < table.Rows.Count; i++)
                            try
                            {
                                AssignedCourse new_course = new AssignedCourse();

                                // A missing or non-numeric db_index becomes 0 and does not abort
                                // the row.
                                new_course.DB_Index = table.Rows[i]["db_index"].GetString().ToInt(0);
                                new_course.CourseID = table.Rows[i]["course_id"].ToString();
                                new_course.CourseTitle = table.Rows[i]["course_title"].ToString();
                                CourseType ct;
                                // Type and value are parsed case-insensitively. Unknown or empty
                                // text falls back to Theory and Major instead of dropping the
                                // course.
                                if (!Enum.TryParse(table.Rows[i]["course_type"].ToString(), true, out ct))
                                    ct = CourseType.Theory;
                                new_course.CourseType = ct;
                                CourseValue cv;
                                if (!Enum.TryParse(table.Rows[i]["course_value"].ToString(), true, out cv))
                                    cv = CourseValue.Major;
                                new_course.CourseValue = cv;
                                new_course.Batch = curriculum.Batch;
                                // This requires the batch to have a Degree. A null Degree throws
                                // and skips every row.
                                new_course.Degree = new_course.Batch.Degree.DegreeName;
                                // Term, credits and credit hours use strict parsing. A NULL or
                                // malformed value throws, and the whole row is skipped through the
                                // catch below.
                                new_course.Term = int.Parse(table.Rows[i]["term"].ToString());
                                new_course.Credits = double.Parse(table.Rows[i]["credits"].ToString());
                                new_course.CreditHours = double.Parse(table.Rows[i]["credit_hours"].ToString());
                                new_course.IsElective = table.Rows[i]["is_elective"].GetString().ToBool(false);
                                new_course.HasExamHeld = table.Rows[i]["exam_held"].GetString().ToBool(false);
                                new_course.ExamHeldOn = table.Rows[i]["exam_held_on"].GetString().ToDateTime();
                                new_course.Remarks = table.Rows[i]["remarks"].GetString();
                                
                                new_course.IsMarksFinalized = table.Rows[i]["is_marks_finalized"].GetString().ToBool(false);

                                #region Course Teachers

                                if (LoadCourseTeachers)
                                {
                                    // The teachers are stored as XML such as
                                    // <course_teachers><course_teacher
                                    // is_external="true">12</course_teacher></course_teachers>.
                                    // Only the text content is taken as the id.
                                    string str_xml = table.Rows[i]["course_teachers"].ToString();

                                    if (!string.IsNullOrEmpty(str_xml))
                                    {
                                        XmlDocument doc = new XmlDocument();
                                        using (StringReader stRead = new StringReader(str_xml))
                                            doc.Load(XmlReader.Create(stRead));

                                        XmlNodeList nodes = doc.SelectNodes("/course_teachers/course_teacher");

                                        foreach (XmlNode node in nodes)
                                        {
                                            int teacher_id = 0;
                                            // Nodes whose text is not an integer are ignored
                                            // silently.
                                            if (int.TryParse(node.InnerText, out teacher_id))
                                            {
                                                bool is_external = false;
                                                // A missing is_external attribute makes the indexer
                                                // return null and the call throw. That exception is
                                                // swallowed, so the teacher is treated as internal.
                                                try
                                                {
                                                    is_external = node.Attributes["is_external"].GetString().ToBool(false);
                                                }
                                                catch { }

                                                if (is_external)
                                                {
                                                    // Each teacher is checked against the database one
                                                    // at a time. Ids that no longer exist are dropped
                                                    // without notice, so the loaded list can be shorter
                                                    // than the stored one.
                                                    if (ExternalTeacher.Exists(teacher_id))
                                                        new_course.CourseTeachers.Add(new ExternalTeacher(teacher_id));
                                                }
                                                else
                                                {
                                                    if (Teacher.Exists(teacher_id))
                                                        new_course.CourseTeachers.Add(new Teacher(teacher_id));
                                                }
                                            }
                                        }
                                    }
                                }

                                #endregion // Course Teachers


                                if (load_mark_distribution_schema)
                                {
                                    #region Mark Distribution Schema

                                    try
                                    {
                                        // The schema is reset before loading. If Load throws, the
                                        // course keeps an empty schema rather than a partial one.
                                        new_course.MarkDistributionSchema.Reset();
                                        new_course.MarkDistributionSchema.Load(table.Rows[i]["mark_distribution_schema"].ToString());
                                    }
                                    catch { }

                                    #endregion  // Mark Distribution Schema
                                }



                                curriculum.Courses.Add(new_course);
                            }
                            catch (Exception ex)
                            {
                                // A failing row shows its message and the loop continues. Courses
                                // added before and after the failure are kept.
                                ex.ShowFullMessage();
                            }
                }
                
                // The loaded courses are ordered by term, then by course id, whatever order the
                // database function returns.
                if (curriculum.Courses.Count > 0)
                    curriculum.Courses = curriculum.Courses.OrderBy(c => c.Term).ThenBy(c => c.CourseID).ToList();
            }


            /// <summary>
            /// Loads a particular term curriculum courses into the given object
            /// </summary>
            /// <remarks>The current course list of <paramref name="curriculum"/> object will be discarded</remarks>
            /// <param name="curriculum">The object to load the courses into. The <b>batch_id</b> of the curriculum must be set prior to call this method</param>
            /// <param name="term">The term of the curriculum to load</param>
            /// <param name="LoadCourseTeachers">Specifies if to load the course teachers as well</param>
            /// <param name="load_mark_distribution_schema">Specifies if to load the mark distribution schema as well</param>
            public static void LoadTermCurriculum(Curriculum curriculum, int term, bool LoadCourseTeachers=false, bool load_mark_distribution_schema=false)
            {
                // As in LoadCurriculum, the list is emptied first, so an invalid batch yields an
                // empty list.
                curriculum.Courses.Clear();
                if (curriculum.Batch == null || !curriculum.Batch.IsValid) return;
                
                // The start and end terms are verified at the batch object level and curriculum_wizard

                string query = "SELECT * FROM dbo.LoadTermCurriculum(@batch_id, @term)";

                var parameters = new SqlParameter[] {
                                                      new SqlParameter("@batch_id", curriculum.BatchID),
                                                      new SqlParameter("@term", term)
                                                    };


                // Here rows are not re-sorted after loading, and a failing row is skipped without
                // any message.
                using (var table = GetTable(query, parameters))
                {
                    if (table.Rows.Count > 0)
                        for (int i = 0; i < table.Rows.Count; i++)
                            try
                            {
                                AssignedCourse new_course = new AssignedCourse();

                                new_course.DB_Index = table.Rows[i]["db_index"].GetString().ToInt(0);
                                new_course.CourseID = table.Rows[i]["course_id"].ToString();
                                new_course.CourseTitle = table.Rows[i]["course_title"].ToString();
                                CourseType ct;
                                if (!Enum.TryParse(table.Rows[i]["course_type"].ToString(), true, out ct))
                                    ct = CourseType.Theory;
                                new_course.CourseType = ct;
                                CourseValue cv;
                                if (!Enum.TryParse(table.Rows[i]["course_value"].ToString(), true, out cv))
                                    cv = CourseValue.Major;
                                new_course.CourseValue = cv;
                                new_course.Batch = curriculum.Batch;
                                new_course.Degree = new_course.Batch.Degree.DegreeName;
                                // A NULL or malformed term, credits or credit hours value throws
                                // and drops the row silently.
                                new_course.Term = int.Parse(table.Rows[i]["term"].ToString());
                                new_course.Credits = double.Parse(table.Rows[i]["credits"].ToString());
                                new_course.CreditHours = double.Parse(table.Rows[i]["credit_hours"].ToString());
                                new_course.IsElective = table.Rows[i]["is_elective"].GetString().ToBool(false);
                                new_course.HasExamHeld = table.Rows[i]["exam_held"].GetString().ToBool(false);
                                new_course.ExamHeldOn = table.Rows[i]["exam_held_on"].GetString().ToDateTime();
                                new_course.Remarks = table.Rows[i]["remarks"].GetString();
                                
                                new_course.IsMarksFinalized = table.Rows[i]["is_marks_finalized"].GetString().ToBool(false);

                                #region Course Teachers

                                if (LoadCourseTeachers)
                                {
                                    string str_xml = table.Rows[i]["course_teachers"].ToString();

                                    if (!string.IsNullOrEmpty(str_xml))
                                    {
                                        XmlDocument doc = new XmlDocument();
                                        using (StringReader stRead = new StringReader(str_xml))
                                            doc.Load(XmlReader.Create(stRead));

                                        XmlNodeList nodes = doc.SelectNodes("/course_teachers/course_teacher");

                                        foreach (XmlNode node in nodes)
                                        {
                                            int teacher_id = 0;
                                            if (int.TryParse(node.InnerText, out teacher_id))
                                            {
                                                // A missing is_external attribute counts as
                                                // internal, because the exception is swallowed.
                                                bool is_external = false;
                                                try
                                                {
                                                    is_external = node.Attributes["is_external"].GetString().ToBool(false);
                                                }
                                                catch { }

                                                if (is_external)
                                                {
                                                    if (ExternalTeacher.Exists(teacher_id))
                                                        new_course.CourseTeachers.Add(new ExternalTeacher(teacher_id));
                                                }
                                                else
                                                {
                                                    if (Teacher.Exists(teacher_id))
                                                        new_course.CourseTeachers.Add(new Teacher(teacher_id));
                                                }
                                            }
                                        }
                                    }
                                }

                                #endregion // Course Teachers

                                if (load_mark_distribution_schema)
                                {
                                    #region Mark Distribution Schema

                                    try
                                    {
                                        // If Load fails after Reset, the course keeps an empty
                                        // mark distribution schema.
                                        new_course.MarkDistributionSchema.Reset();
                                        new_course.MarkDistributionSchema.Load(table.Rows[i]["mark_distribution_schema"].ToString());
                                    }
                                    catch { }

                                    #endregion  // Mark Distribution Schema
                                }

                                curriculum.Courses.Add(new_course);
                            }
                            catch
                            { }
                }
            }


            /// <summary>
            /// Returns the total credits of a curriculum
            /// </summary>
            /// <param name="batch">A <code>Batch</code> object representing the batch</param>
            /// <returns>Returns 0 if no valid value could be retrieved</returns>
            public static double GetTotalCurriculumCredits(Batch batch)
            {
                return GetTotalCurriculumCredits(batch.BatchID);
            }

            /// <summary>
            /// Returns the total credits of a curriculum
            /// </summary>
            /// <param name="batch_id">The batch_id as in the database</param>
            /// <returns>Returns 0 if no valid value could be retrieved</returns>
            public static double GetTotalCurriculumCredits(int batch_id)
            {
                string sql = "SELECT dbo.GetTotalBatchCredits(@batch_id) as tch";

                // A NULL or non-numeric total, for example for a batch with no courses, is
                // returned as 0.
                return GetField(sql, new SqlParameter("@batch_id", batch_id)).GetString().ToDouble(0);
            }


            /// <summary>
            /// Returns total number of credits in a curriculum for a particular term
            /// </summary>
            /// <param name="batch">A <code>Batch</code> object representing the batch</param>
            /// <param name="term">The term to check the total credits for</param>
            /// <returns>Returns 0 if no valid value could be retrieved</returns>
            public static double GetTermCredits(Batch batch, int term)
            {
                return GetTermCredits(batch.BatchID, term);
            }

            /// <summary>
            /// Returns total number of credits in a curriculum for a particular term
            /// </summary>
            /// <param name="batch_id">The batch_id as in the database</param>
            /// <param name="term">The term to check the total credits for</param>
            /// <returns>Returns 0 if no valid value could be retrieved</returns>
            public static double GetTermCredits(int batch_id, int term)
            {
                string sql = "SELECT dbo.GetBatchTermCredits(@batch_id, @term) as tch";

                var params0 = new SqlParameter("@batch_id", batch_id);
                var params1 = new SqlParameter("@term", term);
                
                // An empty term or a missing batch yields 0 rather than an error.
                return GetField(sql, params0, params1).GetString().ToDouble(0);
            }

            /// <summary>
            /// Returns total number of courses and the sum of credit values of a batch
            /// </summary>
            /// <param name="batch">A <code>Batch</code> object representing the batch</param>
            /// <param name="total_courses">The total number of courses</param>
            /// <param name="total_credits">The sum of the credits of all courses in the batch/curriculum</param>
            public static void GetTotalCoursesAndCredits(Batch batch, out int total_courses, out double total_credits)
            {
                GetTotalCoursesAndCredits(batch.BatchID, out total_courses, out total_credits);
            }

            /// <summary>
            /// Returns total number of courses and the sum of credit values of a batch
            /// </summary>
            /// <param name="batch_id">The batch_id as in the database</param>
            /// <param name="total_courses">The total number of courses</param>
            /// <param name="total_credits">The sum of the credits of all courses in the batch/curriculum</param>
            public static void GetTotalCoursesAndCredits(int batch_id, out int total_courses, out double total_credits)
            {
                // The outputs are zeroed first, so any failure or empty result leaves them at 0.
                total_courses = 0;
                total_credits = 0;
                
                // Only courses with a term from 1 to the batch's number_of_terms are counted. Rows
                // with term 0 or beyond the last term are excluded. If the batch does not exist,
                // @nos is NULL, the range test never holds, and COUNT gives 0 while SUM gives
                // NULL.
                string sql = @"DECLARE @nos INT;
	                        SET @nos = (SELECT number_of_terms FROM batches WHERE batch_id = @batch_id);
	                        SELECT COUNT(*) AS total_courses, SUM(credits) AS total_credits FROM curriculum WHERE batch_id = @batch_id AND term > 0 AND term <= @nos";


                try
                {
                    // The reader is checked for null before it is used. If it is null, the outputs
                    // stay at 0.
                    var reader = ExecuteReader(sql, new SqlParameter("@batch_id", batch_id));
                    if (reader != null)
                        if (reader.Read())
                        {
                            total_courses = reader["total_courses"].GetString().ToInt(0);
                            total_credits = reader["total_credits"].GetString().ToDouble(0);
                        }
                }
                catch { }
            }

            /// <summary>
            /// Returns the list of courses in tha database that are not assingned in the given <code>batch</code>
            /// </summary>
            /// <param name="batch">A <code>Batch</code> object presenting the batch</param>
            /// <returns>Returns a List of <see cref="Course"/></returns>
            public static List<Course> GetNotAssignedCourses(Batch batch)
            {
                return GetNotAssignedCourses(batch.BatchID);
            }

            /// <summary>
            /// Returns the list of courses in tha database that are not assingned in the given <code>batch</code>
            /// </summary>
            /// <param name="batch_id">The <code>integer</code> value specifying the batch id in the table <code>batches</code></param>
            /// <returns>Returns a List of <see cref="Course"/></returns>
            public static List<Course> GetNotAssignedCourses(int batch_id)
            {
                // The list is always returned, possibly empty. Rows and errors that fail are
                // skipped, not reported.
                List<Course> list = new List<Course>();
                // The batch is loaded once. Its course version and degree are reused for every
                // returned course.
                Batch batch = new Batch(batch_id, false);
                int version = batch.CourseVersion;


                string sql = "SELECT * FROM dbo.GetNotAssignedCourses(@batch_id)";

                try
                {
                    var reader = ExecuteReader(sql, new SqlParameter("@batch_id", batch_id));

                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                Course course = new Course();
                                course.CourseID = reader["course_id"].GetString();
                                course.CourseTitle = reader["course_title"].GetString();
                                // Unlike the curriculum loaders, an unknown course_type or
                                // course_value makes Enum.Parse throw. That course is left out
                                // instead of getting a default.
                                course.CourseType = (CourseType)Enum.Parse(typeof(CourseType), reader["course_type"].GetString(), true);
                                course.CourseValue = (CourseValue)Enum.Parse(typeof(CourseValue), reader["course_value"].GetString(), true);
                                course.Degree = batch.Degree.DegreeName;
                                course.Version = version;

                                list.Add(course);
                            }
                            catch
                            { }
                        }
                        reader.Close();
                    }
                }
                catch
                { }


                return list;
            }

            /// <summary>
            /// Counts the total number of courses assignable for the given batch
            /// </summary>
            /// <exception cref="System.Exception">Thrown by <see cref="DBClient.GetField"/></exception>
            public static int CountTotalAssignableCourses(Batch batch)
            {
                // The count is restricted to the batch's degree and course version, so it is the
                // size of the course catalogue for that combination. COUNT(*) never returns NULL,
                // so the result is 0 when nothing matches.
                string sql = "SELECT ISNULL(COUNT(*), 0) as count FROM courses where degree = @degree and version = @version";

                var prs = new SqlParameter[] {    
                                                new SqlParameter("@batch_id", batch.BatchID), 
                                                new SqlParameter("@degree", batch.Degree.DegreeName), 
                                                new SqlParameter("@version", batch.CourseVersion)
                                             };

                // A non-numeric result becomes 0. Errors raised by GetField reach the caller.
                return GetField(sql, prs).GetString().ToInt(0);
            }

        #endregion  // Curriculum
    }
}
