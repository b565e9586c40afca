/*
 * Loads a command's whole result, or only its first max_rows rows, into an in-memory DataTable at
 * construction, then lets callers step through it with a forward cursor shaped like SqlDataReader.
 * Read moves the shared Current index, and the indexer and typed getters read the row at that
 * index, returning defaults before the first Read. Typed getters parse the cell's string form and
 * throw InvalidCastException when parsing fails. Close and Dispose release the table.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace System.Data.SqlClient
{
    public class DBDataReader:IDisposable
    {
        DataTable Data;
        /// <summary>
        /// -1 means positioned before the first row, so Read must be called once before any getter
        /// returns data.
        /// </summary>
        int Current = -1;

        public DBDataReader(SqlCommand cmd, int max_rows=-1)
        {
           Data = new DataTable();
           using (SqlDataAdapter adapter = new SqlDataAdapter(cmd)) 
           {
               // Fill(0, max_rows, Data) keeps only the first max_rows records; zero or negative
               // loads every row.
               if (max_rows>0)
               adapter.Fill(0, max_rows, Data);
               else
               adapter.Fill(Data);
           }           
        }

        public Object this[string s]
        {
            get
            {
                Object o = null;
                if (Data != null && Current >= 0 && Current < Data.Rows.Count)
                   o = Data.Rows[Current][s];              
               
                return o;
            }
        }

        public bool Read()
        {
            bool result = false;

            // With 3 rows, calls move Current to 0, 1, 2, and the fourth call returns false
            // without moving.
            if (Data != null && Data.Rows.Count > 0 && (Current < Data.Rows.Count - 1))
            {
                Current++;
                result = true;
            }

            return result;
        }

        public bool GetBoolean(int column)
        {
            bool b = false;

            if (Data != null && Current >= 0 && Current < Data.Rows.Count)
            {
                // DBNull's string form is empty, so a null cell throws instead of yielding false.
                if (!Boolean.TryParse(Data.Rows[Current][column].ToString(), out b))
                    throw new InvalidCastException();
            }                

            return b;
        }

        public int GetInt32(int column)
        {
            int i = 0;

            if (Data != null && Current >= 0 && Current < Data.Rows.Count)
            {
                if (!Int32.TryParse(Data.Rows[Current][column].ToString(), out i))
                    throw new InvalidCastException();
            }

            return i;
        }

        public double GetDouble(int column)
        {
            double d = 0;

            if (Data != null && Current >= 0 && Current < Data.Rows.Count)
            {
                if (!Double.TryParse(Data.Rows[Current][column].ToString(), out d))
                    throw new InvalidCastException();
            }

            return d;
        }

        public String GetString(int column)
        {
            string str = string.Empty;

            if (Data != null && Current >= 0 && Current < Data.Rows.Count)
                str = Data.Rows[Current][column].ToString();

            return str;
        }

        public DateTime GetDateTime(int column)
        {
            // Outside a valid row this default, DateTime.MinValue, is returned.
            DateTime dt = new DateTime();             

            if (Data != null && Current >= 0 && Current < Data.Rows.Count)
            {
                if (!DateTime.TryParse(Data.Rows[Current][column].ToString(), out dt))
                    throw new InvalidCastException();
            }

            return dt;
        }

        public int TotalRecords
        {
            get
            {
                if (Data != null)
                    return Data.Rows.Count;
                return 0;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Data.Dispose();          
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Same as Dispose.
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }
    }
}
