namespace FT.PaymentGateway.Tests;

// Submit hands the transfer to ProcessSendData.aspx.
public class SubmitTests
{
    public SubmitTests() => Site.Reset();

    /// <summary>
    /// The hand-off can be extended, as the Interface=CNT test does.
    /// </summary>
    private static Browser Open(string strHandOff = Site.HandOff) => new Browser().Open("SendDataPG.aspx?" + strHandOff);

    // hdBank and hdUrl as the page's script fills them when Submit is pressed.
    private static Browser Submit(Browser page, string strBank, string strAmount, string strAccount, string strExtra = "") =>
        page.Click("cmdAdd", ("hdBank", strBank), ("txtAmount", strAmount),
            ("hdUrl", "ProcessSendData.aspx?BankID=" + strBank + "&ProductId=1&Amount=" + strAmount + "&MappedBankID=" + strBank
                + "&AccountNo=" + strAccount + "&UserID=U1001&GroupId=G1" + strExtra));

    [Fact]
    public void NetBankingTransferReachesTheBanksPaymentPage()
    {
        var page = Submit(Open(), "HDFC", "500", "50100012345670");

        // The plain query is replaced by a hex-only one of at least 64 characters, and the page
        // calls its script to open it.
        Assert.Matches("^ProcessSendData.aspx\\?[0-9A-F]{64,}$", page.Value("hdUrl"));
        Assert.Contains("OpenProcessSendData();", page.Html);

        // A fresh session, so the process page has only the encoded query to work from.
        var process = new Browser().Open(page.Value("hdUrl"));
        Assert.StartsWith("http://127.0.0.1:8090/bank/HDFC?", process.Location);

        var bank = new Browser().Open(process.Location);
        Assert.Contains("<tr><td>Amount</td><td>500</td></tr>", bank.Html);
        Assert.Contains("<tr><td>AgencyID</td><td>MHDFC01</td></tr>", bank.Html);
        Assert.Contains("<tr><td>HoldRelease</td><td>HOLD</td></tr>", bank.Html);
    }

    [Fact]
    public void TransferCarriesTheSessionUserWhateverTheHiddenUserId()
    {
        // Both the hidden user fields and the user in hdUrl are set to U2002/G2 here.
        var page = Open().Click("cmdAdd", ("hdUserID", "U2002"), ("hdUserGroupId", "G2"), ("hdBank", "HDFC"), ("txtAmount", "500"),
            ("hdUrl", "ProcessSendData.aspx?BankID=HDFC&ProductId=1&Amount=500&MappedBankID=HDFC&AccountNo=50100012345670&UserID=U2002&GroupId=G2"));

        var bank = new Browser().Open(new Browser().Open(page.Value("hdUrl")).Location);
        // The bank still sees U1001/G1, so the user comes from the session, not the form.
        Assert.Contains("<tr><td>UserID</td><td>U1001</td></tr>", bank.Html);
        Assert.Contains("<tr><td>GroupId</td><td>G1</td></tr>", bank.Html);
    }

    [Fact]
    public void HoldWithoutEncryptedDetailsIsRefused()
    {
        var process = new Browser().Open("ProcessSendData.aspx?BankID=BOB&ProductId=1&Amount=500&AccountNo=29040100012345&UserID=U1001&GroupId=G1&HoldRelease=HOLD");

        Assert.Equal("Unable to process your request", process.Html.Trim());
        // The account keeps its seeded 60000.00 available and 15000.00 blocked.
        Assert.Contains("|60000.00|15000.00|", Site.Account("BOB", "29040100012345"));
    }

