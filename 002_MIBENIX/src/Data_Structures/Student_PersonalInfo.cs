using System;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A student's personal details (one row of students_personal_info), loaded by the student's
    /// database index.
    /// </summary>
    public class Student_PersonalInfo
    {
        public int DB_Index { get; private set; }
        public string FatherName { get; set; }
        public string MotherName { get; set; }
        public DateTime Birthday { get; set; }
        /// <summary>
        /// The birthday as the certificates give it, which can differ from Birthday.
        /// </summary>
        public DateTime CertificateBirthday { get; set; }
        public Religions Religion { get; set; }
        public BloodGroups BloodGroup { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string EmergencyContact { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Loads the details at once; those the database does not hold keep their defaults.
        /// </summary>
        public Student_PersonalInfo(int db_index)
        {
            this.DB_Index = db_index;
            DBClient.LoadStudentsPersonalInfo(this);
        }
    }
}
