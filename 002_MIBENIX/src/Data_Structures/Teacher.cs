using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A teacher of the department (one row of the teachers table), loaded by its database index.
    /// </summary>
    public class Teacher
    {
        #region Default photos

        private static BitmapImage _DefaultMaleTeacherPhoto;
        private static BitmapImage _DefaultFemaleTeacherPhoto;
        private static BitmapImage _DefaultTeacherPhoto;

        /// <summary>
        /// The default photos are shared with external teachers. Each is null when its image
        /// cannot be loaded.
        /// </summary>
        public static BitmapImage DefaultMaleTeacherPhoto
        {
            get { return _DefaultMaleTeacherPhoto ?? (_DefaultMaleTeacherPhoto = Student.LoadDefaultPhoto("teacher_male.png")); }
        }
        public static BitmapImage DefaultFemaleTeacherPhoto
        {
            get { return _DefaultFemaleTeacherPhoto ?? (_DefaultFemaleTeacherPhoto = Student.LoadDefaultPhoto("teacher_female.png")); }
        }
        public static BitmapImage DefaultTeacherPhoto
        {
            get { return _DefaultTeacherPhoto ?? (_DefaultTeacherPhoto = Student.LoadDefaultPhoto("silhouette.jpg")); }
        }

        #endregion

        public int DB_Index { get; set; }
        public bool IsValid { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public Sex Sex { get; set; }
        public string Designation { get; set; }
        public DateTime JoiningDate { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Address { get; set; }
        public string Status { get; set; }
        public ImageSource Photo { get; set; }
        /// <summary>
        /// The default photo for the teacher's sex, shown when no photo is stored.
        /// </summary>
        public ImageSource Silhouette
        {
            get
            {
                if (this.Sex == Sex.Male)
                    return DefaultMaleTeacherPhoto;
                if (this.Sex == Sex.Female)
                    return DefaultFemaleTeacherPhoto;
                return DefaultTeacherPhoto;
            }
        }

        public Teacher() { }

        /// <summary>
        /// Loads the teacher at once; IsValid tells whether it was found.
        /// </summary>
        public Teacher(int db_index)
        {
            this.DB_Index = db_index;
            DBClient.LoadTeacherInfo(this);
        }

        public static bool Exists(int teacher_id)
        {
            return DBClient.DoesTeacherExists(teacher_id);
        }
    }
}
