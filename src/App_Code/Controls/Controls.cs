/*
 * Base page and small user controls for the web forms. BasePage, on a first (non-postback)
 * request, tries to decrypt the whole query string with AES.Decrypt and then AES.Decrypt16, and
 * copies a fixed set of hand-off keys into Session before the normal page lifecycle goes on. The
 * other classes each wrap one control: a close link, a date text box driven by "Y"/"N" strings, a
 * list built from a stored procedure, and four empty subclasses of standard Web controls.
 */
#region Using Directives
using System;
using System.Collections.Specialized;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using FT.GenericBL;
using FT.PG.ATOM;
using Microsoft.Practices.EnterpriseLibrary.Data;
#endregion

public class BasePage : Page
{
    /// <summary>
    /// Only these keys are copied into Session, and any other key in the hand-off is ignored. A
    /// listed key that is absent reads as null from the collection, so it overwrites any earlier
    /// Session value with null.
    /// </summary>
    private static readonly string[] arrHandOffKeys = { "UserID", "GroupId", "Product", "SessionID", "ManagerId", "Interface" };

    protected string ErrorMessageTitle
    {
        get { return ConfigManager.ERROR_MESSAGE_TITLE; }
    }

    protected string PageHeaderTitle
    {
        get { return ConfigManager.PAGE_HEADER_TITLE; }
    }

    protected string CSSFolder
    {
        get { return ConfigManager.CSS_FOLDER_PATH; }
    }

    protected bool IsInactiveUser
    {
        get
        {
            FT.TradingBL.User objUser = FT.SessionManager.GetLoggedinUser;
            // A missing logged-in user counts as inactive, so no session and an inactive account
            // look the same to callers.
            return objUser == null || objUser.IsInactive;
        }
    }

    // The trading terminal hands the user over in the query string, plain or AES-encrypted.
    protected override void OnPreInit(EventArgs e)
    {
        // Only the first load reads the hand-off, so postbacks keep whatever Session already
        // holds.
        if (!IsPostBack)
        {
            NameValueCollection nvHandOff = Request.QueryString;
            string strQuery = Convert.ToString(Request.QueryString);
            // If both decryptions throw, nvHandOff stays the raw query string, so a plain hand-off
            // still reaches the loop below. The exceptions themselves are discarded.
            try
            {
                nvHandOff = HttpUtility.ParseQueryString(AES.Decrypt(strQuery));
            }
            catch
            {
                try
                {
                    nvHandOff = HttpUtility.ParseQueryString(AES.Decrypt16(strQuery));
                }
                catch
                {
                }
            }
            // An empty query string has no keys, and then Session is left untouched.
            if (nvHandOff.HasKeys())
            {
                foreach (string strKey in arrHandOffKeys)
                {
                    Session[strKey] = nvHandOff[strKey];
                }
            }
        }
        // The base handler runs after Session is filled, so later lifecycle stages already see the
        // handed-off values.
        base.OnPreInit(e);
    }
}

public class UserControls_PopupHeader : UserControl
{
    protected HtmlAnchor lnkClose;

    public void HideClose()
    {
        lnkClose.Visible = false;
    }
}

public class DateTimePickerUC : UserControl
{
    protected HtmlInputText txtDate;

    public string Enabled
    {
        get { return txtDate.Disabled ? "N" : "Y"; }
        // Any value other than exactly "Y", including null or "y", disables the text box.
        set { txtDate.Disabled = value != "Y"; }
    }

    public string Text
    {
        get { return txtDate.Value; }
        set { txtDate.Value = value; }
    }
}

public class PageMenuMUC : UserControl
{
    protected HtmlGenericControl ulPageMenu;

    public void CreatePageMenu(string strMenuName)
    {
        Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
        // Each row of the procedure's first result table becomes one li holding a link.
        // Convert.ToString turns a DBNull text or URL into an empty string.
        foreach (DataRow dr in db.ExecuteDataSet("stp_GetPageMenu", strMenuName).Tables[0].Rows)
        {
            HtmlGenericControl liItem = new HtmlGenericControl("li");
            liItem.Controls.Add(new HyperLink { Text = Convert.ToString(dr["sItemText"]), NavigateUrl = Convert.ToString(dr["sItemUrl"]) });
            ulPageMenu.Controls.Add(liItem);
        }
    }
}

namespace FTWebControl
{
    public class FTWebLiteral : Literal
    {
    }

    public class FTWebLabel : Label
    {
    }

    public class FTWebLinkButton : LinkButton
    {
    }

    public class FTWebButton : Button
    {
    }
}
