/*
 * Reads and writes student data in a SQL Server database through static methods added to the
 * partial DBClient class. Every method builds its own parameterized SQL text or stored-procedure
 * call and hands it to the shared helpers ExecuteReader, ExecuteNonQuery, GetField, HasRow and the
 * GetColumnAs…List methods, so no state is kept between calls. Loaders either fill an object
 * passed in by the caller or build new StudentBasic and YearDroppingRecord objects, closing the
 * reader once the rows are consumed. Writers report success as an affected-row count above zero,
 * and photo readers fall back to the Student default photos chosen by sex when stored image bytes
 * cannot be decoded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using LORVOTIA.Extensions;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LORVOTIA.WPF.Extensions;
using MIBENIX.Data_Structures;

namespace MIBENIX.DB_Manager
{
	public partial class DBClient
	{
		
		/// <summary>
		/// Fills the caller's Student_PersonalInfo in place from the row whose id equals
		/// SPI.DB_Index; nothing is returned, and if no row exists SPI keeps whatever values it
		/// already had.
		/// </summary>
		public static void LoadStudentsPersonalInfo(Student_PersonalInfo SPI)
		{
			string query = 
				"SELECT * " +
				"From students_personal_info " +
				"WHERE id = @student_id";
			
			// The extra argument 1 is passed straight to ExecuteReader; only the first row is read
			// below in any case.
			DBDataReader reader = ExecuteReader(query, 1, new SqlParameter("@student_id", SPI.DB_Index));
			
			if(reader != null)
			{
				if(reader.Read())
				{
					// Fields are assigned one after another, so an exception partway through
					// leaves the earlier fields updated and the later ones untouched.
					try
					{
						SPI.FatherName = reader["father_name"].ToString();
						SPI.MotherName = reader["mother_name"].ToString();
						
						DateTime tempDate;
						// Birthday is only overwritten when the stored text parses as a date, so
						// an empty or malformed value keeps the previous Birthday instead of
						// resetting it.
						if(DateTime.TryParse(reader["birthday"].GetString(), out tempDate))
						{ SPI.Birthday = tempDate; }
						
						if(DateTime.TryParse(reader["birthday_certificate"].GetString(), out tempDate))
						{ SPI.CertificateBirthday = tempDate; }
						
						Religions religion;
						// Enum.TryParse matches member names case-sensitively and also accepts
						// numeric text, so a stored "1" maps to the enum member with value 1.
						if(Enum.TryParse(reader["religion"].ToString(), out religion))
						{ SPI.Religion = religion; }
						
						BloodGroups bloodGroup;
						if(Enum.TryParse(reader["bloodgroup"].ToString(), out bloodGroup))
						{ SPI.BloodGroup = bloodGroup; }
						
						SPI.Address = reader["address"].GetString();
						
						SPI.City = reader["city"].GetString();
						
						SPI.Country = reader["country"].GetString();
						
						SPI.EmergencyContact = reader["emergency_contact"].GetString();
						
						SPI.MobileNo = reader["mobile"].GetString();
						
						SPI.Email = reader["email"].GetString();
					}
					catch
					{}
				}
				reader.Close();
			}
		}
		
		
		
		/// <summary>
		/// Rebuilds both activity lists of SECI from the GetStudentActivities table function,
		/// sorting each row into arts or sports by its cat column.
		/// </summary>
		public static void LoadStudentsExtraCurricularInfo(Student_ExtraCurricularInfo SECI)
		{
			// Clearing first means a repeated load replaces the lists instead of appending
			// duplicates.
			SECI.ArtActivities.Clear();
			SECI.SportsActivities.Clear();
			
			string query =
				"SELECT * " +
				"FROM dbo.GetStudentActivities(@student_id)";

			DBDataReader reader = ExecuteReader(query, new SqlParameter("@student_id", SECI.DB_Index));
			
			if(reader != null)
			{
				while(reader.Read())
				{
					try
					{
						// Rows whose cat is neither "arts" nor "sports" fall through the switch
						// and are ignored; the match is exact and case-sensitive.
						switch (reader["cat"].ToString())
						{
							case "arts"	:	
								// Trim removes padding, so a stored value such as "chess   " is
								// listed as "chess".
								SECI.ArtActivities.Add(reader["activity"].ToString().Trim());
								break;
							
							case "sports"	:	
								SECI.SportsActivities.Add(reader["activity"].ToString().Trim());
								break;
						}
					}
					catch
					{}
				}
				
				reader.Close();
			}
		}
		
		
		
		
		
		/// <summary>
		/// Deletes by database id through the DeleteStudent procedure; true only when
		/// ExecuteNonQuery reports more than zero affected rows.
		/// </summary>
		public static bool DeleteStudent(int student_index)
		{
			
			string storedProcQuery = "EXEC dbo.DeleteStudent @db_index; ";
			
			return ExecuteNonQuery(storedProcQuery, new SqlParameter("@db_index", student_index)) > 0;
		}
		
		
		/// <summary>
		/// Looks up the student by batch and roll inside the same SQL batch, then calls the same
		/// DeleteStudent procedure as the overload above.
		/// </summary>
		public static bool DeleteStudent(int batch_id, int Roll)
		{
			// If no student matches, the subquery yields no row, @db_index stays NULL, and "NULL >
			// 0" is not true, so the procedure is not executed and the count stays zero.
			string query =
				"\r\n"+
				"SET XACT_ABORT ON;\r\n"+
				"\r\n"+
				"DECLARE @db_index INT;\r\n"+
				"SET @db_index = (SELECT ISNULL(id, -1) FROM students WHERE batch_id = @batch_id AND roll = @roll);\r\n"+
				"IF @db_index > 0 \r\n" +
				"BEGIN\r\n"+
					"EXEC dbo.DeleteStudent @db_index;\r\n" +
				"END";
			
			
			SqlParameter[] parameters = new SqlParameter[] 
			{
				new SqlParameter("@batch_id", batch_id),
				new SqlParameter("@roll", Roll)
			};
			
			return ExecuteNonQuery(query, parameters) > 0; 
		}
		
		
		
		
		
		/// <summary>
		/// Joins first and last name with a space; a NULL part becomes empty, so first_name 'A'
		/// with a NULL last_name returns "A ".
		/// </summary>
		public static string GetStudentName(int student_index)
		{
			
			string query =
				"SELECT ISNULL(ISNULL(first_name, '') + ' ' + ISNULL(last_name,''), '') as name FROM students WHERE id = @id";
			
			return GetField(query, new SqlParameter("@id", student_index)).GetString();
		}
		
		

		/// <summary>
		/// Returns the stored photo, or a default photo picked by the student's sex when the photo
		/// cannot be read or decoded.
		/// </summary>
		public static ImageSource GetStudentImage(int student_index)
		{
			// Starts as an empty BitmapImage, which is what comes back if every lookup fails and
			// the relevant default photo is null.
			BitmapImage retImgSrc = new BitmapImage();
			
			string query = "SELECT photo FROM students WHERE id = @id";
			SqlParameter p = new SqlParameter("@id", student_index);
			
			try
			{
				
				// Any failure here, such as a missing row, a value that is not a byte array, or
				// bytes that are not a valid image, sends control to the fallback below.
				using(MemoryStream ms = new MemoryStream((byte[]) GetField(query, p)))
				using(Image img = Image.FromStream(ms))
				{
					retImgSrc = (BitmapImage)img.ToImageSource();
				}
				
			}
			catch
			{
				try
				{
					query = "SELECT sex FROM students WHERE id = @id";
					p = new SqlParameter("@id", student_index);
					
					// Enum.Parse here is case-sensitive, unlike the search reader below; a sex
					// value that does not match throws and lands in the inner catch.
					Sex sex = (Sex) Enum.Parse(typeof(Sex), (string)GetField(query, p));
					
					switch (sex)
					{
						case Sex.Male 	: 	
												
											if(Student.DefaultMaleStudentPhoto != null)
											{ retImgSrc = Student.DefaultMaleStudentPhoto; }
											break;
											
						case Sex.Female :	if(Student.DefaultFemaleStudentPhoto  != null)
											{ retImgSrc = Student.DefaultFemaleStudentPhoto; }
											break;
											
						default 		:	if(Student.DefaultStudentPhoto != null)
											{ retImgSrc = Student.DefaultStudentPhoto; }
											break;
					}
					
				}
				catch
				{
					// Last fallback when even the sex lookup fails: the generic default photo, if
					// one is set.
					if(Student.DefaultStudentPhoto != null)
					{ retImgSrc = Student.DefaultStudentPhoto; }
				}
			}
			
			return retImgSrc;
		}
		
		
		
		
		
		
		/// <summary>
		/// The parameter is typed as Bit so the bool is sent as SQL bit for is_active.
		/// </summary>
		public static bool SetStudentStatus(int student_index, Boolean is_active)
		{
			string query =
				"UPDATE students "+
				"SET is_active = @is_active " +
				"WHERE id = @s_id";
			
			SqlParameter[] p =
				{
					new SqlParameter("@s_id", student_index),
					new SqlParameter("@is_active", is_active) {SqlDbType=System.Data.SqlDbType.Bit}
				};
				
			return ExecuteNonQuery(query, p) > 0;
		}
		
		
		
		
		/// <summary>
		/// Both readmission overloads go through stored procedures: the first names the target
		/// batch by id, the second by degree name and session.
		/// </summary>
		public static bool SetStudentsReadmittedBatch(int student_index, int batch_id)
		{
			string storedProcQuery = "EXEC dbo.SetStudentsReadmittedBatch1 @s_id, @b_id";
			
			SqlParameter[] p =
				{
					new SqlParameter("@s_id", student_index),
					new SqlParameter("@b_id", batch_id)
				};
				
			return ExecuteNonQuery(storedProcQuery, p) > 0;
		}
		
		public static bool SetStudentsReadmittedBatch(int student_index, Degree degree, int session)
		{
			string storedProcQuery = "EXEC dbo.SetStudentsReadmittedBatch2 @s_id, @degree, @session";
			
			SqlParameter[] p =
				{
					new SqlParameter("@s_id", student_index),
					new SqlParameter("@degree", degree.DegreeName),
					new SqlParameter("@session", session)
				};
				
			return ExecuteNonQuery(storedProcQuery, p) > 0;
		}
		
		
		
		/// <summary>
		/// Mirror of the readmission pair for dropping a student into another batch, again one
		/// procedure per way of naming the batch.
		/// </summary>
		public static bool SetStudentsDroppedBatch(int student_index, int batch_id)
		{
			string storedProcQuery = "EXEC dbo.SetStudentsDroppedBatch1 @s_id, @b_id";
			
			SqlParameter[] p =
				{
					new SqlParameter("@s_id", student_index),
					new SqlParameter("@b_id", batch_id)
				};
				
			return ExecuteNonQuery(storedProcQuery, p) > 0;
		}
		
		public static bool SetStudentsDroppedBatch(int student_index, Degree degree, int session)
		{
			string storedProcQuery = "EXEC dbo.SetStudentsDroppedBatch2 @s_id, @degree, @session";
			
			SqlParameter[] p =
				{
					new SqlParameter("@s_id", student_index),
					new SqlParameter("@degree", degree.DegreeName),
					new SqlParameter("@session", session)
				};
				
			return ExecuteNonQuery(storedProcQuery, p) > 0;
		}
		
		
		
		
		/// <summary>
		/// True when a students row with this id exists, using HasRow on a SELECT * query.
		/// </summary>
		public static bool DoesStudentExists(int student_index)
		{
			string query = 
				"SELECT * " +
				"FROM students "+
				"WHERE id = @student_id";
			
			SqlParameter p = new SqlParameter("@student_id", student_index);
			
			return HasRow(query, p);
		}
		
		
		/// <summary>
		/// Existence check by batch and roll instead of database id.
		/// </summary>
		public static bool DoesStudentExists(int batch_id, int roll)
		{
			string query = 
				"SELECT * "	+
				"FROM students "+
				"WHERE batch_id = @batch_id AND roll = @roll";
			
			SqlParameter[] p = 
			{
				new SqlParameter("@batch_id", batch_id),
				new SqlParameter("@roll", roll)
			};
			
			return HasRow(query, p);
		}
		
		
		public static bool DoesStudentExists(string degree_name, int session_start, int roll)
		{
			// The batch is resolved from degree and session start first; if none matches,
			// @batch_id is NULL, "batch_id = NULL" matches nothing, and the method returns false.
			string query =
				"DECLARE @batch_id INT \r\n" +
				"                             SET @batch_id = (SELECT batch_id FROM batches WHERE degree = @degree AND session_start = @session_start); \r\n" +
				"                             SELECT * FROM students WHERE batch_id = @batch_id AND roll = @roll";
			
			SqlParameter[] p = 
			{
				new SqlParameter("@degree", degree_name),
				new SqlParameter("@session_start", session_start),
				new SqlParameter("@roll", roll)
			};
			
			return HasRow(query, p);
		}
		
		
		/// <summary>
		/// Returns the id of the student at this batch and roll; -1 is handed to ToInt, the same -1
		/// sentinel this class uses for a missing id.
		/// </summary>
		public static int GetStudentIndexFromBatchIDAndRoll(int batch_id, int roll)
		{
			string query = 
				"SELECT id " +
				"FROM students " +
				"WHERE batch_id = @batch_id AND roll = @roll";
				
			SqlParameter[] p = 
			{
				new SqlParameter("@batch_id", batch_id),
				new SqlParameter("@roll", roll)
			};
			
			return GetField(query, p).GetString().ToInt(-1);
		}
		
		
		
		public static bool WasStudentInTerm(Student student, int term)
		{
			// Convenience overload; student.Batch must be non-null because its BatchID is read
			// before the query runs.
			return WasStudentInTerm(student.DB_Index, student.Batch.BatchID, term);
		}
		
		public static bool WasStudentInTerm(int student_index, int batch_id, int term)
		{
            // The answer comes from the scalar function WasInTerm, whose result text is turned
            // into a bool with false passed to ToBool.
            string query = "SELECT dbo.WasInTerm(@batch_id, @student_id, @term);";

            SqlParameter[] p =
		   {
		      new SqlParameter("@batch_id", batch_id),
		      new SqlParameter("@student_id", student_index),
		      new SqlParameter("@term", term)
		   };
			
			return GetField(query, p).GetString().ToBool(false);
		}
		
		
		public static int GetStudentBatchIDInTerm(int student_index, int term)
		{
			// Asks the GetStudentBatchIDInTerm function which batch the student belonged to in the
			// given term; the result is turned into an int with -1 passed to ToInt.
			string query = "SELECT dbo.GetStudentBatchIDInTerm(@student_id, @term);";

		   SqlParameter[] p =
		   {
		      new SqlParameter("@student_id", student_index),
		      new SqlParameter("@term", term)
		   };
			
			return GetField(query, p).GetString().ToInt(-1);
		}
		
		
		
		
		/// <summary>
		/// Returns every student id in the students table as an int list read from the id column.
		/// </summary>
		public static List<int> GetStudentIndexList()
		{
			string query = 
				"SELECT id From students";
			
			return GetColumnAsIntegerList(query, "id");
		}

        /// <summary>
        /// Runs a caller-supplied query whose result must expose db_index, first_name, last_name,
        /// roll, student_type, sex, hall_id, admitted_batch_id, current_batch_id, actual_student_id
        /// and photo columns.
        /// </summary>
        public static List<StudentBasic> GetStudentSearchResults(string query, params SqlParameter[] sql_parameters)
        {
            // Batches and halls are loaded once before reading, so each row resolves them in
            // memory instead of issuing its own queries.
            List<Batch> batchList = Batch.GetBatchList(false, false);
            List<Hall> hallList = Hall.GetHallList();
            List<StudentBasic> ret = new List<StudentBasic>();

            DBDataReader reader = ExecuteReader(query, sql_parameters);

            if (reader != null)
            {
                while (reader.Read())
                {
                    try
                    {
                        StudentBasic std = new StudentBasic();
                        {
                            std.DBIndex = int.Parse(reader["db_index"].ToString());
                            std.FirstName = reader["first_name"].ToString();
                            std.LastName = reader["last_name"].ToString();
                            std.Roll = int.Parse(reader["roll"].ToString());
                            std.StudentType = reader["student_type"].ToString();
                            // Sex is parsed ignoring case, so "male" and "Male" both map to
                            // Sex.Male.
                            std.Sex = (Sex)Enum.Parse(typeof(Sex), reader["sex"].ToString(), true);

                            string hall_id = reader["hall_id"].ToString();
                            // List.Find returns null when no hall matches, so std.Hall may be null
                            // for an unknown or empty hall_id.
                            std.Hall = hallList.Find(h => { return h.HallID == hall_id; });

                            int admitted_batch_id = int.Parse(reader["admitted_batch_id"].ToString());
                            int current_batch_id = int.Parse(reader["current_batch_id"].ToString());
                            std.AdmittedBatch = batchList.Find(b => { return (b.BatchID == admitted_batch_id); });
                            
                            // When the student never changed batch, the admitted Batch object is
                            // reused, so both properties point to the same instance.
                            if(current_batch_id == admitted_batch_id)
                            {
                                std.CurrentBatch = std.AdmittedBatch;
                            }
                            else
                            {
                                std.CurrentBatch = batchList.Find(b => { return (b.BatchID == current_batch_id); });
                            }
                        }

                        std.ActualStudentID = reader["actual_student_id"].GetString();

                        // A photo that is missing or cannot be decoded only switches to a default
                        // photo; the row is still added.
                        try
                        {
                            using (MemoryStream ms = new MemoryStream((byte[])reader["photo"]))
                            using (Image img = Image.FromStream(ms))
                            {
                                std.Photo = img.ToImageSource();
                            }
                        }
                        catch
                        {
                            // The choice of default photo follows the sex parsed above: male,
                            // female, or the generic one for any other value.
                            switch (std.Sex)
                            {
                                case Sex.Male:

                                    if (Student.DefaultMaleStudentPhoto != null)
                                    {
                                        std.Photo = Student.DefaultMaleStudentPhoto;
                                    }

                                break;

                                case Sex.Female :   

                                    if (Student.DefaultFemaleStudentPhoto != null)
                                    {
                                        std.Photo = Student.DefaultFemaleStudentPhoto;
                                    }

                                break;

                                default :   

                                    if (Student.DefaultStudentPhoto != null)
                                    {
                                        std.Photo = Student.DefaultStudentPhoto;
                                    }

                                break;
                            }
                        }

                        ret.Add(std);
                    }
                    catch { }
                }
                reader.Close();
            }

            return ret;
        }
		
		
		/// <summary>
		/// Reads the stored default ID format text from the settings table by its property name.
		/// </summary>
		public static string GetDefaultStudentIDFormat()
		{
			string query = 
				"SELECT value FROM settings WHERE property = 'default_student_id_format'";
			
			return GetField(query).GetString();
		}

        public static string GetDefaultStudentIDExtraIdentifier()
        {
            string query =
                "SELECT value FROM settings WHERE property = 'default_student_id_extra_identifier'";

            return GetField(query).GetString();
        }
		
		
		/// <summary>
		/// Falls back to 3 roll digits, the same default as the nord parameter of
		/// SetStudentIDFormat.
		/// </summary>
		public static int GetStudentIDNumberOfRollDigits()
		{
			string query = 
				"SELECT value FROM settings WHERE property = 'student_id_format_no_of_roll_digits'";
			
			return GetField(query).GetString().ToInt(3);
		}
		
		/// <summary>
		/// Falls back to 2 session digits, matching the nosd default of SetStudentIDFormat.
		/// </summary>
		public static int GetStudentIDNumberOfSessionDigits()
		{
			string query = 
				"SELECT value FROM settings WHERE property = 'student_id_format_no_of_session_digits'";
			
			return GetField(query).GetString().ToInt(2);
		}
		
		
		/// <summary>
		/// Stores the ID format through a procedure; nord and nosd are the roll and session digit
		/// counts read back by the two getters above.
		/// </summary>
		public static bool SetStudentIDFormat(string format, string extra_identifier = "", int nord = 3, int nosd = 2)
		{
			
			string query = 
				"EXEC dbo.SetStudentIDFormat @format, @extra_identifier, @nord, @nosd;";
			
			SqlParameter[] parameters = new SqlParameter[] {
				new SqlParameter("@format", format),
                new SqlParameter("@extra_identifier", extra_identifier),
				new SqlParameter("@nord", nord),
				new SqlParameter("@nosd", nosd)
			};
			
			return ExecuteNonQuery(query, parameters) > 0;
		}
		
		
		/// <summary>
		/// Reads the few columns needed to build a student ID; the out values start at -1, empty or
		/// null so every path returns them assigned.
		/// </summary>
		public static bool LoadStudentBasicInfoForID(int db_index, out int batch_id, out string actual_id, out int roll, out string hall_id, out Sex? sex)
		{
			bool ret = false;
			batch_id = -1;
			actual_id = String.Empty;
			roll = -1;
			hall_id = String.Empty;
			
			sex = null;
			
			string query =
				"SELECT id, batch_id, actual_student_id, roll, hall, sex FROM students WHERE id = @student_id";
			
			DBDataReader reader = ExecuteReader(query, 1, new SqlParameter("@student_id", db_index));
			
			if(reader != null)
			{
				if(reader.Read())
				{
					// Assignments run in the order roll, actual id, sex, hall, batch; if one
					// throws, the earlier outs keep their parsed values while ret stays false.
					try
					{
						roll = int.Parse(reader["roll"].ToString());
						// Receives string.Empty as an argument, the same empty value actual_id was
						// set to above.
						actual_id	= reader["actual_student_id"].GetString(string.Empty);
						sex = (Sex) Enum.Parse(typeof(Sex), reader["sex"].ToString(), true);
						
						hall_id = reader["hall"].ToString();
						
						batch_id = int.Parse(reader["batch_id"].ToString());
						
						ret = true;
					}
					catch
					{}
				}
				reader.Close();
			}
			
			return ret;
		}
		
		
		/// <summary>
		/// Builds each name like GetStudentName does, for every student, returned as an array.
		/// </summary>
		public static string[] GetAllStudentNames()
		{
			string query =
                "SELECT ISNULL(ISNULL(first_name, '') + ' ' + ISNULL(last_name,''), '') as name FROM Students";
			
			return GetColumnAsStringList(query, "name").ToArray();
		}
		
		
		/// <summary>
		/// DISTINCT gives each city once, whatever the number of students listing it.
		/// </summary>
		public static List<string> GetAllCitiesListed()
		{
			string query =
				"SELECT DISTINCT city FROM students_personal_info";
			
			return GetColumnAsStringList(query, "city");
		}
		
		
		public static List<string> GetAllCountriesListed()
		{
			string query =
				"SELECT DISTINCT country FROM students_personal_info";
			
			return GetColumnAsStringList(query, "country");
		}
		
		

		/// <summary>
		/// Writes the certificate birthday; passing null stores SQL NULL, since SqlDateTime.Null
		/// and the DateTime, which converts to SqlDateTime, give the ternary one type.
		/// </summary>
		public static bool SetStudentsCertificateBirthday(int student_index, DateTime? birthday)
		{
			// The update is wrapped in a transaction that commits when @@ERROR is zero and rolls
			// back otherwise.
			string query =
				@"BEGIN TRANSACTION
                            UPDATE students_personal_info
                            SET birthday_certificate = @cdb
                            WHERE id = @s_id
                            IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
			
			SqlParameter[] p =
				{
					new SqlParameter("@s_id", student_index),
					new SqlParameter("@cdb", birthday == null ? System.Data.SqlTypes.SqlDateTime.Null : (DateTime) birthday)
				};
			
			return (DBClient.ExecuteNonQuery(query, p) > 0);
		}
		
		
		
		
		/// <summary>
		/// Same shape as the certificate setter, but writes the actual birthday column.
		/// </summary>
		public static bool SetStudentsActualBirthday(int student_index, DateTime? birthday)
		{
			string query =
				@"BEGIN TRANSACTION
                            UPDATE students_personal_info
                            SET birthday = @adb
                            WHERE id = @s_id
                            IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
			
			SqlParameter[] p =
				{
					new SqlParameter("@s_id", student_index),
					new SqlParameter("@adb", birthday == null ? System.Data.SqlTypes.SqlDateTime.Null : (DateTime) birthday)
				};
			 
			return (DBClient.ExecuteNonQuery(query, p) > 0);
		}
		
		
		
		
		/// <summary>
		/// True when at least one year-dropping record exists for the student.
		/// </summary>
		public static bool DidStudentDroppedYear(int student_index)
		{
			return GetStudentYearDropCount(student_index) > 0;
		}
		
		public static int GetStudentYearDropCount(int student_index)
		{
			string query = 
				"SELECT count(*) as dropped FROM year_droppers_records WHERE student_id = @student_id";
			
			// COUNT(*) always returns one row, so a student without records gives 0 rather than no
			// value.
			return DBClient.GetField(query, new SqlParameter("@student_id", student_index)).GetString().ToInt(0);
		}
		
		
		/// <summary>
		/// Returns every dropping record of the student, one YearDroppingRecord per row, each with
		/// a Batch built with its details loaded.
		/// </summary>
		public static List<YearDroppingRecord> GetStudentYearDroppingRecords(int student_index)
		{
			List<YearDroppingRecord> ret = new List<YearDroppingRecord>();
			
			string query = 
				"SELECT * " +
				"FROM year_droppers_records " +
				"WHERE student_id = @student_id";
			
			try
			{
				DBDataReader reader = DBClient.ExecuteReader(query, new SqlParameter("@student_id", student_index));
			
				if(reader != null)
				{
					while(reader.Read())
					{
						// A row that fails to convert, such as a non-numeric batch_id, is skipped
						// and the remaining rows are still read.
						try
                        {
							YearDroppingRecord tempRecord = new YearDroppingRecord();
							
							// id and the term columns go through ToInt with 0, while batch_id uses
							// int.Parse, so only a bad batch_id drops the row.
							tempRecord.ID = reader["id"].ToString().ToInt(0);
							tempRecord.Batch = new Batch(int.Parse(reader["batch_id"].ToString()), load_details: true);
							tempRecord.TermFrom = reader["term_from"].ToString().ToInt(0);
							tempRecord.TermTo = reader["term_to"].ToString().ToInt(0);
							tempRecord.DroppingReason = reader["dropping_reason"].GetString();
							
							ret.Add(tempRecord);
						}
						catch
						{}
					}
				}
				
				reader.Close();
			}
			catch { }
			
			return ret;
		}
		
		
		/// <summary>
		/// Inserts one dropping record and returns its new id, or -1 when no row is reported as
		/// affected.
		/// </summary>
		public static int SaveStudentYearDroppingRecord(int student_index, int batch_id, int term_from, int term_to, string dropping_reason)
		{
			int retID = -1;
			
			// @@IDENTITY captures the id generated by the INSERT and copies it into the @r_id
			// output parameter.
			string query = 
				"BEGIN TRANSACTION \r\n" +
                             "                             INSERT INTO year_droppers_records(student_id, batch_id, term_from, term_to, dropping_reason) VALUES(@student_id, @batch_id, @term_from, @term_to, @dropping_reason);\r\n" +
                             "                             SET @r_id = @@IDENTITY;\r\n" +
                             "                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
			
			// Kept in its own variable so its Value can be read after execution; it starts at -1.
			SqlParameter op = new SqlParameter("@r_id", System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.Output, Value = -1 };
			
			SqlParameter[] p = 
			{
				new SqlParameter("@student_id", student_index),
				new SqlParameter("@batch_id", batch_id),
				new SqlParameter("@term_from", term_from),
				new SqlParameter("@term_to", term_to),
				new SqlParameter("@dropping_reason", string.IsNullOrEmpty(dropping_reason) ? System.Data.SqlTypes.SqlString.Null : (System.Data.SqlTypes.SqlString)dropping_reason),
				op
			};
			
			if(DBClient.ExecuteNonQuery(query, p) > 0)
			{
				retID = op.Value.ToString().ToInt(-1);
			}
			
			return retID;
		}
		
		
		/// <summary>
		/// Rewrites every editable column of one record found by its own id; the student it belongs
		/// to is not changed.
		/// </summary>
		public static bool UpdateStudentYearDroppingRecord(int record_id, int batch_id, int term_from, int term_to, string dropping_reason)
		{
			string query =
				"BEGIN TRANSACTION \r\n" +
                             "                             UPDATE year_droppers_records \r\n" +
                             "                             SET\r\n" +
                                "                                batch_id        = @batch_id,\r\n" +
                                "                                term_from       = @term_from,\r\n" +
                                "                                term_to         = @term_to,\r\n" +
                                "                                dropping_reason = @dropping_reason\r\n" +
                             "                             WHERE id = @id               \r\n" +
                             "                             IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION;";
			
			SqlParameter[] p = 
			{
				new SqlParameter("@id", record_id),
				new SqlParameter("@batch_id", batch_id),
				new SqlParameter("@term_from", term_from),
				new SqlParameter("@term_to", term_to),
				new SqlParameter("@dropping_reason", string.IsNullOrEmpty(dropping_reason) ? System.Data.SqlTypes.SqlString.Null : (System.Data.SqlTypes.SqlString)dropping_reason)
			};
			
			return DBClient.ExecuteNonQuery(query, p) > 0;
		}
		
		
		
		/// <summary>
		/// Removes the student's dropping record for one batch through a stored procedure.
		/// </summary>
		public static bool DeleteStudentYearDroppingRecord(int student_index, int batch_id)
        {
            string query = "EXEC dbo.DeleteStudentYearDroppingRecord @student_id, @batch_id;";

			SqlParameter[] p = 
			{
				new SqlParameter("@student_id", student_index),
				new SqlParameter("@batch_id", batch_id)
			};
			
			return DBClient.ExecuteNonQuery(query, p) > 0;
		}
		
		/// <summary>
		/// Clears the student from year_droppers and deletes all the student's dropping records in
		/// one transaction.
		/// </summary>
		public static bool RemoveStudentFromYearDroppers(int student_index)
		{
			string query =
				"BEGIN TRANSACTION; \r\n" +
                            "                            DELETE FROM year_droppers WHERE student_id = @student_id;\r\n" +
                            "                            DELETE FROM year_droppers_records WHERE student_id = @student_id; \r\n" +
                            "                            IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
                            
			
			return DBClient.ExecuteNonQuery(query, new SqlParameter("@student_id", student_index)) > 0;
		}
		
		/// <summary>
		/// Deletes only the records and leaves any year_droppers row in place, unlike
		/// RemoveStudentFromYearDroppers.
		/// </summary>
		public static bool DeleteAllYearDroppingRecords(int student_index)
		{
			string query = "BEGIN TRANSACTION; DELETE FROM year_droppers_records WHERE student_id = @student_id; IF @@ERROR=0 COMMIT TRANSACTION ELSE ROLLBACK TRANSACTION";
			
			return DBClient.ExecuteNonQuery(query, new SqlParameter("@student_id", student_index)) > 0;
		}
		
		
		
		
		/// <summary>
		/// True when backlog_history holds any entry for this student and course.
		/// </summary>
		public static bool HasAnyRepeatHistory(int student_index, string course_id)
		{
			string query = "SELECT * FROM backlog_history WHERE student_id = @student_id AND course_id = @course_id;";
			
			SqlParameter[] p =
				{
					new SqlParameter("@student_id", student_index),
					new SqlParameter("@course_id", course_id)
				};
			
			return HasRow(query, p);
		}
		
		
		
		
		/// <summary>
		/// Removes every backlog_history entry for the student and course; false when there were
		/// none.
		/// </summary>
		public static bool DeleteAllRepeatHistories(int student_index, string course_id)
		{
			string query = "DELETE FROM backlog_history WHERE student_id = @student_id AND course_id = @course_id;";
			
			SqlParameter[] p =
				{
					new SqlParameter("@student_id", student_index),
					new SqlParameter("@course_id", course_id)
				};
			
			return ExecuteNonQuery(query, p) > 0;
		}
		
		
		
		/// <summary>
		/// Removes a single backlog_history entry by its own id.
		/// </summary>
		public static bool DeleteRepeatHistory(int history_id)
		{
			string query = "DELETE FROM backlog_history WHERE id = @id;";
			
			return ExecuteNonQuery(query, new SqlParameter("@id", history_id)) > 0;
		}
	}
}
