/*
 * Runs end-to-end checks of the cost analysis report page over HTTP. Each test loads the page,
 * then posts it back with its hidden fields, its selected filters and a chosen button. Options and
 * Rows turn the returned HTML into plain strings for comparison. PostBack builds the form, and
 * Search sends it through the search button. The client's cookie container carries any session
 * cookie from the GET to the POST.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Works the page served by start.sh over HTTP as a browser does, on the data of tests/data.sql (run.sh loads both).
public class CostAnalysisReportTests
{
    private const string PageUrl = "http://127.0.0.1:8080/costanalysisreport.aspx";
    private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

    // A list's options as "value:text", the selected one marked with '*'.
    private static List<string> Options(string html, string name)
    {
        // The lazy match stops at the first closing tag, so it captures only the named list.
        string list = Regex.Match(html, "<select name=\"" + name + "\"[\\s\\S]*?</select>").Value;
        // An option matches only if selected comes before value and there are no other attributes;
        // any other option is silently left out.
        return Regex.Matches(list, "<option (selected=\"selected\" )?value=\"([^\"]*)\">([^<]*)</option>")
            .Select(o => (o.Groups[1].Success ? "*" : "") + o.Groups[2].Value + ":" + WebUtility.HtmlDecode(o.Groups[3].Value)).ToList();
    }

    // The report table's rows, each row's cells joined by '|'.
    private static List<string> Rows(string html)
    {
        // Parsing starts at the report table, and Substring throws if the table is absent. Cells
        // keep their raw HTML, such as &amp;. Rows with no td cells, such as header rows, become
        // empty and are dropped.
        return Regex.Matches(html.Substring(html.IndexOf("<table class='adminlist'>")), "<tr[^>]*>(.*?)</tr>")
            .Select(r => string.Join("|", Regex.Matches(r.Groups[1].Value, "<td[^>]*>(.*?)</td>").Select(c => c.Groups[1].Value)))
            .Where(r => r != "").ToList();
    }

    // Opens the page, then posts the form back from day 1 to day 28 of this month, with the department and material given, through the button.
    private async Task<HttpResponseMessage> PostBack(string button, string department, string material, string query = "")
    {
        string html = await this.client.GetStringAsync(PageUrl + query);
        // The hidden inputs, such as the page's view state, are sent back unchanged so that the
        // server accepts the postback; the pattern requires the name, id, value attribute order.
        Dictionary<string, string> form = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        foreach (string list in new[] { "ddlInv", "RdoDocs_DdlDay", "RdoDocs_DdlMonth", "RdoDocs_DdlYear", "RdoDues_DdlDay", "RdoDues_DdlMonth", "RdoDues_DdlYear" })
        {
            // Each list's default is whichever option the page marked selected; Single throws
            // unless exactly one is marked.
            form[list] = Options(html, list).Single(o => o.StartsWith("*")).Substring(1).Split(':')[0];
        }
        // Day 28 exists in every month, so the end date is always valid.
        form["RdoDues_DdlDay"] = "28";
        form["ddlDepartment"] = department;
        form["txtMaterialCode"] = material;
        // The button is posted under its own name as the control that raised the postback.
        form[button] = button;
        return await this.client.PostAsync(PageUrl + query, new FormUrlEncodedContent(form));
    }

    private async Task<List<string>> Search(string department, string material, string query = "")
    {
        HttpResponseMessage response = await this.PostBack("btnSeach", department, material, query);
        return Rows(await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task OpenFillsTheFilterFormInBothLanguages()
    {
        DateTime now = DateTime.Now;
        string thai = await this.client.GetStringAsync(PageUrl + "?LangID=2&InvenID=2");
        Assert.Equal(new[] { "*2:คลังสาขา", "1:คลังกลาง" }, Options(thai, "ddlInv"));
        Assert.Equal(new[] { "-1:-- All Department --", "D01:D01 : ครัว", "D02:D02 : บาร์" }, Options(thai, "ddlDepartment"));
        Assert.Contains("*1:1", Options(thai, "RdoDocs_DdlDay"));
        Assert.Contains("*" + now.Day + ":" + now.Day, Options(thai, "RdoDues_DdlDay"));
        Assert.Equal("1:มกราคม", Options(thai, "RdoDocs_DdlMonth")[0]);
        Assert.Contains(Options(thai, "RdoDues_DdlMonth"), o => o.StartsWith("*" + now.Month + ":"));
        // There are four years, newest first and selected; values stay Gregorian while texts are
        // 543 higher.
        Assert.Equal(Enumerable.Range(0, 4).Select(i => (i == 0 ? "*" : "") + (now.Year - i) + ":" + (now.Year - i + 543)), Options(thai, "RdoDocs_DdlYear"));
        Assert.Contains("name=\"txtMaterialCode\"", thai);
        Assert.Contains("name=\"btnSeach\"", thai);
        Assert.Contains("name=\"btnExport\"", thai);

        string english = await this.client.GetStringAsync(PageUrl + "?LangID=1");
        Assert.Contains("*1:คลังกลาง", Options(english, "ddlInv"));
        Assert.Equal("1:January", Options(english, "RdoDocs_DdlMonth")[0]);
        Assert.Equal("*" + now.Year + ":" + now.Year, Options(english, "RdoDues_DdlYear")[0]);
    }

    [Fact]
    public async Task SearchAllDepartmentsNarrowedByMaterialName()
    {
        // The expected order is each department's header row, its material lines and its subtotal,
        // then a grand total: 100.00 is 2 × 50.00, 150.00 is 100.00 + 50.00 in D01 and 3 × 50.00
        // in D02, and 300.00 is the sum of both subtotals.
        Assert.Equal(new[]
        {
            "D01 : ครัว",
            "M001|MD01 : ผัก &amp; ผลไม้|แครอท|กิโลกรัม|2|50.00|100.00",
            "M001|MD01 : ผัก &amp; ผลไม้|แครอท|กิโลกรัม|1|50.00|50.00",
            "ยอดรวม|150.00",
            "D02 : บาร์",
            "M001|MD01 : ผัก &amp; ผลไม้|แครอท|กิโลกรัม|3|50.00|150.00",
            "ยอดรวม|150.00",
            "ยอดรวมทั้งสิ้น|300.00",
        }, await this.Search("-1", "แครอท"));
    }

    [Fact]
    public async Task AverageCostComesFromTheMonthsApprovedReceiptsIntoTheInventoryAlone()
    {
        // M001 was also received last month, into inventory 2, unapproved and by a type that brings no stock in (data.sql):
        // any of them counted would move its 50.00. M002's receipt of a type written in two languages counted twice would make 200.00.
        // M003 has no receipt this month.
        List<string> lines = (await this.Search("-1", "")).Where(r => r.StartsWith("M00")).ToList();
        // Only the material lines are kept, each reduced to its code and sixth cell, in the
        // report's own order.
        Assert.Equal(new[] { "M001|50.00", "M001|50.00", "M002|210.00", "M001|50.00", "M003|0.00" },
            lines.Select(r => r.Split('|')[0] + "|" + r.Split('|')[5]));
    }

    [Fact]
    public async Task SearchOneDepartmentListsEachDocumentUnderItsMaterial()
    {
        DateTime month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        // Document numbers are TO, the year and month of the first day of this month, a slash,
        // then six digits.
        string number = "TO" + month.ToString("yyyyMM") + "/";
        // In this view the material header's fields share one cell, joined by non-breaking spaces.
        // The subtotal row adds 2 + 1 = 3 and 100.00 + 50.00 = 150.00.
        Assert.Equal(new[]
        {
            "M001&nbsp;&nbsp;&nbsp;MD01 : ผัก &amp; ผลไม้&nbsp;&nbsp;&nbsp;แครอท&nbsp;&nbsp;&nbsp;กิโลกรัม",
            number + "000001|" + month.ToString("dd/MM/yyyy") + "|&nbsp;|2|100.00|50.00",
            number + "000003|" + month.AddDays(1).ToString("dd/MM/yyyy") + "|&nbsp;|1|50.00|50.00",
            "ยอดรวม|3|150.00|100.00",
        }, await this.Search("D01", "M001"));
    }

    [Fact]
    public async Task ExportDownloadsTheSearchTable()
    {
        HttpResponseMessage response = await this.PostBack("btnExport", "-1", "แครอท");
        Assert.Equal("application/vnd.ms-excel", response.Content.Headers.ContentType.MediaType);
        Assert.Matches("^attachment; filename=CostAnalysisReport_[0-9]{14}\\.xls$", response.Content.Headers.GetValues("Content-Disposition").Single());
        // The exported body is parsed with the same Rows helper, so the file must carry the same
        // table markup and rows as the search.
        Assert.Equal(await this.Search("-1", "แครอท"), Rows(await response.Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task NoMatchShowsNoDataAndAnUnreachableDatabaseShowsItsError()
    {
        Assert.Equal(new[] { "ไม่มีข้อมูล" }, await this.Search("-1", "ไม่มีวัตถุดิบนี้"));
        Assert.Equal(new[] { "No Data." }, await this.Search("D01", "ไม่มีวัตถุดิบนี้", "?LangID=1"));

        // Stopping the database service needs rights on the test host. The finally block restarts
        // it even when the assertion fails.
        Process.Start("service", "mariadb stop").WaitForExit();
        try
        {
            string html = await this.client.GetStringAsync(PageUrl);
            // The page is expected to show the connector's connection error inside responseText
            // rather than fail the request; the pattern checks only the message's start.
            Assert.Matches("<div id=\"responseText\">Unable to connect to any of the specified MySQL hosts : ", html);
        }
        finally
        {
            Process.Start("service", "mariadb start").WaitForExit();
        }
    }
}
