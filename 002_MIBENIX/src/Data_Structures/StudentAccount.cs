/*
 * Builds per-student account entries for a batch and exposes them with change notification for
 * data binding. GetAccounts gets the batch's students from DBClient, then looks up each student's
 * student_accounts row by DB_Index to fill HasAccount, IsEnabled and Password. Any exception marks
 * that entry as having no account. RemoveUnreferencedAccounts passes the current student index
 * list to AuC.DeleteUnreferencedStudentAccounts.
 */
using MIBENIX.DB_Manager;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ComponentModel;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
    public class StudentAccount : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so with no subscriber nothing is
        /// called.
        /// </summary>
        void NotifyPropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
        #endregion

        #region Properties
        public Student Student { get; set; }

        private bool _HasAccount;
        public bool HasAccount
        {
            get { return _HasAccount; }
            set
            {
                _HasAccount = value;
                NotifyPropertyChanged("HasAccount");
            }
        }

        private bool _IsEnabled;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        private string _Password = string.Empty;
        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                NotifyPropertyChanged("Password");
                // PasswordProtected has no backing field, so it is announced here for bound views
                // to refresh the mask.
                NotifyPropertyChanged("PasswordProtected");
            }
        }
        /// <summary>
        /// One bullet per character, so a 6-character password shows as six bullets; Password must
        /// not be set to null, since Length is read here.
        /// </summary>
        public string PasswordProtected { get { return new string('•', _Password.Length); } }
        #endregion

        #region Constructor(s)
        public StudentAccount()
        {
            
        }
        #endregion

        #region Static Methods
        public static void RemoveUnreferencedAccounts()
        {
            List<int> StudentIndices = DBClient.GetStudentIndexList();

            AuC.DeleteUnreferencedStudentAccounts(StudentIndices);
        }

        public static List<StudentAccount> GetAccounts(Batch b)
        {
            List<StudentAccount> Accounts = new List<StudentAccount>();

            List<Student> Students = DBClient.GetStudentListOfBatch(b);

            // Each student gets exactly one entry, in the order DBClient returned them, whether or
            // not a row is found.
            for (int i = 0; i < Students.Count; i++)
            {
                StudentAccount sa = new StudentAccount();
                sa.Student = Students[i];
                try
                {
                    bool Enabled;
                    var reader = AuC.ExecuteReader("SELECT password, enabled FROM student_accounts WHERE student_index = @sid;",
                        new[] { new SqlParameter("@sid", Students[i].DB_Index) });
                    // When no row matches, the entry keeps its defaults: HasAccount and IsEnabled
                    // false, Password empty.
                    if (reader != null && reader.Read())
                    {
                        // If the enabled text does not parse as a boolean, the entry counts as
                        // having no account, yet the password below is still read.
                        if (bool.TryParse(reader["enabled"].ToString(), out Enabled))
                        {
                            sa.IsEnabled = Enabled;
                            sa.HasAccount = true;
                        }
                        else
                        {
                            sa.IsEnabled = false;
                            sa.HasAccount = false;
                        }

                        sa.Password = reader["password"].ToString().Decrypt(AuC.PasswordEncryptionKey);
                    }
                }
                catch
                {
                    // A failed query or Decrypt call resets only this entry, so the rest of the
                    // list is still built.
                    sa.IsEnabled = false;
                    sa.HasAccount = false;
                    sa.Password = string.Empty;
                }

                Accounts.Add(sa);
            }

            return Accounts;
        }
        #endregion
    }
}
