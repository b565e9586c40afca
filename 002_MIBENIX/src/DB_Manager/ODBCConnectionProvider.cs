/*
 * Builds OLE DB connection strings for opening .xls and .xlsx workbooks, using settings kept
 * through RegistryHelper under the "DB" section. The static constructor loads every setting once,
 * and missing or empty provider and extended-property values fall back to the Default constants.
 * Each property setter updates the cached field and writes the new value back straight away, so
 * later calls and later runs both see it. For each format, a flag chooses between a builder-made
 * OLE DB string and a user-supplied template with a file-path placeholder.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;

using LORVOTIA.Extensions;

namespace MIBENIX.DB_Manager
{
    public class ODBCConnectionProvider
    {
        /// <summary>
        /// Fallbacks used by the static constructor only when the stored value is null or empty.
        /// Changing these later has no effect on the cached values.
        /// </summary>
        public static string DefaultXLS_OLEDB_Provider = "Microsoft.Jet.OLEDB.4.0";
        public static string DefaultXLS_OLEDB_ExtendedProperties = "Excel 8.0;HDR=NO;IMEX=1";
        public static string DefaultXLSX_OLEDB_Provider = "Microsoft.ACE.OLEDB.12.0";
        public static string DefaultXLSX_OLEDB_ExtendedProperties = "Excel 12.0;HDR=NO;IMEX=1";

        /// <summary>
        /// These initial values are replaced by the static constructor before any member of the
        /// class can be used.
        /// </summary>
        private static string _XLS_OLEDB_Provider = string.Empty;
        private static string _XLS_OLEDB_ExtendedProperties = string.Empty;
        private static string _XLSX_OLEDB_Provider = string.Empty;
        private static string _XLSX_OLEDB_ExtendedProperties = string.Empty;

        /// <summary>
        /// When true, the matching Get method builds the string from the provider and extended
        /// properties. When false, it uses the custom template instead.
        /// </summary>
        private static bool _UseOLEDBProviderForXLS = true;
        private static bool _UseOLEDBProviderForXLSX = true;

        /// <summary>
        /// Templates in which the literal text "[FilePath]" is replaced by the workbook path.
        /// </summary>
        private static string _XLSCustomConnectionString = string.Empty;
        private static string _XLSXCustomConnectionString = string.Empty;

        public static string XLS_OLEDB_Provider
        {
            get { return _XLS_OLEDB_Provider; }
            // Saving an empty string here takes effect for this run, but on the next load the
            // empty stored value is replaced by DefaultXLS_OLEDB_Provider.
            set
            {
                _XLS_OLEDB_Provider = value;

                RegistryHelper.SetSettings("DB", "ODBC_XLS_OLEDB_Provider", value);
            }
        }

        public static string XLS_OLEDB_ExtendedProperties
        {
            get { return _XLS_OLEDB_ExtendedProperties; }
            set
            {
                _XLS_OLEDB_ExtendedProperties = value;

                RegistryHelper.SetSettings("DB", "ODBC_XLS_OLEDB_ExtendedProperties", value);
            }
        }

        public static string XLSX_OLEDB_Provider
        {
            get { return _XLSX_OLEDB_Provider; }
            set
            {
                _XLSX_OLEDB_Provider = value;

                RegistryHelper.SetSettings("DB", "ODBC_XLSX_OLEDB_Provider", value);
            }
        }

        public static string XLSX_OLEDB_ExtendedProperties
        {
            get { return _XLSX_OLEDB_ExtendedProperties; }
            set
            {
                _XLSX_OLEDB_ExtendedProperties = value;

                RegistryHelper.SetSettings("DB", "ODBC_XLSX_OLEDB_ExtendedProperties", value);
            }
        }

        public static bool UseOLEDBProviderForXLS
        {
            get { return _UseOLEDBProviderForXLS; }
            set
            {
                _UseOLEDBProviderForXLS = value;

                RegistryHelper.SetSettings("DB", "ODBC_UseOLEDBProviderForXLS", value);
            }
        }

        public static bool UseOLEDBProviderForXLSX
        {
            get { return _UseOLEDBProviderForXLSX; }
            set
            {
                _UseOLEDBProviderForXLSX = value;

                RegistryHelper.SetSettings("DB", "ODBC_UseOLEDBProviderForXLSX", value);
            }
        }

        public static string XLSCustomConnectionString
        {
            get { return _XLSCustomConnectionString; }
            set
            {
                _XLSCustomConnectionString = value;

                RegistryHelper.SetSettings("DB", "ODBC_XLSCustomConnectionString", value);
            }
        }

        public static string XLSXCustomConnectionString
        {
            get { return _XLSXCustomConnectionString; }
            set
            {
                _XLSXCustomConnectionString = value;

                RegistryHelper.SetSettings("DB", "ODBC_XLSXCustomConnectionString", value);
            }
        }

        /// <summary>
        /// Runs once before first use of the class. The two flags are converted through
        /// ToBool(true), and the four provider settings get default substitution. The custom
        /// templates are taken exactly as stored, with no default.
        /// </summary>
        static ODBCConnectionProvider()
        {
            _UseOLEDBProviderForXLS = RegistryHelper.GetSettings("DB", "ODBC_UseOLEDBProviderForXLS").ToBool(true);
            _UseOLEDBProviderForXLSX = RegistryHelper.GetSettings("DB", "ODBC_UseOLEDBProviderForXLSX").ToBool(true);

            string xls_oledb_provider = RegistryHelper.GetSettings("DB", "ODBC_XLS_OLEDB_Provider");
            if (string.IsNullOrEmpty(xls_oledb_provider))
            {
                xls_oledb_provider = DefaultXLS_OLEDB_Provider;
            }

            _XLS_OLEDB_Provider = xls_oledb_provider;

            string xls_oledb_extenedproperties = RegistryHelper.GetSettings("DB", "ODBC_XLS_OLEDB_ExtendedProperties");
            if (string.IsNullOrEmpty(xls_oledb_extenedproperties))
            {
                xls_oledb_extenedproperties = DefaultXLS_OLEDB_ExtendedProperties;
            }

            _XLS_OLEDB_ExtendedProperties = xls_oledb_extenedproperties;

            string xlsx_oledb_provider = RegistryHelper.GetSettings("DB", "ODBC_XLSX_OLEDB_Provider");
            if (string.IsNullOrEmpty(xlsx_oledb_provider))
            {
                xlsx_oledb_provider = DefaultXLSX_OLEDB_Provider;
            }

            _XLSX_OLEDB_Provider = xlsx_oledb_provider;

            string xlsx_oledb_extenedproperties = RegistryHelper.GetSettings("DB", "ODBC_XLSX_OLEDB_ExtendedProperties");
            if (string.IsNullOrEmpty(xlsx_oledb_extenedproperties))
            {
                xlsx_oledb_extenedproperties = DefaultXLSX_OLEDB_ExtendedProperties;
            }

            _XLSX_OLEDB_ExtendedProperties = xlsx_oledb_extenedproperties;

            _XLSCustomConnectionString = RegistryHelper.GetSettings("DB", "ODBC_XLSCustomConnectionString");
            _XLSXCustomConnectionString = RegistryHelper.GetSettings("DB", "ODBC_XLSXCustomConnectionString");
        }

        /// <summary>
        /// On the OLE DB branch, the builder quotes the Extended Properties value because it
        /// contains semicolons, so "Excel 8.0;HDR=NO;IMEX=1" stays one value and is not split into
        /// separate keys.
        /// </summary>
        public static string GetXLSConnectionString(string file_path, string password = "")
        {
            if (_UseOLEDBProviderForXLS)
            {
                OleDbConnectionStringBuilder connection_string_builder = new OleDbConnectionStringBuilder();
                connection_string_builder.Provider = _XLS_OLEDB_Provider;
                connection_string_builder.Add("Extended Properties", _XLS_OLEDB_ExtendedProperties);
                connection_string_builder.DataSource = file_path;

                // A password key is added only for a non-empty password, so the default "" yields
                // a string without one.
                if (!string.IsNullOrEmpty(password))
                {
                    connection_string_builder.Add("Jet OLEDB:Database Password", password);
                }

                return connection_string_builder.ConnectionString;
            }
            else
            {
                return _XLSCustomConnectionString.Replace("[FilePath]", file_path);
            }
        }

        /// <summary>
        /// Works like GetXLSConnectionString but reads the XLSX provider, extended properties, flag
        /// and template. The password is still added under the same "Jet OLEDB:Database Password"
        /// key.
        /// </summary>
        public static string GetXLSXConnectionString(string file_path, string password = "")
        {
            if (_UseOLEDBProviderForXLSX)
            {
                OleDbConnectionStringBuilder connection_string_builder = new OleDbConnectionStringBuilder();
                connection_string_builder.Provider = _XLSX_OLEDB_Provider;
                connection_string_builder.Add("Extended Properties", _XLSX_OLEDB_ExtendedProperties);
                connection_string_builder.DataSource = file_path;

                if (!string.IsNullOrEmpty(password))
                {
                    connection_string_builder.Add("Jet OLEDB:Database Password", password);
                }

                return connection_string_builder.ConnectionString;
            }
            else
            {
                return _XLSXCustomConnectionString.Replace("[FilePath]", file_path);
            }
        }
    }
}
