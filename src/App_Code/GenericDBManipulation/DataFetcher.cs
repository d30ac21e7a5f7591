/*
 * Runs T-SQL style query text against MariaDB through MySqlConnector on one connection per
 * instance, opened on first use and kept open until CloseConnection. Each Execute method reports
 * through its ref arguments: intStatus 0 on success, or -1 with the exception message in
 * strErrMsg, which is left untouched on success. Before running, CreateCommand turns "EXEC proc
 * args" into "CALL proc(args)" and passes any other text through unchanged.
 */
#region Using Directives
using System;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;
#endregion

namespace GenericDBManipulation
{
    public class DataFetcher
    {
        #region Global Variable

        /// <summary>
        /// Group 2 is the procedure name (word characters and dots), group 3 the argument text with
        /// spaces and a trailing semicolon trimmed; Singleline lets the arguments span lines.
        /// </summary>
        private static readonly Regex rgxExec = new Regex(@"^\s*EXEC(UTE)?\s+([\w\.]+)\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private readonly string strConnectionString;
        /// <summary>
        /// Shared by every call on this instance; it is reopened after a close rather than
        /// replaced.
        /// </summary>
        private MySqlConnection objConnection;

        #endregion

        public DataFetcher(string strConnection)
        {
            ConnectionStringSettings objSettings = ConfigurationManager.ConnectionStrings[strConnection];
            // The argument is first taken as a configured connection name; if no such entry exists
            // it is used as the connection string itself.
            strConnectionString = objSettings != null ? objSettings.ConnectionString : strConnection;
        }

        public bool IsConnected
        {
            // True only after a command has opened the connection and until it is closed or
            // broken.
            get { return objConnection != null && objConnection.State == ConnectionState.Open; }
        }

        public void CloseConnection()
        {
            if (objConnection != null)
            {
                // The object is kept, so the next command reopens this same connection.
                objConnection.Close();
            }
        }

        public DataSet ExecuteDataSet(string strQuery, ref int intStatus, ref string strErrMsg)
        {
            DataSet ds = new DataSet();
            try
            {
                // The connection is already open here, so Fill leaves it open afterwards.
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(CreateCommand(strQuery)))
                {
                    adapter.Fill(ds);
                }
                intStatus = 0;
            }
            catch (Exception ex)
            {
                intStatus = -1;
                strErrMsg = ex.Message;
            }
            // On failure the returned DataSet is empty or partly filled; check intStatus.
            return ds;
        }

        public DataTable ExecuteTable(string strQuery, ref int intStatus, ref string strErrMsg, int intTableIndex = 0)
        {
            DataSet ds = ExecuteDataSet(strQuery, ref intStatus, ref strErrMsg);
            // A missing table index gives an empty table, as does a failure, so only intStatus
            // tells them apart.
            return ds.Tables.Count > intTableIndex ? ds.Tables[intTableIndex] : new DataTable();
        }

        public IDataReader ExecuteReader(string strQuery, ref int intStatus, ref string strErrMsg)
        {
            try
            {
                // The reader holds the shared connection open, so it must be closed before this
                // instance runs another command.
                IDataReader dataReader = CreateCommand(strQuery).ExecuteReader();
                intStatus = 0;
                return dataReader;
            }
            catch (Exception ex)
            {
                intStatus = -1;
                strErrMsg = ex.Message;
                return null;
            }
        }

        public object ExecuteScalar(string strQuery, ref int intStatus, ref string strErrMsg)
        {
            try
            {
                // Null means either no row or, with intStatus -1, a failure.
                object objResult = CreateCommand(strQuery).ExecuteScalar();
                intStatus = 0;
                return objResult;
            }
            catch (Exception ex)
            {
                intStatus = -1;
                strErrMsg = ex.Message;
                return null;
            }
        }

        private MySqlCommand CreateCommand(string strQuery)
        {
            if (objConnection == null)
            {
                objConnection = new MySqlConnection(strConnectionString);
            }
            if (objConnection.State != ConnectionState.Open)
            {
                objConnection.Open();
            }
            return new MySqlCommand(ToMariaDbCall(strQuery), objConnection);
        }

        // "Exec stp_X 'a', 1" (T-SQL) runs on MariaDB as "CALL stp_X('a', 1)"
        private static string ToMariaDbCall(string strQuery)
        {
            Match match = rgxExec.Match(strQuery);
            // "Exec stp_X 'a', 1;" becomes "CALL stp_X('a', 1)", and "EXEC stp_Y" becomes "CALL
            // stp_Y()"; "SELECT 1" passes through.
            return match.Success ? "CALL " + match.Groups[2].Value + "(" + match.Groups[3].Value + ")" : strQuery;
        }
    }
}
