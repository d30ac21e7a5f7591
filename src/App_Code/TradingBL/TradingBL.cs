/*
 * User details and margin and funds reports for the trading side. User.GetUser reads one row from
 * stp_GetUserDetails and builds a User whose UserInfo carries its per-user connection values;
 * SessionManager caches the result in the session. Reports methods pass their OMConString argument
 * to DatabaseFactory.CreateDatabase as the connection name and run report procedures there.
 * CryptoQueryStringHandler packs a NameValueCollection into one query string encrypted with a key
 * derived from a passphrase, and unpacks it again.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using FT.GenericBL;
using FT.PG.ATOM;
using Microsoft.Practices.EnterpriseLibrary.Data;
#endregion

namespace FT.TradingBL
{
    public class UserInfo
    {
        public string OMConString { get; set; }
        public string OCProfileDBConString { get; set; }
        public string PGWDBConString { get; set; }
        public string RMSMsmqpath { get; set; }
    }

    public class User
    {
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string UserCode { get; set; }
        public string GroupCode { get; set; }
        public string ManagerVersion { get; set; }
        public bool OdinUser { get; set; }
        public bool LoginThroughOdin { get; set; }
        public bool IsInactive { get; set; }
        /// <summary>
        /// Built by ToDictionary, each item maps to itself, so the dictionary works as a set.
        /// </summary>
        public Dictionary<string, string> MktSegmentsAllowed { get; set; }
        public Dictionary<string, string> ProductsAllowed { get; set; }
        public UserInfo UserInfo { get; set; }

        public static User GetUser(string strUserId, string strGroupId)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
            DataSet ds = db.ExecuteDataSet("stp_GetUserDetails", strUserId, strGroupId);
            // No table or no row gives null, which callers must handle.
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            DataRow dr = ds.Tables[0].Rows[0];
            // NULL text columns become empty strings through Convert.ToString, while a NULL flag
            // column throws in Convert.ToBoolean.
            return new User
            {
                UserId = Convert.ToString(dr["sUserId"]),
                GroupId = Convert.ToString(dr["sGroupId"]),
                UserCode = Convert.ToString(dr["sUserCode"]),
                GroupCode = Convert.ToString(dr["sGroupCode"]),
                ManagerVersion = Convert.ToString(dr["sManagerVersion"]),
                OdinUser = Convert.ToBoolean(dr["bOdinUser"]),
                LoginThroughOdin = Convert.ToBoolean(dr["bLoginThroughOdin"]),
                IsInactive = Convert.ToBoolean(dr["bInactive"]),
                MktSegmentsAllowed = ToDictionary(Convert.ToString(dr["sMktSegments"])),
                ProductsAllowed = ToDictionary(Convert.ToString(dr["sProductsAllowed"])),
                UserInfo = new UserInfo
                {
                    OMConString = Convert.ToString(dr["sOMConString"]),
                    OCProfileDBConString = Convert.ToString(dr["sOCProfileDBConString"]),
                    PGWDBConString = Convert.ToString(dr["sPGWDBConString"]),
                    RMSMsmqpath = Convert.ToString(dr["sRMSMsmqPath"])
                }
            };
        }

        private static Dictionary<string, string> ToDictionary(string strList)
        {
            // "NSE, BSE,,NSE" gives keys NSE and BSE; Distinct after Trim stops ToDictionary
            // throwing on a repeated key, and empty text gives an empty dictionary.
            return strList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Distinct().ToDictionary(s => s, s => s);
        }
    }

    public static class Reports
    {
        public static DataTable GetSegmentForMarginReport(string strOMConString, string strUserId, string strGroupId)
        {
            // Only the first result set is returned; an exception reaches the caller.
            return DatabaseFactory.CreateDatabase(strOMConString).ExecuteDataSet("stp_GetSegmentForMarginReport", strUserId, strGroupId).Tables[0];
        }

        public static string GenerateRMSQSReqForMarginReport(string strOMConString, string strUserId, string strGroupId, string strUserCode, string strGroupCode, string strMsmqPath, string strManagerVersion, int intReportType, int intReportSubType, int intMarketSegmentId, int intFlag)
        {
            try
            {
                object objRequestId = DatabaseFactory.CreateDatabase(strOMConString).ExecuteScalar("stp_RMSInsertReportRequest", strUserId, strGroupId, strUserCode, strGroupCode, strMsmqPath, strManagerVersion, intReportType, intReportSubType, intMarketSegmentId, intFlag);
                // A positive request id gives "Y"; zero, a negative id or a null scalar
                // (Convert.ToInt64 turns null into 0) gives "N".
                return Convert.ToInt64(objRequestId) > 0 ? "Y" : "N";
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("Reports", "GenerateRMSQSReqForMarginReport", ex.ToString(), "PG");
                // Errors are logged to the PG file and reported as "N", the same as a rejected
                // request.
                return "N";
            }
        }

        public static DataTable GetAdvancedFundsView(string strOMConString, string strUserId, string strGroupId, long lngPeriodicity, string strSegment)
        {
            // Like the other report reads, exceptions are not caught here.
            return DatabaseFactory.CreateDatabase(strOMConString).ExecuteDataSet("stp_RMSGetAdvancedFundsView", strUserId, strGroupId, lngPeriodicity, strSegment).Tables[0];
        }
    }

    public static class CryptoQueryStringHandler
    {
        public static string EncryptQueryStrings(NameValueCollection nvQueryStrings, string strKey)
        {
            // {a=1, b=x} becomes "a=1&b=x"; values are not URL-encoded, so only values without &,
            // =, + or % come back unchanged.
            string strQuery = String.Join("&", nvQueryStrings.AllKeys.Select(key => key + "=" + nvQueryStrings[key]).ToArray());
            // The passphrase is hashed to a 32-byte key, so it may be any length.
            return AES.Encrypt(strQuery, AES.DeriveKey(strKey));
        }

        public static NameValueCollection DecryptQueryStrings(string strEncrypted, string strKey)
        {
            // The same passphrase must be given as when encrypting; ParseQueryString URL-decodes
            // each pair on the way back.
            return HttpUtility.ParseQueryString(AES.Decrypt(strEncrypted, AES.DeriveKey(strKey)));
        }
    }

    public static class CommonMethods
    {
        public static bool CacheCheck(string strCacheKey)
        {
            // True only while an item is cached under the key; an expired or removed item gives
            // false.
            return HttpContext.Current.Cache[strCacheKey] != null;
        }
    }
}
