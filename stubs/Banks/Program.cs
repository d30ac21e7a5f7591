// Stand-in for the banks and UPI services the fund-transfer site talks to: net-banking payment pages,
// the SIB / BOB / Axis balance and hold links, the HDFC S2S fund-available check and UPI id validation.
// Usage: dotnet Banks.dll <port> <accountsFile>
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;

class Account
{
    public string Bank, AccountNo, CustomerId, Vpa, Name;
    public decimal Available, Blocked, Ledger, ODLimit;

    public static Account Parse(string strLine)
    {
        string[] arrF = strLine.Split('|').Select(s => s.Trim()).Concat(Enumerable.Repeat("", 9)).ToArray();
        return new Account
        {
            Bank = arrF[0], AccountNo = arrF[1], CustomerId = arrF[2], Available = Dec(arrF[3]), Blocked = Dec(arrF[4]),
            Ledger = Dec(arrF[5]), ODLimit = Dec(arrF[6]), Vpa = arrF[7], Name = arrF[8]
        };
    }

    public static decimal Dec(string strValue)
    {
        return strValue == "" ? 0m : decimal.Parse(strValue, NumberStyles.Number, CultureInfo.InvariantCulture);
    }

    public string ToLine()
    {
        return string.Join("|", Bank, AccountNo, CustomerId, Program.Money(Available), Program.Money(Blocked),
            Program.Money(Ledger), Program.Money(ODLimit), Vpa, Name);
    }
}

static class Program
{
    static readonly object objLock = new object();
    static string strAccountsFile;
    static List<string> lstHead = new List<string>();

