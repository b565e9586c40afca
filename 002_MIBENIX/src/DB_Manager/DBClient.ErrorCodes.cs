namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        /// <summary>
        /// Codes that DBClient methods return in place of a result when they fail.
        /// </summary>
        public static class ErrorCodes
        {
            /// <summary>
            /// Returned by ExecuteNonQuery when the command throws. It is negative so that callers
            /// testing "> 0" count it as failure, and it differs from -1, which SqlCommand returns
            /// for a command that counts no rows (e.g. a procedure with SET NOCOUNT ON).
            /// </summary>
            public const int NonQueryExecutionFailureCode = -2;
        }
    }
}
