/*
 * Decrypts the transfer query string with PG_QUERYSTRING_KEY and branches on BankID. For BOB and
 * AXISHOLD it books a hold or release through the matching request class and writes the
 * HTML-encoded answer. For any other bank it rebuilds the query string and redirects to that
 * bank's URL. Any exception, including a refused plain query string, is logged and answered with
 * the same generic message.
 */
#region Using Directives
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using FT.GenericBL;
using FT.PG;
using FT.PGBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
#endregion

namespace FT.PaymentGateway
{
    // The page Submit hands the transfer to: a hold or release at BOB / AXISHOLD, else the bank's payment page.
    public class ProcessSendData : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                NameValueCollection nvTransfer;
                try
                {
                    nvTransfer = FT.TradingBL.CryptoQueryStringHandler.DecryptQueryStrings(Convert.ToString(Request.QueryString), ConfigManager.PG_QUERYSTRING_KEY);
                }
                catch
                {
                    nvTransfer = Request.QueryString;
                    if (nvTransfer["BankID"] == "BOB" || nvTransfer["BankID"] == "AXISHOLD")
                    {
                        // A plain query string is refused for BOB and AXISHOLD: the rethrow
                        // reaches the outer catch, so no hold or release is booked from
                        // unencrypted input.
                        throw;
                    }
                }

                string strBankId = Convert.ToString(nvTransfer["BankID"]);
                if (strBankId == "BOB" || strBankId == "AXISHOLD")
                {
                    // Any HoldRelease value other than "RELEASE", including a missing one, is
                    // treated as a hold.
                    int intTransType = (int)(nvTransfer["HoldRelease"] == "RELEASE" ? PGTransactionType.ReleaseType : PGTransactionType.HoldType);
                    Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                    // The reference number is "PS" followed by the scalar that stp_GetUniqueID
                    // returns.
                    string strTransRefNo = "PS" + Convert.ToString(db.ExecuteScalar("stp_GetUniqueID", 12));
                    // Amount is parsed with the invariant culture, so "1500.50" works whatever the
                    // server culture. A missing Amount throws and ends in the outer catch.
                    double dblAmount = Double.Parse(nvTransfer["Amount"], CultureInfo.InvariantCulture);
                    string strUserId = nvTransfer["UserID"], strGroupId = nvTransfer["GroupId"], strAccountNo = nvTransfer["AccountNo"];
                    string strAnswer = strBankId == "BOB"
                        ? new BOBPGRequest().SendDataToBOBAndUpdatedinDB(strBankId, strTransRefNo, strUserId, strGroupId, intTransType, strAccountNo, dblAmount, 0d, false, String.Empty, strUserId)
                        : new AXISPGRequest().SendDataToAXISAndUpdatedinDB(strBankId, strTransRefNo, strUserId, strGroupId, intTransType, strAccountNo, dblAmount, 0d, false, String.Empty, strUserId, nvTransfer["ProductId"]);
                    Response.Write(HttpUtility.HtmlEncode(strAnswer));
                }
                else
                {
                    // Values are URL-encoded but keys are passed as they are.
                    string strDetails = String.Join("&", nvTransfer.AllKeys.Select(key => key + "=" + HttpUtility.UrlEncode(nvTransfer[key])).ToArray());
                    // Passing false skips Response.End, whose ThreadAbortException would otherwise
                    // reach the catch below and be logged as a failure.
                    Response.Redirect(HttpHelper.GetBankURL(strBankId) + "?" + strDetails, false);
                }
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("ProcessSendData.aspx", "Page_Load", ex.ToString(), "PG");
                Response.Write("Unable to process your request");
            }
        }
    }
}