    static void Main(string[] args)
    {
        string strPort = args[0];
        strAccountsFile = args[1];
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + strPort + "/");
        listener.Start();
        Console.WriteLine("Banks stand-in listening on http://127.0.0.1:" + strPort + "/");
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            Task.Run(() => Serve(ctx));
        }
    }

    public static string Money(decimal decValue)
    {
        return decValue.ToString("0.00", CultureInfo.InvariantCulture);
    }

    static void Serve(HttpListenerContext ctx)
    {
        int intStatus = 200;
        string strType = "text/plain";
        string strBody;
        try
        {
            lock (objLock)
            {
                strBody = Answer(ctx.Request, ref intStatus, ref strType);
            }
        }
        catch (Exception ex)
        {
            intStatus = 500;
            strType = "text/plain";
            strBody = ex.Message;
        }
        byte[] bytBody = Encoding.UTF8.GetBytes(strBody ?? "");
        ctx.Response.StatusCode = intStatus;
        ctx.Response.ContentType = strType + "; charset=utf-8";
        ctx.Response.ContentLength64 = bytBody.Length;
        ctx.Response.OutputStream.Write(bytBody, 0, bytBody.Length);
        ctx.Response.Close();
    }

    static string Answer(HttpListenerRequest req, ref int intStatus, ref string strType)
    {
        string[] arrPath = req.Url.AbsolutePath.Trim('/').Split('/');
        if (arrPath.Length != 2 || !arrPath[0].Equals("bank", StringComparison.OrdinalIgnoreCase) || arrPath[1] == ""
            || (req.HttpMethod != "GET" && req.HttpMethod != "POST"))
        {
            intStatus = 404;
            return "Not found";
        }
        string strBank = arrPath[1].ToUpperInvariant();
        if (req.HttpMethod == "GET")
        {
            strType = "text/html";
            StringBuilder sbPage = new StringBuilder("<html><body><h1>" + WebUtility.HtmlEncode(strBank) + " payment page</h1><table>");
            foreach (string strKey in req.QueryString.AllKeys)
            {
                sbPage.Append("<tr><td>" + WebUtility.HtmlEncode(strKey) + "</td><td>" + WebUtility.HtmlEncode(req.QueryString[strKey]) + "</td></tr>");
            }
            return sbPage.Append("</table></body></html>").ToString();
        }
        string strRaw = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd().Trim();
        List<Account> lstAccounts = Load();
        if (strRaw.StartsWith("<"))
        {
            strType = "text/xml";
            return FundsAvailable(strBank, strRaw, lstAccounts);
        }
        if (strRaw.StartsWith("{"))
        {
            strType = "application/json";
            return ValidateVpa(strBank, strRaw, lstAccounts);
        }
        Dictionary<string, string> dicRaw = ParseForm(strRaw, false);
        if (dicRaw.GetValueOrDefault("Action.SIB.BalInquiry.Init") == "Y")
        {
            string strAcid = dicRaw.GetValueOrDefault("blockAcid", "");
            Account acc = lstAccounts.FirstOrDefault(a => a.Bank == strBank && a.AccountNo == strAcid);
            return acc == null ? "102|" + strAcid : "000|" + strAcid + "|" + Money(acc.Blocked) + "|" + Money(acc.Available);
        }
        Dictionary<string, string> dicForm = ParseForm(strRaw, true);
        if (dicForm.ContainsKey("TxnType"))
        {
            return HoldLink(strBank, dicForm, lstAccounts);
        }
        intStatus = 404;
        return "Not found";
    }

    static Dictionary<string, string> ParseForm(string strRaw, bool blnDecode)
    {
        Dictionary<string, string> dicForm = new Dictionary<string, string>();
        foreach (string strPair in strRaw.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int intEq = strPair.IndexOf('=');
            string strKey = intEq < 0 ? strPair : strPair.Substring(0, intEq);
            string strValue = intEq < 0 ? "" : strPair.Substring(intEq + 1);
            dicForm[blnDecode ? WebUtility.UrlDecode(strKey) : strKey] = blnDecode ? WebUtility.UrlDecode(strValue) : strValue;
        }
        return dicForm;
    }

    static string HoldLink(string strBank, Dictionary<string, string> dicForm, List<Account> lstAccounts)
    {
        string strTxnType = dicForm["TxnType"];
        string strAccNo = dicForm.GetValueOrDefault("AccountNo", "");
        Account acc = lstAccounts.FirstOrDefault(a => a.Bank == strBank && a.AccountNo == strAccNo);
        if (acc == null)
        {
            return "E01|" + strAccNo + "|0.00|0.00|0.00|Account not found";
        }
        bool blnMove = strTxnType == "HOLD" || strTxnType == "RELEASE";
        decimal decAmount = blnMove ? Account.Dec(dicForm.GetValueOrDefault("Amount", "")) : 0m;
        string strResult = "000|Balance inquiry successful";
        if (strTxnType == "HOLD" && decAmount > acc.Available)
        {
            strResult = "E02|Insufficient available balance";
        }
        else if (strTxnType == "RELEASE" && decAmount > acc.Blocked)
        {
            strResult = "E03|Release amount is more than the blocked amount";
        }
        else if (blnMove)
        {
            decimal decSigned = strTxnType == "HOLD" ? decAmount : -decAmount;
            acc.Available -= decSigned;
            acc.Blocked += decSigned;
            Save(lstAccounts);
            strResult = "000|Amount of Rs. " + Money(decAmount) + (strTxnType == "HOLD" ? " held" : " released");
        }
        else if (strTxnType != "BALANCEINQUIRY")
        {
            strResult = "E04|Unknown transaction type";
        }
        return strResult.Substring(0, 4) + strAccNo + "|" + Money(acc.Ledger) + "|" + Money(acc.Available) + "|" + Money(acc.Blocked) + strResult.Substring(3);
    }

    static string FundsAvailable(string strBank, string strRaw, List<Account> lstAccounts)
    {
        XmlDocument xmlRequest = new XmlDocument();
        xmlRequest.LoadXml(strRaw);
        XmlElement xmlRoot = xmlRequest.DocumentElement;
        Account acc = lstAccounts.FirstOrDefault(a => a.Bank == strBank && a.AccountNo == xmlRoot.GetAttribute("ACCNO") && a.CustomerId == xmlRoot.GetAttribute("CUSTID"));
        XElement xResponse = new XElement("FundsTransactionResponse",
            new XAttribute("TRANREFNO", xmlRoot.GetAttribute("TRANREFNO")),
            new XAttribute("RESPCODE", acc == null ? "E01" : "000"),
            new XAttribute("BALAVAIL", acc == null ? "" : Money(acc.Available)),
            new XAttribute("AMTODLIMIT", acc == null ? "" : Money(acc.ODLimit)));
        return xResponse.ToString(SaveOptions.DisableFormatting);
    }

    static string ValidateVpa(string strBank, string strRaw, List<Account> lstAccounts)
    {
        JsonElement jsonVpa;
        bool blnHasVpa = JsonDocument.Parse(strRaw).RootElement.TryGetProperty("vpa", out jsonVpa) && jsonVpa.ValueKind == JsonValueKind.String;
        string strVpa = blnHasVpa ? jsonVpa.GetString() : "";
        Account acc = lstAccounts.FirstOrDefault(a => a.Vpa != "" && a.Vpa.Equals(strVpa, StringComparison.OrdinalIgnoreCase));
        object objResponse;
        if (strBank == "UPIPAYTM")
        {
            objResponse = new
            {
                head = new { responseTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture) },
                body = new
                {
                    resultInfo = acc != null
                        ? new { resultStatus = "S", resultCode = "0000", resultMsg = "Success" }
                        : new { resultStatus = "F", resultCode = "1001", resultMsg = "Invalid VPA" },
                    vpa = strVpa,
                    valid = acc != null
                }
            };
        }
        else if (acc != null)
        {
            objResponse = new { vpa = strVpa, success = true, customer_name = acc.Name };
        }
        else
        {
            objResponse = new { vpa = strVpa, success = false };
        }
        return JsonSerializer.Serialize(objResponse, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
    }

    static List<Account> Load()
    {
        List<Account> lstAccounts = new List<Account>();
        lstHead.Clear();
        foreach (string strLine in File.ReadAllLines(strAccountsFile))
        {
            if (strLine.StartsWith("#") || strLine.StartsWith("Bank|"))
            {
                lstHead.Add(strLine);
            }
            else if (strLine.Trim() != "")
            {
                lstAccounts.Add(Account.Parse(strLine));
            }
        }
        return lstAccounts;
    }

    static void Save(List<Account> lstAccounts)
    {
        File.WriteAllLines(strAccountsFile, lstHead.Concat(lstAccounts.Select(a => a.ToLine())));
    }
}
