using System;
using System.Windows.Media;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A teacher from another institution (one row of the teachers_external table), loaded by its
    /// database index. Not a Teacher: holders keep either kind and tell them apart by an
    /// IsExternal flag.
    /// </summary>
    public class ExternalTeacher
    {
        public int DB_Index { get; set; }
        public bool IsValid { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public Sex Sex { get; set; }
        public string Designation { get; set; }
        public string Department { get; set; }
        public string Institution { get; set; }
        public string WorkplaceShortname { get; set; }
        public DateTime JoiningDate { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Address { get; set; }
        public string Status { get; set; }
        public ImageSource Photo { get; set; }
        /// <summary>
        /// The teachers' default photo for this teacher's sex, as DBClient.GetExternalTeacherImage
        /// gives it, shown when no photo is stored.
        /// </summary>
        public ImageSource Silhouette
        {
            get
            {
                if (this.Sex == Sex.Male)
                    return Teacher.DefaultMaleTeacherPhoto;
                if (this.Sex == Sex.Female)
                    return Teacher.DefaultFemaleTeacherPhoto;
                return Teacher.DefaultTeacherPhoto;
            }
        }

        public ExternalTeacher() { }

        /// <summary>
        /// Loads the external teacher at once; IsValid tells whether it was found.
        /// </summary>
        public ExternalTeacher(int db_index)
        {
            this.DB_Index = db_index;
            DBClient.LoadExternalTeacherInfo(this);
        }

        public static bool Exists(int teacher_id)
        {
            return DBClient.DoesExternalTeacherExists(teacher_id);
        }
    }
}
