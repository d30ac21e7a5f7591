namespace FT.PaymentGateway.Tests;

// The page asks the banks (the bank stand-in) for balances and UPI ids.
public class BankTests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so this constructor resets the site before each
    /// one.
    /// </summary>
    public BankTests() => Site.Reset();

    /// <summary>
    /// Each call starts a fresh Browser on the hand-off query string, so earlier postbacks do not
    /// carry over.
    /// </summary>
    private static Browser Open() => new Browser().Open("SendDataPG.aspx?" + Site.HandOff);

    [Fact]
    public void BankOfBarodaBalanceOfTheChosenAccount()
    {
        // The expected ledger, 75,000.00, is the sum of the two amounts set here: 70,000.00 +
        // 5,000.00.
        Site.SetAccount("BOB", "29040100012345", "70000.00", "5000.00");

        var page = Open().PostBack("cmbBank", ("cmbBank", "BOB"));

        Assert.Equal("70,000.00", page.Text("ftwlAvailBalVal"));
        Assert.Equal("5,000.00", page.Text("ftwlAmtBlkVal"));
        Assert.Equal("75,000.00", page.Text("ftwlAmtLedgerVal"));
        Assert.Equal("25,000.00", page.Text("ftwlAmtReleasableVal"));
        Assert.True(page.Shown("trAmtBlk"));

        // The second load changes PG_SEPERATOR_AMOUNT and the Available Balance rows of
        // RMS_FUNDS_VIEW. The releasable amount moves from 25,000.00 to 4,480,000.00 with them.
        Site.Setting("PG_SEPERATOR_AMOUNT", "GLOBAL");
        Site.Sql("UPDATE RMS_FUNDS_VIEW SET nAmount = 5000000 WHERE sHead = 'Available Balance'");
        page = Open().PostBack("cmbBank", ("cmbBank", "BOB"));

        Assert.Equal("4,480,000.00", page.Text("ftwlAmtReleasableVal"));
    }

    [Fact]
    public void AxisHoldTakesItsBlockedAmountFromTheFundsView()
    {
        // No account is set here, so these figures come entirely from the state Site.Reset
        // restores.
        var page = Open().PostBack("cmbBank", ("cmbBank", "AXISHOLD"));

        Assert.Equal("30,000.00", page.Text("ftwlAvailBalVal"));
        Assert.Equal("35,000.00", page.Text("ftwlAmtLedgerVal"));
        Assert.Equal("5,000.00", page.Text("ftwlAmtBlkVal"));
    }

    [Fact]
    public void BankLinkDownShowsItsErrorText()
    {
        // Turning the BOB link status off makes the page show the link-down text in place of
        // balances.
        Site.Sql("UPDATE PG_BANK_MASTER SET bLinkStatus = FALSE WHERE sBankId = 'BOB'");

        var page = Open().PostBack("cmbBank", ("cmbBank", "BOB"));

        Assert.Equal("The bank link is down, kindly try after some time", page.Text("lblBOBBankResponse"));
    }

    [Fact]
    public void SouthIndianBankBalanceOnCheckBalance()
    {
        Site.SetAccount("SIBHOLD", "U1001", "41000.00", "9000.00");

        var page = Open().PostBack("cmbBank", ("cmbBank", "SIBHOLD")).PostBack("lnkCheckBlkAmt");

        Assert.Equal("41,000.00", page.Text("ftwlAvailBalVal"));
        Assert.Equal("9,000.00", page.Text("ftwlAmtBlkVal"));
    }

    [Fact]
    public void SouthIndianBankErrorCodeShowsThePopup()
    {
        File.WriteAllLines(Site.AccountsFile, File.ReadAllLines(Site.AccountsFile).Where(l => !l.StartsWith("SIBHOLD|")));

        var page = Open().PostBack("cmbBank", ("cmbBank", "SIBHOLD")).PostBack("lnkCheckBlkAmt");

        Assert.Contains("showModalPopup('Transfer Fund', 'Unable to process your request', null);", page.Html);
    }

    [Fact]
    public void HdfcFundAvailableAddsTheOverdraftLimit()
    {
        Site.SetAccount("HDFCS2S", "50100098765431", "30000.00", "0.00");

        var page = Open().PostBack("cmbBank", ("cmbBank", "HDFCS2S")).Click("btnGetFundAvailable");

        Assert.Equal("40000.00", page.Value("txtFundAvail"));
    }

    [Fact]
    public void UpiIdValidation()
    {
        var page = Open().PostBack("rdUPI", ("PaymentOption", "rdUPI"));
        // Index 0 is the placeholder, so indexes 1 and 2 are the Paytm and Razorpay gateways, in
        // that order.
        string strPaytm = page.Options("ddlUPIGateway")[1].Value, strRazorpay = page.Options("ddlUPIGateway")[2].Value;

        page.PostBack("ddlUPIGateway", ("ddlUPIGateway", strRazorpay)).PostBack("lnkValidateVPA", ("txtUPIID", "ravi.kumar@okhdfc"));
        Assert.Equal("Ravi Kumar", page.Text("lblValidateVPAMsg"));

        page.PostBack("lnkValidateVPA", ("txtUPIID", "nobody@okaxis"));
        Assert.Equal("UPI Id does not exists.", page.Text("lblValidateVPAMsg"));

        page.PostBack("lnkValidateVPA", ("txtUPIID", ""));
        Assert.Equal("Please Enter UPI Id", page.Text("lblValidateVPAMsg"));

        // Paytm validation also needs an amount: when the amount is blank, the page asks for it
        // instead of checking the id.
        page.PostBack("ddlUPIGateway", ("ddlUPIGateway", strPaytm)).PostBack("lnkValidateVPA", ("txtUPIID", "ravi.k@oksbi"), ("txtAmount", "500"));
        Assert.Equal("UPI Id exists.", page.Text("lblValidateVPAMsg"));

        page.PostBack("lnkValidateVPA", ("txtUPIID", "nobody@okaxis"), ("txtAmount", "500"));
        Assert.Equal("UPI Id does not exists.", page.Text("lblValidateVPAMsg"));

        page.PostBack("lnkValidateVPA", ("txtUPIID", "ravi.k@oksbi"), ("txtAmount", ""));
        Assert.Equal("Please enter the amount.", page.Text("lblValidateVPAMsg"));
    }
}
