/*
 * Reads and writes teacher data through static methods of the partial DBClient class. Internal
 * teachers come from the teachers table and external teachers from teachers_external, courses come
 * through the dbo.LoadTeacherCourses table function, and keyed history events live in the
 * chronicles table. Each method builds a SQL string with SqlParameter values and passes it to
 * shared helpers of the class: ExecuteReader, GetField, GetTable, HasRow, ExecuteNonQuery and the
 * GetColumnAs…List methods. Readers map columns onto Teacher, ExternalTeacher, AssignedCourse or
 * HistoryEvent objects and substitute a default when sex, joining date or photo bytes can't be
 * used. Writers call stored procedures and report a bool, or the new row id when an external
 * teacher is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using LORVOTIA.Extensions;
using LORVOTIA.WPF.Extensions;
using System.Xml;
using MIBENIX.Data_Structures;
using SqlClient = System.Data.SqlClient;
using SqlTypes = System.Data.SqlTypes;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {

        #region ********************** TEACHERS ********************** 

        #region ################### Get Teachers info ################

        /// <summary>
        /// Builds one fully populated Teacher per row of the teachers table and marks each one
        /// IsValid. When ExecuteReader returns null, the result is an empty list.
        /// </summary>
        public static List<Teacher> GetTeachersList(bool include_leavers = true)
        {
            List<Teacher> teachers_list = new List<Teacher>();
            String query;
            SqlParameter[] parameters = new SqlParameter[0];
            query = "SELECT * From teachers";
            // In SQL, a row whose status is NULL also fails the != 'Left' test, so excluding
            // leavers leaves out NULL-status rows as well.
            if (!include_leavers)
            {
                query += " WHERE status != 'Left'";
            }

            SqlClient.DBDataReader reader = ExecuteReader(query, parameters);
            if (reader != null)
            {
                while (reader.Read())
                {
                    Teacher teacher = new Teacher();
                    // int.Parse sits outside any try block, so an id that doesn't parse throws out
                    // of the whole method instead of skipping the row.
                    teacher.DB_Index = int.Parse(reader["id"].ToString());
                    teacher.Name = reader["name"].ToString();
                    teacher.Alias = reader["alias"].GetString();
                    Sex sex;
                    // A sex value that doesn't name a Sex member falls back to Male rather than
                    // throwing.
                    if (Enum.TryParse<Sex>(reader["sex"].GetString(), out sex))
                    {
                        teacher.Sex = sex;
                    }
                    else
                    {
                        teacher.Sex = Sex.Male;
                    }
                    teacher.Designation = reader["designation"].GetString();
                    DateTime d;
                    // When the joining date is missing or can't be parsed, JoiningDate keeps
                    // whatever a new Teacher starts with.
                    if (DateTime.TryParse(reader["joining_date"].GetString(), out d))
                    {
                        teacher.JoiningDate = d;
                    }
                    teacher.Email = reader["email"].GetString();
                    teacher.Mobile = reader["mobile"].GetString();
                    teacher.Address = reader["address"].GetString();
                    teacher.Status = reader["status"].GetString();
                    // A NULL photo column fails the byte[] cast, and bytes that System.Drawing
                    // can't decode fail in FromStream. Both land in the catch, so every teacher
                    // ends up with some Photo.
                    try
                    {
                        // The stream and the System.Drawing image are disposed as soon as
                        // ToImageSource has produced the WPF image source.
                        using (MemoryStream ms = new MemoryStream((byte[])reader["photo"]))
                        using (System.Drawing.Image image_from_stream = System.Drawing.Image.FromStream(ms))
                        {
                            teacher.Photo = image_from_stream.ToImageSource();
                        }
                    }
                    catch
                    {
                        teacher.Photo = teacher.Silhouette;
                    }
                    teacher.IsValid = true;
                    teachers_list.Add(teacher);
                }
                reader.Close();
            }


            return teachers_list;
        }

        /// <summary>
        /// Returns only the ids of every internal teacher, leavers included, through the shared
        /// single-column helper.
        /// </summary>
        public static List<int> GetTeachersIndexList()
        {
            String query = "SELECT id From teachers";

            return GetColumnAsIntegerList(query, "id");
        }

        /// <summary>
        /// Returns the shared group photo stored under a fixed key in the images table. It returns
        /// null when no value comes back or when the bytes can't be decoded as an image.
        /// </summary>
        public static ImageSource LoadTeacherGroupPhoto()
        {
            ImageSource retVal = null;
            String query = "SELECT image From images WHERE image_id = 'teachers_group_photo'";
            Object o = GetField(query);
            if (o != null)
            {
                try
                {
                    using (MemoryStream ms = new MemoryStream((byte[])o))
                    using (System.Drawing.Image image_from_stream = System.Drawing.Image.FromStream(ms))
                    {
                        retVal = image_from_stream.ToImageSource();
                    }
                }
                catch { }
            }
            return retVal;
        }

        /// <summary>
        /// Returns one internal teacher's photo. The fallback chain is: decoded stored photo, then
        /// the default photo for the teacher's sex, then the generic default, then the empty
        /// BitmapImage created here.
        /// </summary>
        public static ImageSource GetTeacherImage(int teacher_id)
        {
            // This empty BitmapImage is returned unchanged if every later step fails and the
            // matching default photo is null.
            BitmapImage retVal = new BitmapImage();
            String query;
            SqlParameter parameter;
            query = "SELECT photo FROM teachers WHERE id = @index";
            parameter = new SqlParameter("@index", teacher_id);
            try
            {
                // A missing row or a NULL photo reaches MemoryStream as a null array, which throws
                // and sends control to the sex-based fallback. The cast at 128 also throws if
                // ToImageSource yields some other ImageSource type.
                using (MemoryStream ms = new MemoryStream((byte[])GetField(query, parameter)))
                using (System.Drawing.Image image_from_stream = System.Drawing.Image.FromStream(ms))
                {
                    retVal = (BitmapImage)image_from_stream.ToImageSource();
                }
            }
            catch
            {
                try
                {
                    // A new SqlParameter is built for the second query rather than reusing the
                    // first object, so the parameter isn't shared between two commands.
                    query = "SELECT sex FROM teachers WHERE id = @index";
                    parameter = new SqlParameter("@index", teacher_id);
                    //just parse string to sex enum
                    Sex sex = (Sex)(Enum.Parse(typeof(Sex), (String)GetField(query, parameter)));
                    switch (sex)
                    {
                        case Sex.Male:
                            if (Teacher.DefaultMaleTeacherPhoto != null) { retVal = Teacher.DefaultMaleTeacherPhoto; }
                            break;
                        case Sex.Female:
                            if (Teacher.DefaultFemaleTeacherPhoto != null) { retVal = Teacher.DefaultFemaleTeacherPhoto; }
                            break;
                        default:
                            if (Teacher.DefaultTeacherPhoto != null) { retVal = Teacher.DefaultTeacherPhoto; }
                            break;
                    }
                }
                catch
                {
                    // Reached when the sex query returns nothing or a value Enum.Parse rejects.
                    // Only the generic default photo is tried.
                    if (Teacher.DefaultTeacherPhoto != null) { retVal = Teacher.DefaultTeacherPhoto; }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the courses assigned to a teacher. The boolean arguments go straight to the
        /// table function, and two of them opt in to the extra parsing of course teachers and mark
        /// schemas. A row that fails any conversion is dropped silently and the other rows are
        /// still returned.
        /// </summary>
        public static List<AssignedCourse> LoadTeacherCourses(int teacher_id, bool is_external = false, bool current_only = true, bool load_course_teachers = false, bool load_mark_distribution_schema = false)
        {
            //we'll need these two to load batch information
            List<AssignedCourse> courses_list = new List<AssignedCourse>();
            // Caches one Batch per batch id for this call only. For example, three rows with
            // batch_id 7 build a single Batch(7, false) and all three courses share that instance.
            Dictionary<int, Batch> batch_list = new Dictionary<int, Batch>();

            String query;
            SqlParameter[] parameters;

            query = "SELECT * FROM dbo.LoadTeacherCourses(@index, @is_external, @current_only)";
            parameters = new SqlParameter[]{
                                               new SqlParameter("@index", teacher_id),
                                               new SqlParameter("@is_external", is_external),
                                               new SqlParameter("@current_only", current_only)
                                           };

            using (DataTable dt = GetTable(query, parameters))
            {
                if (dt.Rows.Count > 0)
                {
                    // Runs only when the function returned at least one row, before any Batch is
                    // built.
                    GetDegreeList();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        try
                        {
                            AssignedCourse course = new AssignedCourse();

                            int batch_index = int.Parse(dt.Rows[i]["batch_id"].ToString());
                            //try to get batch information
                            if (batch_list.ContainsKey(batch_index))
                            {
                                course.Batch = batch_list[batch_index];
                            }
                            else
                            {
                                Batch batch = new Batch(batch_index, false);
                                batch_list.Add(batch_index, batch);
                                course.Batch = batch;
                            }

                            course.CourseID = dt.Rows[i]["course_id"].ToString();
                            course.CourseTitle = dt.Rows[i]["course_title"].ToString();
                            // Enum.Parse is called with ignoreCase true, so values such as
                            // "theory" and "THEORY" both match. An unknown value throws and the
                            // row is skipped by the catch below.
                            course.CourseType = (CourseType)Enum.Parse(typeof(CourseType), dt.Rows[i]["course_type"].ToString(), true);
                            course.CourseValue = (CourseValue)Enum.Parse(typeof(CourseValue), dt.Rows[i]["course_value"].ToString(), true);
                            course.Version = dt.Rows[i]["course_version"].ToString().ToInt(1);
                            // term, credits and credit_hours use plain Parse, so a NULL or
                            // non-numeric value in any of them drops the whole course.
                            course.Term = int.Parse(dt.Rows[i]["term"].ToString());
                            course.Credits = double.Parse(dt.Rows[i]["credits"].ToString());
                            course.CreditHours = double.Parse(dt.Rows[i]["credit_hours"].ToString());
                            //should we also load the course teachers list
                            if (load_course_teachers)
                            {
                                //build XML from string;
                                string course_teachers_xml = dt.Rows[i]["course_teachers"].ToString();
                                // Course teachers arrive as an XML string. An empty value leaves
                                // CourseTeachers as the course object created it.
                                if (!String.IsNullOrEmpty(course_teachers_xml))
                                {
                                    //lets extract teacher ids
                                    XmlDocument _doc = new XmlDocument();
                                    using (StringReader sri = new StringReader(course_teachers_xml))
                                    {
                                        // Malformed XML throws here, and the row-level catch then
                                        // discards the entire course, not just its teacher list.
                                        _doc.Load(System.Xml.XmlReader.Create(sri));
                                    }
                                    // Only course_teacher elements directly under a
                                    // course_teachers root are read. For
                                    // <course_teachers><course_teacher>12</course_teacher><course_teacher>x</course_teacher></course_teachers>,
                                    // one Teacher(12) is added and "x" is skipped by TryParse.
                                    XmlNodeList l = _doc.SelectNodes("/course_teachers/course_teacher");
                                    int teacher_id_;
                                    foreach (XmlNode x in l)
                                    {
                                        teacher_id_ = 0;
                                        if (Int32.TryParse(x.InnerText, out teacher_id_))
                                        {
                                            // Each entry is a new Teacher built from the id alone.
                                            // No teacher row is read at this point.
                                            course.CourseTeachers.Add(new Teacher(teacher_id_));
                                        }
                                    }
                                }
                            }
                            if (load_mark_distribution_schema)
                            {
                                // The schema is reset before loading, so a course whose column is
                                // empty still ends with a reset schema rather than stale data.
                                course.MarkDistributionSchema.Reset();
                                string scheme_xml = dt.Rows[i]["mark_distribution_schema"].GetString();
                                if (!String.IsNullOrEmpty(scheme_xml))
                                {
                                    course.MarkDistributionSchema.Load(scheme_xml);
                                }
                            }
                            courses_list.Add(course);
                        }
                        catch { }

                    }
                }
            }//End using
            return courses_list;
        }

        #endregion ################ Get Teachers info ################

        #region ############# Save/Update/Delete External teachers  #################

        /// <summary>
        /// Inserts an external teacher through a stored procedure and returns the new id. It
        /// returns -1 when ExecuteNonQuery does not report a positive count.
        /// </summary>
        public static int SaveExternalTeacherInfo(
            String name, String alias, Sex sex, String designation,
            String department, String instiution, String workplace_shortname,
            DateTime? joining_date, String email_id, String mobile_number,
            String address, System.Drawing.Image photo, String status
            )
        {
            int ret_val = -1;
            String query;
            // The output parameter carries the identity value back from the batch built at 290. It
            // is read only after a positive result.
            SqlParameter result_id = new SqlParameter("@db_index", SqlDbType.Int); result_id.Direction = ParameterDirection.Output; result_id.Value = -1;
            SqlParameter photo_param = new SqlParameter("@photo", SqlDbType.Image);
            // A null photo is sent as SqlBytes.Null, so the photo column is stored as SQL NULL.
            // Readers then treat this as a missing photo and show the silhouette or a default.
            if (photo != null)
            {
                photo_param.Value = photo.GetBytes();
            }
            else
            {
                photo_param.Value = SqlTypes.SqlBytes.Null;
            }
            SqlParameter[] parameters = new SqlParameter[]{result_id,
                                                            new SqlParameter("@name", name),
                                                            new SqlParameter("@alias", String.IsNullOrEmpty(alias)? SqlTypes.SqlString.Null : (SqlTypes.SqlString)alias),
                                                            new SqlParameter("@sex", sex.ToString()),
                                                            new SqlParameter("@designation", designation),
                                                            new SqlParameter("@dept", String.IsNullOrEmpty(department)? SqlTypes.SqlString.Null : (SqlTypes.SqlString)department),
                                                            new SqlParameter("@inst", String.IsNullOrEmpty(instiution)? SqlTypes.SqlString.Null : (SqlTypes.SqlString)instiution),
                                                            new SqlParameter("@wpsn", String.IsNullOrEmpty(workplace_shortname)? SqlTypes.SqlString.Null : (SqlTypes.SqlString)workplace_shortname),
                                                            new SqlParameter("@joining_date", joining_date.HasValue ? (SqlTypes.SqlDateTime)joining_date.Value : SqlTypes.SqlDateTime.Null),
                                                            new SqlParameter("@email", email_id),
                                                            new SqlParameter("@mobile", mobile_number),
                                                            new SqlParameter("@address", address),
                                                            new SqlParameter("@status", status),
                                                            photo_param};

            // Both statements run in one batch so that @@IDENTITY comes from the same session.
            // @@IDENTITY is the last identity value generated in that session, in any scope.
            query = "EXEC dbo.SaveExternalTeacherInfo @name, @alias, @sex, @designation, @dept, @inst, @wpsn, @joining_date, @email, @mobile, @address, @photo, @status;\r\n" +
                             "SET @db_index = @@IDENTITY;";

            if (ExecuteNonQuery(query, parameters) > 0)
            {
                ret_val = result_id.Value.GetString().ToInt(0);
            }

            return ret_val;
        }

        /// <summary>
        /// Updates an external teacher in place by id. It uses the same null mapping as
        /// SaveExternalTeacherInfo and returns true only when ExecuteNonQuery reports a positive
        /// count.
        /// </summary>
        public static bool UpdateExternalTeacherInfo(
            int teacher_id, String name, String alias, Sex sex, String designation,
            String department, String instiution, String workplace_shortname,
            DateTime? joining_date, String email_id, String mobile_number,
            String address, System.Drawing.Image photo, String status
            )
        {
            String query;
            // As on insert, passing no photo writes NULL, which clears any stored photo rather
            // than keeping it.
            SqlParameter photo_param = new SqlParameter("@photo", SqlDbType.Image);
            if (photo != null)
            {
                photo_param.Value = photo.GetBytes();
            }
            else
            {
                photo_param.Value = SqlTypes.SqlBytes.Null;
            }
            SqlParameter[] parameters = new SqlParameter[]{
                                                            new SqlParameter("@db_index", teacher_id),
                                                            new SqlParameter("@name", name),
                                                            new SqlParameter("@alias", String.IsNullOrEmpty(alias) ? SqlTypes.SqlString.Null : (SqlTypes.SqlString)alias),
                                                            new SqlParameter("@sex", sex.ToString()),
                                                            new SqlParameter("@designation", designation),
                                                            new SqlParameter("@dept", String.IsNullOrEmpty(department) ? SqlTypes.SqlString.Null : (SqlTypes.SqlString)department),
                                                            new SqlParameter("@inst", String.IsNullOrEmpty(instiution) ? SqlTypes.SqlString.Null : (SqlTypes.SqlString)instiution),
                                                            new SqlParameter("@wpsn", String.IsNullOrEmpty(workplace_shortname) ? SqlTypes.SqlString.Null : (SqlTypes.SqlString)workplace_shortname),
                                                            new SqlParameter("@joining_date", joining_date.HasValue ? (SqlTypes.SqlDateTime)joining_date.Value : SqlTypes.SqlDateTime.Null),
                                                            new SqlParameter("@email", email_id),
                                                            new SqlParameter("@mobile", mobile_number),
                                                            new SqlParameter("@address", address),
                                                            new SqlParameter("@status", status),
                                                            photo_param
                                                        };

            query = "EXEC dbo.UpdateExternalTeacherInfo @db_index, @name, @alias, @sex, @designation, @dept, @inst, @wpsn, @joining_date, @email, @mobile, @address, @photo, @status; ";

            return ExecuteNonQuery(query, parameters) > 0;
        }

        /// <summary>
        /// Fills the passed ExternalTeacher in place. DB_Index must already be set, because it
        /// selects the row. Only the first row is read, and IsValid is set only when a row exists;
        /// otherwise the object is left as it was.
        /// </summary>
        public static void LoadExternalTeacherInfo(ExternalTeacher teacher)
        {
            String query;
            query = "SELECT * From teachers_external WHERE id = @id";
            SqlParameter parameter = new SqlParameter("@id", teacher.DB_Index);

            SqlClient.DBDataReader reader = ExecuteReader(query, 1, parameter);
            if (reader != null)
            {
                if(reader.Read())
                {
                    teacher.Name = reader["name"].ToString();
                    teacher.Alias = reader["alias"].GetString();
                    Sex sex;
                    if (Enum.TryParse<Sex>(reader["sex"].GetString(), out sex))
                    {
                        teacher.Sex = sex;
                    }
                    else
                    {
                        // Same rule as for internal teachers: an unparseable sex defaults to Male.
                        teacher.Sex = Sex.Male;
                    }
                    teacher.Designation = reader["designation"].GetString();
                    teacher.Department = reader["department"].GetString();
                    teacher.Institution = reader["institution"].GetString();
                    teacher.WorkplaceShortname = reader["workplace_shortname"].GetString();
                    DateTime d;
                    if (DateTime.TryParse(reader["joining_date"].GetString(), out d))
                    {
                        teacher.JoiningDate = d;
                    }
                    teacher.Email = reader["email"].GetString();
                    teacher.Mobile = reader["mobile"].GetString();
                    teacher.Address = reader["address"].GetString();
                    teacher.Status = reader["status"].GetString();
                    try
                    {
                        using (MemoryStream ms = new MemoryStream((byte[])reader["photo"]))
                        using (System.Drawing.Image image_from_stream = System.Drawing.Image.FromStream(ms))
                        {
                            teacher.Photo = image_from_stream.ToImageSource();
                        }
                    }
                    catch
                    {
                        // A photo that is missing or undecodable is replaced by the teacher's own
                        // Silhouette image.
                        teacher.Photo = teacher.Silhouette;
                    }
                    teacher.IsValid = true;
                }
                reader.Close();
            }
        }

        public static bool DeleteExternalTeacherInfo(int teacher_id)
        {
            String query;
            SqlParameter parameter = new SqlParameter("@db_index", teacher_id);
            query = @"
BEGIN TRANSACTION	
DELETE FROM teachers_external WHERE id = @db_index
IF @@ERROR = 0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION
";
            return ExecuteNonQuery(query, parameter) > 0;
        }

        /// <summary>
        /// Returns true when at least one teachers_external row has this id, as judged by HasRow.
        /// </summary>
        public static bool DoesExternalTeacherExists(int teacher_id)
        {
            String query;
            SqlParameter parameter = new SqlParameter("@id", teacher_id);
            query = "SELECT * FROM teachers_external WHERE id = @id";
            return HasRow(query, parameter);

        }

        /// <summary>
        /// An exact match on alias. A null alias argument compares as SQL NULL with =, which
        /// matches no row.
        /// </summary>
        public static bool DoesExternalTeacherExistsWithThisAlias(String alias)
        {
            String query;
            SqlParameter parameter = new SqlParameter("@alias", alias);
            query = "SELECT * FROM teachers_external WHERE alias = @alias";
            return HasRow(query, parameter);
        }

        public static bool DoesExternalTeacherExistsWithThisEmail(String email_id)
        {
            String query;
            SqlParameter parameter = new SqlParameter("@email", email_id);
            query = "SELECT * FROM teachers_external WHERE email = @email";
            return HasRow(query, parameter);
        }

        /// <summary>
        /// ISNULL only covers a matched row whose id is NULL. When no row has this email, the query
        /// returns no row at all and the result depends on what GetField returns.
        /// </summary>
        public static int GetExternalTeacherIndexFromEmail(String email_id)
        {
            String query;
            SqlParameter parameter = new SqlParameter("@email", email_id);
            query = "SELECT ISNULL(id,-1) as id FROM teachers_external WHERE email = @email";
            return GetField(query, parameter).GetString().ToInt(0);
        }

        #endregion ######## Save/Update/Delete External teachers  #######

        #region #########  get external techer info #########

        /// <summary>
        /// Mirrors GetTeachersList for teachers_external and also reads department, institution and
        /// workplace shortname. The same fallbacks apply to sex, joining date and photo.
        /// </summary>
        public static List<ExternalTeacher> GetExternalTeachersList(bool include_leavers = true)
        {
            List<ExternalTeacher> teachers_list = new List<ExternalTeacher>();
            String query;
            SqlParameter[] parameters = new SqlParameter[0];
            query = "SELECT * From teachers_external";
            if (!include_leavers)
            {
                // As with internal teachers, NULL-status rows also fail this filter.
                query += " WHERE status != 'Left'";
            }

            SqlClient.DBDataReader reader = ExecuteReader(query, parameters);
            if (reader != null)
            {
                while (reader.Read())
                {
                    ExternalTeacher teacher = new ExternalTeacher();
                    // An id that doesn't parse throws out of the method, because this line is
                    // outside any try.
                    teacher.DB_Index = int.Parse(reader["id"].ToString());
                    teacher.Name = reader["name"].ToString();
                    teacher.Alias = reader["alias"].GetString();
                    Sex sex;
                    if (Enum.TryParse<Sex>(reader["sex"].GetString(), out sex))
                    {
                        teacher.Sex = sex;
                    }
                    else
                    {
                        teacher.Sex = Sex.Male;
                    }
                    teacher.Designation = reader["designation"].GetString();
                    teacher.Department = reader["department"].GetString();
                    teacher.Institution = reader["institution"].GetString();
                    teacher.WorkplaceShortname = reader["workplace_shortname"].GetString();
                    DateTime d;
                    if (DateTime.TryParse(reader["joining_date"].GetString(), out d))
                    {
                        teacher.JoiningDate = d;
                    }
                    teacher.Email = reader["email"].GetString();
                    teacher.Mobile = reader["mobile"].GetString();
                    teacher.Address = reader["address"].GetString();
                    teacher.Status = reader["status"].GetString();
                    try
                    {
                        using (MemoryStream ms = new MemoryStream((byte[])reader["photo"]))
                        using (System.Drawing.Image image_from_stream = System.Drawing.Image.FromStream(ms))
                        {
                            teacher.Photo = image_from_stream.ToImageSource();
                        }
                    }
                    catch
                    {
                        teacher.Photo = teacher.Silhouette;
                    }
                    teacher.IsValid = true;
                    teachers_list.Add(teacher);
                }
                reader.Close();
            }


            return teachers_list;
        }

        /// <summary>
        /// Lists every external teacher id, with no status filter.
        /// </summary>
        public static List<int> GetExternalTeachersIndexList()
        {
            String query = "SELECT id FROM teachers_external";
            return GetColumnAsIntegerList(query, "id");
        }

        public static List<String> GetDistinctExternalTeachersInstitutions()
        {
            // DISTINCT keeps NULL as a single value, so an institution left empty on save (stored
            // as NULL) can appear once in the input to the string-list helper.
            String query = "SELECT DISTINCT(institution) FROM teachers_external";
            return GetColumnAsStringList(query, "institution");
        }

        /// <summary>
        /// Same pattern as the institutions list, over the department column.
        /// </summary>
        public static List<String> GetDistinctExternalTeachersDepartments()
        {
            String query = "SELECT DISTINCT(department) FROM teachers_external";
            return GetColumnAsStringList(query, "department");
        }

        /// <summary>
        /// Same pattern as the institutions list, over the workplace_shortname column.
        /// </summary>
        public static List<String> GetDistinctExternalTeachersWorkplaceShortnames()
        {
            String query = "SELECT DISTINCT(workplace_shortname) FROM teachers_external";
            return GetColumnAsStringList(query, "workplace_shortname");
        }
        #endregion ######## get external techer info #######

        #region ######### Stats #########
        /// <summary>
        /// count(id) counts rows with a non-null id, leavers included, and the scalar is converted
        /// with ToInt(0).
        /// </summary>
        public static int CountExternalTeachers()
        {
            String query = "SELECT count(id) FROM teachers_external";
            return GetField(query).GetString().ToInt(0);
        }
        /// <summary>
        /// Same fallback chain as GetTeacherImage, but both lookups read teachers_external. The
        /// default photos still come from the Teacher class.
        /// </summary>
        public static ImageSource GetExternalTeacherImage(int teacher_id)
        {
            BitmapImage retVal = new BitmapImage();
            String query;
            SqlParameter parameter;
            query = "SELECT photo FROM teachers_external WHERE id = @index";
            parameter = new SqlParameter("@index", teacher_id);
            try
            {
                // A missing row or NULL photo throws at MemoryStream and drops into the sex-based
                // fallback below.
                using (MemoryStream ms = new MemoryStream((byte[])GetField(query, parameter)))
                using (System.Drawing.Image image_from_stream = System.Drawing.Image.FromStream(ms))
                {
                    retVal = (BitmapImage)image_from_stream.ToImageSource();
                }
            }
            catch
            {
                try
                {
                    query = "SELECT sex FROM teachers_external WHERE id = @index";
                    parameter = new SqlParameter("@index", teacher_id);
                    //just parse string to sex enum
                    Sex sex = (Sex)(Enum.Parse(typeof(Sex), (String)GetField(query, parameter)));
                    switch (sex)
                    {
                        case Sex.Male:
                            if (Teacher.DefaultMaleTeacherPhoto != null) { retVal = Teacher.DefaultMaleTeacherPhoto; }
                            break;
                        case Sex.Female:
                            if (Teacher.DefaultFemaleTeacherPhoto != null) { retVal = Teacher.DefaultFemaleTeacherPhoto; }
                            break;
                        default:
                            if (Teacher.DefaultTeacherPhoto != null) { retVal = Teacher.DefaultTeacherPhoto; }
                            break;
                    }
                }
                catch
                {
                    // Reached when the sex lookup itself fails. Only the generic default is tried,
                    // otherwise the empty BitmapImage is returned.
                    if (Teacher.DefaultTeacherPhoto != null) { retVal = Teacher.DefaultTeacherPhoto; }
                }
            }
            return retVal;
        }

        #endregion ###### Stats ########

        #region ################### Chronicle ###################

        /// <summary>
        /// Returns up to limit events for one key, newest first. For example, limit 3 with five
        /// matching rows returns the three latest by event_datetime.
        /// </summary>
        public static List<HistoryEvent> LoadEventsFromChronicle(string event_key, int limit = 1000)
        {
            List<HistoryEvent> history_events = new List<HistoryEvent>();
            // TOP takes the parameter in parentheses, so the row cap is sent as a value rather
            // than joined into the SQL text.
            String query = @"SELECT TOP (@limit) * FROM chronicles WHERE event_key = @event_key ORDER BY event_datetime DESC;";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@event_key", event_key),
                new SqlParameter("@limit", limit)
            };
            SqlClient.DBDataReader reader = ExecuteReader(query, parameters);
            if (reader != null)
            {
                while (reader.Read())
                {
                    // A row whose fields fail to convert is skipped, and the remaining events are
                    // still returned.
                    try
                    {
                        HistoryEvent history_event = new HistoryEvent();
                        history_event.EventID = reader["id"].ToString().ToInt(0);
                        // The key is copied from the argument rather than read from the row; the
                        // WHERE clause guarantees they are equal.
                        history_event.EventKey = event_key;
                        history_event.EventData = reader["event_data"].GetString();
                        history_event.EventDescription = reader["description"].GetString();
                        history_event.EventDateTime = reader["event_datetime"].GetString().ToDateTime();
                        history_events.Add(history_event);
                    }
                    catch { }
                }
                reader.Close();
            }
            return history_events;
        }

        /// <summary>
        /// Success means ExecuteNonQuery did not return the failure code. A call that affects zero
        /// rows still counts as success.
        /// </summary>
        public static bool AddEventToChronicle(string event_key, string event_data, string description)
        {
            String query = @"EXEC dbo.AddEventToChronicle @event_key, @event_data, @description;";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@event_key", event_key),
                new SqlParameter("@event_data", event_data),
                new SqlParameter("@description", (!String.IsNullOrEmpty(description)? (SqlTypes.SqlString)description:SqlTypes.SqlString.Null))
            };
            return (!(ExecuteNonQuery(query, parameters) == ErrorCodes.NonQueryExecutionFailureCode));
        }

        /// <summary>
        /// Calls a separate stored procedure from AddEventToChronicle with the same three arguments
        /// and the same success rule.
        /// </summary>
        public static bool AddDistinctEventToChronicle(string event_key, string event_data, string description)
        {
            String query = @"EXEC dbo.AddDistinctEventToChronicle @event_key, @event_data, @description;";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@event_key", event_key),
                new SqlParameter("@event_data", event_data),
                new SqlParameter("@description", (!String.IsNullOrEmpty(description)? (SqlTypes.SqlString)description:SqlTypes.SqlString.Null))
            };
            return (!(ExecuteNonQuery(query, parameters) == ErrorCodes.NonQueryExecutionFailureCode));
        }

        /// <summary>
        /// Removes a single event by id through a stored procedure. The id is sent as a string
        /// parameter.
        /// </summary>
        public static bool RemoveEventToChronicle(string event_id)
        {
            String query = @"EXEC dbo.RemoveEventFromChronicle @id;";
            SqlParameter[] parameters = new SqlParameter[]{
                                                            new SqlParameter("@id", event_id)                                                            
                                                          };
            return (!(ExecuteNonQuery(query, parameters) == ErrorCodes.NonQueryExecutionFailureCode));
        }

        /// <summary>
        /// Trims events for a key through a stored procedure. The success rule is the same as for
        /// the other chronicle writes, so zero rows removed returns true.
        /// </summary>
        public static bool RemoveEventsToChronicle(string event_key, DateTime? before, int keep = 0)
        {//keep defaults to 0 and before defaults to now.
            String query = @"EXEC dbo.RemoveEventsFromChronicle @event_key, @before, @keep;";
            SqlParameter[] parameters = new SqlParameter[]{
                                                            new SqlParameter("@event_key", event_key),
                                                            new SqlParameter("@before", (before.HasValue? before: DateTime.Now)),
                                                            new SqlParameter("@keep", keep)
                                                          };
            return (!(ExecuteNonQuery(query, parameters) == ErrorCodes.NonQueryExecutionFailureCode));
        }

        #endregion ############## Chronicle ####################
        #endregion ***************** TEACHERS ******************
    }
}
