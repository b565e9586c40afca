/*
 * Models one member of an exam committee by wrapping either an internal Teacher or an
 * ExternalTeacher behind one set of read-only properties, chosen by the IsExternal flag. When
 * autosave is on, the Remarks and IsTabulator setters write straight to the
 * exam_committee_member_details table through DBClient, using RefID as the row key. Loading and
 * finalisation also go through DBClient. The file also holds Grade, which is a letter-grade row
 * with its mark range, plus two ordered lists of the grade letters.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    public class ExamCommitteeMemberEventArgs : EventArgs
    {
        public ExamCommitteeMember Member { get; set; }
        public ExamCommittee Committee { get; set; }
    }

    /// <summary>
    /// Member holds a Teacher or an ExternalTeacher, and every forwarding property casts it
    /// according to IsExternal. A flag that does not match the stored type throws
    /// InvalidCastException, and a null Member throws NullReferenceException.
    /// </summary>
    public class ExamCommitteeMember
    {
        private string DB_DetailsTable = "exam_committee_member_details";

        private bool _AutosaveChangesToDatabase;

        public int RefID { get; set; }
        /// <summary>
        /// The setter pushes the flag into BillingInfo when one is present, but a BillingInfo
        /// assigned afterwards keeps its own setting.
        /// </summary>
        public bool AutosaveChangesToDatabase
        {
            get { return _AutosaveChangesToDatabase; }
            set
            {
                _AutosaveChangesToDatabase = value;
                if (BillingInfo != null)
                {
                    BillingInfo.AutosaveChangesToDatabase = value;
                }    
            }
        }

        public object Member { get; set; }
        public bool IsExternal;
        public int TeacherID { get { return IsExternal ? ((ExternalTeacher)Member).DB_Index : ((Teacher)Member).DB_Index; } }
        public string Name
        {
            get { return IsExternal ? ((ExternalTeacher)Member).Name : ((Teacher)Member).Name; }
        }
        public string Alias
        {
            get { return IsExternal ? ((ExternalTeacher)Member).Alias : ((Teacher)Member).Alias; }
        }
        public string Designation
        {
            get { return IsExternal ? ((ExternalTeacher)Member).Designation : ((Teacher)Member).Designation; }
        }
        public string Workplace
        {
            get
            {
                // Internal members build their workplace from the department and university short
                // names joined by ", ", while external members return their own stored short name.
                return !IsExternal ? Department.ShortName + ", " + Varsity.ShortName : ((ExternalTeacher)Member).WorkplaceShortname;
            }
        }
        public string Mobile { get { return IsExternal ? ((ExternalTeacher)Member).Mobile : ((Teacher)Member).Mobile; } }
        public string Email { get { return IsExternal ? ((ExternalTeacher)Member).Email : ((Teacher)Member).Email; } }
        public System.Windows.Media.ImageSource Photo { get { return IsExternal ? ((ExternalTeacher)Member).Photo : ((Teacher)Member).Photo; } }
        public ExamCommitteeMemberRoles Role { get; set; }
        /// <summary>
        /// Chairman gives "Chairman", Member gives "External member" or "Member" depending on
        /// IsExternal, and any other role value gives an empty string.
        /// </summary>
        public string RoleString
        {
            get
            {
                string role_string = string.Empty;
                switch (Role)
                {
                    case ExamCommitteeMemberRoles.Chairman:
                        role_string = "Chairman";
                        break;
                    case ExamCommitteeMemberRoles.Member:
                        role_string = IsExternal ? "External member" : "Member";
                        break;
                }
                return role_string;
            }
        }
        public int Rank
        {
            get
            {
                return _Rank;
            }
            set
            {
                _Rank = value;
            }
        }
        public bool IsTabulator
        {
            get
            {
                return _IsTabulator;
            }
            set
            {
                // Writes only when the value actually changes and autosave is on, and the updated
                // row is matched by RefID.
                if (_IsTabulator != value)
                {
                    _IsTabulator = value;
                    if (AutosaveChangesToDatabase)
                    {
                        string query = "UPDATE " + DB_DetailsTable + " SET is_tabulator = @is_tabulator WHERE ref = @ref";
                        SqlParameter[] paramList = 
                        {
                            new SqlParameter("@is_tabulator", value),
                            new SqlParameter("@ref", RefID)
                        };
                        DBClient.ExecuteNonQuery(query, paramList);
                    }
                }
            }
        }

        public bool IsFinalized;
        private string _Remarks = string.Empty;
        public string Remarks
        {
            get
            {
                return _Remarks;
            }
            set
            {
                _Remarks = value;
                // Unlike IsTabulator, this setter writes on every assignment, even when the value
                // is unchanged. Null or empty text is stored as SQL NULL.
                if (AutosaveChangesToDatabase)
                {
                    string query = "UPDATE " + DB_DetailsTable + " SET remarks = @remarks WHERE ref = @ref";
                    SqlParameter[] paramList = 
                    {
                        new SqlParameter("@remarks", !string.IsNullOrEmpty(value) ? (System.Data.SqlTypes.SqlString)value : System.Data.SqlTypes.SqlString.Null),
                        new SqlParameter("@ref", RefID)
                    };
                    DBClient.ExecuteNonQuery(query, paramList);
                }
            }
        }

        public ExamCommitteeMemberBillingInfo BillingInfo { get; set; }
        private int _Rank;
        private bool _IsTabulator;

        /// <summary>
        /// RefID -1 marks a member not yet tied to a database row, and this constructor also
        /// creates an empty BillingInfo.
        /// </summary>
        public ExamCommitteeMember()
        {
            RefID = -1;
            BillingInfo = new ExamCommitteeMemberBillingInfo();
        }

        /// <summary>
        /// This constructor does not create a BillingInfo, so it stays null unless something
        /// assigns one. LoadInfo runs only when load is true.
        /// </summary>
        public ExamCommitteeMember(int db_index, bool load = false)
        {
            RefID = db_index;
            if (load)
                LoadInfo();            
        }

        /// <summary>
        /// Skips loading when RefID is zero or less, as with the -1 default. Member info loads
        /// before the details.
        /// </summary>
        public void LoadInfo()
        {
            if (RefID > 0)
            {
                DBClient.LoadExamCommitteeMemerInfo(this);
                DBClient.LoadExamCommitteeMemberDetails(this);
            }
        }

        public void CheckDetailsTableAffinity()
        {
            DBClient.CheckExamCommitteeMemberDetailsTableAffinity(this);
        }

        /// <summary>
        /// IsFinalized changes only after DBClient reports success, so a failed write leaves the
        /// local flag as it was.
        /// </summary>
        public bool FinalizeExaminer()
        {
            if (DBClient.SetExamCommitteeMemberIsFinalized(this, true))
            {
                IsFinalized = true;
                return true;
            }                
            return false;
        }

        public bool UnFinalizeExaminer()
        {
            if (DBClient.SetExamCommitteeMemberIsFinalized(this, false))
            {
                IsFinalized = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Two members match when both the teacher index and the external flag match. A teacher and
        /// an external teacher with the same DB_Index therefore count as different members.
        /// </summary>
        public bool IsSame(ExamCommitteeMember ex2)
        {
            if (ex2 == null)
                return false;
            return this.TeacherID == ex2.TeacherID && this.IsExternal == ex2.IsExternal;
        }
    }

    /// <summary>
    /// AllGradesBottomUp holds the same ten letters as AllGradesTopDown in reverse order, so adding
    /// a grade means updating both lists.
    /// </summary>
    public class Grade
    {
        public static List<string> AllGradesTopDown = new List<string> 
        {
            "A+", "A", "A-", "B+", "B", "B-", "C+", "C", "D", "F"
        };

        public static List<string> AllGradesBottomUp = new List<string> 
        {
            "F", "D", "C", "C+", "B-", "B", "B+", "A-", "A", "A+" 
        };

        public int RangeStart { get; set; }
        public int RangeEnd { get; set; }
        public double GradePoint { get; set; }
        public string GradeLetter { get; set; }
        /// <summary>
        /// For example, RangeStart 80 and RangeEnd 100 give "80 - 100".
        /// </summary>
        public string Range { get { return RangeStart + " - " + RangeEnd; } }
    }
}
