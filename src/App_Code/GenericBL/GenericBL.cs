/*
 * Message-text lookup, SQL list formatting, error logging and file reads shared by the PG and
 * trading code. GetCultureSpecificNames asks MsgManager, which runs stp_GetMsgCodeValue on the PG
 * database through GetDisclaimerDetails and falls back to the code itself when no text comes back
 * or the lookup fails. ErrorLog writes to the Error module file of the common logger, and
 * ReadEncryptedFile decrypts a hex file with the configured AES-256 key.
 */
#region Using Directives
using System;
using System.Data;
using System.IO;
using System.Linq;
using FT.PG.ATOM;
using Microsoft.Practices.EnterpriseLibrary.Data;
#endregion

namespace FT.GenericBL
{
    public static class MsgManager
    {
        public static string GetMsgCodeValue(string strMsgCode)
        {
            try
            {
                DataTable dtMessage = GenericMethods.GetDisclaimerDetails(strMsgCode);
                // Only the first row's sMsgText is used; no rows, or any exception, gives an empty
                // string.
                return dtMessage.Rows.Count > 0 ? Convert.ToString(dtMessage.Rows[0]["sMsgText"]) : String.Empty;
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("MsgManager", "GetMsgCodeValue", ex.ToString(), "PG");
                return String.Empty;
            }
        }
    }

    public static class GenericMethods
    {
        public static DataTable GetDisclaimerDetails(string strCode)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
            // Throws when no result set comes back; MsgManager catches that.
            return db.ExecuteDataSet("stp_GetMsgCodeValue", strCode).Tables[0];
        }

        // "A,B" -> "'A','B'"
        public static string FormatStringinInQueryFormat(string strList)
        {
            // Each item is trimmed, wrapped in quotes and has its quotes doubled: "A, O'B" gives
            // 'A','O''B'; null or empty input gives one empty quoted item ''.
            return String.Join(",", (strList ?? String.Empty).Split(',').Select(s => "'" + s.Trim().Replace("'", "''") + "'").ToArray());
        }
    }

    public static class ResourceManager
    {
        public static string GetCultureSpecificNames(string strName)
        {
            string strText = MsgManager.GetMsgCodeValue(strName);
            // A code with no stored text, or an empty one, comes back unchanged as the display
            // name.
            return String.IsNullOrEmpty(strText) ? strName : strText;
        }
    }

    public class GenericResponse
    {
        public object ResponseObject { get; set; }
    }

    public static class ErrorLog
    {
        public static void WriteLog(string strPage, string strMethod, string strMessage)
        {
            FT.LogWriter.WriteLog(strPage, strMethod, strMessage, "Error");
        }
    }

    public static class HTMLFileData
    {
        public static string ReadFile(string strPath)
        {
            return File.ReadAllText(strPath);
        }

        public static string ReadEncryptedFile(string strPath)
        {
            // The file must hold the hex form AES.Decrypt expects.
            return AES.Decrypt(File.ReadAllText(strPath));
        }
    }
}
