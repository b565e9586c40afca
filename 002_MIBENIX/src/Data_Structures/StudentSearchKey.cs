/*
 * Bundles a search's title, SQL query text with its parameters, and an optional Student and WPF
 * Page to go with them.
 */
using System.Windows.Controls;
using System.Data.SqlClient;

namespace MIBENIX.Data_Structures
{
    public class StudentSearchKey
    {
        public string SearchTitle { get;  set; }
        public SqlParameter[] sql_parameters;
        public string Query { get; set; }
        public Student Student { get; set; }
        public Page Page { get; set; }    
    }
}