    [Fact]
    public void BankOfBarodaHoldShowsTheBanksAnswerAndTheNewBlockedAmount()
    {
        var page = Submit(Open().PostBack("cmbBank", ("cmbBank", "BOB")), "BOB", "500", "29040100012345");

        Assert.Equal("Amount of Rs. 500.00 held", page.Text("lblBOBBankResponse"));
        // A hold of 500 moves funds: 60000.00 − 500 = 59500.00 available, 15000.00 + 500 =
        // 15500.00 blocked.
        Assert.Equal("15,500.00", page.Text("ftwlAmtBlkVal"));
        Assert.Contains("|59500.00|15500.00|", Site.Account("BOB", "29040100012345"));

        // Each hold closes its response from the process page, so the holds after it still get through.
        page = Submit(Submit(page, "BOB", "500", "29040100012345"), "BOB", "500", "29040100012345");

        Assert.Equal("Amount of Rs. 500.00 held", page.Text("lblBOBBankResponse"));
        // Three holds of 500 in all: 60000.00 − 1500 = 58500.00 and 15000.00 + 1500 = 16500.00.
        Assert.Contains("|58500.00|16500.00|", Site.Account("BOB", "29040100012345"));
    }

    [Fact]
    public void TradingServiceDownShowsItsErrorText()
    {
        // With the manager status set to '1', the hold is refused with the service text and the
        // account stays as seeded.
        Site.Sql("UPDATE WA_MANAGER_STATUS SET sStatus = '1'");

        var page = Submit(Open().PostBack("cmbBank", ("cmbBank", "BOB")), "BOB", "500", "29040100012345");

        Assert.Equal("The trading service is not available, kindly try after some time", page.Text("lblBOBBankResponse"));
        Assert.Contains("|60000.00|15000.00|", Site.Account("BOB", "29040100012345"));
    }

    [Fact]
    public void ReleaseIsLimitedToWhatWasHeldToday()
    {
        // rdUnlien selects release; with nothing held today, the page answers with a message
        // instead of redirecting.
        var page = Open().PostBack("cmbBank", ("cmbBank", "INGHOLD")).Click("cmdAdd", ("HoldRelease", "rdUnlien"), ("hdBank", "INGHOLD"),
            ("txtAmount", "1000"), ("hdUrl", "ProcessSendData.aspx?BankID=INGHOLD&ProductId=1&Amount=1000&HoldRelease=RELEASE"));

        Assert.Contains("Amount marked for Release is greater than the amount transferred today", page.Html);
        // No Location means a plain page came back, not a redirect.
        Assert.Null(page.Location);

        // A same-day transaction of 2000 for this user and bank lets a release of 1000 through on
        // the next try.
        Site.Sql("INSERT INTO PG_TRANSACTION (sBankId, sTransRefNo, sUserId, sGroupId, nTransType, sAccountNo, nAmount, sProductCode, bResponseRecd, nDate) "
            + "VALUES ('INGHOLD', 'T1', 'U1001', 'G1', 2, '40011234567', 2000, '1', TRUE, DATE_FORMAT(NOW(), '%Y%m%d'))");
        page = Open().PostBack("cmbBank", ("cmbBank", "INGHOLD")).Click("cmdAdd", ("HoldRelease", "rdUnlien"), ("hdBank", "INGHOLD"),
            ("txtAmount", "1000"), ("hdUrl", "ProcessSendData.aspx?BankID=INGHOLD&ProductId=1&Amount=1000&HoldRelease=RELEASE"));

        // The release now redirects to the process page with its query left in plain form.
        Assert.Contains("ProcessSendData.aspx?BankID=INGHOLD&ProductId=1&Amount=1000&HoldRelease=RELEASE", page.Location);
    }

    [Fact]
    public void HoldFromTheCntInterfaceCarriesIsValidHold()
    {
        // The hdUrl ends with a bare IsValidHold. The redirect carries IsValidHold=True, and the
        // bank page echoes it after the second redirect.
        var page = Open(Site.HandOff + "&Interface=CNT").PostBack("cmbBank", ("cmbBank", "INGHOLD"))
            .Click("cmdAdd", ("hdBank", "INGHOLD"), ("txtAmount", "100"), ("hdUrl", "ProcessSendData.aspx?BankID=INGHOLD&ProductId=1&Amount=100&IsValidHold"));

        Assert.Contains("ProcessSendData.aspx?BankID=INGHOLD&ProductId=1&Amount=100&IsValidHold=True", page.Location);

        var bank = new Browser().Open(new Browser().Open(page.Location).Location);
        Assert.Contains("<tr><td>IsValidHold</td><td>True</td></tr>", bank.Html);
    }
}
