/*
 * Shared web helpers: a daily file logger, user-agent checks for phones and tablets, a stylesheet
 * link builder, a per-session cache of the logged-in user and a session id lookup. The logger
 * appends one line per call to a file under App_Data/Logs in the app root, with one file per
 * module per day, and swallows any failure; the PG-module catch blocks here and in the other files
 * report through it. GetLoggedinUser reads UserID and GroupId from the session and reloads the
 * user from the database whenever the cached object is missing or no longer matches them.
 */
#region Using Directives
using System;
using System.IO;
using System.Web;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
#endregion

namespace FT
{
    public static class LogWriter
    {
        /// <summary>
        /// Serializes appends within this process, so two requests writing the same day's file
        /// don't interleave; it has no effect on other processes.
        /// </summary>
        private static readonly object objLock = new object();

        public static void WriteLog(string strPage, string strMethod, string strMessage)
        {
            WriteLog(strPage, strMethod, strMessage, "General");
        }

        public static void WriteLog(string strPage, string strMethod, string strMessage, string strModule)
        {
            try
            {
                // Uses the AppDomain base directory when there is no ASP.NET app path;
                // CreateDirectory does nothing when the folder already exists.
                string strFolder = Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Logs");
                Directory.CreateDirectory(strFolder);
                // Module "PG" gives PG_yyyyMMdd.log, so each module starts a new file each local
                // day.
                string strFile = Path.Combine(strFolder, strModule + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                lock (objLock)
                {
                    // Line layout is time | page | method | message.
                    File.AppendAllText(strFile, DateTime.Now.ToString("HH:mm:ss.fff") + " | " + strPage + " | " + strMethod + " | " + strMessage + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }

    public static class Utility
    {
        public static bool IsMobileDevice()
        {
            // A missing user agent counts as empty, so both checks give false instead of throwing;
            // Contains is case-sensitive.
            string strAgent = HttpContext.Current.Request.UserAgent ?? String.Empty;
            return strAgent.Contains("Mobi") || strAgent.Contains("iPhone") || strAgent.Contains("Windows Phone");
        }

        public static bool IsTabletDevice()
        {
            string strAgent = HttpContext.Current.Request.UserAgent ?? String.Empty;
            // An Android agent counts as a tablet only when it lacks "Mobi", which keeps it apart
            // from the Android agents IsMobileDevice accepts.
            return strAgent.Contains("iPad") || strAgent.Contains("Tablet") || (strAgent.Contains("Android") && !strAgent.Contains("Mobi"));
        }

        public static bool DetectMobileDevice(bool bIncludeTablet)
        {
            // The tablet check runs only when bIncludeTablet is true.
            return IsMobileDevice() || (bIncludeTablet && IsTabletDevice());
        }

        public static string IncludeCSS(string strName)
        {
            // CSS_FOLDER_PATH is joined directly, so it must end with a separator: folder "/css/"
            // and name "site" give href "/css/site.css".
            return "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + ConfigManager.CSS_FOLDER_PATH + strName + ".css\" />";
        }
    }

    public static class SessionManager
    {
        public static FT.TradingBL.User GetLoggedinUser
        {
            get
            {
                System.Web.SessionState.HttpSessionState session = HttpContext.Current.Session;
                string strUserId = Convert.ToString(session["UserID"]);
                // Only the group id is trimmed; missing session keys become empty strings and are
                // still looked up.
                string strGroupId = Convert.ToString(session["GroupId"]).Trim();
                FT.TradingBL.User objUser = session["LoggedinUser"] as FT.TradingBL.User;
                // A reload also happens when the ids in the session change, for example after
                // another login in the same session.
                if (objUser == null || objUser.UserId != strUserId || objUser.GroupId != strGroupId)
                {
                    // GetUser can give null; that null is stored, so the next access queries the
                    // database again.
                    objUser = FT.TradingBL.User.GetUser(strUserId, strGroupId);
                    session["LoggedinUser"] = objUser;
                }
                return objUser;
            }
        }
    }
}

namespace FT.Constant
{
    public static class Constants
    {
        public const string C_S_BANK_ID_UCOHOLDSYNC = "UCOHOLDSYNC";
    }
}

namespace FT.iNetNet
{
    public static class CommonMethods
    {
        public static string GetSessionId(string strUserId, string strGroupId, int intSessionType)
        {
            try
            {
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                // A null scalar becomes an empty string.
                return Convert.ToString(db.ExecuteScalar("stp_GetSessionId", strUserId)).Trim();
            }
            catch (Exception ex)
            {
                // Failure is logged to the PG file and also returns an empty string, so callers
                // can't tell an error from no session.
                FT.LogWriter.WriteLog("CommonMethods", "GetSessionId", ex.ToString(), "PG");
                return String.Empty;
            }
        }
    }
}
