/*
 * Bundles a search title, SQL query text with its parameters, and a WPF Page for thesis project
 * searches.
 */
using System.Windows.Controls;
using System.Data.SqlClient;

namespace MIBENIX.Data_Structures
{
    public class ThesisProjectSearchKey
    {
        public string SearchTitle { get; set; }
        public SqlParameter[] Sql_parameters;
        public string Query { get; set; }
        public Page Page { get; set; }
    }
}
