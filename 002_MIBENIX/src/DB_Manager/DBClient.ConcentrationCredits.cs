/*
 * Computes the total credits a batch concentration requires. One SQL batch resolves the
 * concentration's batch and its term count, then sums the curriculum credits. The
 * BatchConcentration overload forwards its ConcentrationID.
 */
using System.Text;
using System.Data.SqlClient;
using System.Data;
using MIBENIX.Data_Structures;
using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    public partial class DBClient
    {
        #region Term Credits
        public static double GetTotalConcentrationCurriculumCredits(BatchConcentration concentration)
        {
            return GetTotalConcentrationCurriculumCredits(concentration.ConcentrationID);
        }
        public static double GetTotalConcentrationCurriculumCredits(int concentration_id)
        {
            string query_str = @"
DECLARE @batch_id INT;
DECLARE @nos INT;
DECLARE @cr FLOAT;
SET @batch_id = (SELECT batch_id FROM batches_concentrations WHERE concentration_id = @cid)
SET @nos = (SELECT number_of_terms FROM batches WHERE batch_id = @batch_id)
SET @cr = 
(
    SELECT SUM(credits) FROM curriculum 
    WHERE 
    batch_id = @batch_id AND 
    term > 0 AND term <= @nos
    AND 
    (
        EXISTS (SELECT * FROM concentration_curriculum WHERE concentration_id = @cid and curriculum_course_id = curriculum.id) 
        OR
        NOT EXISTS(SELECT * FROM  concentration_curriculum WHERE curriculum_course_id = curriculum.id)
    )
)

SELECT @cr as credits;
";
            SqlParameter[] args = new SqlParameter[]
            {
                new SqlParameter("@cid",        concentration_id),
            };

            return GetField(query_str, args).GetString().ToDouble(0);
        }
        #endregion
    }
}
