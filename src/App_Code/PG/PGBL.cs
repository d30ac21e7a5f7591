/*
 * Payment-gateway plumbing: HttpHelper posts a body to a URL and returns the reply text, and reads
 * a bank's URL from the PG database. XMLGenerator builds a FundsTransaction element and StructGen
 * reads an attribute back out of XML, while ValidateVPA posts JSON to a gateway's URL.
 * BOBPGRequest and AXISPGRequest share one flow: record the request, post a form to the bank,
 * split the pipe-separated answer, and record the result with amounts in paise even when the post
 * failed.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using FT.GenericBL;
using FT.PG;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
#endregion

namespace FT.PG
{
    public enum PGProductType
    {
        IPOProduce = 7,
        MFProduce = 8
    }

    /// <summary>
    /// Names without "Type" form the TxnType sent to the bank: HoldType gives HOLD.
    /// </summary>
    public enum PGTransactionType
    {
        BalanceInquiryType = 1,
        HoldType = 2,
        ReleaseType = 3
    }

    public static class HttpHelper
    {
        public static string Post(string strURL, string strContentType, string strBody)
        {
            HttpWebRequest objWebRequest = (HttpWebRequest)WebRequest.Create(strURL);
            objWebRequest.Method = "POST";
            objWebRequest.ContentType = strContentType;
            byte[] arrBody = Encoding.UTF8.GetBytes(strBody);
            // The body is written and the stream closed before the response is requested.
            using (Stream stream = objWebRequest.GetRequestStream())
            {
                stream.Write(arrBody, 0, arrBody.Length);
            }
            // A failing HTTP status makes GetResponse throw a WebException, which callers catch.
            using (HttpWebResponse objWebResponse = (HttpWebResponse)objWebRequest.GetResponse())
            using (StreamReader reader = new StreamReader(objWebResponse.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public static string GetBankURL(string strBankId)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
            // Uses the first row of the first result set; a bank with no active row throws, inside
            // the callers' try blocks.
            return Convert.ToString(db.ExecuteDataSet("stp_GetActiveBankDetails", strBankId).Tables[0].Rows[0]["sBankURL"]);
        }
    }
}

namespace FT.PG.SendRequest
{
    public class XMLGenerator
    {
        public string AvailBalanceFundsTransaction(string strMsgType, string strProcCode, string strAccountType, string strTransRefNo, string strCustomerId, string strAccountNo, double dblAmount, string strCurrency, string strTransDateTime, char chReversal)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement xmlRequest = doc.CreateElement("FundsTransaction");
            xmlRequest.SetAttribute("MSGTYPE", strMsgType);
            xmlRequest.SetAttribute("PROCCODE", strProcCode);
            xmlRequest.SetAttribute("ACCTYPE", strAccountType);
            xmlRequest.SetAttribute("TRANREFNO", strTransRefNo);
            xmlRequest.SetAttribute("CUSTID", strCustomerId);
            xmlRequest.SetAttribute("ACCNO", strAccountNo);
            // Invariant format with two decimals, so 1234.5 gives "1234.50" whatever the server's
            // locale.
            xmlRequest.SetAttribute("AMOUNT", dblAmount.ToString("0.00", CultureInfo.InvariantCulture));
            xmlRequest.SetAttribute("CURRENCY", strCurrency);
            xmlRequest.SetAttribute("TRANDATETIME", strTransDateTime);
            xmlRequest.SetAttribute("REVERSAL", chReversal.ToString());
            doc.AppendChild(xmlRequest);
            // The result is the single element with no XML declaration.
            return doc.OuterXml;
        }

        public string CreateHTTPRequest(string strURL, string strRequestXML)
        {
            // Failures are not caught here and reach the caller.
            return HttpHelper.Post(strURL, "text/xml", strRequestXML);
        }
    }
}

namespace FT.PG.ReceiveRequest
{
    public class StructGen
    {
        public string GetAtrribute(string strXML, string strAttributeName)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strXML);
            // "//@name" finds the first attribute of that name anywhere in the document; none
            // gives an empty string, and text that isn't XML throws from LoadXml.
            XmlNode xmlAttribute = doc.SelectSingleNode("//@" + strAttributeName);
            return xmlAttribute != null ? xmlAttribute.Value : String.Empty;
        }
    }

    public class AllBankResponse
    {
        public DataTable GetOTACDetails(string strUserId, string strGroupId)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
            // Only the first result set is returned.
            return db.ExecuteDataSet("stp_PGGetOTACDetails", strUserId, strGroupId).Tables[0];
        }
    }
}

namespace FT.PGBL
{
    public static class PGCommonMethods
    {
        public static DataTable GetPGDownTime()
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
            return db.ExecuteDataSet("stp_PGGetDownTime").Tables[0];
        }

        public static string ValidateVPA(string strGatewayId, string strVPA, string strProductCode, Dictionary<string, string> dicOptions)
        {
            try
            {
                // Each option becomes a JSON property; vpa and productCode are set afterwards, so
                // they replace any same-named options.
                JObject objRequest = JObject.FromObject(dicOptions);
                objRequest["vpa"] = strVPA;
                objRequest["productCode"] = strProductCode;
                // The gateway's reply is returned as raw text.
                return HttpHelper.Post(HttpHelper.GetBankURL(strGatewayId), "application/json", objRequest.ToString(Newtonsoft.Json.Formatting.None));
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("PGCommonMethods", "ValidateVPA", ex.ToString(), "PG");
                // Any failure, including the URL lookup, is logged and turned into this "1|" reply
                // instead of an exception.
                return "1|UPI Id could not be validated now, please try again later.";
            }
        }
    }

    // Sends a balance inquiry, hold or release to the bank, and keeps the request and the bank's answer
    // (code|account|ledger|available|blocked|message, amounts in rupees) in PG_TRANSACTION.
    public class BOBPGRequest
    {
        public string SendDataToBOBAndUpdatedinDB(string strBankId, string strTransRefNo, string strUserId, string strGroupId, int intTransType, string strAccountNo, double dblAmount, double dblTransCharge, bool bIsThirdParty, string strRemarks, string strCreatedBy)
        {
            // Calls the shared flow with an empty product code.
            return SendDataToBankAndUpdatedinDB(strBankId, strTransRefNo, strUserId, strGroupId, intTransType, strAccountNo, dblAmount, strCreatedBy, String.Empty);
        }

        protected string SendDataToBankAndUpdatedinDB(string strBankId, string strTransRefNo, string strUserId, string strGroupId, int intTransType, string strAccountNo, double dblAmount, string strCreatedBy, string strProductCode)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
            // The request row is written before the post, so it exists even when the bank never
            // answers; if this call throws, nothing is posted.
            db.ExecuteScalar("stp_PGInsertBOBRequest", strBankId, strTransRefNo, strUserId, strGroupId, intTransType, strAccountNo, dblAmount, strProductCode, strCreatedBy);

            bool bTCPStatus = true;
            string[] arrResponse = new string[0];
            try
            {
                // For intTransType 2 this gives
                // "TxnType=HOLD&TransRefNo=...&AccountNo=...&Amount=1500.00"; a value outside 1 to
                // 3 is sent as its number, such as "4".
                string strRequest = "TxnType=" + ((PGTransactionType)intTransType).ToString().Replace("Type", String.Empty).ToUpper()
                    + "&TransRefNo=" + HttpUtility.UrlEncode(strTransRefNo) + "&AccountNo=" + HttpUtility.UrlEncode(strAccountNo)
                    + "&Amount=" + dblAmount.ToString("0.00", CultureInfo.InvariantCulture);
                arrResponse = HttpHelper.Post(HttpHelper.GetBankURL(strBankId), "application/x-www-form-urlencoded", strRequest).Trim().Split('|');
            }
            catch (Exception ex)
            {
                // A URL lookup error, a connection error and an HTTP error status all end here
                // with an empty answer.
                bTCPStatus = false;
                FT.LogWriter.WriteLog("BOBPGRequest", "SendDataToBankAndUpdatedinDB", ex.ToString(), "PG");
            }

            // Only an answer of at least six fields with code "000" counts as received.
            bool bResponseRecd = arrResponse.Length >= 6 && arrResponse[0] == "000";
            // "000|123|1500.50|1200|300.50|OK" gives message "OK"; fewer than six fields give the
            // fixed text.
            string strMessage = arrResponse.Length >= 6 ? arrResponse[5] : "No answer from the bank.";
            // The update runs after every attempt; failed ones store zero amounts.
            db.ExecuteScalar("stp_PGUpdateBOBResponse", strBankId, strTransRefNo, bTCPStatus, bResponseRecd,
                ToPaise(arrResponse, 2), ToPaise(arrResponse, 3), ToPaise(arrResponse, 4), strMessage);
            return strMessage;
        }

        private static long ToPaise(string[] arrResponse, int intIndex)
        {
            double dblAmount;
            // Rupees become paise: "1500.50" gives 150050, and "1,500.50" parses too because
            // NumberStyles.Any allows thousands separators; a missing or unparsable field gives 0.
            return arrResponse.Length > intIndex && Double.TryParse(arrResponse[intIndex], NumberStyles.Any, CultureInfo.InvariantCulture, out dblAmount) ? (long)Math.Round(dblAmount * 100) : 0;
        }
    }

    public class AXISPGRequest : BOBPGRequest
    {
        public string SendDataToAXISAndUpdatedinDB(string strBankId, string strTransRefNo, string strUserId, string strGroupId, int intTransType, string strAccountNo, double dblAmount, double dblTransCharge, bool bIsThirdParty, string strRemarks, string strCreatedBy, string strProductCode)
        {
            // Same flow as BOB, passing the product code through.
            return SendDataToBankAndUpdatedinDB(strBankId, strTransRefNo, strUserId, strGroupId, intTransType, strAccountNo, dblAmount, strCreatedBy, strProductCode);
        }
    }
}

namespace FT.WEBBL
{
    public static class CommonMethods
    {
        public static bool IsValidJSONString(string strInput)
        {
            string strText = (strInput ?? String.Empty).Trim();
            // A quick shape check: after trimming, the text must start and end with matching
            // braces or brackets; null counts as empty and fails.
            if (!(strText.StartsWith("{") && strText.EndsWith("}")) && !(strText.StartsWith("[") && strText.EndsWith("]")))
            {
                return false;
            }
            try
            {
                // Only a full parse proves the text is valid JSON.
                JToken.Parse(strText);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
