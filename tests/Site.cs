/*
 * Holds the shared test support. Site puts the database and the bank accounts file back to their
 * shipped state and edits them. It uses the mysql command-line client for script files and
 * MySqlConnector for single statements. Browser acts as a client of the running site with its own
 * cookie session and reads each returned page with regular expressions. It rebuilds form posts
 * from that HTML. Html, Status, Location and Address hold the last response: every Open, PostBack
 * or Click replaces them, and later reads and posts work on that HTML. Parallel runs are off for
 * the assembly because every test resets the same database and file.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FT.PaymentGateway.Tests;

// The running site (scripts/run.sh start), its database and the bank stand-in's accounts file.
public static class Site
{
    public const string Url = "http://127.0.0.1:8080/";
    /// <summary>
    /// Comma-separated licence list written to PG_ALLOWEDBANKS; it is Reset's default.
    /// </summary>
    public const string AllBanks = "HDFC,ICICI,TECHVIEW,SIBHOLD,BOB,AXISHOLD,HDFCS2S,INGHOLD,INDIAN,BOMHOLD,ATOMPGDC,UPIRAZORPAY,UPIPAYTM";
    public const string HandOff = "UserID=U1001&GroupId=G1&Product=NETNET&SessionID=S1001-7F3A&ManagerId=M1";

    /// <summary>
    /// Found once, when the type is first used, by walking up from the test binaries' folder.
    /// </summary>
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);
    /// <summary>
    /// Pipe-separated lines whose first two fields are bank and account and whose fourth and fifth
    /// are the available and blocked amounts, as SetAccount writes them.
    /// </summary>
    public static string AccountsFile => Path.Combine(Root, "run", "bank-accounts.txt");

    // Sample data and settings as shipped, the bank stand-in's accounts as shipped, and the given licence.
    public static void Reset(string strLicence = AllBanks)
    {
        // The order matters: settings are emptied, then the schema and seed are replayed. The
        // licence is written last by Setting, which only updates an existing row, so seed.sql must
        // create PG_ALLOWEDBANKS.
        Mysql("DELETE FROM ftpg.PG_SETTINGS", null);
        Mysql(null, Path.Combine(Root, "db", "schema.sql"));
        Mysql(null, Path.Combine(Root, "stubs", "seed.sql"));
        // Overwrites the working copy, undoing any SetAccount or bank-side changes from an earlier
        // test.
        File.Copy(Path.Combine(Root, "stubs", "Banks", "accounts.txt"), AccountsFile, true);
        Setting("PG_ALLOWEDBANKS", strLicence);
    }

    /// <summary>
    /// Only an UPDATE, so a key absent from PG_SETTINGS is not added and no error is raised.
    /// </summary>
    public static void Setting(string strKey, string strValue) =>
        Sql("UPDATE PG_SETTINGS SET sValue = @v WHERE sKey = @k", ("@k", strKey), ("@v", strValue));

    /// <summary>
    /// Opens a new connection per call and returns the first column of the first row, or null when
    /// the statement returns no result set, as with UPDATE or INSERT.
    /// </summary>
    public static object Sql(string strSql, params (string Name, object Value)[] arrParams)
    {
        using var conn = new MySqlConnection("Server=127.0.0.1;Database=ftpg;User ID=ftpg;Password=ftpg;");
        conn.Open();
        using var cmd = new MySqlCommand(strSql, conn);
        foreach (var (name, value) in arrParams)
        {
            cmd.Parameters.AddWithValue(name, value);
        }
        // The statement and its parameters are sent on the connection opened above.
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// The trailing pipe stops an account that is a prefix of another from matching; First throws
    /// when no line matches.
    /// </summary>
    public static string Account(string strBank, string strAccount) =>
        File.ReadAllLines(AccountsFile).First(l => l.StartsWith(strBank + "|" + strAccount + "|"));

    /// <summary>
    /// Every line matching bank and account gets fields 3 and 4 replaced. With no match, the file
    /// is rewritten unchanged.
    /// </summary>
    public static void SetAccount(string strBank, string strAccount, string strAvailable, string strBlocked)
    {
        string[] arrLines = File.ReadAllLines(AccountsFile);
        for (int i = 0; i < arrLines.Length; i++)
        {
            string[] arrFields = arrLines[i].Split('|');
            if (arrFields[0] == strBank && arrFields[1] == strAccount)
            {
                arrFields[3] = strAvailable;
                arrFields[4] = strBlocked;
                arrLines[i] = string.Join("|", arrFields);
            }
        }
        File.WriteAllLines(AccountsFile, arrLines);
    }

    /// <summary>
    /// Either passes strSql with -e or pipes strFile to standard input. Standard input is closed in
    /// both cases so the client does not wait for more.
    /// </summary>
    private static void Mysql(string strSql, string strFile)
    {
        var psi = new ProcessStartInfo("mysql") { RedirectStandardInput = true, RedirectStandardError = true };
        if (strSql != null)
        {
            psi.ArgumentList.Add("-e");
            psi.ArgumentList.Add(strSql);
        }
        using var process = Process.Start(psi);
        if (strFile != null)
        {
            process.StandardInput.Write(File.ReadAllText(strFile));
        }
        process.StandardInput.Close();
        // Standard error is read to the end before waiting, so a full error pipe cannot stall the
        // child. A non-zero exit becomes an assertion failure with that text.
        string strError = process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, strError);
    }

    /// <summary>
    /// Trimming the trailing slash makes GetDirectoryName step up a level, e.g. "/x/bin/Debug/"
    /// becomes "/x/bin/Debug" and then "/x/bin".
    /// </summary>
    private static string FindRoot(string strDir) =>
        File.Exists(Path.Combine(strDir, "scripts", "run.sh")) ? strDir : FindRoot(Path.GetDirectoryName(strDir.TrimEnd('/')));
}

// A browser on the site: keeps the session cookie, posts the page's form back as a browser would.
public class Browser
{
    /// <summary>
    /// Each Browser has its own cookie container, so a new Browser is a new session; redirects are
    /// left for tests to follow by hand.
    /// </summary>
    private readonly HttpClient client = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });

    public Uri Address { get; private set; }
    public HttpStatusCode Status { get; private set; }
    public string Location { get; private set; }
    /// <summary>
    /// Settable so a test can put an earlier page's HTML back before posting.
    /// </summary>
    public string Html { get; set; } = "";

    public Browser Open(string strPath)
    {
        // A relative path is resolved against Site.Url.
        Address = new Uri(new Uri(Site.Url), strPath);
        // Blocks on the request, then stores the response through Send.
        return Send(client.GetAsync(Address).Result);
    }

    // A postback of the control named by strTarget (AutoPostBack list, radio, link) with fields changed first.
    public Browser PostBack(string strTarget, params (string Name, string Value)[] arrChanges) => Post(strTarget, null, arrChanges);

    // A click on a submit button.
    public Browser Click(string strButton, params (string Name, string Value)[] arrChanges) => Post("", strButton, arrChanges);

    /// <summary>
    /// Returns null when the input or its value attribute is absent, since Tag then gives "".
    /// </summary>
    public string Value(string strId) => Attribute(Tag("input", strId), "value");

    /// <summary>
    /// E.g. options ("0", false), ("1", true) give "1"; with none marked the first value comes
    /// back; an empty list gives null.
    /// </summary>
    public string Selected(string strId) =>
        Options(strId).Where(o => o.Selected).Select(o => o.Value).DefaultIfEmpty(Options(strId).Select(o => o.Value).FirstOrDefault()).First();

    public List<(string Value, string Text, bool Selected)> Options(string strId)
    {
        Match match = Regex.Match(Html, "<select[^>]*id=\"" + strId + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
        // Only option tags written exactly as `<option value=...>` or `<option selected="selected"
        // value=...>` are read; value and text are HTML-decoded.
        return Regex.Matches(match.Groups[1].Value, "<option (selected=\"selected\" )?value=\"([^\"]*)\">([^<]*)</option>")
            .Select(m => (WebUtility.HtmlDecode(m.Groups[2].Value), WebUtility.HtmlDecode(m.Groups[3].Value), m.Groups[1].Success)).ToList();
    }

    // The text inside the element with this id (span, label, div).
    public string Text(string strId)
    {
        Match match = Regex.Match(Html, "<(\\w+)[^>]*id=\"" + strId + "\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline);
        // The backreference makes the closing tag match the opening tag's name; inner tags are
        // stripped. Null means no element with that id.
        return match.Success ? WebUtility.HtmlDecode(Regex.Replace(match.Groups[2].Value, "<[^>]+>", "")).Trim() : null;
    }

    public bool Rendered(string strId) => Regex.IsMatch(Html, "id=\"" + strId + "\"");

    /// <summary>
    /// Counts as hidden only when a display:none style follows the id inside the same tag.
    /// </summary>
    public bool Shown(string strId) => Rendered(strId) && !Regex.IsMatch(Html, "id=\"" + strId + "\"[^>]*style=\"[^\"]*display: ?none");

    public bool IsChecked(string strId) => Tag("input", strId).Contains("checked=\"checked\"");

    private Browser Post(string strTarget, string strButton, (string Name, string Value)[] arrChanges)
    {
        var dicFields = new List<KeyValuePair<string, string>>();
        foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
        {
            string strName = Attribute(input.Value, "name"), strType = Attribute(input.Value, "type");
            // As a browser does, unnamed inputs, buttons, and unchecked radios and checkboxes are
            // not posted.
            if (strName == null || strType == "submit" || strType == "button" || ((strType == "radio" || strType == "checkbox") && !input.Value.Contains("checked=\"checked\"")))
            {
                continue;
            }
            // A checked radio with no value sends "on"; any other input without a value sends "".
            dicFields.Add(new(strName, Attribute(input.Value, "value") ?? (strType == "radio" ? "on" : "")));
        }
        // Only selects whose name attribute comes before their id are posted, with the value
        // Selected picks.
        foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*id=\"([^\"]+)\""))
        {
            dicFields.Add(new(select.Groups[1].Value, Selected(select.Groups[2].Value) ?? ""));
        }
        foreach (var (name, value) in arrChanges)
        {
            // A change removes every field of that name first, so ("cmbBank", "ICICI") replaces
            // the select's current value.
            dicFields.RemoveAll(f => f.Key == name);
            dicFields.Add(new(name, value));
        }
        dicFields.RemoveAll(f => f.Key == "__EVENTTARGET");
        // The ASP.NET event target names the postback source; a Click sends it empty.
        dicFields.Add(new("__EVENTTARGET", strTarget));
        if (strButton != null)
        {
            // The button is sent under strButton with the value read from the input of that id, as
            // a real click sends it.
            dicFields.Add(new(strButton, Value(strButton)));
        }
        string strAction = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        // The form action is resolved against the current Address, so relative actions post to the
        // right page.
        Address = new Uri(Address, strAction);
        return Send(client.PostAsync(Address, new FormUrlEncodedContent(dicFields)).Result);
    }

    private Browser Send(HttpResponseMessage response)
    {
        Status = response.StatusCode;
        // Null when the response is not a redirect.
        Location = response.Headers.Location?.ToString();
        Html = response.Content.ReadAsStringAsync().Result;
        return this;
    }

    private string Tag(string strTag, string strId) => Regex.Match(Html, "<" + strTag + "[^>]*id=\"" + strId + "\"[^>]*>").Value;

    private static string Attribute(string strTag, string strName)
    {
        // The leading whitespace keeps e.g. "id" from matching inside a longer attribute name.
        Match match = Regex.Match(strTag, "\\s" + strName + "=\"([^\"]*)\"");
        return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
    }
}
