/*
 * Drives the payment page through a Browser against the running site and checks what a hand-off
 * query string yields on first open. It covers the product, bank and payment-option lists, the
 * balance, redirects for bad hand-offs, encrypted hand-offs, a missing licence and downtime. xUnit
 * builds a new instance for every test, so the constructor's reset gives each test the shipped
 * data and the full bank licence. Tests that need other settings change them after that reset,
 * before opening the page.
 */
namespace FT.PaymentGateway.Tests;

// A trading user arrives with the hand-off query string.
public class OpenPageTests
{
    // The hand-off query string of Site.HandOff, AES-256 (PG_AES256_KEY) and AES-128 (PG_AES128_KEY) encrypted.
    private const string HandOffAes256 = "2180FA4E8C47AEFA8E512864A8F1E4B5F6236834ACB1929DE0FB718BBCB85D6759139535B848476E58CC9910E881E67E1A1CBE443D7426DBE86FE7774A4E6E1432A1B5F0DE35B30A89D701C4CE6527DF4974AA2882F194CF582B569E21C3DB06";
    private const string HandOffAes128 = "1F834AE802F6910EC905A33D36B4CC71439132D4E2DC4409E241E1A3995037320D9179C352733A46720BE855B4453B2F8DB302C6195B27A218C6577421ECD5EBB966039CBB5DCB484C617A4FB5F4A037976F109506DEE2D1937C5B74C30B7A39";

    /// <summary>
    /// Runs before every test, so a licence or downtime setting changed by one test is gone in the
    /// next.
    /// </summary>
    public OpenPageTests() => Site.Reset();

    [Fact]
    public void OpenListsProductsBanksAndBalanceOfTheFirstProduct()
    {
        var page = new Browser().Open("SendDataPG.aspx?" + Site.HandOff);

        // The list holds four products after the placeholder, as the API variant's count of five
        // also shows.
        Assert.Equal(new[] { "Select Product", "Equity", "Derivatives", "IPO", "Mutual Fund" }, page.Options("cmbPeriodicity").Select(o => o.Text));
        // Selected gives the marked option's value, or the first option's value when no option is
        // marked.
        Assert.Equal("1", page.Selected("cmbPeriodicity"));
        // The balance belongs to the product selected at open, with digit grouping and two
        // decimals.
        Assert.Equal("45,000.00", page.Value("hidAvailableBal"));
        Assert.True(page.IsChecked("rdNetBanking"));
        Assert.True(page.Rendered("rdDebitCard") && page.Rendered("rdUPI"));
        // Options yields (value, text, selected) tuples, so this checks the bank is both listed
        // and preselected.
        Assert.Contains(("HDFC", "HDFC Bank", true), page.Options("cmbBank"));
        Assert.Contains("once the bank confirms", page.Text("CustArea11"));
    }

    [Fact]
    public void ApiVariantOpensWithItsOwnStyleSheet()
    {
        var page = new Browser().Open("SendDataPGA.aspx?" + Site.HandOff);

        Assert.Equal("css/RL/styles.css", page.Value("hidCSSFileName"));
        Assert.Equal(5, page.Options("cmbPeriodicity").Count);
    }

    [Theory]
    [InlineData(HandOffAes256)]
    [InlineData(HandOffAes128)]
    public void EncryptedHandOffOpensThePage(string strCipherText)
    {
        // The cipher text is the whole query string, with no name=value pairs around it.
        var page = new Browser().Open("SendDataPG.aspx?" + strCipherText);

        Assert.Equal("U1001", page.Value("hdUserID"));
        Assert.Equal("45,000.00", page.Value("hidAvailableBal"));
    }

    [Theory]
    [InlineData("GroupId=G1&Product=NETNET&SessionID=S1001-7F3A&ManagerId=M1", "Unauthorised.htm")]
    [InlineData("UserID=U1001&GroupId=G1&Product=NETNET&SessionID=WRONG&ManagerId=M1", "Error.aspx")]
    [InlineData("UserID=U1001&GroupId=G1&Product=UNKNOWN&SessionID=S1001-7F3A&ManagerId=M1", "Error.aspx")]
    public void BadHandOffIsSentAway(string strQuery, string strTo)
    {
        var page = new Browser().Open("SendDataPG.aspx?" + strQuery);

        // Browser turns off automatic redirects, so the 302 and its Location header stay visible;
        // a missing UserID leads to Unauthorised.htm, a wrong session or unknown product to
        // Error.aspx.
        Assert.Equal(302, (int)page.Status);
        Assert.EndsWith(strTo, page.Location);
    }

    [Fact]
    public void RefusedHandOffLeavesNoUserForThePageAlreadyOpen()
    {
        var page = new Browser().Open("SendDataPG.aspx?" + Site.HandOff);
        string strForm = page.Html;

        // The same Browser, and so the same session cookie, opens a refused hand-off for another
        // user, then gets the first page's HTML back so the postback replays that old form.
        page.Open("SendDataPG.aspx?UserID=U2002&GroupId=G2&Product=NETNET&SessionID=WRONG&ManagerId=M1").Html = strForm;
        page.PostBack("cmbBank", ("cmbBank", "ICICI"));

        // An empty hdUserID means the old form no longer acts as U1001 after the session's
        // refusal.
        Assert.Equal("", page.Value("hdUserID"));
    }

    [Fact]
    public void OpeningAgainWithoutHandOffKeepsTheUser()
    {
        // The second Open shares the cookie session and has no query string, yet still gets a page
        // for the same user.
        var page = new Browser().Open("SendDataPG.aspx?" + Site.HandOff).Open("SendDataPGA.aspx");

        Assert.Equal(200, (int)page.Status);
        Assert.Equal("U1001", page.Value("hdUserID"));
    }

    [Fact]
    public void WithoutLicensedBankThePageOffersNoPaymentOption()
    {
        // An empty licence list leaves no bank to offer.
        Site.Reset("");

        var page = new Browser().Open("SendDataPG.aspx?" + Site.HandOff);

        Assert.StartsWith("Net Banking, Debit Card, UPI License or PG Admin Mapping not available", page.Text("spnBOMissingError"));
        Assert.False(page.Rendered("rdNetBanking") || page.Rendered("rdUPI") || page.Rendered("cmbPeriodicity"));
    }

    [Fact]
    public void DownTimeDisablesSubmitWithItsMessage()
    {
        // The window runs one hour either side of now, in local time and in the format the
        // settings hold.
        Site.Setting("PG_DOWNTIME_FROM", DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"));
        Site.Setting("PG_DOWNTIME_TO", DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"));
        Site.Setting("PG_DOWNTIME_MSG", "Transfers are closed for maintenance.");

        var page = new Browser().Open("SendDataPG.aspx?" + Site.HandOff);

        Assert.Equal("Transfers are closed for maintenance.", page.Text("lblPGDOWNMsg"));
        // Text cannot read a void input, so the cmdAdd tag itself is matched and searched for the
        // disabled attribute.
        Assert.Contains("disabled=\"disabled\"", System.Text.RegularExpressions.Regex.Match(page.Html, "<input[^>]*id=\"cmdAdd\"[^>]*>").Value);
    }
}
