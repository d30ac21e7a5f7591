/*
 * Drives an ASP.NET fund transfer page. A logged-in user picks a product, a payment option (net
 * banking, debit card or UPI), a bank or gateway, a mapped bank and an account, then submits an
 * amount. That choice is packed into an encrypted query string for ProcessSendData.aspx. Page_Load
 * checks the session against the product in Session["Product"], works out which options are
 * licensed and starts a cascade in which each handler fills the next list by calling it directly.
 * Lookups are shared through session entries such as "ProductMaster", "BankProductMapping",
 * "BankList" and "dsUPIGateway", so the fill methods depend on running in that order. For some
 * hold banks the page also fetches live balances and derives ledger, blocked and releasable
 * amounts.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net;
using System.Data.SqlClient;
using System.Globalization;

using Microsoft.Practices.EnterpriseLibrary.Data;

using FT.PG.SendRequest;
using FT.PG.ReceiveRequest;
using FT.PG.ATOM;

using System.Threading;
using FT.TradingBL;
using System.Data.SqlTypes;
using FT.PG;
using FT.PGBL;
using FT.GenericBL;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
#endregion

namespace FT.PaymentGateway
{
    /// <summary>
    /// Page code-behind. The IRequiresSessionState marker gives it read-write access to session
    /// state, which it uses for the user identity, the product code and the cached lookup tables
    /// that the fill methods pass to each other.
    /// </summary>
    public class SendDataPG : BasePage, IRequiresSessionState
    {
        #region Controls

        /// <summary>
        /// Server controls declared in the page markup, matched to these fields by ID, so a rename
        /// must be made in both places. Rows named tr... are toggled in two ways. Visible stops a
        /// row from rendering at all. The CSS display style keeps the row in the page so client
        /// script can show or hide it.
        /// </summary>
        protected FTWebControl.FTWebLiteral lblBrokerAc;
        protected HtmlHead Head1;
        protected HtmlInputHidden hidFlag;
        protected ScriptManager smSendDataPG;
        protected UserControls_PopupHeader PopupHeader1;
        protected HtmlInputHidden hdWinWidth;
        protected HtmlInputHidden hdWinHeight;
        protected HtmlInputHidden hdBank;
        /// <summary>
        /// Target URL for the submit step. cmdAdd_ServerClick takes the part after '?', adds
        /// hold/release, user, group and agency values, and replaces it with an encrypted
        /// ProcessSendData.aspx URL. For a TECHVIEW mapped bank, cmbMappedBank_selectedIndexChanged
        /// rewrites it to SendDataTechProcess.aspx instead.
        /// </summary>
        protected HtmlInputHidden hdUrl;
        protected HtmlInputHidden hdManagerId;
        protected HtmlInputHidden hdTransactionId;
        /// <summary>
        /// Holds Session["SessionID"] on first load; Page_Load compares it with the session id
        /// looked up for the user to accept or reject the request.
        /// </summary>
        protected HtmlInputHidden hdKey;
        protected HtmlInputHidden hdProduct;
        protected HtmlInputHidden hdUserGroupId;
        protected HtmlInputHidden hdUserID;
        protected HtmlInputHidden hdInterfaceType;
        protected HtmlInputHidden hdContent;
        protected HtmlInputHidden hdAgencyDetails;
        protected HtmlInputHidden hdTotalAmount;
        /// <summary>
        /// Fifth part of the selected gateway or mapped-bank value. "1" makes
        /// cmbMappedBank_selectedIndexChanged show and fill the account list. CheckLicenses also
        /// sets it to "1" when UPI becomes the default option.
        /// </summary>
        protected HtmlInputHidden hdBlockThirdParty;
        protected HtmlInputHidden hdPeriodicity;
        protected HtmlInputHidden hdBankBrokerCode;
        protected HtmlInputHidden hidExpiryDate;
        protected HtmlInputHidden hidCurrentDate;
        protected HtmlInputHidden hidExpiryRange;
        protected HtmlInputHidden hidManagerVersion;
        protected HtmlInputHidden hidDefaultBank;
        protected HtmlInputHidden hidHoldExpiryDate;
        /// <summary>
        /// Full "#^#"-joined value of the chosen mapped bank, debit gateway or UPI gateway. It is
        /// left empty when several mapped banks exist, so one must be picked before submitting.
        /// </summary>
        protected HtmlInputHidden hidMappedBank;
        protected HtmlInputHidden hdBankListUrl;
        protected HtmlInputHidden hidIncludeTransCharge;
        protected HtmlInputHidden hidATOMPGAmt;
        protected HtmlInputHidden hidATOMPGErrMsg;
        protected HtmlInputHidden hidErrMsgTitle;
        /// <summary>
        /// Bank id and S2S flag pairs from FillS2SBankDetails in the form id|flag$id|flag, filled
        /// only for the DIRECT product.
        /// </summary>
        protected HtmlInputHidden hidS2SValue;
        /// <summary>
        /// Product balance from GetBalanceAmount formatted with "#0,0.00". It is set back to a
        /// formatted zero on first load and when the form is fully cleared.
        /// </summary>
        protected HtmlInputHidden hidAvailableBal;
        protected HtmlInputHidden hidCSSFileName;
        protected HtmlInputHidden hdNetBankingShow;
        protected HtmlInputHidden hdDebitCardShow;
        protected HtmlInputHidden hdUPIShow;
        protected HtmlInputHidden hidSIBHoldErrMsg;
        /// <summary>
        /// Mirror of the external fund transfer switch. When it is "ON" the bank controls are
        /// hidden and hidExFundTransferURL and hidTPSSOMemberId carry the external URL and member
        /// id instead.
        /// </summary>
        protected HtmlInputHidden hidExFundTransferStatus;
        protected HtmlInputHidden hidExFundTransferURL;
        protected HtmlInputHidden hidTPSSOMemberId;
        protected HtmlInputHidden hdBankCode;
        /// <summary>
        /// Upper amount limit handed to the client: the configured maximum, or 20000000 when the
        /// setting is null or blank.
        /// </summary>
        protected HtmlInputHidden hdMaxAmt;
        protected Label Label1;
        protected FTWebControl.FTWebLabel lblCipherMsg;
        protected HtmlGenericControl divDisplayCipher;
        protected HtmlInputPassword txtOtp;
        protected Button btnAuth;
        protected Button btnCancl;
        protected FTWebControl.FTWebLinkButton hpGenerateCipher;
        protected HtmlGenericControl divGenCipher;
        protected FTWebControl.FTWebLiteral tnc;
        protected HtmlGenericControl divDisclaimer;
        protected HtmlGenericControl divpopupSecondLevelAuth;
        protected Label lblPaymentOption;
        protected HtmlTableRow trPaymentOptionLabel;
        protected UpdatePanel UpdatePanel1;
        protected RadioButton rdNetBanking;
        protected RadioButton rdDebitCard;
        protected RadioButton rdUPI;
        protected HtmlGenericControl trPaymentOption;
        protected FTWebControl.FTWebLabel Label2;
        protected DropDownList cmbPeriodicity;
        protected FTWebControl.FTWebLabel bank;
        protected DropDownList cmbBank;
        protected HtmlGenericControl trBank;
        protected FTWebControl.FTWebLabel lblGateway;
        protected DropDownList cmbGateway;
        protected HtmlGenericControl trPGGateway;
        protected FTWebControl.FTWebLabel bank1;
        protected DropDownList cmbMappedBank;
        protected HtmlGenericControl trMappedBanks;
        protected FTWebControl.FTWebLabel lblSelBankAcct;
        protected DropDownList ddlBankacct;
        protected HtmlGenericControl trAccountNo;
        protected FTWebControl.FTWebLabel FTWebLabel10;
        protected RadioButton rdLien;
        protected RadioButton rdUnlien;
        protected HtmlGenericControl trLienUnLien;
        protected FTWebControl.FTWebLabel lblHoldExpiryDate;
        protected HtmlGenericControl tdlblExDt;
        protected DateTimePickerUC DateTimePickerUC1;
        protected HtmlGenericControl tdExDt;
        protected Label lblDateRange;
        protected HtmlGenericControl trExpiryDate;
        protected DropDownList ddlUPIGateway;
        protected HtmlGenericControl trUPIGateway;
        protected HtmlInputText txtUPIID;
        protected HtmlGenericControl trUPIID;
        protected Label lblValidateVPAMsg;
        protected LinkButton lnkValidateVPA;
        protected HtmlGenericControl trUPIValidation;
        protected FTWebControl.FTWebLabel ftwlFundAvail;
        protected HtmlInputText txtFundAvail;
        protected FTWebControl.FTWebButton btnGetFundAvailable;
        protected HtmlGenericControl trFundAvailable;
        protected FTWebControl.FTWebLabel FTWebLabel1;
        protected HtmlInputText txtSIBFundAvail;
        protected FTWebControl.FTWebButton btnGetSIBFundAvailable;
        protected HtmlGenericControl trSIBFundAvailable;
        protected LinkButton lnkCheckBlkAmt;
        protected FTWebControl.FTWebLabel ftwlAmtLedger;
        protected FTWebControl.FTWebLabel ftwlAmtLedgerVal;
        protected HtmlGenericControl trAmtLedger;
        protected FTWebControl.FTWebLabel ftwlAvailBal;
        protected FTWebControl.FTWebLabel ftwlAvailBalVal;
        protected HtmlGenericControl trAvailBal;
        protected FTWebControl.FTWebLabel ftwlAmtBlk;
        protected FTWebControl.FTWebLabel ftwlAmtBlkVal;
        protected HtmlGenericControl trBlockAmt;
        protected FTWebControl.FTWebLabel ftwlAmtReleasable;
        protected FTWebControl.FTWebLabel ftwlAmtReleasableVal;
        protected HtmlGenericControl trAmtReleasable;
        protected HtmlGenericControl trAmtBlk;
        protected HtmlGenericControl divBankingDetails;
        protected FTWebControl.FTWebLabel FTWebLabel2;
        protected HtmlInputText txtAmount;
        protected HtmlGenericControl trAmount;
        protected FTWebControl.FTWebLabel ftwlTransCharge;
        protected HtmlInputText txtTransCharge;
        protected HtmlGenericControl trTransCharge;
        protected FTWebControl.FTWebLabel ftwlTotalAmt;
        protected HtmlInputText txtTotalAmt;
        protected HtmlGenericControl trTotalAmount;
        protected FTWebControl.FTWebButton cmdAdd;
        protected FTWebControl.FTWebButton cmdCancel;
        protected HtmlGenericControl lblBOBBankResponse;
        protected HtmlGenericControl trBOBBankResponse;
        protected Label lblPayOutDisableMsg;
        protected LinkButton lnkbtnActiveBanks;
        protected HtmlGenericControl divPaymentDetailsSubmitBtn;
        protected HtmlGenericControl divDownloadLink;
        protected HtmlGenericControl divBankBanner;
        protected Label lblPGDOWNMsg;
        protected HtmlGenericControl spnUPILicenseMessage;
        protected HtmlGenericControl divUPILicenseMessage;
        protected HtmlGenericControl spnBOMissingError;
        protected HtmlGenericControl divMissingErrorSecVisible;
        protected Repeater rptrAvailBanks;
        protected HtmlGenericControl divPaymentDetails;
        protected HtmlGenericControl trPaymentDetails;
        protected HtmlGenericControl CustArea11;
        protected PageMenuMUC PageMenuUC1;
        protected HtmlForm frmSendDataPGA;
        protected Literal lblProcessOpen;
        protected Literal lblBlankAccountNoMsg;
        protected Literal lblHidePopUpHdr;
        protected Literal lblSIBHoldErrorMsg;

        #endregion

        #region Global Variable

        /// <summary>
        /// strKey is the id taken from Session["SessionID"]; strSessionKey is the id looked up for
        /// the user. The first load is accepted only when the two are equal, except for IPO and
        /// MUTUALFUND, which skip the comparison.
        /// </summary>
        private string strKey;
        private string strGroupID;
        private string strManagerId;
        private string strSessionKey;
        protected bool IsMobileRequest;
        protected bool IsTabletRequest;
        /// <summary>
        /// Page-wide fetcher on the PG connection string. It is created in every Page_Load, which
        /// in ASP.NET runs before postback events, so handlers can use it for the product, gateway
        /// and mapping queries. cmbMappedBank_selectedIndexChanged replaces it with a fetcher on
        /// the user's PGWDB connection when reading a broker code.
        /// </summary>
        private GenericDBManipulation.DataFetcher df;
        /// <summary>
        /// Collects the product, group and manager values passed in, so they go into the PG log as
        /// one entry during first-load checks.
        /// </summary>
        private System.Text.StringBuilder sb;
        private Dictionary<string, string> dicAccNoCustId;
        /// <summary>
        /// Logged-in user. On postbacks Page_Load does not set it, so each method that needs it
        /// loads it from SessionManager when it is still null.
        /// </summary>
        private FT.TradingBL.User objUser;
        /// <summary>
        /// Periodicity whose balance GetBalanceAmount picked as the minimum.
        /// GetDepositAndHoldAmtFromFundsView filters on it, so GetBalanceAmount must run first in
        /// the same request, as FetchBalanceFromBank does.
        /// </summary>
        private long intPeriodicityToReleaseFrom;
        /// <summary>
        /// Result of the last UPI mapping check. CheckUPIExistsInProductMapped returns it unchanged
        /// when the mapping table comes back empty.
        /// </summary>
        private bool bCheckUPIExistsInProductMapped;
        /// <summary>
        /// License flags set by CheckLicenses. Net banking is set when any allowed bank is left
        /// after removing the gateway license names. Debit is set when an allowed entry contains
        /// ATOMPGDC, and UPI when one contains UPI. bIsDebitCardShow also needs an ATOMPGDC row in
        /// the product mapping.
        /// </summary>
        private bool bIsNetBankingLicense;
        private bool bIsDebitLicense;
        private bool bIsUPILicense;
        private bool bIsDebitCardShow;

        private string strProduct = String.Empty;

        private string _passwordCaption = String.Empty;
        protected string strCSS = String.Empty;
        protected string strAvailableBal = String.Empty;

        /// <summary>
        /// OTP1 message text, read when the page object is created and shown in Label1.
        /// </summary>
        protected string strOtpMsg = MsgManager.GetMsgCodeValue("OTP1");
        private System.Globalization.NumberFormatInfo info = new System.Globalization.NumberFormatInfo();
        /// <summary>
        /// Upper-cased amount format setting. INDIAN and GLOBAL switch strFormatter to a grouped
        /// pattern in Page_Load. Only INDIAN also uses the 3-then-2 grouping held in info when
        /// balances are displayed.
        /// </summary>
        private string strFormat = PGConfigManager.PG_SEPERATOR_AMOUNT.ToUpper();
        private string strFormatter = "0.00";
        /// <summary>
        /// Payment option code: "NB", "DC" or "UP". CheckLicenses sets a default and the configured
        /// primary option may override it on first load. Fields start fresh on every request, so on
        /// a postback it holds only what CheckLicenses sets during that request.
        /// </summary>
        string strBankingOption = String.Empty;
        /// <summary>
        /// Cleared by CheckLicenses when no usable payment option exists. This stops Page_Load from
        /// loading bank mappings and products.
        /// </summary>
        private bool bIsBankingAllowed = true;

        #endregion

        #region Page Initialization

        /// <summary>
        /// Runs before Page_Load and marks the response as not cacheable, so returning to the page
        /// fetches fresh balances and bank lists rather than a stored copy.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            Page.Response.Cache.SetCacheability(HttpCacheability.NoCache);//Sets the Cache-Control header to no-cache
            Page.Response.Cache.SetNoStore();//Sets the Cache-Control header to no-store
            // An absolute expiry one day in the past makes the response stale as soon as it
            // arrives.
            Page.Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
            Page.Response.Expires = 0; //Sets the proxy server caching to expire immediately
            Response.CacheControl = "no-cache"; //Sets the Cache-Control HTTP header to no-cache

        }

        #endregion

        #region Page load Event

        /// <summary>
        /// Runs on every request. The first load validates the session, sets up licenses, products
        /// and banks, and starts the dropdown cascade. The settings below the IsPostBack block,
        /// such as the transaction charge, external mode and maximum amount, are applied again on
        /// every postback.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 Page_Load Start:", "", "PG");
                IsMobileRequest = FT.Utility.IsMobileDevice();
                IsTabletRequest = FT.Utility.IsTabletDevice();
            
                strCSS = FT.Utility.IncludeCSS("Grid");
                hpGenerateCipher.Text = ConfigManager.GENERATE_CIPHER_CAPTION;

                // PG43 text with each {0} placeholder replaced by ATOM_MINIMUM_AMOUNT; for a
                // minimum of 100 every "{0}" becomes "100". The text and the bare minimum both go
                // into hidden fields for client script.
                hidATOMPGErrMsg.Value = FT.GenericBL.MsgManager.GetMsgCodeValue("PG43");
                hidATOMPGErrMsg.Value = hidATOMPGErrMsg.Value.Replace("{0}", FT.GenericBL.PGConfigManager.ATOM_MINIMUM_AMOUNT);
                hidATOMPGAmt.Value = FT.GenericBL.PGConfigManager.ATOM_MINIMUM_AMOUNT;

                passwordCaption = ConfigManager.ECIPHER_PASSWORD_CAPTION;
                // Label1 shows the OTP1 text loaded with the page object.
                Label1.Text = strOtpMsg.ToString();
                
                lblBlankAccountNoMsg.Text = "";
                lblSIBHoldErrorMsg.Text = "";

                lnkCheckBlkAmt.Text = PGConfigManager.PG_CHECK_BALANCE_LINK_TEXT;
                ftwlAmtBlk.Text  = PGConfigManager.PG_BLOCKED_AMOUNT_TEXT;
                ftwlAvailBal.Text = PGConfigManager.PG_AVAILABLE_BALANCE_TEXT;
                ftwlAmtLedger.Text = PGConfigManager.PG_LEDGER_BALANCE_TEXT;
                ftwlAmtReleasable.Text = PGConfigManager.PG_RELEASABLE_AMOUNT_TEXT;
            
                // Group sizes 3 then 2 give Indian-style grouping when strFormat is INDIAN. For
                // example, 1234567.5 formatted with "#0,0.00" and this info reads 12,34,567.50.
                info.NumberGroupSizes = new int[] { 3, 2 };

                // Only these two settings switch to the grouped pattern. Any other value keeps
                // "0.00", which prints amounts without separators.
                if (strFormat == "INDIAN" || strFormat == "GLOBAL")
                {
                    strFormatter = "#0,0.00";
                }
            
                trBOBBankResponse.Visible = false;
                hidErrMsgTitle.Value = ErrorMessageTitle;

                // Injects a script call that hides the popup header, passing the culture-specific
                // page title. Tablets keep the header.
                if (!IsTabletRequest)
                {
                    lblHidePopUpHdr.Text = "<script language='javascript'>HidePopUpHeader('" + FT.GenericBL.ResourceManager.GetCultureSpecificNames(PageHeaderTitle) + "');</script>";
                }

                // To check whether to show or hide the SIB HOLD check balance row
                if (PGConfigManager.PG_SIB_CHECKBALANCE == "OFF")
                {
                    trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                    
                }

                #region WMS Changes
                // Starts hidden; it is shown for SIBHOLD when RALLETIX SIB hold is on.
                trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");

                #endregion
                
                btnAuth.Text = ConfigManager.AUTHENTICATE_BUTTON_CAPTION;
                //account no and customerid for allowed accounts for that user and bank (dictionary object)
                dicAccNoCustId = new Dictionary<string, string>();
                // A fresh fetcher for each request; the finally block at the end of this method
                // closes it if it is still connected.
                df = new GenericDBManipulation.DataFetcher(GenericConfigManager.PG_CONN_STRING);
                // Read from the session on every request, postbacks included, so handlers and
                // stored procedure calls use the current session's user and group.
                hdUserID.Value = Convert.ToString(Session["UserID"]);
                hdUserGroupId.Value = Convert.ToString(Session["GroupId"]).Trim();
                // First-load setup. Postbacks skip straight to the common settings after this
                // block.
                if (!IsPostBack)
                {
                    // Focus starts on the product list and the shown balance starts at zero with
                    // the default stylesheet; the product and API checks below may change the
                    // stylesheet.
                    cmbPeriodicity.Focus();
                    hidAvailableBal.Value = 0.ToString("#0,0.00");
                    hidCSSFileName.Value = CSSFolder + "styles.css";
                    //if the QS is encrypted then we need to decrypt and use
                    string strDecryptTemp = string.Empty;
                    // The query string may arrive encrypted with either of two AES variants.
                    // Decrypt is tried first, then Decrypt16. If both throw, the raw query string
                    // is used as it stands.
                    try
                    {
                        strDecryptTemp = AES.Decrypt(Convert.ToString(Request.QueryString));
                    }
                    catch
                    {
                        try
                        {
                            strDecryptTemp = AES.Decrypt16(Convert.ToString(Request.QueryString));

                        }
                        catch
                        {
                            strDecryptTemp = string.Empty;
                        }

                    }
                    string strQstring = string.Empty;
                    if (strDecryptTemp != string.Empty)
                    {
                        strQstring = strDecryptTemp;
                    }
                    else
                    {
                        strQstring = Convert.ToString(Request.QueryString);
                    }

                    // The same parameters are re-encrypted with the PG query string key. They are
                    // used for the bank list page link and kept in Session["PGQueryStringParams"].
                    hdBankListUrl.Value = "PGBankMaster.aspx" + "?" + GetEncryptedPGQueryString(strQstring);
                    
                    Session["PGQueryStringParams"] = GetEncryptedPGQueryString(strQstring);
                  
                    // Dependent rows start hidden until a product and bank are chosen; the cascade
                    // started later shows them as needed.
                    trMappedBanks.Visible = false;
                    hidMappedBank.Value = String.Empty;
                    trAccountNo.Visible = false;
                    trLienUnLien.Visible = false;
                    trExpiryDate.Visible = false;

                    HtmlGenericControl custDisclaimer = null;

                    sb = new System.Text.StringBuilder();
                    dicAccNoCustId = new Dictionary<string, string>();
                    string strErrMsg = String.Empty;
                    string strUserId = Convert.ToString(Session["UserID"]);
                    bool bStatus = true;

                    hdUrl.Value = String.Empty;
                    // LogErrorAndRedirect redirects without ending the response. The explicit
                    // return is what stops the rest of Page_Load from running when no user id is
                    // in the session.
                    if (Session["UserID"] == null || Convert.ToString(Session["UserID"]) == String.Empty)
                    {
                        strErrMsg = "UserID passed in QueryString is invalid";
                        LogErrorAndRedirect(df, "SendDataPG.aspx", "Page Load", strErrMsg, "Unauthorised.htm");
                        return;
                    }


                    // The product code drives the stylesheet, the session check and several later
                    // branches. "DIRECT" hides the popup close button.
                    hdProduct.Value = Convert.ToString(Session["Product"]);
                    strProduct = hdProduct.Value.ToString();
                    sb.Append(" Product passed is: ").Append(strProduct);

                    if (strProduct == "DIRECT")
                    {
                        PopupHeader1.HideClose();
                    }

                    // WMS on any page other than the API page gets the button classes and the API
                    // stylesheet. On a detected mobile device it is treated as mobile and the
                    // popup header is hidden.
                    if (strProduct == "WMS" && !CheckIfDalvezoAPIPage())
                    {
                        //Button implementation

                        cmdAdd.CssClass = "blue_btn";
                        cmdCancel.CssClass = "red_btn";

                        hidCSSFileName.Value = CSSFolder + "stylesapi.css";

                        if (FT.Utility.DetectMobileDevice(true))
                        {
                            IsMobileRequest = true;
                            this.PopupHeader1.Visible = false;
                        }
                    }
                    else if (CheckIfDalvezoAPIPage())
                    {
                        // The API page is recognised by its URL (see CheckIfDalvezoAPIPage) and
                        // gets the RL stylesheet, switched to the mobile variant on mobile
                        // devices.
                        hidCSSFileName.Value = ConfigManager.CSS_NETNET_FOLDER_PATH + "RL/styles.css";

                        //if mobile version then the mobile css file need to be attched accordingly
                        if (FT.Utility.DetectMobileDevice(true))
                        {
                            IsMobileRequest = true;
                            hidCSSFileName.Value = ConfigManager.CSS_NETNET_FOLDER_PATH + "RL/stylesM.css";
                        }
                    }


                    strGroupID = hdUserGroupId.Value.ToString();
                    sb.Append(" GroupId passed is: ").Append(strGroupID);

                    hdKey.Value = Convert.ToString(Session["SessionID"]);
                    strKey = hdKey.Value.ToString();

                    // Where the expected session id comes from depends on the product. IWIN and
                    // NET.NET HT MOBILE look it up among the user's profile sessions with
                    // CheckSessionDetails; every other product asks CommonMethods.GetSessionId.
                    if (strProduct.Trim().ToUpper() == "IWIN" || 
                        strProduct.Trim().ToUpper() == "NET.NET HT MOBILE")
                    {
                        objUser = FT.SessionManager.GetLoggedinUser;
                        strSessionKey = CheckSessionDetails(objUser, hdKey.Value.ToString());
                    }
                    else
                    {
                        strSessionKey = FT.iNetNet.CommonMethods.GetSessionId(strUserId, strGroupID, 0);
                    }

                    // These three products count as mobile whatever the device detection says.
                    // That later hides the second-level auth popup and the active banks link.
                    if (strProduct.ToUpper() == "IWIN" || strProduct.Trim().ToUpper() == "NET.NET HT MOBILE" || strProduct.Trim().ToUpper() == "APIMOBILE")
                    {
                        IsMobileRequest = true;
                    }

                    #region CSS Class Assigning Width
                    // Minimum widths for the dropdowns and amount boxes: 260px and 255px on
                    // mobile, 160px and 155px otherwise. The API page is left to its own
                    // stylesheet.
                    if (!CheckIfDalvezoAPIPage())
                    {
                        string strDropDownWidth = "160px";
                        string strTextBoxWidth = "155px";

                        if (IsMobileRequest)
                        {
                            strDropDownWidth = "260px";
                            strTextBoxWidth = "255px";

                            cmbPeriodicity.Style.Add("min-width", strDropDownWidth);
                            cmbBank.Style.Add("min-width", strDropDownWidth);
                            cmbGateway.Style.Add("min-width", strDropDownWidth);
                            cmbMappedBank.Style.Add("min-width", strDropDownWidth);
                            ddlBankacct.Style.Add("min-width", strDropDownWidth);
                            txtAmount.Style.Add("min-width", strTextBoxWidth);
                            txtTransCharge.Style.Add("min-width", strTextBoxWidth);
                            txtTotalAmt.Style.Add("min-width", strTextBoxWidth);
                        }
                        else
                        {
                            cmbPeriodicity.Style.Add("min-width", strDropDownWidth);
                            cmbBank.Style.Add("min-width", strDropDownWidth);
                            cmbGateway.Style.Add("min-width", strDropDownWidth);
                            cmbMappedBank.Style.Add("min-width", strDropDownWidth);
                            ddlBankacct.Style.Add("min-width", strDropDownWidth);
                            txtAmount.Style.Add("min-width", strTextBoxWidth);
                            txtTransCharge.Style.Add("min-width", strTextBoxWidth);
                            txtTotalAmt.Style.Add("min-width", strTextBoxWidth);
                        }
                    }

                    #endregion

                    
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "Page_Load", sb.ToString(), "PG");

                    bStatus = true;

                    // Dates go into hidden fields as dd-MM-yyyy: today, today plus
                    // PG_HOLD_EXPIRY_DAYS (thirty days ahead for a setting of 30), and tomorrow.
                    // The INGHOLD expiry range label is built from the first two.
                    hidCurrentDate.Value = DateTime.Now.ToString("dd-MM-yyyy");
                    hidExpiryDate.Value = DateTime.Now.AddDays(Convert.ToDouble(PGConfigManager.PG_HOLD_EXPIRY_DAYS)).ToString("dd-MM-yyyy");
                    hidExpiryRange.Value = PGConfigManager.PG_HOLD_EXPIRY_DAYS;
                    hidHoldExpiryDate.Value = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");

                    Session["WebPageSessionID"] = strKey;

                    // Products in the SSO list first load dealer and group codes, which also loads
                    // objUser for CheckSessionDetails. The id is then tried three ways: the one
                    // already looked up, a match among the user's profile sessions, and
                    // CommonMethods.GetSessionId. The check fails only if none of them equals
                    // strKey.
                    if (FT.GenericBL.GenericConfigManager.SSO_PRODUCT_LIST.ContainsKey(strProduct.ToUpper()))
                    {
                        SetOdinInfo();

                        if (strKey != strSessionKey)
                        {
                            strSessionKey = CheckSessionDetails(objUser, hdKey.Value.ToString());

                            if (strKey != strSessionKey)
                            {
                                strSessionKey = FT.iNetNet.CommonMethods.GetSessionId(strUserId, strGroupID, 0);
                            }

                            if (strKey != strSessionKey)
                            {
                                strErrMsg = "Page Load: Session is invalid for " + strProduct.ToUpper() + " user.";
                                bStatus = false;
                            }
                        }
                    }
                    else if (strProduct.Trim().ToUpper() == "IPO" || strProduct.Trim().ToUpper() == "MUTUALFUND")
                    {
                        bStatus = true;
                    }
                    else
                    {
                        // Each listed trading product, and SSO, needs a matching session id. Any
                        // product code not listed here is rejected with a message naming it.
                        switch (strProduct.Trim().ToUpper())
                        {
                            case "NETNET":
                            case "NETNETSL":
                            case "NETNETSLEXE":
                            case "IWIN":
                            case "NET.NET HT":
                            case "NET.NET HT TAB":
                            case "NET.NET HT MOBILE":
                            case "APIWEB":
                            case "APIMOBILE":
                                if (strKey != strSessionKey)
                                {
                                    strErrMsg = "Page Load: Session is invalid for the user.";
                                    bStatus = false;
                                }
                                break;
                            case "SSO":
                                if (strKey != strSessionKey)
                                {
                                    strErrMsg = "Page Load: Session is invalid for SSO user.";
                                    bStatus = false;
                                }
                                break;
                            default:
                                strErrMsg = "Error Page Load: Value of QueryString Product is not valid. It is passed as ";
                                strErrMsg += strProduct;
                                bStatus = false;
                                break;
                        }
                    }

                    // On failure the whole session is cleared before redirecting to Error.aspx.
                    // The return stops further setup, because the redirect does not end the
                    // response.
                    if (!bStatus)
                    {
                        Session.Clear();
                        LogErrorAndRedirect(df, "SendDataPG.aspx", "Page Load", strErrMsg, "Error.aspx");
                        return;
                    }


                    // Manager id goes into a hidden field and the collected product, group and
                    // manager values are logged together.
                    hdManagerId.Value = Convert.ToString(Session["ManagerId"]);
                    strManagerId = hdManagerId.Value.ToString();
                    sb.Append(" ManagerId passed is: ").Append(strManagerId);

                    string strErrorMessage = sb.ToString();
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "Page_Load", strErrorMessage, "PG");
                    lblSelBankAcct.Visible = false;
                    ddlBankacct.Visible = false;

                    // objUser is fetched again here because only some products set it above. Its
                    // ManagerVersion selects the product list in FillProducts.
                    objUser = FT.SessionManager.GetLoggedinUser;
                    hidManagerVersion.Value = objUser.ManagerVersion;

                    // Resets the payment area to its default visible state before CheckLicenses
                    // hides or relabels parts of it.
                    trPaymentOption.Visible = true;
                    trPaymentOptionLabel.Visible = false;
                    lblPaymentOption.Text = "";
                    trPaymentDetails.Visible = true;
                    divBankingDetails.Visible = true;

                    divMissingErrorSecVisible.Visible = false;
                    spnBOMissingError.InnerText = "";

                    // CheckLicenses must run before the loads below. It sets bIsBankingAllowed,
                    // the default radio and strBankingOption, and FillBankProductMapping filters
                    // banks by that option.
                    CheckLicenses();
                    String strWavePrimaryPG = PGConfigManager.WAVE_PRIMARY_PG_OPTION;
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "Pageload", "PGConfigManager.WAVE_PRIMARY_PG_OPTION =" + strWavePrimaryPG, "PG");
                    // A configured primary option of NB, UP or DC overrides the default from
                    // CheckLicenses by checking its radio and setting strBankingOption. Any other
                    // value leaves the default in place.
                    if (strWavePrimaryPG == "NB" || strWavePrimaryPG == "UP" || strWavePrimaryPG == "DC")
                    {
                        if (strWavePrimaryPG == "NB")
                        {
                            rdNetBanking.Checked = true;
                            strBankingOption = "NB";
                        }
                        else if (strWavePrimaryPG == "UP")
                        {
                            strBankingOption = "UP";
                            rdUPI.Checked = true;
                        }
                        else if (strWavePrimaryPG == "DC")
                        {
                            strBankingOption = "DC";
                            rdDebitCard.Checked = true;
                        }
                    }

                    // Skipped entirely when CheckLicenses found no usable option.
                    // FillBankProductMapping must come first, because FillProducts selects the
                    // first product and the handlers that then run read
                    // Session["BankProductMapping"].
                    if (bIsBankingAllowed)
                    {
                        // In external fund transfer mode the bank mapping is not loaded; products
                        // are still filled.
                        if (FT.GenericBL.PGConfigManager.PG_EXTERNAL_FUND_TRANSFER_STATUS != "ON")
                        {
                            FillBankProductMapping(strBankingOption);
                        }
                        FillProducts(objUser.ManagerVersion);
                    }

                    // DIRECT users get the S2S flag list for client script, unless transfers go to
                    // the external page.
                    if (hdProduct.Value == "DIRECT" && FT.GenericBL.PGConfigManager.PG_EXTERNAL_FUND_TRANSFER_STATUS != "ON")
                    {
                        FillS2SBankDetails();
                    }

                    // The first disclaimer row for "PG-BA" fills CustArea11, taking its second
                    // column as the HTML content.
                    if (FindControl("CustArea11") != null)
                    {
                        DataTable dtDisclaimer = new DataTable();
                        dtDisclaimer = FT.GenericBL.GenericMethods.GetDisclaimerDetails("PG-BA");
                        if (dtDisclaimer.Rows.Count >= 1)
                        {
                            string strDisclaimerContent = dtDisclaimer.Rows[0][1].ToString();
                            custDisclaimer = (HtmlGenericControl)FindControl("CustArea11");
                            custDisclaimer.InnerHtml = strDisclaimerContent.ToString();
                        }
                    }

                    // Desktop requests load the bank banner and the download link from encrypted
                    // HTML files cached for 20 minutes. When either has content, the active banks
                    // link is hidden.
                    if (!IsMobileRequest)
                    {
                        //Active Bank Banner 
                        HtmlGenericControl divActiveBankBanner = this.Page.FindControl("divBankBanner") as HtmlGenericControl;
                        divActiveBankBanner.InnerHtml = GetEncHTMLData("~/Files/BankBanner.htm", "BankBanner");
                        //Download Link 
                        HtmlGenericControl divDownloadLinkCtrl = this.Page.FindControl("divDownloadLink") as HtmlGenericControl;
                        divDownloadLinkCtrl.InnerHtml = GetEncHTMLData("~/Files/DownloadLinkPage.htm", "DownloadPDF");
                        if (divActiveBankBanner.InnerHtml != "" || divDownloadLinkCtrl.InnerHtml != "")
                        {
                            lnkbtnActiveBanks.Visible = false;
                        }
                    }

                    // IsInactiveUser comes from the base page; an inactive user sees the form but
                    // cannot submit.
                    if (IsInactiveUser)
                    {
                        cmdAdd.Enabled = false;
                    }
                   
                    // Charge and total rows start hidden. cmbMappedBank_selectedIndexChanged shows
                    // them only for the banks that carry a transaction charge.
                    trTransCharge.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trTotalAmount.Style.Add(HtmlTextWriterStyle.Display, "none");

                    #region Mobile Development - To hide Submit Button and Active Banks Link
                    // Mobile requests drop the second-level authentication popup and the active
                    // banks link.
                    if (IsMobileRequest)
                    {
                        divpopupSecondLevelAuth.Visible = false;
                        lnkbtnActiveBanks.Visible = false;
                    }
                    else
                    {
                        divpopupSecondLevelAuth.Visible = true;
                    }
                    //this code is to hide the active bank for IWIN and Net.NET HT  --> CR
                    if (strProduct.ToUpper() == "IWIN" || strProduct.Trim().ToUpper() == "NET.NET HT MOBILE" || strProduct.Trim().ToUpper() == "APIMOBILE")
                    {
                        lnkbtnActiveBanks.Visible = false;
                        //Active Bank Banner
                        HtmlGenericControl divActiveBankBanner = this.Page.FindControl("divBankBanner") as HtmlGenericControl;
                        divActiveBankBanner.InnerHtml = "";
                        //Download Link
                        HtmlGenericControl divDownloadLinkCtrl = this.Page.FindControl("divDownloadLink") as HtmlGenericControl;
                        divDownloadLinkCtrl.InnerHtml = "";
                        
                        if (PGConfigManager.PG_SHOW_PG_ACTIVEBANKS_LINK_IN_IWIN == "ON")
                        {
                            lnkbtnActiveBanks.Visible = true;
                        }
                    }
                    #endregion

                    #region Fill Banking Option
                    // The active banks repeater is bound only when bank mappings are loaded
                    // locally.
                    if (FT.GenericBL.PGConfigManager.PG_EXTERNAL_FUND_TRANSFER_STATUS != "ON")
                    {
                        BindActiveBanks();
                    }
  
                    trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                    txtFundAvail.Value = String.Empty;

                    // If the default cascade left SIBHOLD selected and RALLETIX SIB hold is on,
                    // the SIB fund box is shown with 0.00 until a balance is fetched.
                    if (cmbBank.SelectedValue != null && 
                        cmbBank.SelectedValue == "SIBHOLD" &&
                        FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "ON")
                    {
                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        txtSIBFundAvail.Value = "0.00";
                    }
                    else
                    {
                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                        txtSIBFundAvail.Value = String.Empty;
                    }
                    #endregion

                    
                    // A first row whose IsDownTime reads "true", in any letter case, disables
                    // submit and shows the downtime text in red. No rows means no downtime.
                    DataTable dtPGDowntime = new DataTable();
                    dtPGDowntime = PGCommonMethods.GetPGDownTime();
                    if (dtPGDowntime.Rows.Count > 0 && Convert.ToString(dtPGDowntime.Rows[0]["IsDownTime"]).ToLower() == "true")
                    {
                        this.cmdAdd.Enabled = false;
                        lblPGDOWNMsg.Text = Convert.ToString(dtPGDowntime.Rows[0]["PGDowntimeMsg"]);
                        lblPGDOWNMsg.ForeColor = System.Drawing.Color.Red;
                    }
                
                }
 
                // Applied on every request: the charge caption, charge value and included flag
                // come from PG settings, and the account list gets a client onchange hook.
                ftwlTransCharge.Text = FT.GenericBL.PGConfigManager.PG_TransactionCharge_DisplayName;
                txtTransCharge.Value = FT.GenericBL.PGConfigManager.PG_TransactionCharge;
                hidIncludeTransCharge.Value = FT.GenericBL.PGConfigManager.PG_TransactionCharge_Included;
                ddlBankacct.Attributes.Add("onchange", "javascript:ShowHideFundAvail();");

                //Mobile Development -  To hide the PageMenu for NetdotNet and Api.Fundtransfer Page 
                if (IsMobileRequest && strProduct.Trim().ToUpper() != "IWIN")
                {
                    PageMenuUC1.CreatePageMenu("General");
                }

                #region Payment integration from OPM and Net.Net Member Popup
                // The external transfer switch is mirrored into a hidden field on every request.
                // When it is ON, the bank controls are hidden again after each postback.
                hidExFundTransferStatus.Value = FT.GenericBL.PGConfigManager.PG_EXTERNAL_FUND_TRANSFER_STATUS;
                if (FT.GenericBL.PGConfigManager.PG_EXTERNAL_FUND_TRANSFER_STATUS == "ON")
                {
                    ExternalFundTransferCtrlsHide();
                }
                #endregion

                // The setting is used when it has any non-blank text; otherwise 20000000.
                if (FT.GenericBL.PGConfigManager.PG_FUND_TRANSFER_MAX_AMT_ALLOWED != null && FT.GenericBL.PGConfigManager.PG_FUND_TRANSFER_MAX_AMT_ALLOWED.Trim().Length>0)
                {
                    hdMaxAmt.Value = FT.GenericBL.PGConfigManager.PG_FUND_TRANSFER_MAX_AMT_ALLOWED;
                }
                else
                {
                    hdMaxAmt.Value = "20000000";
                }
                FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 Page_Load End:", "", "PG");
            }
            catch (System.Threading.ThreadAbortException exThread)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "Page_Load", exThread.ToString(), "PG");
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "Page_Load", ex.ToString(), "PG");
            }
            finally
            {
                // Closes the page fetcher's connection whether setup succeeded or failed.
                if (df.IsConnected)
                {
                    df.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Looks up the dealer and group codes for the current user and group and stores them as
        /// Session["DealerCode"] and Session["GroupCode"]. It also loads objUser when it is null,
        /// which Page_Load relies on before calling CheckSessionDetails for SSO products.
        /// </summary>
        private void SetOdinInfo()
        {
            try
            {
                if (objUser == null)
                {
                    objUser = FT.SessionManager.GetLoggedinUser;
                }

                // Values are embedded in the EXEC text with single quotes doubled, so ab'c is sent
                // as ab''c.
                string strQuery = "Exec stp_GetDealerCodeDetails '" + hdUserID.Value.Trim().Replace("'", "''") + "', '" + hdUserGroupId.Value.Trim().Replace("'", "''") + "'";

                // A local fetcher on the user's OM connection shadows the page field, so closing
                // it leaves the PG fetcher alone.
                GenericDBManipulation.DataFetcher df = new GenericDBManipulation.DataFetcher(objUser.UserInfo.OMConString);

                int intRows = 0,intErrorCode = 0;
                string strErrMsg = string.Empty;

                DataTable dtTemp = new DataTable();
                dtTemp = df.ExecuteTable(strQuery, ref intRows, ref strErrMsg, intErrorCode);
                df.CloseConnection();
                // The first ref argument works as a status. Zero means the query ran, and the
                // first row, if any, is copied to the session. Any other value logs the returned
                // message and leaves both session keys unchanged.
                if (intRows == 0)
                {
                    if (dtTemp.Rows.Count > 0)
                    {
                        Session["DealerCode"] = Convert.ToString(dtTemp.Rows[0]["sDealerCode"]);
                        Session["GroupCode"] = Convert.ToString(dtTemp.Rows[0]["sGroupCode"]);
                    }
                }
                else
                {
                    LogWriter.WriteLog("SendDataPG.aspx", "SetOdinInfo", strErrMsg);
                }
            }
            catch (Exception e)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "SetOdinInfo", e.ToString());
            }

        }

        #endregion

        #region Methods to get Product, Bank and Account details

        /// <summary>
        /// Returns the smallest available balance among the periodicities mapped to a product and
        /// records which periodicity supplied it in intPeriodicityToReleaseFrom. Ordinary products
        /// then have the trading reserve taken off. Any failure gives 0.
        /// </summary>
        private double GetBalanceAmount(int intProductId)
        {
            double dblbalAvail = 0;
            string strErrMsg = string.Empty;
            
            try
            {
                string strperiodicity = "";
                if (objUser == null)
                {
                    objUser = FT.SessionManager.GetLoggedinUser;
                }
                //get the periodicity from the bank master. As we are now having equity delivery in the product master
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                // Mapped periodicity ids are joined into an IN list. Rows 1 and 3 give "1,3," and
                // the trailing comma is trimmed below; with no rows the list becomes "0".
                DataSet dsPeriodicity = db.ExecuteDataSet("stp_GetMappedPeriodicity", new object[] { intProductId, objUser.ManagerVersion });
                if (dsPeriodicity != null)
                {
                    for (int iCount = 0; iCount < dsPeriodicity.Tables[0].Rows.Count; iCount++)
                    {
                        strperiodicity = strperiodicity + dsPeriodicity.Tables[0].Rows[iCount]["nPGPeriodicityId"] + ",";
                    }
                }
                DataSet dsBalAvail = null;

                if (strperiodicity.Length > 0)
                {
                    strperiodicity = strperiodicity.Remove(strperiodicity.Length - 1);
                }
                else
                {
                    strperiodicity = "0";
                }

                // Ordinary products read the RMS funds view for all periodicities from the OM
                // database. MF and IPO read a product-specific balance from the PG database, and
                // the filter list is replaced by the product id itself.
                if (intProductId != (int)PGProductType.MFProduce && intProductId != (int)PGProductType.IPOProduce)
                {
                    db = DatabaseFactory.CreateDatabase(objUser.UserInfo.OMConString);
                    dsBalAvail = db.ExecuteDataSet("stp_RMSBasedFundsViewForAll", new object[] { objUser.UserId, objUser.GroupId });
                }
                else
                {
                    db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                    dsBalAvail = db.ExecuteDataSet("stp_PGGetAvailableProductBalanceForMFIPO", new object[] { objUser.UserId, objUser.GroupId, intProductId });
                    strperiodicity = intProductId.ToString();
                }

                if (dsBalAvail != null && dsBalAvail.Tables[0].Rows.Count > 0)
                {
                    // Keeps only rows for the mapped periodicities; column 0 holds the periodicity
                    // and column 1 the balance.
                    DataRow[] dsRowBalAvail = dsBalAvail.Tables[0].Select("nPeriodicity in (" + strperiodicity + ")");

                    if (dsRowBalAvail.Length > 0)
                    {
                        // The first row seeds the result and the loop keeps the lowest balance.
                        // Rows (1, 5000) and (3, 1200) return 1200 and record periodicity 3. If no
                        // row matches, the balance stays 0 and the recorded periodicity is
                        // unchanged.
                        dblbalAvail = Convert.ToDouble(dsRowBalAvail[0][1]);
                        intPeriodicityToReleaseFrom = Convert.ToInt64(dsRowBalAvail[0][0]);
                    }

                    //get the min of enabled periodicities
                    for (int i = 0; i <dsRowBalAvail.Length; i++)
                    {
                        if (dblbalAvail > Convert.ToDouble(dsRowBalAvail[i][1]))
                        {
                            dblbalAvail = Convert.ToDouble(dsRowBalAvail[i][1]);
                            intPeriodicityToReleaseFrom = Convert.ToInt64(dsRowBalAvail[i][0]);
                        }
                    }
                    
                }
                else
                {
                    dblbalAvail = 0;
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "GetBalanceAmount", strErrMsg.Trim(), "PG");
                }

                dsBalAvail.Dispose();

            }
            catch (Exception e)
            {
                // Any database or conversion failure reports a zero balance.
                dblbalAvail = 0;
                FT.LogWriter.WriteLog("SendDataPG.aspx", "GetBalanceAmount", e.ToString(), "PG");
            }

            //if MF or IPO then do not apply reserve trading logic
            if (intProductId != (int)PGProductType.MFProduce && intProductId != (int)PGProductType.IPOProduce)
            {
                //Price Sensitive UI changes at trade ticket, margin requirement, fund transfer screens
                dblbalAvail = Convert.ToDouble(TradingReserveBlockBalance(dblbalAvail).ResponseObject);
            }

            return dblbalAvail;
        }

        /// <summary>
        /// Takes a reserve off the available fund: the larger of a percentage of the fund and an
        /// absolute amount, both from configuration, with blank settings counting as zero. The
        /// result is floored at zero and returned as a "0.00" string in ResponseObject.
        /// </summary>
        private FT.GenericBL.GenericResponse TradingReserveBlockBalance(double TradingAvaliableFund)
        {
            FT.GenericBL.GenericResponse objGenericResponse = new FT.GenericBL.GenericResponse();
            try
            {
                string strReserveblockingfromAllocationtradingpercentage = FT.GenericBL.ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE;
                string strReserveblockingfromAllocationtradingabsolute = FT.GenericBL.ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE;
                double dblper = 0;
                int intabs = 0;
                double dblperTotal = 0;
                double dblTradingAvaliableFund = TradingAvaliableFund;

                if (strReserveblockingfromAllocationtradingpercentage.Length!=0)
                {
                    dblper = Convert.ToDouble(strReserveblockingfromAllocationtradingpercentage);
                    // With a fund of 10000 and a percentage of 5, the percentage reserve is 500.
                    // With an absolute reserve of 300 the percentage wins and 9500.00 is returned;
                    // with 800 the absolute wins and 9200.00 is returned.
                    dblperTotal = (dblper * dblTradingAvaliableFund) / 100;
                }
                if (strReserveblockingfromAllocationtradingabsolute.Length!=0)
                {
                    intabs = Convert.ToInt32(strReserveblockingfromAllocationtradingabsolute);
                }
                if (dblperTotal > intabs)
                {
                    dblTradingAvaliableFund -= dblperTotal;
                }
                else
                {
                    dblTradingAvaliableFund -= intabs;
                }

                // A reserve larger than the fund is clamped, so a fund of 200 with a 300 reserve
                // returns 0.00.
                if (dblTradingAvaliableFund < 0)
                {
                    dblTradingAvaliableFund = 0;
                }
                objGenericResponse.ResponseObject = dblTradingAvaliableFund.ToString("0.00");
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "TradingReserveBlockBalance", ex.ToString(), "PG");
            }
            return objGenericResponse;
        }

        /// <summary>
        /// Fills the active banks repeater from the third result set of
        /// stp_PGGetBankListMappedToProduct, leaving out entries whose master bank id starts with
        /// UPI.
        /// </summary>
        private void BindActiveBanks ()
        {
            try
            {
                #region Load Active Banks
                Database dbManNetNetWeb = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                DataSet dsBankData = dbManNetNetWeb.ExecuteDataSet("stp_PGGetBankListMappedToProduct");
                DataTable dtAvailBanks = null;
                if (dsBankData != null && dsBankData.Tables[2].Rows.Count > 0)
                {
                    var activeBanks =
                                  from rows in dsBankData.Tables[2].AsEnumerable()
                                  where  !Convert.ToString(rows.Field<string>("sMasterBankId")).StartsWith("UPI")
                                  select rows;
                    // CopyToDataTable throws on an empty sequence, so it is called only when a row
                    // survives. Otherwise the repeater is bound to null and renders no items.
                    if(activeBanks.Any())
                    {
                      dtAvailBanks = null;
                      dtAvailBanks = activeBanks.CopyToDataTable();
                    }
             
                    rptrAvailBanks.DataSource = dtAvailBanks;
                    rptrAvailBanks.DataBind();
                }

                #endregion

            }
            catch(Exception ex)
            {
                 LogWriter.WriteLog("PGBankMaster.aspx", "BindActiveBanks", ex.ToString(), "PG");
            }
        }  

        /// <summary>
        /// Loads the debit card gateways mapped to a product into cmbGateway. Each option value
        /// packs six columns into one string joined by "#^#": master bank id, bank id, aggregator
        /// bank id, merchant id, block-third-party flag and group id. SplitArrayValues reads them
        /// back by position.
        /// </summary>
        private void FillGateways(String strProductId)
        {

            try
            {
                int intRows = 0;
                string strMsg = String.Empty;
                DataSet ds = new DataSet();
                String strSelectGateway = "Exec stp_PGGetMasterDebitCardGateway '" + strProductId.Replace("'", "''") + "'";
                ds = df.ExecuteDataSet(strSelectGateway, ref intRows, ref strMsg);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        DataTable dtGateway = new DataTable();
                        dtGateway.Columns.Add(new System.Data.DataColumn("sBankId", typeof(string)));
                        dtGateway.Columns.Add(new System.Data.DataColumn("sBankName", typeof(string)));
                        DataRow dr = null;
                        foreach (DataRow dr2 in ds.Tables[0].Rows)
                        {
                            dr = dtGateway.NewRow();

                            // Parts M1, B1, A1, X1, 1 and 7 give "M1#^#B1#^#A1#^#X1#^#1#^#7", and
                            // SplitArrayValues(value, 4) then returns "1".
                            dr["sBankId"] = Convert.ToString(dr2["sMasterBankId"]) + "#^#" + Convert.ToString(dr2["sBankId"])
                                          + "#^#" + Convert.ToString(dr2["sAggregatorBankId"])
                                          + "#^#" + Convert.ToString(dr2["sMerchantId"])
                                          + "#^#" + Convert.ToString(dr2["nBlockThirdParty"])
                                          + "#^#" + Convert.ToString(dr2["nGroupId"]);

                            dr["sBankName"] = Convert.ToString(dr2["sMappedBankName"]);
                            dtGateway.Rows.Add(dr);
                        }

                        cmbGateway.DataSource = dtGateway;
                        cmbGateway.DataValueField = "sBankId";
                        cmbGateway.DataTextField = "sBankName";
                        cmbGateway.DataBind();
                    }
                }
                // The placeholder with value "0" is inserted even when the query returned nothing.
                // cmbGateway_selectedIndexChanged treats "0" as no gateway chosen.
                ListItem lstBlank = new ListItem();
                lstBlank.Value = "0";
                lstBlank.Text = "Select Gateway";
                cmbGateway.Items.Insert(0, lstBlank);
                cmbGateway.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "FillGateways", ex.ToString(), "PG");
            }
        }

        /// <summary>
        /// Builds the product dropdown for a manager version. Products are narrowed to the user's
        /// allowed market segments, with two synthetic segment codes standing for the MF and IPO
        /// products. For users coming through Odin they are split into system and non-system
        /// products, then merged, sorted and bound. The first product is then selected, which
        /// starts the bank cascade.
        /// </summary>
        private void FillProducts(string strManagerVersion)
        {
            try
            {

                string strAllowNonSystemProducts = PGConfigManager.PG_ALLOW_NON_SYSTEM_PRODUCT;

                int intRows = 0;
                string strMsg = string.Empty;
                DataSet ds = new DataSet();
                // The whole result set is kept in Session["ProductMaster"] because
                // FillBankDropDown later reads each product's nBankMapping flag from its first
                // table.
                string strSelectProduct = "Exec stp_PGGetProducts '" + Convert.ToString(strManagerVersion).Replace("'", "''") + "'";
                ds = df.ExecuteDataSet(strSelectProduct, ref intRows, ref strMsg);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        Session.Add("ProductMaster", ds);

                        DataTable dt = ds.Tables[0];
                        DataView dv = dt.DefaultView;
                        string strMSAllowed = string.Empty;

                        if (objUser == null)
                        {
                            objUser = FT.SessionManager.GetLoggedinUser;
                        }

                        // Users not coming through Odin get a rebuilt table in which every product
                        // is active. Only products 7 and 8 receive a segment code: 99901 for 7,
                        // and 99902 for 8 unless RTA-only direct transfer mode is on. Other
                        // products get no segment code for the segment filter below to match.
                        if (!objUser.OdinUser && !objUser.LoginThroughOdin)
                        {
                            DataTable dtSystemProducts = new DataTable();

                            dtSystemProducts.Columns.Add("sProductId", typeof(string));
                            dtSystemProducts.Columns.Add("sProductName", typeof(string));
                            dtSystemProducts.Columns.Add("sActive", typeof(int));
                            dtSystemProducts.Columns.Add("nOMMktSegId", typeof(string));
                            dtSystemProducts.Columns.Add("bSystemProduct", typeof(bool));
                            dtSystemProducts.Columns.Add("nSequenceId", typeof(int));

                            // With exchanges switched off, only products 7 and 8 are kept from the
                            // fetched list.
                            if (PGConfigManager.PG_EXCHANGES_ALLOWED == "OFF")
                            {
                                DataView dvSystemProducts = dt.DefaultView;

                                dvSystemProducts.RowFilter = "sProductId in ('7', '8')";

                                dt = dvSystemProducts.ToTable();
                            }

                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                DataRow dr = dtSystemProducts.NewRow();
                                dr[0] = Convert.ToString(dt.Rows[i]["sProductId"]).Trim();
                                dr[1] = Convert.ToString(dt.Rows[i]["sProductName"]).Trim();
                                dr[2] = 1;

                                if (Convert.ToString(dr[0]) == "7")
                                {
                                    dr[3] = 99901;
                                }
                                else if (Convert.ToString(dr[0]) == "8" && !FT.GenericBL.MFConfigManager.IS_ONLY_RTA_DIRECT_TRANSFER_MODE)
                                {
                                    dr[3] = 99902;
                                }
                                dr[4] = Convert.ToBoolean(dt.Rows[i]["bSystemProduct"]);
                                dtSystemProducts.Rows.Add(dr);

                            }
                            dv = dtSystemProducts.DefaultView;
                        }

                        // Allowed market segments become a comma list; a user with none gets "0,".
                        if (objUser.MktSegmentsAllowed != null && objUser.MktSegmentsAllowed.Keys.Count > 0)
                        {
                            foreach (string MktSegment in objUser.MktSegmentsAllowed.Keys)
                            {
                                strMSAllowed = strMSAllowed + MktSegment + ",";
                            }
                        }
                        else
                        {
                            strMSAllowed = strMSAllowed + "0" + ",";
                        }

                        if (objUser.ProductsAllowed != null && objUser.ProductsAllowed.Keys.Count > 0)
                        {
                            // MF and IPO permissions add their synthetic codes. With segments 1
                            // and 3 and permission "3", the setting OFF gives "1,3,99901," which
                            // is cut below to "1,3,99901". The setting ON appends "99902,99901"
                            // whenever either permission qualifies, giving "1,3,99902,99901".
                            if (PGConfigManager.PG_FUNDTRANSFER_IPO_OR_MF_PRODUCT_DISPLAY == "ON")
                            {
                                if ((objUser.ProductsAllowed.ContainsKey("2")
                                        && !FT.GenericBL.MFConfigManager.IS_ONLY_RTA_DIRECT_TRANSFER_MODE)
                                        || objUser.ProductsAllowed.ContainsKey("3"))
                                {
                                    strMSAllowed = strMSAllowed + "99902,99901";
                                }
                            }
                            else 
                            {
                                if (objUser.ProductsAllowed.ContainsKey("2")
                                        && !FT.GenericBL.MFConfigManager.IS_ONLY_RTA_DIRECT_TRANSFER_MODE)
                                {
                                    strMSAllowed = strMSAllowed + "99902" + ",";
                                }

                                if (objUser.ProductsAllowed.ContainsKey("3"))
                                {
                                    strMSAllowed = strMSAllowed + "99901" + ",";
                                }
                            } 
                        }

                        //for enabling MF products
                        DataView dvProductMaster = null;
                        if (ds != null)
                        {
                            if (ds.Tables.Count > 1)
                            {
                                // The second result set lists products by market segment. A copy
                                // is filtered below and decides which non-system products may be
                                // shown.
                                dvProductMaster = ds.Tables[1].Copy().DefaultView;
                            }
                        }

                        if (strMSAllowed.Trim() != String.Empty && dv.Count > 0)
                        {
                            // Only a trailing comma is cut, so the list can go straight into an IN
                            // filter.
                            if(strMSAllowed.EndsWith(","))
                            {
                                strMSAllowed = strMSAllowed.Remove(strMSAllowed.LastIndexOf(","),1);
                            }
                            if (!objUser.OdinUser && !objUser.LoginThroughOdin)
                            {
                                // Odin users also keep every non-system product at this stage,
                                // whatever its segment; other users are limited to their segments.
                                dv.RowFilter = "nOMMktSegId IN (" + strMSAllowed + ") ";
                            }
                            else
                            {
                                dv.RowFilter = "nOMMktSegId IN (" + strMSAllowed + ") or bSystemProduct='False'";
                            }

                            //for enabling MF products
                            if (dvProductMaster != null && dvProductMaster.Count > 0)
                            {
                                dvProductMaster.RowFilter = "nMarketSegmentId IN (" + strMSAllowed + ")";
                            }
                        }

                        // Two independent copies of the filtered view. For Odin users one keeps
                        // system products and the other non-system products.
                        DataView dvSystemProductsFinal = dv.ToTable().Copy().DefaultView;
                        DataView dvNonSystemProductsFinal = dv.ToTable().Copy().DefaultView;

                        if (strMSAllowed.Trim() != String.Empty && dv.Count > 0)
                        {
                            if (objUser.OdinUser || objUser.LoginThroughOdin)
                            {
                                dvSystemProductsFinal.RowFilter = "bSystemProduct='True'";
                                dvNonSystemProductsFinal.RowFilter = "bSystemProduct='False'";
                            }
                        }
                    
                        String strProductIDsToBeDisplayed = "";

                        //for enabling MF products
                        if (dvProductMaster != null && dvProductMaster.Count > 0)
                        {
                            // A non-system product survives only if its id also appears in the
                            // segment-filtered second table. When none match, or that table is
                            // empty, the filter becomes "sProductId IN (0)", which keeps only a
                            // product with id 0.
                            for (int i = 0; i < dvNonSystemProductsFinal.Count; i++)
                            {
                                Boolean blnMatched = false;
                                for (int j = 0; j < dvProductMaster.Count; j++)
                                {
                                    if (dvNonSystemProductsFinal[i]["sProductId"].ToString() == dvProductMaster[j]["sProductId"].ToString())
                                    {
                                        blnMatched = true;
                                        break;
                                    }
                                }
                                if (blnMatched)
                                {
                                    strProductIDsToBeDisplayed = strProductIDsToBeDisplayed + dvNonSystemProductsFinal[i]["sProductId"].ToString() + ",";
                                }
                            }
                        }

                        strProductIDsToBeDisplayed = strProductIDsToBeDisplayed.Trim().Trim(',').Trim();
                        if (!string.IsNullOrEmpty(strProductIDsToBeDisplayed))
                        {
                            dvNonSystemProductsFinal.RowFilter = "sProductId IN (" + strProductIDsToBeDisplayed + ")";
                        }
                        else
                        {
                            dvNonSystemProductsFinal.RowFilter = "sProductId IN (0)";
                        }

                        // Both sets go into one table, sorted by sequence and then by name.
                        DataTable dtSystemProduct = dvSystemProductsFinal.ToTable().Copy();
                        DataTable dtNonSystemProduct = dvNonSystemProductsFinal.ToTable().Copy();
                        dtSystemProduct.Merge(dtNonSystemProduct);
                        dv = dtSystemProduct.Copy().DefaultView;
                        dv.Sort = "nSequenceId, sProductName asc";
                        // With non-system products switched off, Odin users see system products
                        // only; for other users this filter is not applied.
                        if ( strAllowNonSystemProducts == "OFF" )
                        {
                            if (objUser.OdinUser || objUser.LoginThroughOdin)
                            {
                                dv.RowFilter = "bSystemProduct='True'";
                            }
                        }
                        cmbPeriodicity.DataSource = dv;
                        cmbPeriodicity.DataTextField = "sProductName";
                        cmbPeriodicity.DataValueField = "sProductId";
                        cmbPeriodicity.DataBind();
                    }
                }

                // The "Select Product" placeholder at index 0 has value "0", which
                // cmbPeriodicity_SelectedIndexChanged treats as a request to clear the form.
                ListItem lstBlank = new ListItem();
                lstBlank.Value = "0";
                lstBlank.Text = "Select Product";
                cmbPeriodicity.Items.Insert(0, lstBlank);
                SelectProductByDefault();


            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "FillProducts", ex.ToString(), "PG");
            }
        }

        /// <summary>
        /// Selects the first real product, at index 1 after the placeholder, and runs the product
        /// handler directly with null arguments, because setting SelectedIndex from code raises no
        /// change event. With only the placeholder the list stays at index 0 and nothing else is
        /// loaded.
        /// </summary>
        private void SelectProductByDefault()
        {
            try
            {
                if (cmbPeriodicity.Items.Count > 1)
                {
                    cmbPeriodicity.SelectedIndex = 1;
                    cmbPeriodicity_SelectedIndexChanged(null, null);
                }
                else
                {
                    cmbPeriodicity.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "SelectProduct", ex.ToString(), "PG");
            }

        }

        /// <summary>
        /// True when the request URL contains SENDDATAPGA in any letter case; Page_Load uses it to
        /// pick the API stylesheet and skip the width settings.
        /// </summary>
        private bool CheckIfDalvezoAPIPage()
        {
            if (Request.Url != null && Request.Url.ToString().ToUpper().IndexOf("SENDDATAPGA") != -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the three result sets of stp_PGGetBankListMappedToProduct, restricts them to
        /// allowed banks and stores them as Session["BankProductMapping"]. Table 0 holds the
        /// allowed banks. Table 1 holds the mapping rows whose product and master bank also appear
        /// in table 0. Table 2 is the third set unchanged.
        /// </summary>
        private void FillBankProductMapping(String BankingOption = "")
        {
            int intRows = 0;
            string strMsg = String.Empty;
            DataSet ds = new DataSet();

            try
            {
                string strSelectProduct = "Exec stp_PGGetBankListMappedToProduct";
           
                ds = df.ExecuteDataSet(strSelectProduct, ref intRows, ref strMsg);
                DataView dv = new DataView();
                DataTable dtBank = new DataTable() ;
          
                // For UPI the allowed-bank filter is skipped and every bank row is kept; for any
                // other option only banks in PG_ALLOWEDBANKS remain.
                if(BankingOption != "UP")
                {
                    dv = ds.Tables[0].DefaultView;
                    dv.RowFilter = "sBankId in (" + FT.GenericBL.GenericMethods.FormatStringinInQueryFormat(PGConfigManager.PG_ALLOWEDBANKS) + ")";
                    dtBank = dv.ToTable();
                }
                else
                {
                    dv = ds.Tables[0].DefaultView;
                    dtBank = dv.ToTable();
                }
                DataTable dtBankProductAcct = ds.Tables[1];

                //Changed as per the new contract---> remove banks belongs to other licenses.
                DataTable dtAvailableBankDetails = dtBankProductAcct.Copy();
                // Rows are removed from a copy while the original is iterated, because a table
                // cannot be changed while it is being enumerated. A mapping row whose product and
                // master bank pair is missing from the filtered banks is dropped.
                foreach (DataRow dr1 in dtBankProductAcct.Rows)
                {
                    DataRow[] drSelectBankRow = dtBank.Select("sProductId = '" + dr1["sProductId"] + "' and sMasterBankId = '" + dr1["sMasterBankId"] + "'");
                    if (drSelectBankRow == null || drSelectBankRow.Length == 0)
                    {
                        DataRow[] drSelectInvalidRow = dtAvailableBankDetails.Select("sProductId = '" + dr1["sProductId"] + "' and sMasterBankId = '" + dr1["sMasterBankId"] + "'");
                        if (drSelectInvalidRow != null)
                        {
                            dtAvailableBankDetails.Rows.Remove(drSelectInvalidRow[0]);
                        }
                    }
                }

                DataSet dsBankAndProduct = new DataSet();
        
                dsBankAndProduct.Tables.Add(dtBank); //available banks list under current product
                dsBankAndProduct.Tables.Add(dtAvailableBankDetails); //bank and product mapping list
                // The third table is copied because a DataTable can belong to only one DataSet;
                // the first two are already new tables.
                dsBankAndProduct.Tables.Add(ds.Tables[2].Copy());
                Session.Add("BankProductMapping", dsBankAndProduct); //product, mktsegments
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "FillBankProductMapping", ex.ToString(), "PG");
            }

        }

        /// <summary>
        /// Builds the S2S flag list for client script as bankId|flag pairs joined by '$'. Rows (A,
        /// 1) and (B, 0) give "A|1$B|0" once the trailing '$' is removed. It has no catch of its
        /// own, so a failure is handled by Page_Load's catch.
        /// </summary>
        private void FillS2SBankDetails()
        {
            DataSet dsBankAndProduct = new DataSet();
            int intRows = 0;
            string strMsg = String.Empty,strBankException = string.Empty;

            String strSelectProduct = "Exec stp_PGGetS2SBankDetails";

            dsBankAndProduct = df.ExecuteDataSet(strSelectProduct, ref intRows, ref strMsg);
            if (dsBankAndProduct != null)
            {
                if (dsBankAndProduct.Tables.Count > 0)
                {
                    DataTable dtBankandProduct = dsBankAndProduct.Tables[0];
                    foreach (DataRow drBankAndProduct in dtBankandProduct.Rows)
                    {
                        strBankException = strBankException + Convert.ToString(drBankAndProduct["sBankId"]) + "|" + Convert.ToString(drBankAndProduct["sS2S"]) + "$";
                    }
                    if (strBankException.Length > 0)
                    {
                        strBankException = strBankException.Substring(0, strBankException.Length - 1);
                    }
                    hidS2SValue.Value = strBankException;
                }
            }

        }

        /// <summary>
        /// Switches the form between net banking, debit card and UPI. It first reselects the first
        /// product, which reloads banks, gateways or UPI gateways for the checked option. It then
        /// sets the hidden show flags and row styles that client script reads.
        /// </summary>
        protected void rdPaymentOption_CheckChanged(object sender, EventArgs e)
        {
       
            try
            {
                SelectProductByDefault();
                lnkbtnActiveBanks.Visible = true;
                // Net banking shows the bank row and hides the gateway and UPI rows, clearing any
                // UPI id and validation message.
                if (rdNetBanking.Checked)
                {
                    hdNetBankingShow.Value = "true";
                    hdDebitCardShow.Value = "false";
                    hdUPIShow.Value = "false";
                    divPaymentDetails.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    divPaymentDetailsSubmitBtn.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    divUPILicenseMessage.Style.Add(HtmlTextWriterStyle.Display, "none");
                    spnUPILicenseMessage.InnerText = String.Empty;
                    trBank.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    trPGGateway.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trUPIGateway.Style.Add(HtmlTextWriterStyle.Display, "none");

                    trUPIID.Style.Add(HtmlTextWriterStyle.Display, "none");
                    txtUPIID.Value = String.Empty;
                    trUPIValidation.Visible = false;
                    trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                    lblValidateVPAMsg.Text = String.Empty;
                }
                else if (rdDebitCard.Checked)
                {
                    // Debit card shows the gateway row in place of the bank row and clears the UPI
                    // fields.
                    hdNetBankingShow.Value = "false";
                    hdDebitCardShow.Value = "true";
                    hdUPIShow.Value = "false";
                    divPaymentDetails.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    divPaymentDetailsSubmitBtn.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    divUPILicenseMessage.Style.Add(HtmlTextWriterStyle.Display, "none");
                    spnUPILicenseMessage.InnerText = String.Empty;
                    trBank.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trPGGateway.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    trUPIGateway.Style.Add(HtmlTextWriterStyle.Display, "none");

                    trUPIID.Style.Add(HtmlTextWriterStyle.Display, "none");
                    txtUPIID.Value = String.Empty;
                    trUPIValidation.Visible = false;
                    trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                    lblValidateVPAMsg.Text = String.Empty;

                    #region Net.Net Full SIB Hold Non BANK HOLD for Quickpay
                    // The SIB fund box follows the bank still selected in cmbBank. For SIBHOLD
                    // with RALLETIX SIB hold on it is shown with 0.00; otherwise it is hidden and
                    // empty.
                    if (cmbBank.SelectedValue != null &&
                        cmbBank.SelectedValue == "SIBHOLD" &&
                        FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "ON")
                    {
                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        txtSIBFundAvail.Value = "0.00";
                    }
                    else
                    {
                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                        txtSIBFundAvail.Value = String.Empty;
                    }
                    #endregion

                }
                else if (rdUPI.Checked)
                {
                    hdNetBankingShow.Value = "false";
                    hdDebitCardShow.Value = "false";
                    hdUPIShow.Value = "true";
                    // CheckUPILicenseExists reads Session["dsUPIGateway"], which the product
                    // reselection above has just filled when a product exists.
                    CheckUPILicenseExists();
                    trBank.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    trPGGateway.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trUPIGateway.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    lnkbtnActiveBanks.Visible = false;

                    #region Net.Net Full SIB Hold Non BANK HOLD for Quickpay
                    if (cmbBank.SelectedValue != null &&
                        cmbBank.SelectedValue == "SIBHOLD" &&
                        FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "ON")
                    {
                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        txtSIBFundAvail.Value = "0.00";
                    }
                    else
                    {
                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                        txtSIBFundAvail.Value = String.Empty;
                    }
                    #endregion

                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "rdPaymentOption_CheckChanged", ex.ToString(), "PG");
            }

        }

        /// <summary>
        /// Product handler, also called directly by SelectProductByDefault. The placeholder "0"
        /// clears the whole form. A real product clears the dependent fields, recomputes the
        /// product balance and loads the list for each checked option; the option blocks are
        /// separate ifs, not a chain.
        /// </summary>
        protected void cmbPeriodicity_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
            
                if (cmbPeriodicity.SelectedValue == "0")
                {
                    ClearFields("F");
                    return;
                }

                // A partial clear keeps the product and bank lists but resets mapped banks,
                // accounts, balances and amount fields.
                ClearFields("P");

                hdProduct.Value = Convert.ToString(Session["Product"]);
                // The balance is shown with "#0,0.00"; under a culture with comma grouping,
                // 1234567.5 reads 1,234,567.50.
                double dblAvailAmt = GetBalanceAmount(Convert.ToInt32(cmbPeriodicity.SelectedValue));
                hidAvailableBal.Value = dblAvailAmt.ToString("#0,0.00");
            
                if (rdNetBanking.Checked)
                {
                    #region Load Banks
                    FillBankDropDown("NB");
                    hdNetBankingShow.Value = "true";
                    hdDebitCardShow.Value = "false";
                    hdUPIShow.Value = "false";
                    divPaymentDetails.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    divPaymentDetailsSubmitBtn.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    divUPILicenseMessage.Style.Add(HtmlTextWriterStyle.Display, "none");
                    spnUPILicenseMessage.InnerText = String.Empty;
                    trBank.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    trPGGateway.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trUPIGateway.Style.Add(HtmlTextWriterStyle.Display, "none");

                    trUPIID.Style.Add(HtmlTextWriterStyle.Display, "none");
                    txtUPIID.Value = String.Empty;
                    trUPIValidation.Visible = false;
                    trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                    lblValidateVPAMsg.Text = String.Empty;

                    #endregion
                }

                if (rdDebitCard.Checked)
                {
                    #region Load Gateways
                    FillGateways(cmbPeriodicity.SelectedValue);
                    // Two items means the placeholder plus exactly one gateway. That gateway is
                    // selected and its handler run, so the hidden mapped-bank value is filled.
                    if (cmbGateway.Items.Count == 2)
                    {
                        cmbGateway.SelectedIndex = 1;
                        cmbGateway_selectedIndexChanged(null, null);
                    }
                    #endregion
                    hdNetBankingShow.Value = "false";
                    hdDebitCardShow.Value = "true";
                    hdUPIShow.Value = "false";
                    divPaymentDetails.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    divPaymentDetailsSubmitBtn.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    divUPILicenseMessage.Style.Add(HtmlTextWriterStyle.Display, "none");
                    spnUPILicenseMessage.InnerText = String.Empty;
                    trBank.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trPGGateway.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    trUPIGateway.Style.Add(HtmlTextWriterStyle.Display, "none");

                    trUPIID.Style.Add(HtmlTextWriterStyle.Display, "none");
                    txtUPIID.Value = String.Empty;
                    trUPIValidation.Visible = false;
                    trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                    lblValidateVPAMsg.Text = String.Empty;
                }


                if (rdUPI.Checked)
                {
                    #region Load Banks
                    // UPI loads the bank list for the "UP" option and then the UPI gateways for
                    // the product.
                    FillBankDropDown("UP");
                    FillUPIGatewayDropDown();
                    #endregion
                    hdNetBankingShow.Value = "false";
                    hdDebitCardShow.Value = "false";
                    hdUPIShow.Value = "true";
                    trBank.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    trPGGateway.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trUPIGateway.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    lnkbtnActiveBanks.Visible = false;
                }
            
                // External mode hides the bank controls again after the lists are reloaded.
                if (FT.GenericBL.PGConfigManager.PG_EXTERNAL_FUND_TRANSFER_STATUS == "ON")
                {
                    ExternalFundTransferCtrlsHide();
                }
            

            }
            catch (System.Threading.ThreadAbortException ex)
            {
                // Any failure logs the message and redirects to Error.aspx without ending the
                // response.
                LogErrorAndRedirect(df, "SendDataPG.aspx", "cmbPeriodicity_SelectedIndexChanged", ex.Message, "Error.aspx");
                return;
            }
            catch (Exception ex)
            {
                LogErrorAndRedirect(df, "SendDataPG.aspx", "cmbPeriodicity_SelectedIndexChanged", ex.Message, "Error.aspx");
                return;
            }
        }
    
        /// <summary>
        /// Shows the UPI id row once a gateway is chosen. The validation link appears only for
        /// UPIRAZORPAY and UPIPAYTM, and only while showHideUPIValidtnCtrls allows it.
        /// </summary>
        protected void ddlUPIGateway_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if(ddlUPIGateway.SelectedIndex == 0)
                {
                    txtUPIID.Value = String.Empty;
                    trUPIID.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trUPIValidation.Visible = false;
                    trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                    lblValidateVPAMsg.Text = String.Empty;
                }
                else
                {
                    trUPIID.Style.Add(HtmlTextWriterStyle.Display, "block");
                    // Splitting the "#^#" value on '#' leaves the master bank id as the first
                    // element, so "UPIPAYTM#^#..." gives "UPIPAYTM".
                    if (ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper() == "UPIRAZORPAY" 
                        || ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper() == "UPIPAYTM")
                    {
                        if (showHideUPIValidtnCtrls())
                        {
                            trUPIValidation.Visible = true;
                            trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "block");
                            lnkValidateVPA.Visible = true;
                            lblValidateVPAMsg.Visible = true;
                        }
                        else
                        {

                            trUPIValidation.Visible = false;
                            trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                            lnkValidateVPA.Visible = false;
                            lblValidateVPAMsg.Visible = false;
                        }
                    }
                    else
                    {

                        trUPIValidation.Visible = false;
                        trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                        lnkValidateVPA.Visible = false;
                        lblValidateVPAMsg.Visible = false;
                    }
                }
                // The full selected value is stored, so choosing the placeholder stores "0".
                hidMappedBank.Value = ddlUPIGateway.SelectedValue;
            }
            catch(System.Threading.ThreadAbortException ex)
            {
                LogErrorAndRedirect(df, "SendDataPG.aspx", "ddlUPIGateway_SelectedIndexChanged", ex.Message, "Error.aspx");
                return;
            }
            catch(Exception ex)
            {
                LogErrorAndRedirect(df, "SendDataPG.aspx", "ddlUPIGateway_SelectedIndexChanged", ex.Message, "Error.aspx");
                return;
            }

        }

        /// <summary>
        /// Fills the UPI gateway list for the selected product. The allowed UPI gateways are
        /// fetched once per session and cached as a DataTable in Session["dsUPIGateway"]; later
        /// calls and CheckUPILicenseExists read that cache.
        /// </summary>
        private void FillUPIGatewayDropDown()
        {
            DataTable dtUPIBank = new DataTable();
       
            try
            {
                DataSet dsUPIGateway = new DataSet();
                if(Session["dsUPIGateway"] == null)
                {
                    int intRows = 0;
                    String strMsg = null;
                    // A local fetcher shadows the page field and is closed straight after the
                    // query; the finally block closes the page field's connection.
                    GenericDBManipulation.DataFetcher df = new GenericDBManipulation.DataFetcher(GenericConfigManager.PG_CONN_STRING);
                    string StrSelectUPIGateway = "EXEC stp_PGGetUPIGateway";
                    dsUPIGateway = df.ExecuteDataSet(StrSelectUPIGateway, ref intRows, ref strMsg);
                    df.CloseConnection();

                    if(dsUPIGateway!=null && dsUPIGateway.Tables[0].Rows.Count>0)
                    {
                        var dv = dsUPIGateway.Tables[0].DefaultView;
                        // Only gateways whose bank id is in PG_ALLOWEDBANKS are cached.
                        dv.RowFilter = "sBankId in (" + FT.GenericBL.GenericMethods.FormatStringinInQueryFormat(PGConfigManager.PG_ALLOWEDBANKS) + ")";
                        dtUPIBank = dv.ToTable();
                    }
                    // The cache is written even when no gateway passed the filter. An empty table
                    // is then kept and the database is not queried again in this session.
                    Session["dsUPIGateway"] = dtUPIBank;

                }
                else
                {
                    dtUPIBank = (DataTable)Session["dsUPIGateway"];
                }
                // The list is rebuilt from scratch on every call, so gateways for a previous
                // product do not linger.
                ddlUPIGateway.Items.Clear();

                if (dtUPIBank != null && dtUPIBank.Rows.Count > 0)
                {
                    DataTable dtCompatibleUPIBank = null;
                    // Gateways are matched to the selected product by sProductId. CopyToDataTable
                    // is used only when at least one matches, because it throws on an empty
                    // sequence.
                    var compatibleBanks =
                                from rows in dtUPIBank.AsEnumerable()
                                where Convert.ToString(rows.Field<string>("sProductId")) == Convert.ToString(cmbPeriodicity.SelectedValue)
                                select rows;
                    if(compatibleBanks.Any())
                    {
                        dtCompatibleUPIBank = compatibleBanks.CopyToDataTable();
                    }   
                    if (dtCompatibleUPIBank != null && dtCompatibleUPIBank.Rows.Count > 0)
                    {
                        DataTable dtMappedBankDetails = new DataTable();
                        dtMappedBankDetails.Columns.Add(new System.Data.DataColumn("sBankId", typeof(string)));
                        dtMappedBankDetails.Columns.Add(new System.Data.DataColumn("sBankName", typeof(string)));
                        DataRow dr = null;
                        foreach (DataRow dr2 in dtCompatibleUPIBank.Rows)
                        {
                            dr = dtMappedBankDetails.NewRow();

                            // Same six-part "#^#" value as the other gateway lists, so
                            // SplitArrayValues and client script read the parts by position.
                            dr["sBankId"] = Convert.ToString(dr2["sMasterBankId"]) + "#^#"
                                                    + Convert.ToString(dr2["sBankId"]) + "#^#"
                                                    + Convert.ToString(dr2["sAggregatorBankId"]) + "#^#"
                                                    + Convert.ToString(dr2["sMerchantId"]) + "#^#"
                                                    + Convert.ToString(dr2["nBlockThirdParty"]) + "#^#" 
                                                    + Convert.ToString(dr2["nGroupId"]);

                            dr["sBankName"] = Convert.ToString(dr2["sMappedBankName"]);
                            dtMappedBankDetails.Rows.Add(dr);
                        }

                        ddlUPIGateway.DataSource = dtMappedBankDetails;
                        ddlUPIGateway.DataValueField = "sBankId";
                        ddlUPIGateway.DataTextField = "sBankName";
                        ddlUPIGateway.DataBind();
                    }
               
                }
                // The placeholder is inserted after binding, so it sits at index 0 whether or not
                // gateways were found.
                ddlUPIGateway.Items.Insert(0, new ListItem("Select UPI Gateway", "0")); 
                dtUPIBank = null;
                // The first gateway is preselected and the UPI id row shown. The validation
                // controls appear only for UPIRAZORPAY or UPIPAYTM when allowed.
                if (ddlUPIGateway.Items.Count > 1)
                {
                    ddlUPIGateway.SelectedIndex = 1;
                    //display validation controls if selected gateway is razorpay or paytm and showHideUPIValidtnCtrls returns true
                    txtUPIID.Value = String.Empty;
                    trUPIID.Style.Add(HtmlTextWriterStyle.Display, "table-row");
                    trUPIValidation.Visible = false;
                    trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                    lblValidateVPAMsg.Text = String.Empty;

                    if (ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper() == "UPIRAZORPAY" 
                        || ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper() == "UPIPAYTM")
                    {
                        if (showHideUPIValidtnCtrls())
                        {
                            trUPIValidation.Visible = true;
                            trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "block");
                            lnkValidateVPA.Visible = true;
                            lblValidateVPAMsg.Visible = true;
                        }
                    }
                }
                else
                {
                    ddlUPIGateway.SelectedIndex = 0;
                    txtUPIID.Value = String.Empty;
                    trUPIID.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trUPIValidation.Visible = false;
                    trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
                    lblValidateVPAMsg.Text = String.Empty;
                }
                // Keeps the hidden mapped bank in step with the preselection; with no gateways it
                // holds "0".
                hidMappedBank.Value = ddlUPIGateway.SelectedValue;

            }
            catch(Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "FillUPIGatewayDropDown", ex.ToString(), "PG");
            }
            finally
            {
                if (df.IsConnected)
                {
                    df.CloseConnection();
                }
            }
        }


        /// <summary>
        /// Account step for UPI: shows the account row and fills it from the selected bank. SIBHOLD
        /// with RALLETIX SIB hold on is the exception: a UPI transfer is refused by showing an
        /// error through client script, and the SIB fund box is shown instead.
        /// </summary>
        private void FillMappedAccountForUPI()
        {
            try
            {
                lblSelBankAcct.Visible = true;
                lblSelBankAcct.Text = "Account No: ";
                ddlBankacct.Visible = true;
                trAccountNo.Visible = true;
                trMappedBanks.Visible = false;
                ddlBankacct.Items.Clear();
                lblValidateVPAMsg.Text = String.Empty;
                if (Session["BankProductMapping"] != null && Convert.ToString(cmbBank.SelectedValue) != "0")
                {
                    if (FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "ON" && Convert.ToString(cmbBank.SelectedValue) != null && Convert.ToString(cmbBank.SelectedValue) == "SIBHOLD")
                    {
                        // PG50 is used when it has text; otherwise a built-in message is stored
                        // for the client script.
                        if (!String.IsNullOrEmpty(MsgManager.GetMsgCodeValue("PG50")))
                        {
                            hidSIBHoldErrMsg.Value = MsgManager.GetMsgCodeValue("PG50");
                        }
                        else
                        {
                            hidSIBHoldErrMsg.Value = "Transaction not allowed in South Indian Bank HOLD through UPI";
                        }
                        // Script put into a literal runs when the page renders. Page_Load empties
                        // this literal on every request, so the message is shown once.
                        lblSIBHoldErrorMsg.Text = "<script>javascript:ShowSIBHoldErrorMsg();</script>";

                        trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                        txtFundAvail.Value = String.Empty;

                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        txtSIBFundAvail.Value = "0.00";
                    }
                    else
                    {
                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                        txtSIBFundAvail.Value = String.Empty;
                        FillBankAcct(Convert.ToString(cmbBank.SelectedValue));
                    }
                }
                else
                {
                    // Without the session mapping, or with the placeholder bank, the list holds
                    // only the "Select Bank Account" placeholder.
                    ListItem lstBankAcct = new ListItem();
                    lstBankAcct.Value = "0";
                    lstBankAcct.Text = "Select Bank Account";
                    ddlBankacct.Items.Insert(0, lstBankAcct);
                }
            }
            catch(Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "FillMappedAccountForUPI", ex.ToString(), "PG");
            }

        }

        /// <summary>
        /// Reports whether the third result set of stp_PGGetBankListMappedToProduct holds any
        /// master bank id starting with UPI. When that set is empty the field keeps its previous
        /// value, false on a new request. On an error it is set to false.
        /// </summary>
        private bool CheckUPIExistsInProductMapped()
        {
            int intRows = 0;
            string strMsg = String.Empty;
            DataSet ds = new DataSet();
            try
            {
                string strSelectProduct = "Exec stp_PGGetBankListMappedToProduct";
                ds = df.ExecuteDataSet(strSelectProduct, ref intRows, ref strMsg);
                if (ds != null && ds.Tables[2].Rows.Count > 0)
                {
                    var activeBanks =
                                from rows in ds.Tables[2].AsEnumerable()
                                where  Convert.ToString(rows.Field<string>("sMasterBankId")).StartsWith("UPI")
                                select rows;

                    if(activeBanks.Any())
                    {
                        bCheckUPIExistsInProductMapped = true;
                    }
                    else
                    {
                        bCheckUPIExistsInProductMapped =  false;
                    }
                }

                return bCheckUPIExistsInProductMapped;
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "CheckUPIExistsInProductMapped", ex.ToString(), "PG");
                return bCheckUPIExistsInProductMapped = false;
            }

        }

        /// <summary>
        /// Reports whether the mapping result set, the second table, has a master bank id
        /// containing ATOMPGDC. It returns false when that table is empty or the query fails.
        /// </summary>
        private bool CheckPGDBExistsInProductMapped()
        {
            int intRows = 0;
            bool isDBSuccess = false;
            string strMsg = String.Empty;
            DataSet ds = new DataSet();
            try
            {
                string strSelectProduct = "Exec stp_PGGetBankListMappedToProduct";
                ds = df.ExecuteDataSet(strSelectProduct, ref intRows, ref strMsg);
                if (ds != null && ds.Tables[1].Rows.Count > 0)
                {
                    var activeBanks =
                                from rows in ds.Tables[1].AsEnumerable()
                                where Convert.ToString(rows.Field<string>("sMasterBankId")).Contains("ATOMPGDC")
                                select rows;

                    if (activeBanks.Any())
                    {
                        isDBSuccess = true;
                    }
                    else
                    {
                        isDBSuccess = false;
                    }


                }
                return isDBSuccess;
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "CheckPGDBExistsInProductMapped", ex.ToString(), "PG");
                return isDBSuccess = false;
            }
        }



        /// <summary>
        /// Shows the payment details when the cached UPI gateway table has rows, and otherwise
        /// hides them and shows the PG42 message. It depends on FillUPIGatewayDropDown having
        /// filled Session["dsUPIGateway"] earlier in the session. If the cache is absent, reading
        /// its rows throws, the error is logged and the panels stay as they were.
        /// </summary>
        private void CheckUPILicenseExists()
        {
            try
            {
                bool isUPISuccess = false;
                DataTable dtUPIBank = new DataTable();
                dtUPIBank = (DataTable)Session["dsUPIGateway"];
                if(dtUPIBank.Rows.Count>0)
                {
                    isUPISuccess = true;
                }
                else
                {
                    isUPISuccess = false;
                }

                string strBankList = FT.GenericBL.GenericMethods.FormatStringinInQueryFormat(PGConfigManager.PG_ALLOWEDBANKS);
                string[] strPGbanks = strBankList.Split(',');
                if (strPGbanks.Length > 0)
                {
                    if (isUPISuccess)
                    {
                        divPaymentDetailsSubmitBtn.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        divPaymentDetails.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        divUPILicenseMessage.Style.Add(HtmlTextWriterStyle.Display, "none");
                        spnUPILicenseMessage.InnerText = String.Empty;
                    }
                    else
                    {
                        divPaymentDetailsSubmitBtn.Style.Add(HtmlTextWriterStyle.Display, "none");
                        divPaymentDetails.Style.Add(HtmlTextWriterStyle.Display, "none");
                        divUPILicenseMessage.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        if (!String.IsNullOrEmpty(MsgManager.GetMsgCodeValue("PG42")))
                        {
                            spnUPILicenseMessage.InnerText = MsgManager.GetMsgCodeValue("PG42");
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "CheckUPILicenseExists", ex.ToString(), "PG");
            }
        }

        /// <summary>
        /// Works out which payment options the user may see from PG_ALLOWEDBANKS and the bank
        /// mappings, picks a default radio and strBankingOption, and shows a single option as a
        /// plain label. When nothing is usable it hides the form, shows PG49 and clears
        /// bIsBankingAllowed. Page_Load calls it before loading products, and
        /// FillMappingBankDropDown calls it again on net-banking bank changes, which re-applies
        /// these defaults.
        /// </summary>
        private void CheckLicenses()
        {
            string NBbanks = String.Empty;
            string[] PGbanks = new string[0];
            try
            {
           
                bool blnIsUPIExists = false;
            
                // Gateway license names that do not count as net-banking banks; whatever remains
                // in the allowed list after removing them decides the net banking license.
                String[] arrLicListToRemove = { "ATOMPGDC", "UPIATOM", "UPIHDFC", "UPIRAZORPAY" };
                if (FT.GenericBL.PGConfigManager.PG_ALLOWEDBANKS != null && FT.GenericBL.PGConfigManager.PG_ALLOWEDBANKS.Length > 0)
                {
               
                    // Licenses are tested with Contains, but removal compares the whole entry with
                    // the name wrapped in single quotes, so only entries in that quoted form are
                    // dropped. 'BANK1','ATOMPGDC','UPIATOM' leaves 'BANK1' and net banking stays
                    // on. 'ATOMPGDC' alone leaves nothing and net banking is off.
                    NBbanks = FT.GenericBL.GenericMethods.FormatStringinInQueryFormat(PGConfigManager.PG_ALLOWEDBANKS);
                    PGbanks = NBbanks.Split(',');
                    if(PGbanks.Length > 0)
                    {
                        bIsDebitLicense = PGbanks.Any(s => s.Contains("ATOMPGDC"));

                        // Debit card is offered only when the license is present and an ATOMPGDC
                        // row exists in the mapping.
                        if (bIsDebitLicense && this.CheckPGDBExistsInProductMapped())
                        {
                            bIsDebitCardShow = true;
                        }

                        bIsUPILicense = PGbanks.Any(x => x.Contains("UPI"));

                        for(int index=0; index <arrLicListToRemove.Length ; index ++)
                        {
                            bool blnLicenseFound = PGbanks.Any(s => s.Contains(arrLicListToRemove[index]));
                            if(blnLicenseFound)
                            {
                                String strLicToRemove = "'" + arrLicListToRemove[index] + "'";
                                PGbanks = PGbanks.Where(val => (val != strLicToRemove.Trim())).ToArray();
                            }
                        }
                    }

                }

                // The UPI radio follows the mapping, not the license. A UPI license with no mapped
                // UPI gateway hides it, and a mapped gateway shows it even without the license.
                blnIsUPIExists = CheckUPIExistsInProductMapped();

                if (blnIsUPIExists)
                {
                    rdUPI.Visible = true;
                }
                else
                {
                    rdUPI.Visible = false;

                }

                if (bIsDebitCardShow)
                {
                    rdDebitCard.Visible = true;
                }
                else
                {
                    rdDebitCard.Visible = false;
                }

                // An empty allowed list leaves PGbanks as the empty array declared above, so net
                // banking is off.
                if (PGbanks.Length > 0)
                {
                    bIsNetBankingLicense = true;
                    rdNetBanking.Visible = true;
                    rdNetBanking.Checked = true;
                    strBankingOption = "NB";
                }
                else
                {
                    bIsNetBankingLicense = false;
                    rdNetBanking.Visible = false;
                    rdNetBanking.Checked = false;
                
                }

                // Default priority is net banking when licensed, then debit card, then UPI when it
                // is licensed, mapped and the only option. Choosing UPI also sets
                // hdBlockThirdParty to "1".
                if (bIsDebitCardShow && !bIsNetBankingLicense)
                {
                    strBankingOption = "DC";
                    rdDebitCard.Visible = true;
                    rdDebitCard.Checked = true;
                }
                else if (bIsUPILicense)
                {
                    if (blnIsUPIExists && !bIsNetBankingLicense && !bIsDebitCardShow)
                    {
                        strBankingOption = "UP";
                        rdUPI.Checked = true;
                        hdBlockThirdParty.Value = "1";
                    }
                }


                // When exactly one option is available, the radios are replaced by a label naming
                // it.
                if (bIsNetBankingLicense && !bIsDebitCardShow && !blnIsUPIExists)
                {
                    trPaymentOption.Visible = false;
                    trPaymentOptionLabel.Visible = true;
                    lblPaymentOption.Text = "Net Banking";
                }
                else if (bIsDebitCardShow && !bIsNetBankingLicense && !blnIsUPIExists)
                {
                    trPaymentOption.Visible = false;
                    trPaymentOptionLabel.Visible = true;
                    lblPaymentOption.Text = "Debit Card";
                }
                else if (bIsUPILicense && blnIsUPIExists != false && !bIsNetBankingLicense && !bIsDebitCardShow)
                {
                    trPaymentOption.Visible = false;
                    trPaymentOptionLabel.Visible = true;
                    lblPaymentOption.Text = "UPI";
                }
                else
                {
                    // With no option at all the whole form is hidden and PG49, or a built-in text,
                    // is shown. bIsBankingAllowed then stops Page_Load from loading products.
                    if (!bIsNetBankingLicense && !bIsDebitCardShow && !blnIsUPIExists)
                    {
                        trPaymentOption.Visible = false;
                        trPaymentOptionLabel.Visible = false;
                        lblPaymentOption.Text = "";
                        trPaymentDetails.Visible = false;
                        divBankingDetails.Visible = false;
                        divMissingErrorSecVisible.Visible = true;
                        if (!String.IsNullOrEmpty(MsgManager.GetMsgCodeValue("PG49")))
                        {
                            spnBOMissingError.InnerText = MsgManager.GetMsgCodeValue("PG49");
                        }
                        else
                        {
                            spnBOMissingError.InnerText = "Net Banking, Debit Card, UPI License or PG Admin Mapping not available, Please contact the Administrator";
                        }
                        bIsBankingAllowed = false;
                        lnkbtnActiveBanks.Visible = false;
                    }
                    else if (!bIsNetBankingLicense && !bIsDebitCardShow && !bIsUPILicense && blnIsUPIExists!=false)
                    {
                        trPaymentOption.Visible = false;
                        trPaymentOptionLabel.Visible = true;
                        lblPaymentOption.Text = "UPI";
                        trPaymentDetails.Visible = false;
                        divBankingDetails.Visible = false;
                        

                        divUPILicenseMessage.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        if (!String.IsNullOrEmpty(MsgManager.GetMsgCodeValue("PG42")))
                        {
                            spnUPILicenseMessage.InnerText = MsgManager.GetMsgCodeValue("PG42");
                        }
                        bIsBankingAllowed = false;
                        lnkbtnActiveBanks.Visible = false;

                    }
                    else
                    {
                        // Two or more options leave the radios visible.
                        trPaymentOption.Visible = true;

                    }
                }

            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "CheckLicenses", ex.ToString(), "PG");
            }
        }


        /// <summary>
        /// Fills cmbBank for the selected product and option. It then selects the placeholder, runs
        /// the bank handler to clear dependent lists and applies the user's default bank. It needs
        /// Session["BankProductMapping"] and Session["ProductMaster"] from FillBankProductMapping
        /// and FillProducts.
        /// </summary>
        private void FillBankDropDown(string strBankingOption = "")
        {
            try
            {
                DataTable dtBanks = null;
                string strProduct = "0";
                if (Session["BankProductMapping"] != null) //available banks list under current product
                {
                    // The product comes from the selected item of cmbPeriodicity, so a product
                    // must already be selected.
                    strProduct = cmbPeriodicity.Items[cmbPeriodicity.SelectedIndex].Value;
               
                    DataSet dsProductMaster = (DataSet)Session["BankProductMapping"];
                    bool blnDefaultMapping = false;
                    DataView dvProductMaster = ((DataSet)Session["ProductMaster"]).Tables[0].DefaultView;
                    dvProductMaster.RowFilter = "sProductId = '" + strProduct + "'";
                    DataTable dtProduct = dvProductMaster.ToTable();
                    // A product whose nBankMapping is "0" uses default mapping: every bank mapped
                    // to it except ATOMPGDC. Other products, and every UPI load, use only the
                    // banks configured for the user in the web admin database.
                    if (dtProduct != null && dtProduct.Rows.Count > 0)
                    {
                        String strBankMap = Convert.ToString(dtProduct.Rows[0]["nBankMapping"]);
                        if (strBankMap == "0") blnDefaultMapping = true;
                    }


                    DataView dvBanks = dsProductMaster.Tables[1].DefaultView;

                    GenericDBManipulation.DataFetcher df = null;
                    String strRowFilterBanks = String.Empty;
                    if (!blnDefaultMapping || strBankingOption == "UP")
                    {

                        df = new GenericDBManipulation.DataFetcher(GenericConfigManager.WEBADMIN_CONN_STRING);
                        int intErrorCode = 0;
                        string strErrMsg = String.Empty;
                        String strBankNameList = String.Empty;

                        // The user's configured banks come from the web admin database for this
                        // user, group and product; quotes are doubled before embedding.
                        DataSet dsUserBank = df.ExecuteDataSet("Exec stp_WAGetUserBankDetails '" + hdUserID.Value.Replace("'", "''") + "', '" + hdUserGroupId.Value.Replace("'", "''") + "', '', '', '" + strProduct.Replace("'", "''") + "'", ref intErrorCode, ref strErrMsg);
                        df.CloseConnection();
                        if (dsUserBank.Tables.Count > 0 && dsUserBank.Tables[0].Rows.Count > 0)
                        {
                            // For UPI, configured banks missing from the mapping table are
                            // appended so they still appear. The new row's values are placed by
                            // column position, so they assume the table's first three columns are
                            // product, master bank id and bank name.
                            if (strBankingOption == "UP") //changes done for making UPI GATEWAY as MASTER BANK
                            {
                                DataTable dtConfiguredBanks = dsUserBank.Tables[0];
                                DataTable dtMappedBank = dvBanks.ToTable();
                                foreach (DataRow drConfigBank in dtConfiguredBanks.Rows)
                                {
                                    DataRow[] drSelectBankRow = dtMappedBank.Select("sMasterBankId = '" + drConfigBank["sBankId"] + "' and sProductId = '" + strProduct + "'");
                                    if (drSelectBankRow == null || drSelectBankRow.Length == 0)
                                        dtMappedBank.Rows.Add(new object[] { strProduct, drConfigBank["sBankId"].ToString(), drConfigBank["sBankName"].ToString() });
                                }
                                dvBanks = dtMappedBank.DefaultView;
                            }
                            // Configured bank ids become a quoted IN list. Banks A and B for
                            // product 7 give "sProductId = '7' and sMasterBankId in ('A','B')".
                            foreach (DataRow dr2 in dsUserBank.Tables[0].Rows)
                            {
                                strBankNameList += "'" + dr2["sBankId"] + "'" + ",";
                            }

                            if (strBankNameList.EndsWith(","))
                            {
                                strBankNameList = strBankNameList.Remove(strBankNameList.LastIndexOf(","), 1);
                            }

                            strRowFilterBanks = "sProductId = '" + strProduct + "' and " + "sMasterBankId in (" + strBankNameList + ")";

                        }
                        else
                        {
                            // With no configured banks the filter asks for a blank product and a
                            // blank bank id, so the list comes out empty.
                            strRowFilterBanks = "sProductId = '" + "" + "' and " + "sMasterBankId in ('')";
                        }

                    }
                    else
                    {
                        strRowFilterBanks = "sProductId = '" + strProduct + "' and " + "sMasterBankId not in ('ATOMPGDC')";
                    }

                    if (strRowFilterBanks.Length > 0)
                    {
                        dvBanks.RowFilter = strRowFilterBanks;
                    }

                    dtBanks = dvBanks.ToTable();
                }
                //UPI BANKS Removal
                var activeBanks =
                              from rows in dtBanks.AsEnumerable()
                              where !Convert.ToString(rows.Field<string>("sMasterBankId")).StartsWith("UPI")
                              select rows;
                // UPI master ids are removed from the list, but only when some non-UPI row
                // remains. If every row is a UPI entry the table is kept whole.
                if (activeBanks.Any())
                {
                    dtBanks = null;
                    dtBanks = activeBanks.CopyToDataTable();
                }
                // Stored for CheckDefaultBank, which looks for the user's default bank in it.
                Session.Add("BankList", dtBanks); //available banks list under current product

                cmbBank.DataSource = dtBanks;
                cmbBank.DataTextField = "sBankName";
                cmbBank.DataValueField = "sMasterBankId";
                cmbBank.DataBind();

                ListItem lstBlank = new ListItem();
                lstBlank.Value = "0";
                lstBlank.Text = "Select Bank";

                // The placeholder is added unless an equal item is already present.
                if (!cmbBank.Items.Contains(lstBlank))
                {
                    cmbBank.Items.Insert(0, lstBlank);
                }
                // Selecting the placeholder and running the bank handler resets the mapped bank
                // and account lists before any default is applied.
                cmbBank.SelectedIndex = 0;
                cmbBank_selectedIndexChanged(null, null);

                CheckDefaultBank(strProduct, strBankingOption);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "FillBankDropDown", ex.ToString(), "PG");
            }

        }

        /// <summary>
        /// Applies the user's default bank from stp_GetDefaultBankDetails. If that bank is in
        /// Session["BankList"] (for UPI any non-empty list is accepted), the bank and its account
        /// value go into PG_DEFAULT_BANK and PG_DEFAULT_ACCNO, the bank is selected and its handler
        /// run. Otherwise both keys are cleared; with no default row they are left as they were.
        /// </summary>
        private void CheckDefaultBank(string strProduct,string BankingOption = "")
        {
            GenericDBManipulation.DataFetcher df = new GenericDBManipulation.DataFetcher(GenericConfigManager.WEBADMIN_CONN_STRING);
            try
            {
                String strBankId = String.Empty;
                int intErr = 0;
                string strErrMsg = String.Empty;
                string strDefaultBank = "EXEC stp_GetDefaultBankDetails '" + hdUserID.Value.Replace("'", "''") + "', '" + hdUserGroupId.Value.Replace("'", "''") + "', '" + strProduct.Replace("'", "''") + "'";
                DataTable dtBank = new DataTable();
                dtBank = df.ExecuteTable(strDefaultBank, ref intErr, ref strErrMsg);
                this.df.CloseConnection();
                if (dtBank != null)
                {
                    if (dtBank.Rows.Count != 0)
                    {
                        if (Session["BankList"] != null)
                        {
                            strBankId = Convert.ToString(dtBank.Rows[0]["sBankId"]);
                            DataTable dtTemp = new DataTable();
                            DataView dvSbankList = ((DataTable)Session["BankList"]).DefaultView;
                            // For UPI no filter is applied, so any row in the bank list counts as
                            // a match.
                            if (BankingOption != "UP")
                            {
                                dvSbankList.RowFilter = "sMasterBankId = '" + strBankId + "'";
                            }
                            dtTemp = dvSbankList.ToTable();

                            if (dtTemp != null && dtTemp.Rows.Count > 0)
                            {
                                this.Session["PG_DEFAULT_BANK"] = strBankId;
                                // The account value uses the same account#^#customer form as the
                                // account dropdown values, so FillBankAcct can select it directly.
                                this.Session["PG_DEFAULT_ACCNO"] = Convert.ToString(dtBank.Rows[0]["sAccountNo"]) + "#^#" + Convert.ToString(dtBank.Rows[0]["sCustomerId"]);
                                cmbBank.SelectedValue = strBankId;
                                hidDefaultBank.Value = strBankId;
                                cmbBank_selectedIndexChanged(null, null);
                            }
                            else
                            {
                                this.Session["PG_DEFAULT_BANK"] = String.Empty;
                                this.Session["PG_DEFAULT_ACCNO"] = String.Empty;
                                hidDefaultBank.Value = String.Empty;
                            }
                        }
                        else
                        {
                            this.Session["PG_DEFAULT_BANK"] = String.Empty;
                            this.Session["PG_DEFAULT_ACCNO"] = String.Empty;
                            hidDefaultBank.Value = String.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "CheckDefaultBank", ex.ToString(), "PG");

            }
            finally
            {
                if (df.IsConnected)
                {
                    df.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Restricts a bank table to the user's bank template. The template's sBankList text is
        /// placed as it stands inside an IN filter on the given column, so "'A','B'" on sBankId
        /// gives "sBankId in ('A','B')". An empty or missing template returns the table unfiltered;
        /// on an error an empty table with no columns is returned.
        /// </summary>
        private DataTable CheckUserBankTemplate(DataTable dtBankList, string strColumnName)
        {
            DataTable dtTemp = new DataTable();
            try
            {
                int intErr = 0;
                string strErrMsg = String.Empty;
                string strBankIds = String.Empty;
                GenericDBManipulation.DataFetcher df = new GenericDBManipulation.DataFetcher(GenericConfigManager.WEBADMIN_CONN_STRING);
                DataTable dtTemplate = new DataTable();
                dtTemplate = df.ExecuteTable("Exec stp_WAGetUserBankTemplate '" + hdUserID.Value.Replace("'", "''") + "', '" + hdUserGroupId.Value.Replace("'", "''") + "'", ref intErr, ref strErrMsg);
                df.CloseConnection();

                DataView dvSBank = dtBankList.DefaultView;
                if (dtTemplate != null && dtTemplate.Rows.Count > 0 && !String.IsNullOrEmpty(Convert.ToString(dtTemplate.Rows[0]["sBankList"])))
                {
                    strBankIds = strColumnName + " in (" + Convert.ToString(dtTemplate.Rows[0]["sBankList"]) + ")";
                }
                if (strBankIds.Length > 0)
                {
                    dvSBank.RowFilter = strBankIds;
                }
                dtTemp = dvSBank.ToTable();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "CheckUserBankTemplate", ex.ToString(), "PG");
            }

            return dtTemp;
        }

        /// <summary>
        /// Bank handler, also called directly from FillBankDropDown and CheckDefaultBank. UPI goes
        /// straight to the account list; other options load the mapped banks for the selected bank.
        /// </summary>
        protected void cmbBank_selectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
            
                if (rdUPI.Checked)
                {
                    FillMappedAccountForUPI();
                }
                else
                {
                    if (hdProduct.Value == "DIRECT")
                    {
                        FillS2SType();
                    }
                    FillMappingBankDropDown();
                }

            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "cmbBank_selectedIndexChanged", ex.ToString(), "PG");
            }
        }

        /// <summary>
        /// For BOB and AXISHOLD, where the mapped bank's second part names the same bank, choosing
        /// an account fetches its live balance and choosing the placeholder zeroes the figures. Any
        /// account change also clears the UPI validation message.
        /// </summary>
        protected void ddlBankacct_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if ((cmbBank.SelectedValue == "BOB" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "BOB") || (cmbBank.SelectedValue == "AXISHOLD" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "AXISHOLD"))
                {
                    if (ddlBankacct.SelectedValue == "0")
                    {
                        ftwlAmtLedgerVal.Text = "0.00";
                        ftwlAmtBlkVal.Text = "0.00";
                        ftwlAvailBalVal.Text = "0.00";
                    }
                    else
                    {
                        FetchBalanceFromBank();
                    }
                }
    	
                lblValidateVPAMsg.Text = String.Empty;

            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "ddlBankacct_SelectedIndexChanged", ex.ToString(), "PG");
            }

        }

        private void FillS2SType()
        {

            string strBanks = Convert.ToString(cmbBank.SelectedValue);

        }

        /// <summary>
        /// Loads the mapped banks behind the selected master bank and product into cmbMappedBank.
        /// It switches the submit button and balance rows for special banks, then runs the
        /// mapped-bank handler. With no session mapping or with the placeholder bank it only clears
        /// dependent fields.
        /// </summary>
        private void FillMappingBankDropDown()
        {
            try
            {
                if (Session["BankProductMapping"] != null && Convert.ToString(cmbBank.SelectedValue) != "0")
                {
                    String strProductId = cmbPeriodicity.Items[cmbPeriodicity.SelectedIndex].Value;

                    string strSelectedBank = Convert.ToString(cmbBank.SelectedValue);

                    // UCOHOLDSYNC has no amount entry. The submit button takes the UCO class when
                    // it carries btnSubmit; otherwise it gets a configured caption and a 200px
                    // width. Choosing any other bank reverses this.
                    if (strSelectedBank == FT.Constant.Constants.C_S_BANK_ID_UCOHOLDSYNC)
                    {
                   
                        txtAmount.Value = String.Empty;
                        trAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
                        if (cmdAdd.CssClass.Contains("btnSubmit"))
                        {
                            cmdAdd.CssClass = cmdAdd.CssClass.Replace("btnSubmit", "btnUCOPGSubmit");
                        }
                        else
                        {
                            cmdAdd.Text = FT.GenericBL.PGConfigManager.UCOHOLD_PG_BUTTON_CAPTION;
                            cmdAdd.Width = Unit.Pixel(200);
                        }
                    }
                    else
                    {
                        txtAmount.Visible = true;
                        if (cmdAdd.CssClass.Contains("btnUCOPGSubmit"))
                        {
                            cmdAdd.CssClass = cmdAdd.CssClass.Replace("btnUCOPGSubmit", "btnSubmit");
                        }
                        else if (!cmdAdd.CssClass.Contains("btnSubmit"))
                        {
                            cmdAdd.Text = "Submit";
                            cmdAdd.Width = Unit.Pixel(100);
                            trAmount.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        }
                    }
                    // SIBHOLD with RALLETIX SIB hold off, and BOB or AXISHOLD, show the
                    // blocked-amount row with zeroed values until a balance is fetched. SIBHOLD
                    // with it on shows the SIB fund box instead.
                    if ((cmbBank.SelectedValue == "SIBHOLD" && FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "OFF") || cmbBank.SelectedValue == "BOB" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "BOB" || (cmbBank.SelectedValue == "AXISHOLD" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "AXISHOLD"))
                    {
                        trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        ShowHideCheckBalanceFields("none");// To show and hide the text
                        ftwlAmtBlkVal.Text = "0.00";
                        ftwlAvailBalVal.Text = "0.00";
                    
                    }
                    else if (cmbBank.SelectedValue == "SIBHOLD" && FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "ON")
                    {
                        trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                        ShowHideCheckBalanceFields("none");// To show and hide the text

                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        ftwlAmtBlkVal.Text = "0.00";
                        ftwlAvailBalVal.Text = "0.00";
                    }
                    else
                    {
                        trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                        ShowHideCheckBalanceFields("none");// To show and hide the text
                        ftwlAmtBlkVal.Text = "0.00";
                        ftwlAvailBalVal.Text = "0.00";
                    }
                
                    DataSet dsProductMaster = (DataSet)Session["BankProductMapping"];

                    //for enabling MF products
                    DataView dvBankProductMapping = dsProductMaster.Tables[0].DefaultView;

                    // With XPLAZA on, mappings are also limited to rows whose member id is the
                    // user's group.
                    if (FT.GenericBL.ConfigManager.XPLAZA_ACTIVE_STATUS.Trim().ToUpper().Equals("ON"))
                    {
                        dvBankProductMapping.RowFilter = "sProductId = '" + strProductId + "' and " + "sMasterBankId = '" + strSelectedBank + "' and " + "sMemberId = '" + hdUserGroupId.Value + "'";
                    }
                    else
                    {
                        dvBankProductMapping.RowFilter = "sProductId = '" + strProductId + "' and " + "sMasterBankId = '" + strSelectedBank + "'";
                    }
                    DataTable dtBankProductMapping = dvBankProductMapping.ToTable();
                    if (dtBankProductMapping != null && dtBankProductMapping.Rows.Count > 0)
                    {
                        // The user's bank template then narrows the mapped banks by sBankId.
                        dtBankProductMapping = CheckUserBankTemplate(dtBankProductMapping, "sBankId");

                        DataTable dtMappedBankDetails = new DataTable();
                        dtMappedBankDetails.Columns.Add(new System.Data.DataColumn("sBankId", typeof(string)));
                        dtMappedBankDetails.Columns.Add(new System.Data.DataColumn("sBankName", typeof(string)));
                        DataRow dr = null;
                        foreach (DataRow dr2 in dtBankProductMapping.Rows)
                        {
                            dr = dtMappedBankDetails.NewRow();

                            dr["sBankId"] = Convert.ToString(dr2["sMasterBankId"]) + "#^#"
                                                    + Convert.ToString(dr2["sBankId"]) + "#^#"
                                                    + Convert.ToString(dr2["sAggregatorBankId"]) + "#^#"
                                                    + Convert.ToString(dr2["sMerchantId"]) + "#^#"
                                                    + Convert.ToString(dr2["nBlockThirdParty"]) + "#^#"//BlockThirdParty
                                                    + Convert.ToString(dr2["nGroupId"]);

                            dr["sBankName"] = Convert.ToString(dr2["sMappedBankName"]);
                            dtMappedBankDetails.Rows.Add(dr);
                        }
                        cmbMappedBank.DataSource = dtMappedBankDetails;
                        cmbMappedBank.DataTextField = "sBankName";
                        cmbMappedBank.DataValueField = "sBankId";
                        cmbMappedBank.DataBind();

                        // A single mapped bank is taken as chosen. Several show the selector and
                        // clear hidMappedBank so one must be picked.
                        hidMappedBank.Value = cmbMappedBank.SelectedValue;

                        if (dtMappedBankDetails.Rows.Count > 1)
                        {
                            trMappedBanks.Visible = true;
                            hidMappedBank.Value = String.Empty;
                        }
                        else
                        {
                            trMappedBanks.Visible = false;
                        }
                    }
                    // Runs whether or not any mapping matched, so the handler decodes whatever
                    // cmbMappedBank now holds.
                    cmbMappedBank_selectedIndexChanged(null, null);
                }
                else
                {
                    ClearFields("P");
                }

                // SIBHOLD with RALLETIX SIB hold on is labelled as net banking only and has no
                // hold/release choice. Other banks restore the radios and re-run CheckLicenses.
                if (FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "ON" && Convert.ToString(cmbBank.SelectedValue) != null && Convert.ToString(cmbBank.SelectedValue) == "SIBHOLD")
                {
                    trPaymentOption.Visible = false;
                    trPaymentOptionLabel.Visible = true;
                    lblPaymentOption.Text = "Net Banking";
                    trLienUnLien.Visible = false;
                    lnkbtnActiveBanks.Visible = false;
                }
                else
                {
                    trPaymentOptionLabel.Visible = false;
                    rdLien.Enabled = true;
                    rdUnlien.Enabled = true;
                    lblPaymentOption.Text = "";
                    lnkbtnActiveBanks.Visible = true;
                    CheckLicenses();
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("SendDataPG.aspx", "FillMappingBankDropDown", ex.ToString(), "PG");
            }

        }

        // Function to get user token
        private string GetToken(string strUserId, string strOCConstring)
        {
            string strToken = String.Empty;
            try
            {
                // OM Connection String
                Database database = DatabaseFactory.CreateDatabase(strOCConstring);
                // Get Session ID
                strToken = (string)database.ExecuteScalar("stp_GetSessionId", strUserId);
                return strToken;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Scans the user's sessions in the OC profile database and returns the first id equal to
        /// strChkSessionId. If none matches it returns the last id read: ids S1 and S2 give S2 for
        /// a check of S2, and also S2 for a check of S9. It returns "" when there are no rows or
        /// the lookup fails.
        /// </summary>
        private string CheckSessionDetails(FT.TradingBL.User objUser, string strChkSessionId)
        {

            string strSessionId = "";
            try
            {

                Database database = DatabaseFactory.CreateDatabase(objUser.UserInfo.OCProfileDBConString);

                DataSet dsUserSession = database.ExecuteDataSet("stp_GetUserSessionForNetNet", objUser.UserCode);

                if (dsUserSession != null && dsUserSession.Tables.Count > 0)
                {
                    for (int i = 0; i < dsUserSession.Tables[0].Rows.Count; i++)
                    {
                        strSessionId = dsUserSession.Tables[0].Rows[i]["sSessionId"].ToString().Trim();
                        if (strSessionId == strChkSessionId)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "CheckSessionDetails", ex.ToString(), "PG");

            }

            return strSessionId;
        }

        /// <summary>
        /// Fills the account list with the user's accounts at a bank for the selected product, as
        /// account#^#customer values. A single account is preselected; otherwise the default
        /// account from CheckDefaultBank is preselected when it belongs to this bank. No accounts
        /// shows a client message. The account handler runs at the end so the balance rows follow
        /// the selection.
        /// </summary>
        private void FillBankAcct(String strBankId)
        {
            try
            {
                lblBlankAccountNoMsg.Text = String.Empty;
                trAccountNo.Visible = true; 
                int intRows = 0;
                string strMsg = String.Empty;

                // Nothing is loaded while the placeholder bank is selected.
                if (cmbBank.SelectedIndex > 0)
                {
                    if (objUser == null)
                    {
                        objUser = FT.SessionManager.GetLoggedinUser;
                    }

                    GenericDBManipulation.DataFetcher df = null;

                    DataSet dsBankDetails = new DataSet();

                    df = new GenericDBManipulation.DataFetcher(GenericConfigManager.WEBADMIN_CONN_STRING);

                    string strSelectAccount = "Exec stp_GetUserBankDetailsForPG '" + hdUserID.Value.Replace("'", "''") + "', '" + Convert.ToString(strBankId).Replace("'", "''") + "', '" + hdUserGroupId.Value.Replace("'", "''") + "'";
                    dsBankDetails = df.ExecuteDataSet(strSelectAccount, ref intRows, ref strMsg);
                    df.CloseConnection();

                    // intRows works as a status here; zero means the query succeeded, and anything
                    // else logs the message and leaves the list untouched.
                    if (intRows == 0)
                    {
                        if (dsBankDetails != null && dsBankDetails.Tables[0].Rows.Count > 0)
                        {
                            DataView dvBankAccounts = dsBankDetails.Tables[0].DefaultView;
                            // Accounts tagged with product code 0 are kept with those of the
                            // selected product. ToTable(true, ...) drops repeated account and
                            // customer pairs.
                            dvBankAccounts.RowFilter = "nProductCode in ('" + cmbPeriodicity.Items[cmbPeriodicity.SelectedIndex].Value + "', '0')";
                            DataTable dtBankAcct = dvBankAccounts.ToTable(true, "sAccountNo", "sCustomerId");
                            DataTable dtAccountNoCustId = new DataTable();
                            dtAccountNoCustId.Columns.Add(new System.Data.DataColumn("sAccountNoCustId", typeof(string)));
                            dtAccountNoCustId.Columns.Add(new System.Data.DataColumn("sAccountNo", typeof(string)));
                            DataRow dr = null;
                            foreach (DataRow dr1 in dtBankAcct.Rows)
                            {
                                dr = dtAccountNoCustId.NewRow();
                                dr["sAccountNoCustId"] = Convert.ToString(dr1["sAccountNo"]) + "#^#" + Convert.ToString(dr1["sCustomerId"]);
                                // For DIRECT the shown text masks all but the last four
                                // characters, so "123456789" becomes "XXXXX6789"; the value still
                                // carries the full number.
                                if (hdProduct.Value == "DIRECT")
                                {
                                    int intAccStrLen = 0;
                                    intAccStrLen = Convert.ToString(dr1["sAccountNo"]).Length - 4;
                                    string strXAccStr = string.Empty;
                                    for (int i = 0; i < intAccStrLen; i++)
                                    {
                                        strXAccStr += "X";
                                    }
                                    strXAccStr += Convert.ToString(dr1["sAccountNo"]).Substring(intAccStrLen, 4);
                                    dr["sAccountNo"] = strXAccStr;
                                }
                                else
                                {
                                    dr["sAccountNo"] = Convert.ToString(dr1["sAccountNo"]);
                                }
                                dtAccountNoCustId.Rows.Add(dr);
                            }

                            ddlBankacct.Items.Clear();
                            ddlBankacct.DataSource = dtAccountNoCustId;
                            ddlBankacct.DataValueField = "sAccountNoCustId";
                            ddlBankacct.DataTextField = "sAccountNo";
                            ddlBankacct.DataBind();

                            ListItem lstBankAcct = new ListItem();
                            lstBankAcct.Value = "0";
                            lstBankAcct.Text = "Select Bank Account";

                            ddlBankacct.Items.Insert(0, lstBankAcct);

                            // With one account it is selected. HDFCS2S then shows the fund
                            // available row so the bank balance can be queried.
                            if (dtAccountNoCustId.Rows.Count == 1)
                            {
                                ddlBankacct.SelectedIndex = 1;

                                if (cmbBank.SelectedValue == "HDFCS2S")
                                {
                                    trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                                }
                                else
                                {
                                    trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                                }

                                if ((cmbBank.SelectedValue == "SIBHOLD" && FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "OFF") || (cmbBank.SelectedValue == "BOB" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "BOB" || cmbBank.SelectedValue == "AXISHOLD" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "AXISHOLD"))
                                {
                                    trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                                    ShowHideCheckBalanceFields("none");// To show and hide the text


                                    ftwlAmtBlkVal.Text = "0.00";
                                    ftwlAvailBalVal.Text = "0.00";
                                }
                                else if (cmbBank.SelectedValue == "SIBHOLD" && FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "ON")
                                {
                                    trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                                    ShowHideCheckBalanceFields("none");// To show and hide the text

                                    trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                                    ftwlAmtBlkVal.Text = "0.00";
                                    ftwlAvailBalVal.Text = "0.00";
                                }
                                else
                                {
                                    trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                                    ShowHideCheckBalanceFields("none");// To show and hide the text

                                    ftwlAmtBlkVal.Text = "0.00";
                                    ftwlAvailBalVal.Text = "0.00";
                                
                                }
                            }
                                //Default Bank & Account
                            else if (this.Session["PG_DEFAULT_BANK"] != null && Convert.ToString(this.Session["PG_DEFAULT_BANK"]).Equals(strBankId) && this.Session["PG_DEFAULT_ACCNO"] != null && !Convert.ToString(this.Session["PG_DEFAULT_ACCNO"]).Equals(String.Empty))
                            {
                                // Preselects the default account saved by CheckDefaultBank, when
                                // that default was saved for this bank.
                                ddlBankacct.SelectedValue = Convert.ToString(this.Session["PG_DEFAULT_ACCNO"]);
                                if (cmbBank.SelectedValue == "HDFCS2S")
                                {
                                    trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                                }
                                else
                                {
                                    trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                                }

                                if ((cmbBank.SelectedValue == "SIBHOLD" && FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "OFF") || (cmbBank.SelectedValue == "BOB" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "BOB" || cmbBank.SelectedValue == "AXISHOLD" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "AXISHOLD"))
                                {
                                    trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                                    ShowHideCheckBalanceFields("none");// To show and hide the text
                                    ftwlAmtBlkVal.Text = "0.00";
                                    ftwlAvailBalVal.Text = "0.00";
                                }
                                else if (cmbBank.SelectedValue == "SIBHOLD" && FT.GenericBL.PGConfigManager.PG_RALLETIX_SIBHOLD == "ON")
                                {
                                    trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                                    ShowHideCheckBalanceFields("none");// To show and hide the text
                                    trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                                    ftwlAmtBlkVal.Text = "0.00";
                                    ftwlAvailBalVal.Text = "0.00";
                                }
                                else
                                {
                                    trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                                    ShowHideCheckBalanceFields("none");// To show and hide the text
                                    ftwlAmtBlkVal.Text = "0.00";
                                    ftwlAvailBalVal.Text = "0.00";

                                }
                            }
                        }
                        else
                        {

                            ddlBankacct.Items.Clear();
                            ListItem lstBankAcct = new ListItem();
                            lstBankAcct.Value = "0";
                            lstBankAcct.Text = "Select Bank Account";
                            ddlBankacct.Items.Insert(0, lstBankAcct);
                            trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                            trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
                            trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                            ShowHideCheckBalanceFields("none");// To show and hide the text
                            ftwlAmtBlkVal.Text = "0.00";
                            ftwlAvailBalVal.Text = "0.00";
                            // The literal runs ShowBlankAccountNoMsg in the browser; FillBankAcct
                            // empties it again on its next call.
                            lblBlankAccountNoMsg.Text = "<script>javascript:ShowBlankAccountNoMsg();</script>";
                        }


                        // Runs the account handler so BOB and AXISHOLD balances follow the new
                        // selection.
                        ddlBankacct_SelectedIndexChanged(null, null);
                    }
                    else
                    {
                        FT.LogWriter.WriteLog("SendDataPG.aspx", "FillBankAcct", strMsg, "PG");
                    }
                }

            
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "FillBankAcct", ex.ToString(), "PG");
            }
        }

        /// <summary>
        /// Returns one part of a "#^#"-joined value by position. "#^#" is replaced by '^' and the
        /// string split on '^', so "BOB#^#BOB#^#A1" gives "BOB" at index 1. An empty input gives
        /// "". An index past the last part raises an exception for the caller.
        /// </summary>
        private string SplitArrayValues(string strInputParam, int intIndexToCheck)
        {
            string strpgBanks = string.Empty;

            try
            {
                if (strInputParam != string.Empty)
                {
                    strInputParam = strInputParam.Replace("#^#", "^");
                    string[] arrResult = strInputParam.Split('^');
                    strpgBanks = arrResult[intIndexToCheck];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return strpgBanks;
        }

        /// <summary>
        /// Mapped-bank handler, also run from FillMappingBankDropDown. It decodes the selected
        /// value and sets up bank-specific parts of the form: hold/release radios, amount and
        /// charge rows, the INGHOLD expiry picker, the account list, the broker code and the PAYTM
        /// bank code. TECHVIEW instead hands over to SendDataTechProcess.aspx.
        /// </summary>
        protected void cmbMappedBank_selectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                String strValue = cmbMappedBank.Items[cmbMappedBank.SelectedIndex].Value;

                // The local names do not follow the packed order. strBankId gets the first part
                // (sMasterBankId), strMasterBankId the second (sBankId), and strBankName the third
                // (sAggregatorBankId). The bank tests below therefore check the mapped sBankId,
                // while FillBankAcct receives the master bank id.
                string strBankId = SplitArrayValues(strValue, 0);
                string strMasterBankId = SplitArrayValues(strValue, 1);
                string strBankName = SplitArrayValues(strValue, 2);
                string strMerchantId = SplitArrayValues(strValue, 3);
                string strblockThirdParty = SplitArrayValues(strValue, 4);

                if (strMasterBankId.ToUpper().Equals("TECHVIEW"))
                {
                    // For TECHVIEW the current target's query part is re-encrypted for
                    // SendDataTechProcess.aspx, the form is cleared and a script opens the process
                    // window. If hdUrl has no '?', IndexOf gives -1 and the whole value is used.
                    string strOldUrl = hdUrl.Value;
                    strOldUrl = strOldUrl.Substring(strOldUrl.IndexOf('?') + 1);
                    string strEncPGURL = GetEncryptedPGQueryString(strOldUrl);
                    hdUrl.Value = "SendDataTechProcess.aspx" + "?" + strEncPGURL;
                    ClearFields("F");
                    hidFlag.Value = "Y";
                    lblProcessOpen.Text = "<script>javascript:OpenProcessSendData();</script>";
                }
                else
                {

                    // These banks offer the hold/release choice.
                    if (strMasterBankId.ToUpper() == "PNBHOLD" || strMasterBankId.ToUpper() == "INGHOLD" || strMasterBankId.ToUpper() == "SIBHOLD" || strMasterBankId.ToUpper() == "CBIHOLD" || strMasterBankId.ToUpper() == "OBCHOLD" || strMasterBankId.ToUpper() == "INDIANHOLD" || strMasterBankId.ToUpper() == "HDFCS2S" || strMasterBankId.ToUpper() == "ANDHRA" || strMasterBankId.ToUpper() == "UBIHOLD" || strMasterBankId.ToUpper() == "BOB" || strMasterBankId.ToUpper() == "AXISHOLD")
                    {
                        trLienUnLien.Visible = true;
                    }
                    else
                    {
                        trLienUnLien.Visible = false;
                    }

                    // CBIHOLD and UCOHOLDSYNC take no amount, so the amount and charge rows are
                    // hidden.
                    if (strMasterBankId == "CBIHOLD" || strMasterBankId == FT.Constant.Constants.C_S_BANK_ID_UCOHOLDSYNC)
                    {
                        trAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
                        trTransCharge.Style.Add(HtmlTextWriterStyle.Display, "none");
                        trTotalAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
                    }
                    else
                    {
                        trAmount.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    }

                    // INGHOLD enables the expiry picker at today's date and shows the allowed
                    // range label. The row itself appears only while hold is selected.
                    if (strMasterBankId.ToUpper().Trim() == "INGHOLD")
                    {
                        if (rdLien.Checked) { trExpiryDate.Visible = true; }
                        DateTimePickerUC1.Enabled = "Y";
                        DateTimePickerUC1.Text = DateTime.Now.ToString("dd-MM-yyyy");
                        lblDateRange.Text = "(" + hidCurrentDate.Value + " to " + hidExpiryDate.Value + ")"; 
                    }
                    else
                    {
                        trExpiryDate.Visible = false;
                        DateTimePickerUC1.Enabled = "N";
                        DateTimePickerUC1.Text = String.Empty;
                        lblDateRange.Text = String.Empty;
                    }

                    // ANDHRA locks the hold/release radios in their current state.
                    if (strMasterBankId.ToUpper() == "ANDHRA")
                    {
                        rdLien.Enabled = false;
                        rdUnlien.Enabled = false;
                    }
                    else
                    {
                        rdLien.Enabled = true;
                        rdUnlien.Enabled = true;
                    }

                    hdBlockThirdParty.Value = strblockThirdParty;
                    // A block flag of "1" means an account must be picked, so the account list is
                    // shown and filled for the master bank.
                    if (hdBlockThirdParty.Value == "1") // need to enable select bank acct
                    {
                        lblSelBankAcct.Visible = true;
                        lblSelBankAcct.Text = "Account No: ";
                        ddlBankacct.Visible = true;
                        FillBankAcct(strBankId);

                    }
                    else
                    {
                        lblSelBankAcct.Visible = false;
                        ddlBankacct.Visible = false;
                    }

                    // BOMHOLD and FED need the bank's broker code, read into hdBankBrokerCode from
                    // the user's PGWDB database. A nonzero status logs, closes and returns early,
                    // which skips the amount reset, the charge rows and the focus below.
                    if (strMasterBankId.ToUpper().Equals("BOMHOLD") || strMasterBankId.ToUpper().Equals("FED"))
                    {
                        if (objUser == null)
                        {
                            objUser = FT.SessionManager.GetLoggedinUser;
                        }

                        int i = 0;
                        string strOutErr = String.Empty;
                        string strQry = "EXEC stp_GetPGBankBrokerCode '" + strMasterBankId.Replace("'", "''") + "'";
                        df = new GenericDBManipulation.DataFetcher(objUser.UserInfo.PGWDBConString);

                        IDataReader dataReader = df.ExecuteReader(strQry, ref i, ref strOutErr);
                        if (i != 0)
                        {
                            FT.LogWriter.WriteLog("SendDataPG.aspx", "cmbMappedBank_selectedIndexChanged", strOutErr, "PG");
                            df.CloseConnection();
                            return;
                        }

                        if (dataReader.Read())
                        {
                            hdBankBrokerCode.Value = dataReader["sBrokerCode"].ToString();
                        }

                        dataReader.Close();
                        df.CloseConnection();

                    }
                    txtAmount.Value = String.Empty;
                    // Charge and total rows appear only when charge display is ON and the bank is
                    // ATOMPG, BILL or TECHVIEW1.
                    if (FT.GenericBL.PGConfigManager.PG_TransactionCharge_Display == "ON")
                    {
                        if (strMasterBankId == "ATOMPG" || strMasterBankId == "BILL" || strMasterBankId.ToUpper() == "TECHVIEW1")
                        {
                            trTransCharge.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                            trTotalAmount.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        }
                        else
                        {
                            trTransCharge.Style.Add(HtmlTextWriterStyle.Display, "none");
                            trTotalAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
                        }
                    }
                    else
                    {
                        trTransCharge.Style.Add(HtmlTextWriterStyle.Display, "none");
                        trTotalAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
                    }

                    // AXISHOLD hides the release radio, leaving hold as the only visible choice.
                    if (strMasterBankId.ToUpper() == "AXISHOLD")
                    {
                        rdUnlien.Style.Add(HtmlTextWriterStyle.Display, "none");
                    }
                }

                // For PAYTM the aggregator bank id supplies the bank code after its first '-', so
                // "X-NB01" gives "NB01". Without a '-' the whole text is used, since IndexOf
                // returns -1.
                if (strMasterBankId == "PAYTM")
                {
                    hdBankCode.Value = strBankName.Substring(strBankName.IndexOf('-') + 1);
                }
         
            }
            catch (System.Threading.ThreadAbortException exThread)
            {
                LogErrorAndRedirect(df, "SendDataPG.aspx", "cmbBank_selectedIndexChanged", exThread.Message, "Error.aspx");
                return;
            }
            catch (Exception ex)
            {
                LogErrorAndRedirect(df, "SendDataPG.aspx", "cmbBank_selectedIndexChanged", ex.Message, "Error.aspx");
                return;
            }
            // Focus is set only when no exception occurred, since both catches return.
            txtAmount.Focus();
        }

        /// <summary>
        /// Debit gateway handler. It resets the block flag and mapped bank, then for a real gateway
        /// stores its block flag and the full packed value in hidMappedBank for submission.
        /// </summary>
        protected void cmbGateway_selectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                String strValue = cmbGateway.SelectedValue;
                hdBlockThirdParty.Value = "0";
                hidMappedBank.Value = String.Empty;
                if (strValue != "0")
                {
                    string strMapBankId = SplitArrayValues(strValue, 0);
                    string strBankId = SplitArrayValues(strValue, 1);
                    string strAggBankId = SplitArrayValues(strValue, 2);
                    string strMerchantId = SplitArrayValues(strValue, 3);
                    string strblockThirdParty = SplitArrayValues(strValue, 4);

                    hdBlockThirdParty.Value = strblockThirdParty;
                    hidMappedBank.Value = strValue;
                

                }

            }
            catch (System.Threading.ThreadAbortException exThread)
            {
                LogErrorAndRedirect(df, "SendDataPG.aspx", "cmbGateway_selectedIndexChanged", exThread.Message, "Error.aspx");
                return ;
            }
            catch (Exception ex)
            {
                LogErrorAndRedirect(df, "SendDataPG.aspx", "cmbGateway_selectedIndexChanged", ex.Message, "Error.aspx");
                return ;
            }

        }

        /// <summary>
        /// Gets a unique reference from stp_GetUniqueID, passing 12 as its argument; returns "" if
        /// the call fails.
        /// </summary>
        private string GetTransactionRefNo()
        {
            String strUnqiueNo = String.Empty;
            try
            {
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                strUnqiueNo = Convert.ToString(db.ExecuteScalar("stp_GetUniqueID", 12));
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "GetTransactionRefNo", ex.ToString(), "PG");
            }
            return strUnqiueNo;
        }
        /// <summary>
        /// Asks the selected bank for an account's available funds. The bank URL comes from
        /// stp_GetActiveBankDetails, an XML request is built for the selected account and customer
        /// and posted, and the reply's BALAVAIL and AMTODLIMIT attributes are added together.
        /// </summary>
        protected void btnGetFundAvailable_ServerClick(object sender, EventArgs e)
        {

            try
            {
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);

                DataSet dbBankURL = db.ExecuteDataSet("stp_GetActiveBankDetails", cmbBank.SelectedValue);
                string strBankURL = dbBankURL.Tables[0].Rows[0]["sBankURL"].ToString();

                //generate merchant transaction reference
                string strTransRefNo = GetTransactionRefNo();

                //based on ddlBankacct index value
                String[] arrAccNoCustId = ddlBankacct.SelectedValue.Replace("#^#", "^").Split(new char[] { '^' });
                // Account type comes from the last character of the shown account text: "0" gives
                // "110", and any other character c gives "10" followed by c, so "7" gives "107".
                string strIndex = ddlBankacct.SelectedItem.Text.Substring(ddlBankacct.SelectedItem.Text.Length - 1);
                string strAccountType = strIndex == "0" ? "11" + strIndex : "10" + strIndex;

                XMLGenerator objXMLGenerator = new XMLGenerator();
                // The selected value splits into the account (part 0) and the customer id (part
                // 1); amount 0 and INR are sent with the current time.
                String strCreateXML = objXMLGenerator.AvailBalanceFundsTransaction("7000", "7001", strAccountType, strTransRefNo, arrAccNoCustId[1], arrAccNoCustId[0], 0d, "INR", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), 'N');
            
                String strResponse = objXMLGenerator.CreateHTTPRequest(strBankURL, strCreateXML);

                StructGen oStruct = new StructGen();
                string strBalAvail = oStruct.GetAtrribute(strResponse, "BALAVAIL");
                string strAmtOdLimit = oStruct.GetAtrribute(strResponse, "AMTODLIMIT");

                // Missing attributes count as 0. BALAVAIL 1500.5 and AMTODLIMIT 200 show
                // "1700.50".
                double dblBalAvail = String.IsNullOrEmpty(strBalAvail) ? 0d : Convert.ToDouble(strBalAvail);
                double dblAmtOdLimit = String.IsNullOrEmpty(strAmtOdLimit) ? 0d : Convert.ToDouble(strAmtOdLimit);


                txtFundAvail.Value = (dblBalAvail + dblAmtOdLimit).ToString("F2");
                trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
            }
            catch (Exception ex)
            {
                // On failure the box is emptied rather than left with an old figure.
                LogWriter.WriteLog("SendDataPG.aspx", "btnGetFundAvailable_ServerClick", ex.ToString(), "PG");
                txtFundAvail.Value = String.Empty;
            }

        }
        /// <summary>
        /// Sets the four balance rows to the given display value, "none" to hide or "" to show.
        /// Ledger and releasable rows stay hidden for banks other than BOB and AXISHOLD. For those
        /// two, the releasable row is hidden when PG_BOB_DISPLAY_RELEASABLE_AMOUNT is OFF and the
        /// option is not UPI.
        /// </summary>
        private void ShowHideCheckBalanceFields(string sDisplay)
        {
            try
            {
                trAmtLedger.Style.Add(HtmlTextWriterStyle.Display, sDisplay);
                trAvailBal.Style.Add(HtmlTextWriterStyle.Display, sDisplay);
                trBlockAmt.Style.Add(HtmlTextWriterStyle.Display, sDisplay);
                trAmtReleasable.Style.Add(HtmlTextWriterStyle.Display, sDisplay); //Tag changed to Release Amount in Options Blocking

                if (cmbBank.SelectedValue != "BOB" && cmbBank.SelectedValue != "AXISHOLD")
                {
                    trAmtLedger.Style.Add(HtmlTextWriterStyle.Display, "none");
                    trAmtReleasable.Style.Add(HtmlTextWriterStyle.Display, "none");
                }

                if (cmbBank.SelectedValue == "BOB" || cmbBank.SelectedValue == "AXISHOLD")
                {
                    if (PGConfigManager.PG_BOB_DISPLAY_RELEASABLE_AMOUNT == "OFF" && strBankingOption != "UP")
                    {
                        trAmtReleasable.Style.Add(HtmlTextWriterStyle.Display, "none");
                    }
                }
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "ShowHideCheckBalanceFields", ex.ToString(), "PG");
            }
        }

        /// <summary>
        /// Check-balance link; the same fetch also runs when a BOB or AXISHOLD account is chosen.
        /// </summary>
        protected void lnkCheckBlkAmt_Click(object sender, EventArgs e)
        {
        
            FetchBalanceFromBank();
       
        }

        /// <summary>
        /// Fetches a live balance and shows it. BOB and AXISHOLD write a request through the bank
        /// request class and poll the database for the reply; any other bank takes the SIB path and
        /// posts a form request to the bank URL. Figures go to the SIB fund box when RALLETIX SIB
        /// hold is on, and to the ledger, blocked, available and releasable labels otherwise.
        /// </summary>
        private void FetchBalanceFromBank()
        {
            try
            {
                double dblAmtAvailableBal = 0.00;
                double dblAmtBlocked = 0.00;
                double dblAmtLedgerBal = 0.00;
                double dblAmtReleasable = 0.00;
                trBOBBankResponse.Visible = false;
                {

                    #region BOB Bank Response & Banks Other than HDFCS2S,KOTAKB2B
                    if ((cmbBank.SelectedValue == "BOB" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "BOB") || (cmbBank.SelectedValue == "AXISHOLD" && SplitArrayValues(cmbMappedBank.SelectedValue, 1) == "AXISHOLD"))
                    {
                        // The bank link status is checked first; only a "true" status sends a
                        // request.
                        string[] arrTCPConnect = CheckBOBTCPConnection();
                        if (arrTCPConnect[0] == "true")
                        {
                            if (objUser == null)
                            {
                                objUser = FT.SessionManager.GetLoggedinUser;
                            }
                        
                            string strTransRefNo = String.Empty;
                            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);

                            // The reference is "BI" plus month, two-digit year and time to the
                            // second, twelve characters in all.
                            strTransRefNo = "BI" + DateTime.Now.ToString("MMyyHHmmss");

                            string strBankId = cmbBank.SelectedValue;
                            if (strBankId == "BOB")
                            {
                                BOBPGRequest bobPGRequest = new BOBPGRequest();
                                bobPGRequest.SendDataToBOBAndUpdatedinDB(strBankId, strTransRefNo, objUser.UserId, objUser.GroupId, (int)PGTransactionType.BalanceInquiryType, ddlBankacct.SelectedItem.Text, 0d, 0d, false, "", objUser.UserId);
                            }
                            else if (strBankId == "AXISHOLD")
                            {
                                FT.LogWriter.WriteLog("SendDataPG.cs", "FetchBalanceFromBank: ", " SendDataToAXISAndUpdatedinDB");
                                FT.LogWriter.WriteLog("SendDataPG.cs", "FetchBalanceFromBank: ", " ProductCode: " + Convert.ToString(cmbPeriodicity.SelectedValue));
                                AXISPGRequest axisPGRequest = new AXISPGRequest();
                                axisPGRequest.SendDataToAXISAndUpdatedinDB(strBankId, strTransRefNo, objUser.UserId, objUser.GroupId, (int)PGTransactionType.BalanceInquiryType, ddlBankacct.SelectedItem.Text, 0d, 0d, false, "", objUser.UserId, Convert.ToString(cmbPeriodicity.SelectedValue));
                            }

                            // Polls up to PG_BOB_REQUEST_DBPOLL_COUNT times, sleeping
                            // PG_BOB_REQUEST_SLEEP_INTERVAL after each try that does not break
                            // out, until the request row shows a reply or a failed link.
                            int intCount = PGConfigManager.PG_BOB_REQUEST_DBPOLL_COUNT;

                            DataSet dsBOB = new DataSet();
                            for (int intCntr = 1; intCntr <= intCount; intCntr++)
                            {
                                dsBOB = db.ExecuteDataSet("stp_PGCheckIfBOBRequestProcessed", strBankId, strTransRefNo, objUser.UserId, objUser.GroupId, (int)PGTransactionType.BalanceInquiryType, true);
                                if (dsBOB != null && dsBOB.Tables.Count > 0)
                                {
                                    Boolean bolBOBTCPStatus = false;
                                    bolBOBTCPStatus = Convert.ToBoolean(dsBOB.Tables[0].Rows[0]["bBOBTCPStatus"]);
                                    if (bolBOBTCPStatus)
                                    {
                                        Boolean bResRecd = false;
                                        bResRecd = Convert.ToBoolean(dsBOB.Tables[0].Rows[0]["bResponseRecd"]);
                                        if (bResRecd)
                                        {
                                            // Amounts are stored multiplied by 100, so 123450
                                            // becomes 1234.50. For BOB the ledger figure is
                                            // recomputed as available plus blocked.
                                            dblAmtLedgerBal = Convert.ToDouble(dsBOB.Tables[0].Rows[0]["nLedgerBalance"]) / 100d;
                                            dblAmtAvailableBal = Convert.ToDouble(dsBOB.Tables[0].Rows[0]["nAvailBalance"]) / 100d;
                                            dblAmtBlocked = Convert.ToDouble(dsBOB.Tables[0].Rows[0]["nBlockedAmt"]) / 100d;
                                            if (strBankId == "BOB")
                                            {
                                                dblAmtLedgerBal = dblAmtAvailableBal + dblAmtBlocked;
                                            }

                                            // GetBalanceAmount must run before
                                            // GetDepositAndHoldAmtFromFundsView, because it sets
                                            // the periodicity the funds view is filtered on.
                                            double dblBalanceAmt = GetBalanceAmount(Convert.ToInt32(cmbPeriodicity.SelectedValue));

                                            //Get Cash Deposit value
                                            double dblCashDepositValue = 0.00;
                                            DataTable dtCashDeposit = GetDepositAndHoldAmtFromFundsView();
                                            if (dtCashDeposit != null && dtCashDeposit.Rows.Count > 0)
                                            {
                                                dblCashDepositValue = Convert.ToDouble(dtCashDeposit.Rows[0]["dblCashDeposit"]);

                                                // For AXISHOLD the blocked amount is replaced by the
                                                // net hold amount from the funds view.
                                                if (strBankId == "AXISHOLD")
                                                {
                                                    dblAmtBlocked = Convert.ToDouble(dtCashDeposit.Rows[0]["dblNetHoldAmount"]);
                                                }
                                            }

                                            //Get Releasable Amount
                                            double dblTodaysReleasableAmt = GetTodaysReleasableAmount(objUser.UserId, objUser.GroupId, strBankId);

                                            // Releasable = product balance - cash deposit +
                                            // today's released amount, unless the deposit is below
                                            // today's release, in which case the whole balance is
                                            // releasable. Negative results become 0. Balance
                                            // 10000, deposit 3000 and released 500 give 7500;
                                            // deposit 200 and released 500 give 10000.
                                            if(dblCashDepositValue - dblTodaysReleasableAmt < 0)
                                            {
                                                dblAmtReleasable = dblBalanceAmt;
                                            }
                                            else
                                            { 
                                                dblAmtReleasable = dblBalanceAmt - dblCashDepositValue + dblTodaysReleasableAmt;
                                            }
                                        
                                            dblAmtReleasable = (dblAmtReleasable < 0) ?0:dblAmtReleasable;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // A failed link status reported by the poll shows a popup
                                        // and stops polling.
                                        ClientScript.RegisterClientScriptBlock(typeof(SendDataPG), "BOBPGREQ", "<script>showPGModalPopup('" + hidErrMsgTitle.Value + "', 'Unable to process your request', null);</script>");
                                        break;
                                    }

                                }
                                Thread.Sleep(PGConfigManager.PG_BOB_REQUEST_SLEEP_INTERVAL);
                            }
                        }
                        else if (arrTCPConnect[2] == "1")
                        {
                            // Message mode "1" shows the link error inline in the response row;
                            // any other mode uses a popup.
                            trBOBBankResponse.Visible = true;
                            lblBOBBankResponse.InnerHtml = arrTCPConnect[1];
                        }
                        else
                        {
                            ClientScript.RegisterClientScriptBlock(typeof(SendDataPG), "BOBPGREQ1", "<script>showPGModalPopup('" + hidErrMsgTitle.Value + "', '" + arrTCPConnect[1] + "', null);</script>");
                        }
                    }
                    #endregion BOB Bank Response & Banks Other than HDFCS2S,KOTAKB2B
                    else // SIB
                    {
                        #region SIB Balance Inquiry
                        // SIB path. The bank URL comes from stp_GetActiveBankDetails, and the
                        // request is a fixed form string carrying the user id as blockAcid plus
                        // the configured reason code and server name.
                        Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                        DataSet dbBankURL = db.ExecuteDataSet("stp_GetActiveBankDetails", cmbBank.SelectedValue);

                        string strBankURL = Convert.ToString(dbBankURL.Tables[0].Rows[0]["sBankURL"]);

                        //filling request
                        string strRequest = "Action.SIB.BalInquiry.Init=Y&AppSignonBankId=059&AppType=corporate&CorporateSignonLangId=001&vFlg=N&blockAcid=" + hdUserID.Value + "&blockReasonCode=" + FT.GenericBL.PGConfigManager.SIB_BLKREASON_CODE + "&servName=" + FT.GenericBL.PGConfigManager.SIB_SERVER_NAME;

                        FT.LogWriter.WriteLog("SendDataPG.aspx", "FetchBalanceFromBank", "SIB Check Balance Request --> " + strBankURL + "?" + strRequest, "PG");

                        FT.LogWriter.WriteLog("SendDataPG.aspx", "FetchBalanceFromBank", "SIB Check Balance Request --> " + strBankURL + "?" + strRequest, "PG");

                        WebProxy proxyObject = null;

                        // A proxy with basic credentials for the bank URL is used only when a
                        // proxy IP is configured.
                        if (FT.GenericBL.PGConfigManager.PG_PROXY_IP.Trim() != string.Empty)
                        {
                            NetworkCredential credential = new NetworkCredential(FT.GenericBL.PGConfigManager.PG_PROXY_USERNAME, FT.GenericBL.PGConfigManager.PG_PROXY_PWD);
                            FT.LogWriter.WriteLog("SendDataPG.aspx", "FetchBalanceFromBank", "Proxy IP:" + FT.GenericBL.PGConfigManager.PG_PROXY_IP + "Proxy UserName:" + FT.GenericBL.PGConfigManager.PG_PROXY_USERNAME);

                            proxyObject = new WebProxy(FT.GenericBL.PGConfigManager.PG_PROXY_IP, Convert.ToInt32(FT.GenericBL.PGConfigManager.PG_PROXY_PORT));
                            Uri uri = new Uri(strBankURL);
                            CredentialCache myCache = new CredentialCache();
                            myCache.Add(uri, "Basic", credential);
                            proxyObject.Credentials = myCache;
                        }

                        //Consuming web service to get response from bank
                        String strResponse = string.Empty;
                        // ServicePointManager settings are process-wide, so TLS 1.2,
                        // Expect100Continue and the connection limit also apply to other outbound
                        // requests from the application.
                        HttpWebRequest objWebRequest = null;
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        ServicePointManager.DefaultConnectionLimit = 9999;
                        // Appended “?” symbol if not exists.
                        strBankURL = strBankURL.EndsWith("?") ? strBankURL : strBankURL + "?";
                        // A '?' is ensured at the end of the URL. The certificate callback accepts
                        // the bank's certificate only when it has no SSL policy errors.
                        objWebRequest = (HttpWebRequest)WebRequest.Create(strBankURL);
                        objWebRequest.ServerCertificateValidationCallback = customCertificateValidation;
                        objWebRequest.Method = "POST";

                        objWebRequest.ContentType = "application/x-www-form-urlencoded";
                        if (proxyObject != null)
                        {
                            objWebRequest.Proxy = proxyObject;
                        }

                        try
                        {
                            byte[] postData;
                            postData = Encoding.UTF8.GetBytes(strRequest);
                            using (Stream objRequestStream = objWebRequest.GetRequestStream())
                            {
                                objRequestStream.Write(postData, 0, postData.Length);
                            }

                            // Only a 200 response body is read. On any exception the response
                            // stays empty and falls into the failure branch below.
                            HttpWebResponse objWebResponse = (HttpWebResponse)objWebRequest.GetResponse();
                            if (objWebResponse.StatusCode == HttpStatusCode.OK)
                            {
                                using (StreamReader reader = new StreamReader(objWebResponse.GetResponseStream()))
                                {
                                    strResponse = reader.ReadToEnd();
                                    reader.Close();
                                }

                            }
                            FT.LogWriter.WriteLog("SendDataPG", "FetchBalanceFromBank", "SIB Check Balance Response: " + strResponse, "PG");
                            objWebResponse.Close();
                        
                        }
                        catch (Exception ex)
                        {
                            FT.LogWriter.WriteLog("SendDataPG", "FetchBalanceFromBank", "SIB Request Error Msg: " + ex.ToString(), "PG");

                        }

                        // Newlines are stripped and the text split on '|'.
                        // "000|123|250.00|1000.00" gives account 123, blocked 250 and available
                        // 1000. Only code 000 with more than three parts is accepted; anything
                        // else logs the code and shows a popup.
                        strResponse = strResponse.Replace("\n", "");
                        strResponse = strResponse.Replace("\r", "");
                        string[] arrBalAmount = strResponse.Split('|');

                        string strFormatedResponse = string.Empty;
                        string strResCode = arrBalAmount[0];
                        string strAccNo = string.Empty;

                        if (strResCode == "000" && arrBalAmount.Length > 3)
                        {
                            strAccNo = arrBalAmount[1];
                            dblAmtBlocked = String.IsNullOrEmpty(arrBalAmount[2]) ? 0d : Convert.ToDouble(arrBalAmount[2]);
                            dblAmtAvailableBal = String.IsNullOrEmpty(arrBalAmount[3]) ? 0d : Convert.ToDouble(arrBalAmount[3]);
                            strFormatedResponse = "resCode=" + strResCode + "|blockacid=" + strAccNo + "|blockedamount=" + arrBalAmount[2] + "|availablebalance=" + arrBalAmount[3];
                        }
                        else
                        {
                            strFormatedResponse = "resCode=" + strResCode + "|";
                            ClientScript.RegisterClientScriptBlock(typeof(SendDataPG), "SIBBALREQ", "<script>showModalPopup('Transfer Fund', 'Unable to process your request', null);</script>");
                        }
                 
                        FT.LogWriter.WriteLog("SendDataPG.aspx", "FetchBalanceFromBank", "SIB Check Balance Formatted Response --> " + strFormatedResponse, "PG");
                        #endregion
                    }

                    //Display Balance in Tag
                    if (PGConfigManager.PG_RALLETIX_SIBHOLD == "ON")
                    {
                        // With RALLETIX SIB hold on only the available balance is shown, in the
                        // SIB fund box, and the blocked-amount row is hidden.
                        if (!String.IsNullOrEmpty(dblAmtAvailableBal.ToString()))
                        {
                            txtSIBFundAvail.Value = dblAmtAvailableBal.ToString(strFormatter, info);
                        }
                        else
                        {
                            txtSIBFundAvail.Value = "0.00";
                        }
                        trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                        trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
                    }
                    else
                    {
                        // INDIAN uses the 3-then-2 grouping in info, showing 1234567.5 as
                        // 12,34,567.50. Other formats use strFormatter with the current culture.
                        if (strFormat == "INDIAN")
                        {
                            ftwlAmtLedgerVal.Text = dblAmtLedgerBal.ToString(strFormatter, info);
                            ftwlAmtBlkVal.Text = dblAmtBlocked.ToString(strFormatter, info);
                            ftwlAvailBalVal.Text = dblAmtAvailableBal.ToString(strFormatter, info);
                            ftwlAmtReleasableVal.Text = dblAmtReleasable.ToString(strFormatter, info);
                        }
                        else
                        {
                            ftwlAmtLedgerVal.Text = dblAmtLedgerBal.ToString(strFormatter);
                            ftwlAmtBlkVal.Text = dblAmtBlocked.ToString(strFormatter);
                            ftwlAvailBalVal.Text = dblAmtAvailableBal.ToString(strFormatter);
                            ftwlAmtReleasableVal.Text = dblAmtReleasable.ToString(strFormatter);
                        }

                        //To show balance enquiry result in tag
                        trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure zeroes the figures and shows a generic popup.
                FT.LogWriter.WriteLog("SendDataPG.aspx", "FetchBalanceFromBank", ex.ToString(), "PG");
                ftwlAmtLedgerVal.Text = "0.00";
                ftwlAmtBlkVal.Text = "0.00";
                ftwlAvailBalVal.Text = "0.00";
                ClientScript.RegisterClientScriptBlock(typeof(SendDataPG), "SIBBALREQERR", "<script>showModalPopup('Transfer Fund', 'Unable to process your request', null);</script>");
            }
            finally
            {
                // Runs after success or failure, so the balance rows follow the show rules for the
                // selected bank.
                ShowHideCheckBalanceFields(String.Empty);// To show and hide the text

            }
        }

        /// <summary>
        /// Returns [status, message, message mode] for the manager service. Status is "true" when
        /// stp_GetManagerStatus reports sStatus "0" for hdManagerId. Otherwise the message and mode
        /// are read from the PG error table for code -2; the defaults are a generic message and
        /// mode "1".
        /// </summary>
        private string[] CheckNetNetServiceConnection()
        {
            String[] arrTCPStatus = new String[3];

            try
            {
                arrTCPStatus[0] = "false"; //Default 
                arrTCPStatus[1] = "Error occurred, kindly try after some time";
                arrTCPStatus[2] = "1"; //Default PopUp 

                DataSet ds = new DataSet();
                Database db = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                ds = db.ExecuteDataSet("stp_GetManagerStatus", hdManagerId.Value);
                if (ds != null && ds.Tables.Count > 0 && !String.IsNullOrEmpty(Convert.ToString(ds.Tables[0].Rows[0]["sStatus"])) && Convert.ToString(ds.Tables[0].Rows[0]["sStatus"]) == "0")
                {
                    arrTCPStatus[0] = "true";
                }
                if (arrTCPStatus[0] == "false")
                {
                    ds = new DataSet();
                    Database db1 = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                    ds = db1.ExecuteDataSet("stp_PGBOBGetErrorCodeDetails", "-2");
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        arrTCPStatus[1] = Convert.ToString(ds.Tables[0].Rows[0]["sErrorDesc"]);
                        arrTCPStatus[2] = Convert.ToString(ds.Tables[0].Rows[0]["nMessageMode"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "CheckNetNetServiceConnection", ex.ToString(), "PG");
                arrTCPStatus[0] = "false";
            }

            return arrTCPStatus;
        }

        /// <summary>
        /// Returns [status, message, message mode] for the selected bank's link from
        /// stp_PGBOBCheckTCPConnection. The message and mode are copied whatever bStatus is.
        /// Callers read them only on failure, showing mode "1" inline and any other mode in a
        /// popup.
        /// </summary>
        private string[] CheckBOBTCPConnection()
        {
            String[] arrTCPStatus = new String[3];

            try
            {
                arrTCPStatus[0] = "false"; //Default 
                arrTCPStatus[1] = "Error occurred, kindly try after some time";
                arrTCPStatus[2] = "1"; //Default PopUp 

                DataSet ds = new DataSet();
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                ds = db.ExecuteDataSet("stp_PGBOBCheckTCPConnection", cmbBank.SelectedValue);
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (Convert.ToBoolean(ds.Tables[0].Rows[0]["bStatus"]))
                    {
                        arrTCPStatus[0] = "true";
                    }
                    arrTCPStatus[1] = Convert.ToString(ds.Tables[0].Rows[0]["sErrorDesc"]);
                    arrTCPStatus[2] = Convert.ToString(ds.Tables[0].Rows[0]["nMessageMode"]);
                }
            
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "CheckBOBTCPConnection", ex.ToString(), "PG");
                arrTCPStatus[0] = "false";
            }

            return arrTCPStatus;
        }


        /// <summary>
        /// Returns one row with the cash deposit and net hold amount from the user's advanced funds
        /// view, or an empty table when the report could not be produced. It requests a margin
        /// report, waits one second, then reads the view for intPeriodicityToReleaseFrom.
        /// </summary>
        private DataTable GetDepositAndHoldAmtFromFundsView()
        {
            DataTable dtResultSet = new DataTable();
            dtResultSet.Columns.Add("dblCashDeposit", typeof(double));
            dtResultSet.Columns.Add("dblNetHoldAmount", typeof(double));

            try
            {
                double dblCashDeposit = 0.00;
                double dblFundsTransferredToday = 0.00;
                double dblFundsWithdrawalAndAlloc = 0.00;
                double dblNetHoldAmount = 0.00;

                if (objUser == null)
                {
                    objUser = FT.SessionManager.GetLoggedinUser;
                }

                string strOMConString = objUser.UserInfo.OMConString;

                string sMsmqPath = objUser.UserInfo.RMSMsmqpath;
                string sUserId = objUser.UserId;
                string sGroupId = objUser.GroupId;
                string sUserCode = objUser.UserCode;
                string sGroupCode = objUser.GroupCode;
                int nReportType = 2;

                int nMarketSegmentId = 0;
                // The market segment is the first one listed for the periodicity GetBalanceAmount
                // chose, or 0 when none is listed.
                DataView dvFinal = FT.TradingBL.Reports.GetSegmentForMarginReport(objUser.UserInfo.OMConString, sUserId, sGroupId).DefaultView;
                dvFinal.RowFilter = "nPeriodicity = " + intPeriodicityToReleaseFrom;
                DataTable dtMaxGenReq = dvFinal.ToTable();
                if (dtMaxGenReq != null && dtMaxGenReq.Rows.Count > 0)
                {
                    nMarketSegmentId = Convert.ToInt32(dtMaxGenReq.Rows[0]["nMarketSegmentId"]);
                }
                // Only a "Y" reply leads to reading the view; a fixed one-second pause comes
                // before the read.
                if (FT.TradingBL.Reports.GenerateRMSQSReqForMarginReport(strOMConString, sUserId, sGroupId, sUserCode, sGroupCode, sMsmqPath, objUser.ManagerVersion, nReportType, 7, nMarketSegmentId, 0) == "Y")
                {
                    System.Threading.Thread.Sleep(1000);
                    DataTable dtFundView = FT.TradingBL.Reports.GetAdvancedFundsView(strOMConString, sUserId, sGroupId, intPeriodicityToReleaseFrom, String.Empty);
                
                    //FundsTransferredTo/From Cash Segment Today +  Funds WithDrawal/Allocation 

                    if (dtFundView != null && dtFundView.Rows.Count > 0)
                    {
                        // Each row has its label in column 1 and its amount in column 2. "Cash
                        // Deposit" must match case exactly, while the other two labels are
                        // compared upper-cased. The loop stops at FUNDS WITHDRAWAL/ALLOCATION, so
                        // rows after it are not read.
                        foreach (DataRow dr in dtFundView.Rows)
                        {
                            if (Convert.ToString(dr[1]).Trim() == "Cash Deposit")
                            {
                                dblCashDeposit = Convert.ToDouble(dr[2]);
                            }

                            if (Convert.ToString(dr[1]).Trim().ToUpper() == "FUNDS TRANSFERRED TODAY")
                            {
                                dblFundsTransferredToday = Convert.ToDouble(dr[2]);
                            }

                            if (Convert.ToString(dr[1]).Trim().ToUpper() == "FUNDS WITHDRAWAL/ALLOCATION")
                            {
                                dblFundsWithdrawalAndAlloc = Convert.ToDouble(dr[2]);
                                break;
                            }
                        }

                        // Net hold = funds transferred today + withdrawal/allocation, floored at
                        // 0. 5000 and -2000 give 3000; 1000 and -3000 give 0.
                        dblNetHoldAmount = dblFundsTransferredToday + dblFundsWithdrawalAndAlloc;
                        if (dblNetHoldAmount < 0)
                        {
                            dblNetHoldAmount = 0;
                        }

                        dtResultSet.NewRow();
                        dtResultSet.Rows.Add(dblCashDeposit, dblNetHoldAmount);
                    }
                }
                FT.LogWriter.WriteLog("SendDataPG.aspx", "GetDepositAndHoldAmtFromFundsView ==> Cash Deposit = " + dblCashDeposit.ToString() + " :: FTD = " + dblFundsTransferredToday.ToString() + " :: FWA = " + dblFundsWithdrawalAndAlloc.ToString() + " :: Net Hold Amount = " + dblNetHoldAmount, "PG");
            }
            catch(Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "GetDepositAndHoldAmtFromFundsView", ex.ToString(), "PG");
            }
            return dtResultSet;
        }

        /// <summary>
        /// Returns the amount uploaded for release today for the user, group and bank, with today
        /// as both ends of the date range; 0 on failure.
        /// </summary>
        private double GetTodaysReleasableAmount(string strUserId, string strGroupId, string strBankId)
        {
            double dblTodaysReleasedAmount = 0.00;
            try
            {
                string strCurrentDate;
                int CurrentMonth, CurrentDay, CurrentYear;
                long CurrentDate;
                strCurrentDate = System.DateTime.Now.ToString("MM/dd/yyyy");
                CurrentMonth = Convert.ToInt32(strCurrentDate.Substring(0, 2));
                CurrentDay = Convert.ToInt32(strCurrentDate.Substring(3, 2));
                CurrentYear = Convert.ToInt32(strCurrentDate.Substring(6, 4));
                // The date is packed as yyyymmdd: month 3 and day 7 of year Y give Y*10000 + 307.
                CurrentDate = (CurrentYear * 100 + CurrentMonth) * 100 + CurrentDay;

                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                dblTodaysReleasedAmount = Convert.ToDouble(db.ExecuteScalar("stp_PGGetTodaysUploadedReleaseAmount", strUserId, strGroupId.Trim(), strBankId, CurrentDate, CurrentDate));
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "GetTodaysReleasableAmount", ex.ToString(), "PG");
            }

            return dblTodaysReleasedAmount;
        }

        /// <summary>
        /// Submit handler. INDIAN and INGHOLD redirect straight to hdUrl after the INGHOLD checks.
        /// Every other bank has its query rebuilt with hold/release, user, group and agency values,
        /// encrypted into a ProcessSendData.aspx URL, and opened by client script or by a redirect
        /// on WMS mobile. BOB and AXISHOLD instead call that URL from the server and show the reply
        /// with a fresh balance.
        /// </summary>
        protected void cmdAdd_ServerClick(object sender, EventArgs e)
        {
        
            try
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 cmdAdd_ServerClick Start:", "", "PG");

                if (hdBank.Value.Trim() == "INDIAN" || hdBank.Value.Trim() == "INGHOLD")
                {
                    if (hdBank.Value.Trim() == "INGHOLD")
                    {
                        // A release on INGHOLD must pass ValidateReleaseTransaction, which shows
                        // its own alert; a failure stops the submit.
                        if (rdUnlien.Checked)
                        {
                            if (!ValidateReleaseTransaction())
                                return;
                        }
                        else if (rdLien.Checked && this.Session["Interface"] != null && Convert.ToString(this.Session["Interface"]) == "CNT")
                        {
                            // On a hold through the CNT interface, the result of
                            // ValidateHoldTransacton is added to the URL as IsValidHold=True or
                            // IsValidHold=False.
                            if (hdUrl.Value.Contains("&IsValidHold"))
                                hdUrl.Value = hdUrl.Value.Replace("&IsValidHold", "&IsValidHold=" + ValidateHoldTransacton());
                            else
                                hdUrl.Value += "&IsValidHold=" + ValidateHoldTransacton();
                        }
                    }
                    // Redirect without ending the response; the end log line still runs.
                    Response.Redirect(hdUrl.Value.Trim(), false);
                }
                else
                {

                    string strURL = hdUrl.Value;

                    // HoldRelease is added only when the URL does not carry it already: HOLD for
                    // lien, RELEASE for unlien.
                    if (rdLien.Checked)
                    {
                        if (!strURL.Contains("&HoldRelease"))
                            strURL += "&HoldRelease=HOLD";
                    }
                    else if (rdUnlien.Checked)
                    {
                        if (!strURL.Contains("&HoldRelease"))
                            strURL += "&HoldRelease=RELEASE";
                    }
                    // Only the query part after '?' is kept and parsed.
                    strURL = strURL.Substring(strURL.IndexOf('?') + 1);
                    if (rdUPI.Checked)
                    {
                        FT.LogWriter.WriteLog("SendDataPG.aspx", "cmdAdd_ServerClick  - " + hdUserID.Value, "Selected Bank ::" + cmbBank.SelectedValue.ToString() + ":: Selected UPI Gateway :: " + ddlUPIGateway.SelectedValue.ToString() + " :: hidMappedBank - " + hidMappedBank.Value + " :: Url Before changes - ProcessSendData.aspx?" + strURL, "PG");
                    }
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "cmdAdd_ServerClick - 000-00-000002 - " + hdUserID.Value, "cmbMappedBank - " + cmbMappedBank.SelectedValue + " :: hidMappedBank - " + hidMappedBank.Value + " :: Url Before changes - ProcessSendData.aspx?" + strURL, "PG");
                
                    NameValueCollection nvPGURL = new NameValueCollection();
                    string[] arrKeyPair = strURL.Split('&');

                    foreach (string KeyPair in arrKeyPair)
                    {
                        String[] arrKeysAndValues = KeyPair.Split('=');
                        // Each pair is split on '=' into key and value. A pair without '=' throws,
                        // and the catch at the end only logs it.
                        nvPGURL.Add(arrKeysAndValues[0], arrKeysAndValues[1]);
                    }
                    // User and group from the session replace any values the URL carried.
                    nvPGURL["UserID"] = hdUserID.Value;
                    nvPGURL["GroupId"] = hdUserGroupId.Value;

                    DataSet dsBankAndProduct = new DataSet();
                    String strBankProdMapQry = String.Empty;
             
                    Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                    //this condtion is used to query the exchange wise agg banks in PG_BANK_PRODUCT_MAPPER table in PG db.
              
                    if( ConfigManager.XPLAZA_ACTIVE_STATUS.Trim().ToUpper() == "ON")
                    {
                         // AgencyID becomes the sMerchantId of the first bank-product mapping row
                         // for the URL's BankID and ProductId, limited to the user's group when
                         // XPLAZA is on. With no row, the URL's own AgencyID stays.
                         dsBankAndProduct = db.ExecuteDataSet("stp_GetBankProductMappingDetails", Convert.ToString(nvPGURL["BankID"]), Convert.ToString(nvPGURL["ProductId"]), hdUserGroupId.Value);
                    }
                    else
                    {
                          dsBankAndProduct = db.ExecuteDataSet("stp_GetBankProductMappingDetails", Convert.ToString(nvPGURL["BankID"]), Convert.ToString(nvPGURL["ProductId"]), "");
                    }

                    if (dsBankAndProduct != null)
                    {
                        if (dsBankAndProduct.Tables.Count > 0)
                        {
                            if (dsBankAndProduct.Tables[0].Rows.Count > 0)
                            {
                                nvPGURL["AgencyID"] = Convert.ToString(dsBankAndProduct.Tables[0].Rows[0]["sMerchantId"]);
                            }
                        }
                    }

                    // Pairs are rejoined as key=value with '&'. A repeated key appears once with
                    // its values joined by commas, as NameValueCollection returns them.
                    strURL = String.Join("&", nvPGURL.AllKeys.Select(key => key + "=" + nvPGURL[key]).ToArray());
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 cmdAdd_ServerClick strNormalPGURL:" + strURL, "", "PG");

                    // The rebuilt query is encrypted with GetEncryptedPGQueryString and becomes
                    // the new hdUrl.
                    string urlEncryptedData = GetEncryptedPGQueryString(strURL);
                    hdUrl.Value = "ProcessSendData.aspx" + "?" + urlEncryptedData;
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "cmdAdd_ServerClick - 000-00-000002 - " + hdUserID.Value + " - Url after changes", "url - ProcessSendData.aspx?" + strURL, "PG");
                
                    // BOB and AXISHOLD keep the form filled so their reply and balance can be
                    // shown on this page.
                    if (hdBank.Value != "BOB" && hdBank.Value != "AXISHOLD")
                    {
                        ClearFields("F");
                    }
                
                    // Flags for client script that a process URL is ready.
                    hidFlag.Value = "Y";
                
                    if (hdProduct.Value == "WMS" && FT.Utility.DetectMobileDevice(true))
                    {
                        //Mobile Development - Redirect to the process page after PG Submit Button is clicked
                        FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 cmdAdd_ServerClick IF hdUrl:" + hdUrl.Value, "", "PG");
                        // WMS on a mobile device redirects and ends the response, so nothing below
                        // runs for it; other requests get a script that opens the process page.
                        Response.Redirect(hdUrl.Value.Trim(), true);
                    }
                    else
                    {
                        //Mobile Development - No Redirect to the process page after PG Submit Button is clicked
                        FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 cmdAdd_ServerClick Else", "", "PG");
                        lblProcessOpen.Text = "<script>javascript:OpenProcessSendData();</script>";
                    }

                    if (hdBank.Value == "BOB" || hdBank.Value == "AXISHOLD")
                    {
                        // For BOB and AXISHOLD the popup script is cancelled and the amount
                        // cleared. The service link and then the bank link are checked; each
                        // failure shows its message inline for mode "1" or in a popup otherwise.
                        lblProcessOpen.Text = "";
                        trBOBBankResponse.Visible = true;
                        lblBOBBankResponse.InnerHtml = "";
                        txtAmount.Value = String.Empty;
                        //check NetNet Service Status
                        string[] arrTCPConnect = CheckNetNetServiceConnection();
                        if (arrTCPConnect[0] == "true")
                        {
                            //Check TCP Connection
                            arrTCPConnect = CheckBOBTCPConnection();
                            if (arrTCPConnect[0] == "true")
                            {
                                // The process URL is made absolute from the current request URL up
                                // to where SENDDATA first appears, compared without case, followed
                                // by hdUrl.
                                string strProcessURL = base.Request.Url.ToString().Substring(0, base.Request.Url.ToString().ToUpper().IndexOf("SENDDATA")) + hdUrl.Value;
                                FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 cmdAdd_ServerClick strURL",strProcessURL, "PG");
						

                                HttpWebRequest httpWReq = null;
                                Uri uri = new Uri(strProcessURL);

                                httpWReq = (HttpWebRequest)WebRequest.Create(uri);
                                httpWReq.ServerCertificateValidationCallback = customCertificateValidation;
                                httpWReq.Method = "GET";
                                httpWReq.ContentType = "application/x-www-form-urlencoded";
                                // A fixed browser-style user agent string is sent with the GET
                                // request.
                                httpWReq.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; CK={CVxk71YSfgiE6+6P6ftT7lWzblrdvMbRqavYf/6OcMIH8wfE6iK7TNkcwFAsxeChX7qRAlQhvPWso3KI6Jthvnvls9scl+OnAEhsgv+tuvs=}; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

                                HttpWebResponse httpResponse = (HttpWebResponse)httpWReq.GetResponse();
                                BinaryReader stream = new BinaryReader(httpResponse.GetResponseStream());
                                String szSource = "";

                                while (true)
                                {
                                    // The reply is read in 4096-byte blocks and decoded as ASCII
                                    // until a read returns no bytes.
                                    Byte[] buffer = stream.ReadBytes(4096);
                                    if (buffer.Length == 0)
                                        break;
                                    szSource += System.Text.Encoding.ASCII.GetString(buffer);
                                }
                                httpResponse.Close();
                                // A non-empty reply refreshes the balance and is shown in the
                                // response row; an empty one leaves the row blank.
                                if (szSource != String.Empty)
                                {
                                    FetchBalanceFromBank();
                                    FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 cmdAdd_ServerClick strURL", szSource.Trim(), "PG");
							
                                    trBOBBankResponse.Visible = true;
                                    lblBOBBankResponse.InnerHtml = szSource.Trim();
                                }
                            }
                            else if (arrTCPConnect[2] == "1")
                            {
                                trBOBBankResponse.Visible = true;
                                lblBOBBankResponse.InnerHtml = arrTCPConnect[1];
                            }
                            else
                            {
                                ClientScript.RegisterClientScriptBlock(typeof(SendDataPG), "cmdAdd_ServerClick1", "<script>showPGModalPopup('" + hidErrMsgTitle.Value + "', '" + arrTCPConnect[1] + "', null);</script>");
                            }
                        }
                        else if (arrTCPConnect[2] == "1")
                        {
                            trBOBBankResponse.Visible = true;
                            lblBOBBankResponse.InnerHtml = arrTCPConnect[1];
                        }
                        else
                        {
                            ClientScript.RegisterClientScriptBlock(typeof(SendDataPG), "cmdAdd_ServerClick", "<script>showPGModalPopup('" + hidErrMsgTitle.Value + "', '" + arrTCPConnect[1] + "', null);</script>");
                        }
                    }
                }

                FT.LogWriter.WriteLog("SendDataPG.aspx", "000-00-000001 cmdAdd_ServerClick End:", "", "PG");
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "cmdAdd_ServerClick", ex.ToString(), "PG");
            }
        }

        /// <summary>
        /// Certificate callback for outbound requests: it accepts only when the SSL policy reports
        /// no errors.
        /// </summary>
        private bool customCertificateValidation(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors error)
        {
            return error == System.Net.Security.SslPolicyErrors.None;
        }

        protected void cmdCancel_ServerClick(object sender, EventArgs e)
        {
            // Cancel resets the whole form, product included.
            ClearFields("F");
        }

        /// <summary>
        /// Resets the form. "F" also resets the product, bank and gateway lists and the shown
        /// balance; "P", as callers pass it, keeps them. Both reset mapped banks, accounts, fund
        /// and balance rows, hold/release (back to hold), the amount, the charge rows and the UPI
        /// fields.
        /// </summary>
        private void ClearFields(string strFlag)
        {

            if (strFlag == "F")
            {
                // Full clear: product back to the placeholder and the bank and gateway lists
                // reduced to their "0" placeholders.
                cmbPeriodicity.SelectedIndex = 0;
                cmbBank.Items.Clear();
                ListItem lstBlank = new ListItem();
                lstBlank.Value = "0";
                lstBlank.Text = "Select Bank";
                cmbBank.Items.Insert(0, lstBlank);
                cmbBank.SelectedIndex = 0;
                cmbGateway.Items.Clear();
                ListItem lstBlank1 = new ListItem();
                lstBlank1.Value = "0";
                lstBlank1.Text = "Select Gateway";
                cmbGateway.Items.Insert(0, lstBlank1);
                cmbGateway.SelectedIndex = 0;
                hidAvailableBal.Value = 0.ToString("#0,0.00");
            }

            trMappedBanks.Visible = false;
            hidMappedBank.Value = String.Empty;
            cmbMappedBank.Items.Clear();
            trAccountNo.Visible = false;
            ddlBankacct.Items.Clear();
            ListItem lstBankAcct = new ListItem();
            lstBankAcct.Value = "0";
            lstBankAcct.Text = "Select Bank Account";
            ddlBankacct.Items.Insert(0, lstBankAcct);

            // Fund boxes and balance figures are hidden and zeroed so no figure from the previous
            // bank remains.
            trFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
            txtFundAvail.Value = String.Empty;
            trSIBFundAvailable.Style.Add(HtmlTextWriterStyle.Display, "none");
            txtSIBFundAvail.Value = String.Empty;

            trAmtBlk.Style.Add(HtmlTextWriterStyle.Display, "none");
            ShowHideCheckBalanceFields("none");
            ftwlAmtBlkVal.Text = "0.00";
            ftwlAvailBalVal.Text = "0.00";

            // Hold is the default choice after any clear.
            rdLien.Checked = true;
            rdUnlien.Checked = false;
            trLienUnLien.Visible = false;
            // The expiry row is hidden only while a real bank other than INGHOLD is selected.
            // After a full clear the placeholder is selected and the row is left as it was.
            if (cmbBank.Items.Count > 0 && cmbBank.SelectedIndex > 0 && cmbBank.SelectedValue != "INGHOLD")
            {
                trExpiryDate.Visible = false;
            }

            txtAmount.Value = String.Empty;
            trAmount.Style.Add(HtmlTextWriterStyle.Display, String.Empty);

            trTransCharge.Style.Add(HtmlTextWriterStyle.Display, "none");
            trTotalAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
            // The total starts equal to the configured charge, since the amount is empty.
            txtTotalAmt.Value = txtTransCharge.Value;
        
            trUPIID.Style.Add(HtmlTextWriterStyle.Display, "none");
            trUPIValidation.Visible = false;
            trUPIValidation.Style.Add(HtmlTextWriterStyle.Display, "none");
            lblValidateVPAMsg.Text = String.Empty;


            // UPI keeps the account and gateway rows visible but with an empty gateway list; other
            // options hide the gateway row.
            if (rdUPI.Checked)
            {
                trAccountNo.Visible = true;
                trMappedBanks.Visible = false;

                trUPIGateway.Style.Add(HtmlTextWriterStyle.Display, String.Empty);
                txtUPIID.Value = String.Empty;
                ddlUPIGateway.Items.Clear();
                ddlUPIGateway.Items.Insert(0, new ListItem("Select UPI Gateway", "0"));
                ddlUPIGateway.SelectedIndex = 0;

                txtUPIID.Focus();

                lnkbtnActiveBanks.Visible = false;
            }
            else
            {
                trUPIGateway.Style.Add(HtmlTextWriterStyle.Display, "none");
                lnkbtnActiveBanks.Visible = true;
          
            }

            // External mode re-hides the bank controls that were shown again above.
            if (FT.GenericBL.PGConfigManager.PG_EXTERNAL_FUND_TRANSFER_STATUS == "ON")
            {
                ExternalFundTransferCtrlsHide();
            }
        }
        /// <summary>
        /// Logs to the error log and the PG log, closes the given fetcher if it is connected, and
        /// redirects without ending the response. Callers must return themselves to stop further
        /// work.
        /// </summary>
        private void LogErrorAndRedirect(GenericDBManipulation.DataFetcher df, string strPageName, string strMethodName, string strErrMsg, string strRedirectUrl)
        {
            FT.GenericBL.ErrorLog.WriteLog(strPageName, strMethodName, strErrMsg);
            if (df.IsConnected)
            {
                df.CloseConnection();
            }
            FT.LogWriter.WriteLog(strPageName, strMethodName, strErrMsg, "PG");
            Response.Redirect(strRedirectUrl, false);
        }


        /// <summary>
        /// Checks a release request on INGHOLD. The amount must exceed neither the product's
        /// available balance nor the amount transferred today. A failing check registers an alert
        /// script and returns false. Database errors also return false, but the comparisons still
        /// run.
        /// </summary>
        private bool ValidateReleaseTransaction()
        {
            bool blnSuccess = true;
            try
            {
                // The selected bank's value is used as the bank id for the release query.
                string strBankId = cmbBank.Items[cmbBank.SelectedIndex].Value.ToString().Trim();
                if (objUser == null)
                {
                    objUser = FT.SessionManager.GetLoggedinUser;
                }

                GenericDBManipulation.DataFetcher df = new GenericDBManipulation.DataFetcher(objUser.UserInfo.OMConString);

                String strCurrentDate;
                int CurrentMonth, CurrentDay, CurrentYear;
                long CurrentDate;
                strCurrentDate = System.DateTime.Now.ToString("MM/dd/yyyy");

                // Product code from GetProductCode: "MF" gives 2, "IPO" gives 3, any other product
                // 1.
                String strProductCode = GetProductCode(hdProduct.Value);

                CurrentMonth = Convert.ToInt32(strCurrentDate.Substring(0, 2));
                CurrentDay = Convert.ToInt32(strCurrentDate.Substring(3, 2));
                CurrentYear = Convert.ToInt32(strCurrentDate.Substring(6, 4));
                // Same yyyymmdd packing as GetTodaysReleasableAmount, with today as both range
                // ends.
                CurrentDate = (CurrentYear * 100 + CurrentMonth) * 100 + CurrentDay;

                string strQry = "Exec stp_PGGetTodaysReleaseAmount '" + hdUserID.Value.Trim().Replace("'", "''") + "', '" + hdUserGroupId.Value.Trim().Replace("'", "''") + "', ";
                strQry += "'" + strBankId.Replace("'", "''") + "', " + CurrentDate + ", " + CurrentDate + ", '" + strProductCode.Replace("'", "''") + "' ";
                int intRows = 0;
                string strMsg = String.Empty;
                // Today's transferred amount comes through the page's PG fetcher; the available
                // balance below comes through a local fetcher on the OM database.
                Object objTRS = this.df.ExecuteScalar(strQry, ref intRows, ref strMsg);
                this.df.CloseConnection();

                if (intRows != 0)
                {
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "ValidateReleaseTransaction", strMsg, "PG");
                    blnSuccess = false;
                }

                double dblAvailableAmount = 0.00;
                DataTable dtAvaiableAmount = new DataTable();
                string strGetAvaiableBalance = "Exec stp_PGGetAvailableBalance '" + strProductCode.Trim().Replace("'", "''") + "', '" + hdUserID.Value.Trim().Replace("'", "''") + "', ";
                strGetAvaiableBalance = strGetAvaiableBalance + "'S', '" + hdUserGroupId.Value.Trim().Replace("'", "''") + "'";
                dtAvaiableAmount = df.ExecuteTable(strGetAvaiableBalance, ref intRows, ref strMsg);
                df.CloseConnection();

                if (intRows != 0)
                {
                    FT.LogWriter.WriteLog("SendDataPG.aspx", "ValidateReleaseTransaction", strMsg, "PG");
                    blnSuccess = false;
                }

                // The stored balance is divided by 100, so nAmount 250000 gives 2500. An amount of
                // 3000 then fails the first check.
                dblAvailableAmount = Convert.ToDouble(dtAvaiableAmount.Rows[0]["nAmount"].ToString()) / 100;
                if (Convert.ToDouble(txtAmount.Value) > dblAvailableAmount)
                {
                    ClientScript.RegisterClientScriptBlock(typeof(SendDataPG), "C", "<script language='javascript'>alert('Amount marked for Release is greater than the amount available in the selected product, Please contact Administrator');</script>");
                    blnSuccess = false;
                }
                else if (Convert.ToDouble(txtAmount.Value) > Convert.ToInt64(objTRS))
                {
                    ClientScript.RegisterClientScriptBlock(typeof(SendDataPG), "E", "<script language='javascript'>alert('Amount marked for Release is greater than the amount transferred today, Please contact Administrator');</script>");
                    blnSuccess = false;
                }
            }
            catch (Exception ex)
            {
                blnSuccess = false;
                FT.LogWriter.WriteLog("SendDataPG.aspx", "ValidateReleaseTransaction", ex.ToString(), "PG");
            }
            return blnSuccess;
        }

        /// <summary>
        /// Maps the product name to the code used by the release procedures: "MF" gives 2, "IPO"
        /// gives 3, anything else 1.
        /// </summary>
        private String GetProductCode(String strProductName)
        {
            String strProductCode = String.Empty;
            switch (strProductName)
            {
                case "MF":
                    strProductCode = "2";
                    break;

                case "IPO":
                    strProductCode = "3";
                    break;

                default:
                    strProductCode = "1";
                    break;
            }
            return strProductCode;
        }

        /// <summary>
        /// True only when the first OTAC detail row for the session's user and group has
        /// IsValidHold equal to 1. No rows or an error give false.
        /// </summary>
        private bool ValidateHoldTransacton()
        {
            bool blnSucess = false;
            try
            {
                AllBankResponse objAllBkRes = new AllBankResponse();

                DataTable dtIsValid = objAllBkRes.GetOTACDetails(Convert.ToString(this.Session["UserID"]), Convert.ToString(this.Session["GroupId"]));

                if (dtIsValid.Rows.Count > 0 && Convert.ToInt32(dtIsValid.Rows[0]["IsValidHold"]) == 1)
                {
                    blnSucess = true;
                }
            }
            catch (Exception ex)
            {
                blnSucess = false;
                FT.LogWriter.WriteLog("SendDataPG.aspx", "ValidateHoldTransacton", ex.ToString(), "PG");
            }
            return blnSucess;
        }

        /// <summary>
        /// Turns a plain query string into the encrypted form used in page links. Pairs are split
        /// on '&amp;' and '='; empty pairs and pairs without '=' are dropped, and only the text
        /// between the first and second '=' is kept as the value. Values are URL-encoded with the
        /// system default encoding, so "a=1&amp;b&amp;c=x y" keeps a=1 and c=x+y. Returns "" on
        /// failure.
        /// </summary>
        private string GetEncryptedPGQueryString(string strNormalPGURL)
        {
            string urlEncryptedData = string.Empty;
            try
            {
                string[] Data = strNormalPGURL.Split('&');
                NameValueCollection nvCollection = new NameValueCollection();
                for (int i = 0; i < Data.Length; i++)
                {
                    String[] strResults = null;
                    if (Data[i] != string.Empty && Data[i].Contains("="))
                    {
                        strResults = Data[i].Split('=');
                        // The encoded values are collected by key and encrypted together with
                        // PG_QUERYSTRING_KEY below.
                        nvCollection.Add(strResults[0], HttpUtility.UrlEncode(strResults[1], Encoding.Default));
                    }
                }

                // should encrypt the QS
                urlEncryptedData = FT.TradingBL.CryptoQueryStringHandler.EncryptQueryStrings(nvCollection, ConfigManager.PG_QUERYSTRING_KEY);
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "GetEncryptedPGQueryString", ex.ToString(), "PG");
            }

            return urlEncryptedData;
        }

        /// <summary>
        /// Returns decrypted HTML from a file under the site, cached under strCacheName for 20
        /// minutes from the first read. A missing file returns "" without caching, so it is looked
        /// for again next time. Any exception also returns "".
        /// </summary>
        protected string GetEncHTMLData(string strFilePath, string strCacheName)
        {
            string strData = "";
            try
            {
                if (!FT.TradingBL.CommonMethods.CacheCheck(strCacheName))
                {

                    if (System.IO.File.Exists(HttpContext.Current.Server.MapPath(strFilePath)))
                    {
                        string strhtmlfilename = HttpContext.Current.Server.MapPath(strFilePath);
                        strData = HTMLFileData.ReadEncryptedFile(strhtmlfilename);
                        // Absolute expiry with no sliding window, so the cached text is replaced
                        // at most every 20 minutes whatever the traffic.
                        HttpContext.Current.Cache.Add(strCacheName, strData, null, DateTime.Now.AddMinutes(20), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);
                    }
                }
                else
                {
                    strData = (string)HttpContext.Current.Cache[strCacheName];
                }
            }
            catch { }

            return strData;

        }

        /// <summary>
        /// Same caching as GetEncHTMLData but reads the file as plain text.
        /// </summary>
        protected string GetHTMLData(string strFilePath, string strCacheName)
        {
            string strData = "";
            try
            {
                if (!FT.TradingBL.CommonMethods.CacheCheck(strCacheName))
                {

                    if (System.IO.File.Exists(HttpContext.Current.Server.MapPath(strFilePath)))
                    {
                        string strhtmlfilename = HttpContext.Current.Server.MapPath(strFilePath);
                        strData = HTMLFileData.ReadFile(strhtmlfilename);
                        HttpContext.Current.Cache.Add(strCacheName, strData, null, DateTime.Now.AddMinutes(20), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);
                    }
                }
                else
                {
                    strData = (string)HttpContext.Current.Cache[strCacheName];
                }
            }
            catch { }

            return strData;

        }

        /// <summary>
        /// Checks a UPI id with the selected gateway and shows the result in lblValidateVPAMsg,
        /// black for a valid id and red otherwise. UPIPAYTM also needs an amount and sends extra
        /// options. Replies may be JSON or a pipe-separated status.
        /// </summary>
        protected void lnkValidateVPA_Click(object sender, EventArgs e)
        {
            string strMsgCode = string.Empty;
            try
            {
                if (rdUPI.Checked)
                {
                    if (txtUPIID.Value == null || txtUPIID.Value.Length == 0)
                    {
                        lblValidateVPAMsg.ForeColor = System.Drawing.Color.Red;
                        lblValidateVPAMsg.Text = "Please Enter UPI Id";
                    }

                    else if (ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper() == "UPIPAYTM" && txtAmount.Value.Length == 0)
                    {
                        // UPIPAYTM needs an amount before validation; NNSL328 supplies the prompt.
                        lblValidateVPAMsg.ForeColor = System.Drawing.Color.Red;
                        lblValidateVPAMsg.Text = MsgManager.GetMsgCodeValue("NNSL328");
                    }

                    else
                    {
                        if (txtUPIID.Value != null && txtUPIID.Value.Length > 0)
                        {
                            Dictionary<string, string> dicOptions = new Dictionary<string, string>();
                            if (ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper() == "UPIPAYTM")
                            {
                                // The UPIPAYTM reference is the configured prefix, the user id and
                                // a fresh unique number. The account number is the part before the
                                // first '#' of the selected account value.
                                string strTrnNo = FT.GenericBL.ConfigManager.PG_TRANNO_PREDECESSOR + hdUserID.Value + GetTransactionRefNo();
                                //PAYTM UPI - VPAVALIDATION
                                dicOptions.Add("BankId", ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper());
                                dicOptions.Add("Amount", txtAmount.Value);
                                dicOptions.Add("UserId", hdUserID.Value);
                                dicOptions.Add("TransRefNo", strTrnNo);
                                dicOptions.Add("AccNo", ddlBankacct.SelectedValue.Split('#')[0]);
                            }

                            string strProductCode = string.Empty;
                            strProductCode = cmbPeriodicity.SelectedValue;

                            // Other gateways pass an empty options dictionary.
                            strMsgCode = PGCommonMethods.ValidateVPA(ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper(), txtUPIID.Value, strProductCode, dicOptions);

                            if (WEBBL.CommonMethods.IsValidJSONString(strMsgCode))
                            {
                                // UPIPAYTM counts as valid only when body.resultInfo.resultCode is
                                // "0000", resultStatus is "S" and body.valid is true.
                                if (ddlUPIGateway.SelectedValue.Split('#')[0].ToString().ToUpper() == "UPIPAYTM")
                                {
                                    dynamic objData = JsonConvert.DeserializeObject(strMsgCode);
                                    if (objData.body.resultInfo.resultCode == "0000" && objData.body.resultInfo.resultStatus == "S" && objData.body.valid == true)
                                    {
                                        lblValidateVPAMsg.ForeColor = System.Drawing.Color.Black;
                                        lblValidateVPAMsg.Text = "UPI Id exists.";
                                    }
                                    else
                                    {
                                        lblValidateVPAMsg.ForeColor = System.Drawing.Color.Red;
                                        lblValidateVPAMsg.Text = "UPI Id does not exists.";
                                    }
                                }
                                else
                                {
                                    // Other JSON replies need success to be true and then show
                                    // customer_name as the result.
                                    JToken jObj = JToken.Parse(strMsgCode);
                                    if (Convert.ToBoolean(jObj["success"]))
                                    {
                                        lblValidateVPAMsg.ForeColor = System.Drawing.Color.Black;
                                        lblValidateVPAMsg.Text = Convert.ToString(jObj["customer_name"]);
                                    }
                                    else
                                    {
                                        lblValidateVPAMsg.ForeColor = System.Drawing.Color.Red;
                                        lblValidateVPAMsg.Text = "UPI Id does not exists.";
                                    }
                                }
                            
                            }
                            else
                            {
                            
                                lblValidateVPAMsg.ForeColor = System.Drawing.Color.Red;
                                // A non-JSON reply "1|text" shows the text; any other reply shows
                                // the not-found message.
                                String[] strResult = strMsgCode.Split('|');
                                if (Convert.ToString(strResult[0]) == "1")
                                {
                                    lblValidateVPAMsg.Text = Convert.ToString(strResult[1]);
                                }
                                else
                                {
                                    lblValidateVPAMsg.Text = "UPI Id does not exists.";
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                FT.LogWriter.WriteLog("ProcessSendData.aspx", "lnk_ValidateVPA_Click", ex.ToString(), "PG");
            }

        }

        /// <summary>
        /// Caption set in Page_Load from ECIPHER_PASSWORD_CAPTION.
        /// </summary>
        public String passwordCaption
        {
            get
            {
                return _passwordCaption;
            }
            set
            {
                _passwordCaption = value;
            }
        }

        /// <summary>
        /// Used when transfers go to an external page. It hides every bank, gateway, account and
        /// balance control through Visible, so they are not rendered and client script cannot show
        /// them. It empties the script literals so no queued script runs, and passes the external
        /// URL and member id to client script.
        /// </summary>
        private void ExternalFundTransferCtrlsHide()
        {
            try
            {
                //Payment Options heading box
                trPaymentOption.Visible = false;
                //Payment Options label box
                trPaymentOptionLabel.Visible = false;
                //Bank List Box
                trBank.Visible = false; 
                //Payment gateway list box
                trPGGateway.Visible = false;
                //Primary gateway box
                trMappedBanks.Visible = false;
                //Account number Box
                trAccountNo.Visible= false;
                //hold non hold radio button box
                trLienUnLien.Visible = false;
                //hold expiry date dtp box
                trExpiryDate.Visible = false;
                //UPI trans box
                trUPIGateway.Visible = false;
                //Fund available button continer
                trFundAvailable.Visible = false;
                //SIB Banks Fund available
                trSIBFundAvailable.Visible= false;
                //Check balance amt container
                trAmtLedger.Visible = false;
                trAvailBal.Visible = false;
                trBlockAmt.Visible = false;
                trAmtReleasable.Visible = false;
                //upi account textbox box
                trUPIID.Visible = false;
                trUPIValidation.Visible = false;
                trTransCharge.Visible = false;
                trTotalAmount.Visible = false;
                trBOBBankResponse.Visible = false;
                divMissingErrorSecVisible.Visible = false;
                lblPGDOWNMsg.Text = String.Empty;
                divUPILicenseMessage.Visible = false;
                lnkbtnActiveBanks.Visible = false;
                divDownloadLink.Visible = false;
                CustArea11.Visible = false;
                lblProcessOpen.Text = String.Empty;
                lblBlankAccountNoMsg.Text = String.Empty;
                lblHidePopUpHdr.Text = String.Empty;
                lblSIBHoldErrorMsg.Text = String.Empty;

                // External transfer URL and member id for the client side, written each time the
                // controls are hidden.
                hidExFundTransferURL.Value = FT.GenericBL.PGConfigManager.PG_EXTERNAL_FUND_TRANSFER_URL;
                hidTPSSOMemberId.Value = ConfigManager.BELNOLIA_TPSSO_MEMBERID;
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SendDataPG.aspx", "ExternalFundTransferCtrlsHide", ex.ToString(), "PG");
            }
        }

        /// <summary>
        /// True unless PG_UPIRAZORPAY_VPA_VALIDATE is exactly "OFF"; a null setting counts as
        /// allowed. The same switch governs both UPIRAZORPAY and UPIPAYTM validation controls.
        /// </summary>
        public Boolean showHideUPIValidtnCtrls()
        {
            Boolean blnStatus = true;
            try
            {
                if (PGConfigManager.PG_UPIRAZORPAY_VPA_VALIDATE != null && PGConfigManager.PG_UPIRAZORPAY_VPA_VALIDATE == "OFF")
                {
                    blnStatus = false;
                }
                return blnStatus;
            }
            catch (Exception)
            {
                throw;
            }
        
        }
        #endregion
    }
}
