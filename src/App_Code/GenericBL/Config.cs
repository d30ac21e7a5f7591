/*
 * Static accessors for configuration. PGConfigManager loads every row returned by
 * stp_PGGetSettings into a dictionary cached in HttpContext.Items and answers each property from
 * it. ConfigManager, GenericConfigManager and MFConfigManager read web.config appSettings through
 * the shared ConfigManager.GetAppSetting. Missing values come back as empty strings, or 0 for the
 * integer settings, so none of the string properties returns null.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Data;
#endregion

namespace FT.GenericBL
{
    // The PG administrator's settings (table PG_SETTINGS), read once a request.
    public static class PGConfigManager
    {
        /// <summary>
        /// Each property calls GetSetting on every access. Within a request, only the first call
        /// that finds no cached dictionary queries the database.
        /// </summary>
        public static string PG_SEPERATOR_AMOUNT { get { return GetSetting("PG_SEPERATOR_AMOUNT"); } }
        public static string ATOM_MINIMUM_AMOUNT { get { return GetSetting("ATOM_MINIMUM_AMOUNT"); } }
        public static string PG_CHECK_BALANCE_LINK_TEXT { get { return GetSetting("PG_CHECK_BALANCE_LINK_TEXT"); } }
        public static string PG_BLOCKED_AMOUNT_TEXT { get { return GetSetting("PG_BLOCKED_AMOUNT_TEXT"); } }
        public static string PG_AVAILABLE_BALANCE_TEXT { get { return GetSetting("PG_AVAILABLE_BALANCE_TEXT"); } }
        public static string PG_LEDGER_BALANCE_TEXT { get { return GetSetting("PG_LEDGER_BALANCE_TEXT"); } }
        public static string PG_RELEASABLE_AMOUNT_TEXT { get { return GetSetting("PG_RELEASABLE_AMOUNT_TEXT"); } }
        public static string PG_SIB_CHECKBALANCE { get { return GetSetting("PG_SIB_CHECKBALANCE"); } }
        public static string PG_HOLD_EXPIRY_DAYS { get { return GetSetting("PG_HOLD_EXPIRY_DAYS"); } }
        public static string WAVE_PRIMARY_PG_OPTION { get { return GetSetting("WAVE_PRIMARY_PG_OPTION"); } }
        public static string PG_EXTERNAL_FUND_TRANSFER_STATUS { get { return GetSetting("PG_EXTERNAL_FUND_TRANSFER_STATUS"); } }
        public static string PG_EXTERNAL_FUND_TRANSFER_URL { get { return GetSetting("PG_EXTERNAL_FUND_TRANSFER_URL"); } }
        public static string PG_SHOW_PG_ACTIVEBANKS_LINK_IN_IWIN { get { return GetSetting("PG_SHOW_PG_ACTIVEBANKS_LINK_IN_IWIN"); } }
        public static string PG_RALLETIX_SIBHOLD { get { return GetSetting("PG_RALLETIX_SIBHOLD"); } }
        public static string PG_TransactionCharge_DisplayName { get { return GetSetting("PG_TransactionCharge_DisplayName"); } }
        public static string PG_TransactionCharge { get { return GetSetting("PG_TransactionCharge"); } }
        public static string PG_TransactionCharge_Included { get { return GetSetting("PG_TransactionCharge_Included"); } }
        public static string PG_TransactionCharge_Display { get { return GetSetting("PG_TransactionCharge_Display"); } }
        public static string PG_FUND_TRANSFER_MAX_AMT_ALLOWED { get { return GetSetting("PG_FUND_TRANSFER_MAX_AMT_ALLOWED"); } }
        public static string PG_ALLOW_NON_SYSTEM_PRODUCT { get { return GetSetting("PG_ALLOW_NON_SYSTEM_PRODUCT"); } }
        public static string PG_EXCHANGES_ALLOWED { get { return GetSetting("PG_EXCHANGES_ALLOWED"); } }
        public static string PG_FUNDTRANSFER_IPO_OR_MF_PRODUCT_DISPLAY { get { return GetSetting("PG_FUNDTRANSFER_IPO_OR_MF_PRODUCT_DISPLAY"); } }
        public static string PG_ALLOWEDBANKS { get { return GetSetting("PG_ALLOWEDBANKS"); } }
        public static string UCOHOLD_PG_BUTTON_CAPTION { get { return GetSetting("UCOHOLD_PG_BUTTON_CAPTION"); } }
        public static string PG_BOB_DISPLAY_RELEASABLE_AMOUNT { get { return GetSetting("PG_BOB_DISPLAY_RELEASABLE_AMOUNT"); } }
        /// <summary>
        /// Integer settings go through GetIntSetting, so a missing or non-numeric value yields 0
        /// instead of throwing.
        /// </summary>
        public static int PG_BOB_REQUEST_DBPOLL_COUNT { get { return GetIntSetting("PG_BOB_REQUEST_DBPOLL_COUNT"); } }
        public static int PG_BOB_REQUEST_SLEEP_INTERVAL { get { return GetIntSetting("PG_BOB_REQUEST_SLEEP_INTERVAL"); } }
        public static string SIB_BLKREASON_CODE { get { return GetSetting("SIB_BLKREASON_CODE"); } }
        public static string SIB_SERVER_NAME { get { return GetSetting("SIB_SERVER_NAME"); } }
        public static string PG_PROXY_IP { get { return GetSetting("PG_PROXY_IP"); } }
        public static string PG_PROXY_PORT { get { return GetSetting("PG_PROXY_PORT"); } }
        public static string PG_PROXY_USERNAME { get { return GetSetting("PG_PROXY_USERNAME"); } }
        public static string PG_PROXY_PWD { get { return GetSetting("PG_PROXY_PWD"); } }
        public static string PG_UPIRAZORPAY_VPA_VALIDATE { get { return GetSetting("PG_UPIRAZORPAY_VPA_VALIDATE"); } }

        private static int GetIntSetting(string strKey)
        {
            int intValue;
            // TryParse with the default integer style accepts surrounding white space: " 12" gives
            // 12, while "" or "5s" gives 0.
            return Int32.TryParse(GetSetting(strKey), out intValue) ? intValue : 0;
        }

        private static string GetSetting(string strKey)
        {
            // Outside a request, HttpContext.Current is null and nothing is cached, so every call
            // reloads the whole table.
            Dictionary<string, string> dicSettings = HttpContext.Current != null ? HttpContext.Current.Items["PGSettings"] as Dictionary<string, string> : null;
            if (dicSettings == null)
            {
                dicSettings = new Dictionary<string, string>();
                try
                {
                    Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                    foreach (DataRow dr in db.ExecuteDataSet("stp_PGGetSettings").Tables[0].Rows)
                    {
                        // Duplicate sKey rows do not throw, because the indexer keeps the last
                        // value read.
                        dicSettings[Convert.ToString(dr["sKey"])] = Convert.ToString(dr["sValue"]);
                    }
                    // The dictionary is cached only after the whole load succeeds. If the query
                    // throws, this call uses whatever was read so far, and the next call queries
                    // again.
                    if (HttpContext.Current != null)
                    {
                        HttpContext.Current.Items["PGSettings"] = dicSettings;
                    }
                }
                catch (Exception ex)
                {
                    // A failure is only logged, and the caller then gets "" for any key not read.
                    FT.LogWriter.WriteLog("PGConfigManager", "GetSetting", ex.ToString(), "PG");
                }
            }
            string strValue;
            // The default comparer is case-sensitive, so each property's key must match sKey
            // exactly.
            return dicSettings.TryGetValue(strKey, out strValue) ? strValue : String.Empty;
        }
    }

    // web.config appSettings; a missing key reads as "".
    public static class ConfigManager
    {
        public static string GENERATE_CIPHER_CAPTION { get { return GetAppSetting("GENERATE_CIPHER_CAPTION"); } }
        public static string ECIPHER_PASSWORD_CAPTION { get { return GetAppSetting("ECIPHER_PASSWORD_CAPTION"); } }
        public static string AUTHENTICATE_BUTTON_CAPTION { get { return GetAppSetting("AUTHENTICATE_BUTTON_CAPTION"); } }
        public static string CSS_NETNET_FOLDER_PATH { get { return GetAppSetting("CSS_NETNET_FOLDER_PATH"); } }
        public static string CSS_FOLDER_PATH { get { return GetAppSetting("CSS_FOLDER_PATH"); } }
        public static string ERROR_MESSAGE_TITLE { get { return GetAppSetting("ERROR_MESSAGE_TITLE"); } }
        public static string PAGE_HEADER_TITLE { get { return GetAppSetting("PAGE_HEADER_TITLE"); } }
        public static string RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE { get { return GetAppSetting("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE"); } }
        public static string RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE { get { return GetAppSetting("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE"); } }
        public static string XPLAZA_ACTIVE_STATUS { get { return GetAppSetting("XPLAZA_ACTIVE_STATUS"); } }
        public static string PG_TRANNO_PREDECESSOR { get { return GetAppSetting("PG_TRANNO_PREDECESSOR"); } }
        public static string BELNOLIA_TPSSO_MEMBERID { get { return GetAppSetting("BELNOLIA_TPSSO_MEMBERID"); } }
        public static string PG_AES256_KEY { get { return GetAppSetting("PG_AES256_KEY"); } }
        public static string PG_AES128_KEY { get { return GetAppSetting("PG_AES128_KEY"); } }
        public static string PG_QUERYSTRING_KEY { get { return GetAppSetting("PG_QUERYSTRING_KEY"); } }

        internal static string GetAppSetting(string strKey)
        {
            // This is internal so GenericConfigManager and MFConfigManager share the same lookup.
            // Values are returned untrimmed.
            return ConfigurationManager.AppSettings[strKey] ?? String.Empty;
        }
    }

    public static class GenericConfigManager
    {
        /// <summary>
        /// These values are passed to DatabaseFactory.CreateDatabase, which takes the name of a
        /// configured database connection.
        /// </summary>
        public static string PG_CONN_STRING { get { return ConfigManager.GetAppSetting("PG_CONN_STRING"); } }
        public static string WEBADMIN_CONN_STRING { get { return ConfigManager.GetAppSetting("WEBADMIN_CONN_STRING"); } }

        public static Dictionary<string, string> SSO_PRODUCT_LIST
        {
            get
            {
                // The list is split on commas with empty entries dropped, then trimmed and
                // upper-cased. Distinct runs before ToDictionary so repeats cannot throw: "abc,
                // ABC,,xyz" gives keys ABC and XYZ, each mapped to itself. An entry of only spaces
                // survives as the key "". A new dictionary is built on every access.
                return ConfigManager.GetAppSetting("SSO_PRODUCT_LIST").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim().ToUpper()).Distinct().ToDictionary(s => s, s => s);
            }
        }
    }

    public static class MFConfigManager
    {
        public static bool IS_ONLY_RTA_DIRECT_TRANSFER_MODE
        {
            // Only "true" in any letter case, with surrounding spaces allowed, counts as true. A
            // missing key reads as "", which is false.
            get { return ConfigManager.GetAppSetting("IS_ONLY_RTA_DIRECT_TRANSFER_MODE").Trim().ToUpper() == "TRUE"; }
        }
    }
}
