/*
 * Integration tests for the choices on SendDataPG.aspx: product, payment option, bank, mapped
 * gateway, debit-card and UPI gateways, cancel, licence and exchange settings. Each test starts
 * from Site.Reset and opens the page on a hand-off query string. It then posts back control
 * changes and asserts on option lists, hidden fields and which rows are shown or rendered. Several
 * tests first change a setting or database rows to reach a particular branch.
 */
namespace FT.PaymentGateway.Tests;

// The choices on the page, each a postback.
public class ChooseTests
{
    public ChooseTests() => Site.Reset();

    /// <summary>
    /// The optional hand-off lets a test open the page as another kind of user, as
    /// DirectUserSeesMaskedAccounts does by replacing NETNET with DIRECT.
    /// </summary>
    private static Browser Open(string strHandOff = Site.HandOff) => new Browser().Open("SendDataPG.aspx?" + strHandOff);

    [Fact]
    public void ProductShowsItsBalanceAndItsBanks()
    {
        var page = Open().PostBack("cmbPeriodicity", ("cmbPeriodicity", "8"));

        Assert.Equal("25,000.00", page.Value("hidAvailableBal"));
        // "0" is the placeholder item at the head of the bank list.
        Assert.Equal(new[] { "0", "HDFC", "ICICI" }, page.Options("cmbBank").Select(o => o.Value));
    }

    [Fact]
    public void PaymentOptionSwitchesBetweenBanksGatewaysAndUpiGateways()
    {
        var page = Open().PostBack("rdDebitCard", ("PaymentOption", "rdDebitCard"));

        Assert.Equal(new[] { "Select Gateway", "Debit Card through ATOM" }, page.Options("cmbGateway").Select(o => o.Text));
        Assert.True(page.Shown("trPGGateway") && !page.Shown("trBank"));
        Assert.Equal("true", page.Value("hdDebitCardShow"));

        page.PostBack("rdUPI", ("PaymentOption", "rdUPI"));

        Assert.Equal(new[] { "Select UPI Gateway", "UPI through Paytm", "UPI through Razorpay" }, page.Options("ddlUPIGateway").Select(o => o.Text));
        Assert.True(page.Shown("trUPIGateway") && page.Shown("trUPIID"));

        // The first UPI gateway load of each session gives its database connection back.
        static long Connections() => Convert.ToInt64(Site.Sql("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE USER = 'ftpg'"));
        // Each Open is a new Browser, so every loop pass loads the UPI gateways for a fresh
        // session. The count of ftpg connections afterwards must not exceed the count taken
        // before.
        long lngConnections = Connections();
        for (int i = 0; i < 3; i++)
        {
            Open().PostBack("rdUPI", ("PaymentOption", "rdUPI"));
        }
        Assert.True(Connections() <= lngConnections);

        page.PostBack("rdNetBanking", ("PaymentOption", "rdNetBanking"));

        Assert.True(page.Shown("trBank") && !page.Shown("trUPIGateway") && !page.Shown("trPGGateway"));
    }

    [Fact]
    public void UpiWithoutUpiGatewayShowsPG42()
    {
        // With no UPI rows left in the product mapper, only the placeholder gateway remains and
        // the licence message appears.
        Site.Sql("DELETE FROM PG_BANK_PRODUCT_MAPPER WHERE sMasterBankId LIKE 'UPI%'");

        var page = Open().PostBack("rdUPI", ("PaymentOption", "rdUPI"));

        Assert.Equal("UPI License or UPI Gateway mapping not available, Please contact the Administrator", page.Text("spnUPILicenseMessage"));
        Assert.Single(page.Options("ddlUPIGateway"));
    }

    [Fact]
    public void BankListsTheSessionUsersAccountsWhateverTheHiddenUserId()
    {
        // This adds an ICICI account for another user. Posting that user's id in the hidden fields
        // must still list only the session user's account.
        Site.Sql("INSERT INTO WA_USER_BANK (sUserId, sGroupId, sBankId, sAccountNo, sCustomerId, nProductCode, bDefault) VALUES ('U2002', 'G2', 'ICICI', '000409999999', 'C2002', '0', FALSE)");

        var page = Open().PostBack("cmbBank", ("cmbBank", "ICICI"), ("hdUserID", "U2002"), ("hdUserGroupId", "G2"));

        Assert.Equal(new[] { "0", "000401012345#^#C1001" }, page.Options("ddlBankacct").Select(o => o.Value));
    }

