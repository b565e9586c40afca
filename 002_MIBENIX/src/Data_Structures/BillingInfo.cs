using System;
using System.Data.SqlClient;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// The bill and payment of one examiner or exam committee member, kept in the billing columns
    /// of that person's details row (found by RefID). With AutosaveChangesToDatabase on, each
    /// setter writes its value to the row at once; the loaders turn it off while they fill the
    /// properties.
    /// </summary>
    public class BillingInfo
    {
        private string DB_DetailsTable;

        public int RefID { get; set; }
        public bool AutosaveChangesToDatabase { get; set; }

        private bool _HasBilled;
        private double _BillAmount;
        private string _BillReference;
        private DateTime? _BilledOn;
        private bool _IsPaid;
        private double _PaymentAmount;
        private string _PaymentReference;
        private DateTime? _PaidOn;

        public bool HasBilled
        {
            get { return _HasBilled; }
            set { _HasBilled = value; SaveToDatabase("has_billed", value); }
        }
        /// <summary>
        /// -1 when no amount is stored, as for PaymentAmount.
        /// </summary>
        public double BillAmount
        {
            get { return _BillAmount; }
            set { _BillAmount = value; SaveToDatabase("bill_amount", value); }
        }
        public string BillReference
        {
            get { return _BillReference; }
            set { _BillReference = value; SaveToDatabase("bill_ref", value); }
        }
        public DateTime? BilledOn
        {
            get { return _BilledOn; }
            set { _BilledOn = value; SaveToDatabase("billed_on", value); }
        }
        public bool IsPaid
        {
            get { return _IsPaid; }
            set { _IsPaid = value; SaveToDatabase("is_paid", value); }
        }
        public double PaymentAmount
        {
            get { return _PaymentAmount; }
            set { _PaymentAmount = value; SaveToDatabase("payment_amount", value); }
        }
        public string PaymentReference
        {
            get { return _PaymentReference; }
            set { _PaymentReference = value; SaveToDatabase("payment_ref", value); }
        }
        public DateTime? PaidOn
        {
            get { return _PaidOn; }
            set { _PaidOn = value; SaveToDatabase("paid_on", value); }
        }

        /// <param name="details_table">The details table that holds the billing columns.</param>
        protected BillingInfo(string details_table)
        {
            DB_DetailsTable = details_table;
        }

        /// <summary>
        /// Writes one billing column of the row found by RefID; a null value clears it.
        /// </summary>
        private void SaveToDatabase(string column, object value)
        {
            if (AutosaveChangesToDatabase)
            {
                string query = "UPDATE " + DB_DetailsTable + " SET " + column + " = @" + column + " WHERE ref = @ref";
                SqlParameter[] paramList =
                {
                    new SqlParameter("@" + column, value ?? DBNull.Value),
                    new SqlParameter("@ref", RefID)
                };
                DBClient.ExecuteNonQuery(query, paramList);
            }
        }
    }
}
