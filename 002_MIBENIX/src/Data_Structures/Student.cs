using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A student (one row of the students table) with its batches, hall and photo, loaded by its
    /// database index. StudentBasic is the lightweight copy of it.
    /// </summary>
    public class Student
    {
        #region Default photos

        private static BitmapImage _DefaultMaleStudentPhoto;
        private static BitmapImage _DefaultFemaleStudentPhoto;
        private static BitmapImage _DefaultStudentPhoto;

        public static BitmapImage DefaultMaleStudentPhoto
        {
            get { return _DefaultMaleStudentPhoto ?? (_DefaultMaleStudentPhoto = LoadDefaultPhoto("student_male.png")); }
        }
        public static BitmapImage DefaultFemaleStudentPhoto
        {
            get { return _DefaultFemaleStudentPhoto ?? (_DefaultFemaleStudentPhoto = LoadDefaultPhoto("student_female.png")); }
        }
        /// <summary>
        /// For a student whose sex is neither male nor female or not known: the same silhouette
        /// that AppUser shows for a user without a photo.
        /// </summary>
        public static BitmapImage DefaultStudentPhoto
        {
            get { return _DefaultStudentPhoto ?? (_DefaultStudentPhoto = LoadDefaultPhoto("silhouette.jpg")); }
        }

        /// <summary>
        /// Loads an image packed in this assembly under Resources/Images. It is frozen so that
        /// loaders on any thread can hand it on. Gives null when it cannot be loaded, which is why
        /// the callers check the default photos for null.
        /// </summary>
        internal static BitmapImage LoadDefaultPhoto(string file_name)
        {
            try
            {
                BitmapImage photo = new BitmapImage(new Uri("pack://application:,,,/MIBENIX.API;component/Resources/Images/" + file_name, UriKind.RelativeOrAbsolute));
                photo.Freeze();
                return photo;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        public int DB_Index { get; private set; }
        public bool IsValid { get; set; }
        public bool IsActive { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Built as StudentBasic builds it; throws if either name part is null.
        /// </summary>
        public string Name
        {
            get { return (FirstName.Trim() + " " + LastName.Trim()); }
        }
        public Sex? Sex { get; set; }
        public StudentType StudentType { get; set; }
        public int Roll { get; set; }
        public string ActualStudentID { get; set; }
        public Hall Hall { get; set; }
        public DateTime DegreeCompletedOn { get; set; }

        /// <summary>
        /// The batch the student was admitted to.
        /// </summary>
        public Batch Batch { get; set; }
        public Batch ReadmittedBatch { get; set; }
        public Batch DroppedToBatch { get; set; }
        public bool IsReadmitted
        {
            get { return this.ReadmittedBatch != null; }
        }
        /// <summary>
        /// The batch dropped to, else the batch readmitted to, else the admission batch. A year
        /// drop comes before a readmission, as DBClient.GetStudentListOfBatch lists a student who
        /// has both only in the batch dropped to.
        /// </summary>
        public Batch CurrentBatch
        {
            get
            {
                if (this.DroppedToBatch != null)
                    return this.DroppedToBatch;
                if (this.ReadmittedBatch != null)
                    return this.ReadmittedBatch;
                return this.Batch;
            }
        }

        /// <summary>
        /// The printed ID, by the rule of StudentBasic.StudentID. A student whose sex is not
        /// known has no ID, like any other student that the rule fails for.
        /// </summary>
        public string StudentID
        {
            get { return this.Sex.HasValue ? new StudentBasic(this).StudentID : string.Empty; }
        }

        public ImageSource Photo { get; set; }
        /// <summary>
        /// The default photo for the student's sex, shown when no photo is stored.
        /// </summary>
        public ImageSource Silhouette
        {
            get
            {
                if (this.Sex == MIBENIX.Data_Structures.Sex.Male)
                    return DefaultMaleStudentPhoto;
                if (this.Sex == MIBENIX.Data_Structures.Sex.Female)
                    return DefaultFemaleStudentPhoto;
                return DefaultStudentPhoto;
            }
        }

        /// <summary>
        /// With load_details set, the student is filled from the database at once; IsValid then
        /// tells whether it was found. Otherwise only DB_Index is set and the caller fills the rest.
        /// </summary>
        public Student(int db_index, bool load_details)
        {
            this.DB_Index = db_index;
            if (load_details)
                DBClient.LoadStudentInfo(this);
        }

        /// <summary>
        /// The digits the roll takes in a student ID, from the department's ID format settings.
        /// </summary>
        public static int NumberOfRollDigitsInID
        {
            get { return DBClient.GetStudentIDNumberOfRollDigits(); }
        }

        /// <summary>
        /// Fills the placeholders of the batch's IDFormat, the same ones that
        /// StudentSearchByIDHelper turns into a pattern: {session}, {degree}, {extra}, {hall} (the
        /// hall ID; empty without a hall), {sex} (the letter given), {department}, {faculty} and
        /// {roll} (zero-padded to NumberOfRollDigitsInID digits).
        /// </summary>
        public static string GenerateID(Batch batch, int roll, string sex, Hall hall)
        {
            string id = batch.IDFormat;
            id = id.Replace("{session}", batch.SessionForID);
            id = id.Replace("{degree}", batch.Degree.DegreeIdentifier);
            id = id.Replace("{extra}", batch.ExtraIdentifier);
            id = id.Replace("{hall}", hall != null ? hall.HallID : string.Empty);
            id = id.Replace("{sex}", sex);
            id = id.Replace("{department}", Department.DepartmentID);
            id = id.Replace("{faculty}", Department.FacultyID);
            id = id.Replace("{roll}", roll.ToString("D" + NumberOfRollDigitsInID));
            return id;
        }
    }
}