    [Fact]
    public void BankShowsItsGatewaysAndTheUsersAccounts()
    {
        var page = Open().PostBack("cmbBank", ("cmbBank", "ICICI"));

        Assert.Equal(new[] { "ICICI Netbanking", "ICICI through TechProcess" }, page.Options("cmbMappedBank").Select(o => o.Text));
        Assert.Equal("", page.Value("hidMappedBank"));
        // Account values join the account number and customer id with "#^#". The user's one ICICI
        // account comes preselected.
        Assert.Equal(new[] { ("0", false), ("000401012345#^#C1001", true) }, page.Options("ddlBankacct").Select(o => (o.Value, o.Selected)));

        // Setting sBankTemplate to 'ICICI' removes the mapped-bank row and fills hidMappedBank
        // with six "#^#"-joined fields, one of them empty.
        Site.Sql("UPDATE USER_MASTER SET sBankTemplate = \"'ICICI'\"");
        page = Open().PostBack("cmbBank", ("cmbBank", "ICICI"));

        Assert.False(page.Rendered("trMappedBanks"));
        Assert.Equal("ICICI#^#ICICI#^##^#MICICI01#^#1#^#1", page.Value("hidMappedBank"));
    }

    [Fact]
    public void DefaultBankAndAccountAreSelected()
    {
        var page = Open();

        Assert.Equal("HDFC", page.Selected("cmbBank"));
        Assert.Equal("HDFC", page.Value("hidDefaultBank"));
        Assert.Equal("50100012345670#^#C1001", page.Selected("ddlBankacct"));

        // The comparison sets bDefault true only on ICICI rows, which moves the default bank to
        // ICICI.
        Site.Sql("UPDATE WA_USER_BANK SET bDefault = (sBankId = 'ICICI')");
        page = Open();

        Assert.Equal("ICICI", page.Selected("cmbBank"));
    }

    [Fact]
    public void BankWithoutAccountOfTheUserShowsTheBlankAccountMessage()
    {
        Site.Sql("DELETE FROM WA_USER_BANK WHERE sBankId = 'INDIAN'");

        var page = Open().PostBack("cmbBank", ("cmbBank", "INDIAN"));

        Assert.Contains("ShowBlankAccountNoMsg();", page.Html);
        Assert.Single(page.Options("ddlBankacct"));
    }

    [Fact]
    public void DirectUserSeesMaskedAccounts()
    {
        // A DIRECT user sees only the last four digits: the 14-digit 50100012345670 shows as ten
        // X's followed by 5670.
        var page = Open(Site.HandOff.Replace("NETNET", "DIRECT"));

        Assert.Equal("XXXXXXXXXX5670", page.Options("ddlBankacct").First(o => o.Selected).Text);
    }

    [Fact]
    public void MappedGatewayShowsWhatItsBankNeeds()
    {
        var page = Open().PostBack("cmbBank", ("cmbBank", "INGHOLD"));

        Assert.True(page.Rendered("trLienUnLien") && page.Rendered("trExpiryDate"));
        // The range runs from today to 30 days ahead, both in dd-MM-yyyy format.
        Assert.Equal("(" + DateTime.Now.ToString("dd-MM-yyyy") + " to " + DateTime.Now.AddDays(30).ToString("dd-MM-yyyy") + ")", page.Text("lblDateRange"));

        page.PostBack("cmbBank", ("cmbBank", "BOMHOLD"));

        Assert.Equal("BRK7001", page.Value("hdBankBrokerCode"));
        Assert.False(page.Rendered("trExpiryDate"));

        page.PostBack("cmbBank", ("cmbBank", "HDFC"));

        Assert.False(page.Rendered("trLienUnLien"));
        Assert.False(page.Shown("trTransCharge"));

        // The charge rows need three things here: display ON, ATOMPG among the allowed banks, and
        // an ATOM mapping for INDIAN selected in cmbMappedBank.
        Site.Setting("PG_TransactionCharge_Display", "ON");
        Site.Setting("PG_ALLOWEDBANKS", Site.AllBanks + ",ATOMPG");
        Site.Sql("INSERT INTO PG_BANK_PRODUCT_MAPPER (sProductId, sMasterBankId, sBankId, sAggregatorBankId, sMerchantId, nBlockThirdParty, nGroupId, sMappedBankName) VALUES ('1', 'INDIAN', 'ATOMPG', 'ATOM', 'MATOMNB01', 0, 1, 'Indian Bank through ATOM')");
        page = Open().PostBack("cmbBank", ("cmbBank", "INDIAN"));
        page.PostBack("cmbMappedBank", ("cmbMappedBank", page.Options("cmbMappedBank").First(o => o.Value.Contains("ATOMPG")).Value));

        Assert.True(page.Shown("trTransCharge") && page.Shown("trTotalAmount"));
    }

    [Fact]
    public void TechProcessGatewayHandsOverToSendDataTechProcess()
    {
        var page = Open().PostBack("cmbBank", ("cmbBank", "ICICI"));
        string strTechView = page.Options("cmbMappedBank")[1].Value;

        // The test supplies hdUrl itself. The page replaces it with SendDataTechProcess.aspx
        // followed by at least 64 upper-case hex characters.
        page.PostBack("cmbMappedBank", ("cmbMappedBank", strTechView), ("hdUrl", "ProcessSendData.aspx?BankID=ICICI&ProductId=1&Amount=100&MappedBankID=TECHVIEW"));

        Assert.Matches("^SendDataTechProcess.aspx\\?[0-9A-F]{64,}$", page.Value("hdUrl"));
        Assert.Contains("OpenProcessSendData();", page.Html);

        var bank = new Browser().Open(new Browser().Open(page.Value("hdUrl")).Location);
        Assert.Contains("<tr><td>MappedBankID</td><td>TECHVIEW</td></tr>", bank.Html);
    }

    [Fact]
    public void DebitCardGatewayIsKeptForSubmit()
    {
        // Choosing the placeholder gateway "0" leaves hidMappedBank empty.
        var page = Open().PostBack("rdDebitCard", ("PaymentOption", "rdDebitCard")).PostBack("cmbGateway", ("cmbGateway", "0"));

        Assert.Equal("", page.Value("hidMappedBank"));

        page.PostBack("cmbGateway", ("cmbGateway", page.Options("cmbGateway")[1].Value));

        Assert.Equal("ATOMPGDC#^#ATOMPGDC#^#ATOM#^#MATOM01#^#0#^#1", page.Value("hidMappedBank"));
        Assert.Equal("0", page.Value("hdBlockThirdParty"));
    }

    [Fact]
    public void UpiGatewayShowsTheUpiIdAndItsValidation()
    {
        var page = Open().PostBack("rdUPI", ("PaymentOption", "rdUPI"));
        string strRazorpay = page.Options("ddlUPIGateway")[2].Value;

        page.PostBack("ddlUPIGateway", ("ddlUPIGateway", strRazorpay));

        Assert.Equal(strRazorpay, page.Value("hidMappedBank"));
        Assert.True(page.Shown("trUPIID") && page.Rendered("lnkValidateVPA"));

        // After the setting is turned OFF, selecting the gateway at index 1 leaves the validate
        // link unrendered.
        Site.Setting("PG_UPIRAZORPAY_VPA_VALIDATE", "OFF");
        page.PostBack("ddlUPIGateway", ("ddlUPIGateway", page.Options("ddlUPIGateway")[1].Value));

        Assert.False(page.Rendered("lnkValidateVPA"));
    }

    [Fact]
    public void SouthIndianBankHoldIsRefusedThroughUpi()
    {
        Site.Setting("PG_RALLETIX_SIBHOLD", "ON");

        var page = Open().PostBack("rdUPI", ("PaymentOption", "rdUPI")).PostBack("cmbBank", ("cmbBank", "SIBHOLD"));

        Assert.Equal("Transaction not allowed in South Indian Bank HOLD through UPI", page.Value("hidSIBHoldErrMsg"));
        Assert.Contains("ShowSIBHoldErrorMsg();", page.Html);
    }

    [Fact]
    public void CancelClearsTheChoices()
    {
        // The amount typed with the Cancel click must come back empty, along with the other
        // choices.
        var page = Open().PostBack("cmbBank", ("cmbBank", "ICICI")).Click("cmdCancel", ("txtAmount", "500"));

        Assert.Equal("0", page.Selected("cmbPeriodicity"));
        Assert.Single(page.Options("cmbBank"));
        Assert.Equal("", page.Value("txtAmount"));
        Assert.False(page.Rendered("trMappedBanks"));
    }

    [Fact]
    public void LicenceDecidesTheBanks()
    {
        // The reset is restricted to HDFC and BOB, so only those two follow the placeholder, and
        // the debit-card and UPI options are not rendered.
        Site.Reset("HDFC,BOB");

        var page = Open();

        Assert.Equal(new[] { "0", "BOB", "HDFC" }, page.Options("cmbBank").Select(o => o.Value));
        Assert.False(page.Rendered("rdDebitCard") || page.Rendered("rdUPI"));
        Assert.Equal("Net Banking", page.Text("lblPaymentOption"));
    }

    [Fact]
    public void ProductWithoutBankOffersNoBank()
    {
        var page = Open().PostBack("cmbPeriodicity", ("cmbPeriodicity", "2"));

        Assert.Single(page.Options("cmbBank"));
        Assert.Equal("108,000.00", page.Value("hidAvailableBal"));
    }

    [Fact]
    public void ExchangesOffLeavesOnlyIpoAndMutualFundToUsersOutsideOdin()
    {
        // With exchanges OFF and bOdinUser false for every user, only products 7 and 8 remain
        // after the placeholder.
        Site.Setting("PG_EXCHANGES_ALLOWED", "OFF");
        Site.Sql("UPDATE USER_MASTER SET bOdinUser = FALSE");

        var page = Open();

        Assert.Equal(new[] { "0", "7", "8" }, page.Options("cmbPeriodicity").Select(o => o.Value));
    }

    [Fact]
    public void ReserveBlockTakesTheAbsoluteAmountWhenLargerThanThePercentage()
    {
        // In MySQL the comparison counts as 1 when true, so this sets Available Balance to 6000
        // for periodicity 1 and 5000 for periodicity 2.
        Site.Sql("UPDATE RMS_FUNDS_VIEW SET nAmount = 6000 - 1000 * (nPeriodicity = 2) WHERE nPeriodicity IN (1, 2) AND sHead = 'Available Balance'");

        Assert.Equal("4,000.00", Open().Value("hidAvailableBal"));
    }
}
