/*
 * Builds a cost analysis report from documents and their detail lines, filtered by inventory,
 * department, material text and a document date range. The result is either shown as an HTML table
 * on the page or sent as an Excel download. Page_Load reads settings from the query string, opens
 * the MySQL connection kept in conn, and on first load fills the inventory, department and date
 * drop-downs; Page_Unload closes that connection. Both buttons call generateTable. It has
 * CostClass.MaterialStdCost fill a temp table named for the session, runs the grouping and detail
 * queries that join that table, renders one of two layouts, and then drops the temp table. Every
 * query method uses conn, so each depends on Page_Load having opened it earlier in the same
 * request.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using POSMySQL;
using POSMySQL.POSControl;
using MySql.Data.MySqlClient;
using POSInventoryPOROModule;
using ClsWebInventory;

using CostingClass.pRoMiSeCosting;

/// <summary>
/// Code-behind page class. The protected control fields are wired to controls in the markup by
/// matching ID, so a field renamed here must also be renamed in the markup.
/// </summary>
public class Inventory_CostAnalysisReport : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lh1;
    protected System.Web.UI.WebControls.Label lh2;
    protected System.Web.UI.WebControls.Label lh3;
    protected System.Web.UI.WebControls.Label lh4;
    protected System.Web.UI.WebControls.Label lh5;
    protected System.Web.UI.WebControls.Label lh6;
    protected System.Web.UI.WebControls.Label lb1;
    protected System.Web.UI.WebControls.Label lb2;
    protected System.Web.UI.WebControls.DropDownList ddlInv;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
    protected System.Web.UI.WebControls.Label lb7;
    protected System.Web.UI.WebControls.DropDownList RdoDocs_DdlDay;
    protected System.Web.UI.WebControls.DropDownList RdoDocs_DdlMonth;
    protected System.Web.UI.WebControls.DropDownList RdoDocs_DdlYear;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
    protected System.Web.UI.WebControls.Label lb4;
    protected System.Web.UI.WebControls.DropDownList ddlDepartment;
    protected System.Web.UI.WebControls.Label lb8;
    protected System.Web.UI.WebControls.DropDownList RdoDues_DdlDay;
    protected System.Web.UI.WebControls.DropDownList RdoDues_DdlMonth;
    protected System.Web.UI.WebControls.DropDownList RdoDues_DdlYear;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
    protected System.Web.UI.WebControls.Label lb6;
    protected System.Web.UI.WebControls.TextBox txtMaterialCode;
    protected System.Web.UI.WebControls.Button btnSeach;
    protected System.Web.UI.WebControls.Button btnExport;
    protected System.Web.UI.HtmlControls.HtmlGenericControl xButton;
    protected System.Web.UI.HtmlControls.HtmlGenericControl responseText;
    protected System.Web.UI.WebControls.Label msgResponse;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Database helper that opens the connection and runs the List and sqlExecute calls used by
    /// every query in this class.
    /// </summary>
    private POSMySQL.POSControl.CDBUtil db = new POSMySQL.POSControl.CDBUtil();
    /// <summary>
    /// Replaced in Page_Load by the connection from db.EstablishConnection; the instance created
    /// here is only a placeholder until then.
    /// </summary>
    private MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection();
    POSInventoryPOROModule.POSInventoryPOROModule objInv;
    POSInventoryPOROModule.Document_Data docData = new POSInventoryPOROModule.Document_Data();
    
    private Int32 lang = 2; //1=eng,2=thai
    /// <summary>
    /// Defaults used when the query string omits StaffID or StaffRoleID; staffRoleID is passed to
    /// the inventory lookup in ShopInfo.
    /// </summary>
    private Int32 staffID = 2;
    private Int32 staffRoleID = 2;
    /// <summary>
    /// Inventory preselected in ddlInv on first load; defaults to 1 when InvenID is absent.
    /// </summary>
    private Int32 InvId = 1;
    public String columnHeaderColor = "#507093";
    public String summaryColor = "#EBEBEB";
    /// <summary>
    /// Set in Page_Load from the raw InvenID text: exactly "1" gives 0, and anything else gives 1,
    /// including a missing value or "01".
    /// </summary>
    private Int32 headHQOrBranch;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Each value is converted with Convert.ToInt32, so non-numeric text throws a
            // FormatException. The catch below shows its message and stack trace in responseText,
            // and the rest of the load is skipped.
            if (Request.QueryString["LangID"] != null)
            {
                lang = Convert.ToInt32(Request.QueryString["LangID"]);
            }
            if (Request.QueryString["StaffID"] != null)
            {
                staffID = Convert.ToInt32(Request.QueryString["StaffID"]);
            }
            if (Request.QueryString["StaffRoleID"] != null)
            {
                staffRoleID = Convert.ToInt32(Request.QueryString["StaffRoleID"]);
            }
            if (Request.QueryString["InvenID"] != null)
            {
                InvId = Convert.ToInt32(Request.QueryString["InvenID"]);
            }

            if (Request.QueryString["InvenID"] == "1")
            {
                this.headHQOrBranch = 0;
            }
            else
            {
                this.headHQOrBranch = 1;
            }

            // Opened on every request, postbacks included, because the button handlers query
            // through conn; Page_Unload closes it.
            conn = db.EstablishConnection();

            // The lists are built only on the first request. On postback the selections posted by
            // the user are kept, and generateTable reads them.
            if (!this.Page.IsPostBack)
            {
                // Year
                this.ShowYear(0);
                // The list must be filled before SelectedValue is set, because the value has to
                // match an item that already exists.
                RdoDocs_DdlYear.SelectedValue = DateTime.Now.Year.ToString();
                this.ShowDueYear();
                RdoDues_DdlYear.SelectedValue = DateTime.Now.Year.ToString();

                // Month
                this.ShowMonth(0);
                RdoDocs_DdlMonth.SelectedValue = DateTime.Now.Month.ToString();
                this.ShowDueMonth();
                RdoDues_DdlMonth.SelectedValue = DateTime.Now.Month.ToString();

                // Day
                this.ShowDay(0);
                // Defaults the range to run from day 1 of the current month to today's date, both
                // in the current year.
                RdoDocs_DdlDay.SelectedValue = "1";
                this.ShowDueDay();
                RdoDues_DdlDay.SelectedValue = DateTime.Now.Day.ToString();

                // Shop
                this.ShopInfo(0);
                // Preselects the inventory given by InvenID. That ID has to be one of the values
                // returned for this staff role.
                ddlInv.SelectedValue = InvId.ToString();

                this.createDDListDepartment();
            }
        }
        catch (Exception ex)
        {
            responseText.InnerHtml = ex.Message + " : " + ex.StackTrace;
        }
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Closes only an open connection, so a request where EstablishConnection failed does not
        // cause a second error here.
        if ((this.conn.State == System.Data.ConnectionState.Open))
        {
            this.conn.Close();
        }
    }

    protected void btnSeach_Click(object sender, EventArgs e)
    {
        // Renders the report into the page. Rebuilding the table drops and recreates the session
        // temp table on every click.
        String tableHTML = "";

        tableHTML = generateTable();
        responseText.InnerHtml = tableHTML;
    }
    protected void btnExport_Click(object sender, EventArgs e)
    {
        String tableHTML = "";

        tableHTML = generateTable();

        // The file name carries a day-month-year-hour-minute-second stamp in en-GB format, so
        // repeated exports get different names down to the second. For example, 14:30:00 on the
        // 5th of March gives a 14-digit stamp ending in "143000", and ".xls" is appended.
        exportToExcel(tableHTML, "CostAnalysisReport_" + DateTime.Now.ToString("ddMMyyyyHHmmss", new CultureInfo("en-GB")) + ".xls");
    }

    /// <summary>
    /// Fills ddlInv with one item per inventory returned for staffRoleID, using the product level
    /// name as text and the ProductLevelID as value. That value is later placed unquoted into the
    /// ProductLevelID IN(...) filter.
    /// </summary>
    protected void ShopInfo(int selShop)
    {
        List<Shop_Data> rsList = new List<Shop_Data>();
        rsList = Shops.GetInventoryViewForStock(this.db, this.conn, this.staffRoleID, "");

        ddlInv.Items.Clear();
        if (ddlInv.Items.Count == 0)
        {
            for (int L = 0; L <= rsList.Count - 1; L++)
            {
                this.ddlInv.Items.Insert(L, rsList[L].ProductLevelName);
                this.ddlInv.Items[L].Value = rsList[L].ProductLevelID.ToString();
            }
        }
    }

    /// <summary>
    /// Fills ddlDepartment with an "all departments" item whose value is "-1", followed by one item
    /// per department that is not deleted, shown as "code : name". The "-1" value is what
    /// generateTable checks to choose the all-department layout.
    /// </summary>
    protected void createDDListDepartment()
    {

        string nameShow = "";
        string query = "SELECT * FROM department WHERE 1=1 AND deleted=0";
       
        DataTable rs = db.List(query, conn);
        ddlDepartment.Items.Insert(0, "-- All Department --");
        ddlDepartment.Items[0].Value = "-1";
        // Items are inserted at i + 1 so that each department stays after the "all" item at index
        // 0.
        for (int i = 0; i < rs.Rows.Count; i++)
        {
            nameShow = rs.Rows[i]["DepartmentCode"].ToString() + " : " + rs.Rows[i]["DepartmentName"].ToString();
            ddlDepartment.Items.Insert(i + 1, nameShow);
            ddlDepartment.Items[i + 1].Value = rs.Rows[i]["DepartmentCode"].ToString();
        }
    }

    //======= Date
    protected void ShowYear(Int32 selYear)
    {
        // Year
        List<DropDownListDate_Data> rsYearList = null;
        System.Web.UI.WebControls.ListItem liYear = null;

        RdoDocs_DdlYear.Items.Clear();
        rsYearList = Shops.DropDownListDate.Year(this.lang, 3);
        if (rsYearList.Count > 0)
        {
            if (selYear == 0)
            {
                for (int i = 0; i <= rsYearList.Count - 1;i++)
                {
                    liYear = new System.Web.UI.WebControls.ListItem();
                    liYear.Text = rsYearList[i].Text;
                    liYear.Value = rsYearList[i].Value.ToString();
                    this.RdoDocs_DdlYear.Items.Add(liYear);
                }
            }
            else
            {
                for (int i = 0; i <= rsYearList.Count - 1;i++)
                {
                    if (selYear == rsYearList[i].Value)
                    {
                        liYear = new System.Web.UI.WebControls.ListItem();
                        liYear.Text = rsYearList[i].Text;
                        liYear.Value = rsYearList[i].Value.ToString();
                        this.RdoDocs_DdlYear.Items.Add(liYear);
                        break; 
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills the end-date year list with every year from the same helper the start list uses;
    /// unlike ShowYear it has no filter option.
    /// </summary>
    protected void ShowDueYear()
    {
        // Year
        List<DropDownListDate_Data> rsYearList = null;
        System.Web.UI.WebControls.ListItem liYear = null;

        RdoDues_DdlYear.Items.Clear();
        rsYearList = Shops.DropDownListDate.Year(this.lang, 3);
        if (rsYearList.Count > 0)
        {
            for (int i = 0; i <= rsYearList.Count - 1;i++)
            {
                liYear = new System.Web.UI.WebControls.ListItem();
                liYear.Text = rsYearList[i].Text;
                liYear.Value = rsYearList[i].Value.ToString();
                this.RdoDues_DdlYear.Items.Add(liYear);
            }
        }
    }

    /// <summary>
    /// Same pattern as ShowYear: 0 lists every month, and any other number lists only the matching
    /// month, or none if there is no match.
    /// </summary>
    protected void ShowMonth(Int32 selMonth)
    {
        // Month
        List<DropDownListDate_Data> rsMonthList = null;
        System.Web.UI.WebControls.ListItem liMonth = null;

        RdoDocs_DdlMonth.Items.Clear();
        rsMonthList = Shops.DropDownListDate.Month(this.lang);
        if (rsMonthList.Count > 0)
        {
            if (selMonth == 0)
            {
                for (int i = 0; i <= rsMonthList.Count - 1; i++)
                {
                    liMonth = new System.Web.UI.WebControls.ListItem();
                    liMonth.Text = rsMonthList[i].Text;
                    liMonth.Value = rsMonthList[i].Value.ToString();
                    this.RdoDocs_DdlMonth.Items.Add(liMonth);
                }
            }
            else
            {
                for (int i = 0; i <= rsMonthList.Count - 1; i++)
                {
                    if (selMonth == rsMonthList[i].Value)
                    {
                        liMonth = new System.Web.UI.WebControls.ListItem();
                        liMonth.Text = rsMonthList[i].Text;
                        liMonth.Value = rsMonthList[i].Value.ToString();
                        this.RdoDocs_DdlMonth.Items.Add(liMonth);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists every month for the end date, with no filter option.
    /// </summary>
    protected void ShowDueMonth()
    {
        // Month
        List<DropDownListDate_Data> rsMonthList = null;
        System.Web.UI.WebControls.ListItem liMonth = null;

        RdoDues_DdlMonth.Items.Clear();
        rsMonthList = Shops.DropDownListDate.Month(this.lang);
        if (rsMonthList.Count > 0)
        {
            for (int i = 0; i <= rsMonthList.Count - 1; i++)
            {
                liMonth = new System.Web.UI.WebControls.ListItem();
                liMonth.Text = rsMonthList[i].Text;
                liMonth.Value = rsMonthList[i].Value.ToString();
                this.RdoDues_DdlMonth.Items.Add(liMonth);
            }
        }
    }

    /// <summary>
    /// Same pattern as ShowYear for days: 0 lists every day, and any other number keeps only the
    /// matching day.
    /// </summary>
    protected void ShowDay(Int32 selDay)
    {
        // Day
        List<DropDownListDate_Data> rsDayList = null;
        System.Web.UI.WebControls.ListItem liDay = null;

        RdoDocs_DdlDay.Items.Clear();
        rsDayList = Shops.DropDownListDate.Day(this.lang);
        if (rsDayList.Count > 0)
        {
            if (selDay == 0)
            {
                for (int i = 0; i <= rsDayList.Count - 1; i++)
                {
                    liDay = new System.Web.UI.WebControls.ListItem();
                    liDay.Text = rsDayList[i].Text;
                    liDay.Value = rsDayList[i].Value.ToString();
                    this.RdoDocs_DdlDay.Items.Add(liDay);
                }
            }
            else
            {
                for (int i = 0; i <= rsDayList.Count - 1; i++)
                {
                    if (selDay == rsDayList[i].Value)
                    {
                        liDay = new System.Web.UI.WebControls.ListItem();
                        liDay.Text = rsDayList[i].Text;
                        liDay.Value = rsDayList[i].Value.ToString();
                        this.RdoDocs_DdlDay.Items.Add(liDay);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists every day for the end date, with no filter option.
    /// </summary>
    protected void ShowDueDay()
    {
        // Day
        List<DropDownListDate_Data> rsDayList = null;
        System.Web.UI.WebControls.ListItem liDay = null;

        RdoDues_DdlDay.Items.Clear();
        rsDayList = Shops.DropDownListDate.Day(this.lang);
        if (rsDayList.Count > 0)
        {
            for (int i = 0; i <= rsDayList.Count - 1; i++)
            {
                liDay = new System.Web.UI.WebControls.ListItem();
                liDay.Text = rsDayList[i].Text;
                liDay.Value = rsDayList[i].Value.ToString();
                this.RdoDues_DdlDay.Items.Add(liDay);
            }
        }
    }

    //======= GENERATE TABLE
    protected String generateTable()
    {
        string tableHTML = "";
       
       // SEARCH FILTER
        string inventoryId = ddlInv.SelectedValue;
        string departmentCode = ddlDepartment.SelectedValue;
        string txtMaterial = txtMaterialCode.Text;

        string docDay = "";
        string docMonth = "";
        string docYear = "";
        string dueDay = "";
        string dueMonth = "";
        string dueYear = "";

        string startDate = "";
        string endDate = "";

        // The session ID makes the temp table name unique per browser session, so two users
        // running the report at once do not overwrite each other's table.
        string tempTable = "CostAnalysis_" + Session.SessionID;
        string dropTempTable = "DROP TABLE " + tempTable + ";";

        CostClass objCost = new CostClass();
        // Must run before the queries below, because both getMaterialData and getCostAnalysisData
        // LEFT JOIN the table it is given. It receives the month and year of the start date and
        // the selected inventory.
        objCost.MaterialStdCost(tempTable, System.Convert.ToInt32(this.RdoDocs_DdlMonth.SelectedValue), System.Convert.ToInt32(this.RdoDocs_DdlYear.SelectedValue), System.Convert.ToInt32(inventoryId), conn);

        
        // A "-1" selection becomes a zero placeholder ("00" or "0000"). Other day and month values
        // are padded to two digits, so month 3 becomes "03" and day 1 becomes "01". Years are used
        // as selected.
        if (RdoDocs_DdlDay.SelectedValue != "-1")
        {
            docDay = System.Convert.ToInt32(RdoDocs_DdlDay.SelectedValue).ToString("00");
        }
        else
        {
            docDay = "00";
        }

        if (RdoDocs_DdlMonth.SelectedValue != "-1")
        {
            docMonth = Convert.ToInt32(RdoDocs_DdlMonth.SelectedValue).ToString("00");
        }
        else
        {
            docMonth = "00";
        }

        if (RdoDocs_DdlYear.SelectedValue != "-1")
        {
            docYear = RdoDocs_DdlYear.SelectedValue;
        }
        else
        {
            docYear = "0000";
        }

        if (RdoDues_DdlDay.SelectedValue != "-1")
        {
            dueDay = Convert.ToInt32(RdoDues_DdlDay.SelectedValue).ToString("00");
        }
        else
        {
            dueDay = "00";
        }

        if (RdoDues_DdlMonth.SelectedValue != "-1")
        {
            dueMonth = Convert.ToInt32(RdoDues_DdlMonth.SelectedValue).ToString("00");
        }
        else
        {
            dueMonth = "00";
        }

        if (RdoDues_DdlYear.SelectedValue != "-1")
        {
            dueYear = RdoDues_DdlYear.SelectedValue;
        }
        else
        {
            dueYear = "0000";
        }


        // Built as year-month-day text. Neither string can be empty here, so the date BETWEEN
        // filter in the queries is always applied.
        startDate = docYear + "-" + docMonth + "-" + docDay;
        endDate = dueYear + "-" + dueMonth + "-" + dueDay;

        DataTable rsDepartment;
        DataTable rsMaterial;
        DataTable rs;

        // All three queries run whatever layout is chosen. The all-department layout uses
        // rsDepartment and the per-department layout uses rsMaterial, and both layouts use rs for
        // the detail rows.
        rsDepartment = getDepartmentData(departmentCode);
        rsMaterial = getMaterialData(tempTable, inventoryId, departmentCode, txtMaterial, startDate, endDate);
        rs = getCostAnalysisData(tempTable, inventoryId, departmentCode, txtMaterial, startDate, endDate);

        // "-1" is the value of the "all departments" item, which selects the layout grouped by
        // department. A single department gives the layout grouped by material.
        if (departmentCode == "-1")
        {
            tableHTML = genAllDepartmentTable(rsDepartment, rs, lang);
        }
        else
        {
            tableHTML = genByDepartmentTable(rsMaterial, rs, lang);
        }

        //delete temp table
        db.sqlExecute(dropTempTable, conn);

        return tableHTML;
    }

    /// <summary>
    /// Returns one row per document detail line that passes the filters, with every column of the
    /// joined tables. That includes the temp table and the unit ratio row matched on the line's
    /// UnitID and ProductUnit. Rows are ordered by document date.
    /// </summary>
    protected System.Data.DataTable getCostAnalysisData(string tempTable, string inventoryId, string departmentCode, string txtMaterial, string startDate, string endDate)
    {
        System.Data.DataTable rs = new System.Data.DataTable();
        string query = "SELECT *";
        query += "\r\n FROM docdetail AS dd";
        query += "\r\n LEFT JOIN document AS d ON(dd.DocumentID = d.DocumentID)";
        query += "\r\n LEFT JOIN documenttype AS dt ON(d.DocumentTypeID = dt.DocumentTypeID AND d.ShopID = dt.ShopID AND dt.LangID=2)";
        // A document is linked to its department by matching its InvoiceRef against
        // DepartmentCode, so department filtering and grouping both rely on that field.
        query += "\r\n LEFT JOIN department AS dp ON(d.InvoiceRef = dp.DepartmentCode)";
        query += "\r\n LEFT JOIN materials AS m ON(dd.ProductID=m.MaterialID)";
        query += "\r\n LEFT JOIN materialdept AS md ON(m.MaterialDeptID=md.MaterialDeptID)";
        query += "\r\n LEFT JOIN " + tempTable + " AS temp ON(temp.MaterialID=dd.ProductID)";
        query += "\r\n LEFT JOIN unitratio as u ON(dd.UnitID=u.UnitLargeID AND dd.ProductUnit=u.UnitSmallID)";
        query += "\r\n WHERE 1=1";
        query += "\r\n AND d.DocumentTypeID = 6 AND d.DocumentStatus=2";
        
        // The inventory value is placed inside IN(...) as given, so it must be a numeric ID or a
        // comma-separated list of IDs.
        if (inventoryId != "")
        { 
            query += "\r\n AND d.ProductLevelID IN(" + inventoryId + ")"; 
        }
        if (departmentCode != "" && departmentCode != "-1")
        {
            // The department code and material text are passed through MySqlHelper.EscapeString
            // before they are placed inside quotes.
            query += "\r\n AND dp.DepartmentCode IN('" + MySqlHelper.EscapeString(departmentCode) + "')";
        }
        if (txtMaterial != "")
        {
            // Wrapping the text in % makes this a substring match on either the code or the name.
            // For example, "AB" matches the codes "AB01" and "XAB".
            query += "\r\n AND (m.MaterialCode LIKE '%" + MySqlHelper.EscapeString(txtMaterial) + "%' OR m.MaterialName LIKE '%" + MySqlHelper.EscapeString(txtMaterial) + "%')";
        }
        if (startDate != "" && endDate != "")
        {
            query += "\r\n AND d.DocumentDate BETWEEN '" + startDate + "' AND '" + endDate + "'";
        }
        query += "\r\n ORDER BY d.DocumentDate";
        
        rs = db.List(query, conn);

        return rs;
    }

    /// <summary>
    /// Returns every department that is not deleted when the code is "-1", or only the matching
    /// department otherwise; genAllDepartmentTable uses these rows as its group headers.
    /// </summary>
    protected System.Data.DataTable getDepartmentData(string departmentCode)
    {
        string queryDepartment = "SELECT * FROM department WHERE 1=1 AND deleted=0";

        if (departmentCode != "-1")
        {
            queryDepartment = queryDepartment + " AND DepartmentCode IN('" + MySqlHelper.EscapeString(departmentCode) + "')";
        }

        DataTable rsDepartment = db.List(queryDepartment, conn);
        return rsDepartment;
    }

    /// <summary>
    /// Returns the distinct materials found in filtered document lines, with their group and unit
    /// name. These rows drive the group headers in genByDepartmentTable. Because UnitName is part
    /// of the DISTINCT, a material whose lines use two unit names comes back as two rows.
    /// </summary>
    protected System.Data.DataTable getMaterialData(string tempTable, string inventoryId, string departmentCode, string txtMaterial, string startDate, string endDate)
    {
        System.Data.DataTable rs = new System.Data.DataTable();
        string query = "SELECT DISTINCT m.MaterialID,m.MaterialCode,m.MaterialName,md.MaterialDeptCode,md.MaterialDeptName,dd.UnitName";
        query += "\r\n FROM docdetail AS dd";
        query += "\r\n LEFT JOIN document AS d ON(dd.DocumentID = d.DocumentID)";
        query += "\r\n LEFT JOIN department AS dp ON(d.InvoiceRef = dp.DepartmentCode)";
        query += "\r\n LEFT JOIN materials AS m ON(dd.ProductID=m.MaterialID)";
        query += "\r\n LEFT JOIN materialdept AS md ON(m.MaterialDeptID=md.MaterialDeptID)";
        query += "\r\n LEFT JOIN " + tempTable + " AS temp ON(temp.MaterialID=dd.ProductID)";
        query += "\r\n WHERE 1=1";
        // This query filters on document type only. The detail query also requires
        // DocumentStatus=2, so a material listed here can have no matching detail rows; the
        // renderer skips such materials.
        query += "\r\n AND d.DocumentTypeID = 6";

        if (inventoryId != "")
        {
            query += "\r\n AND d.ProductLevelID IN(" + inventoryId + ")";
        }
        if (departmentCode != "" && departmentCode != "-1")
        {
            query += "\r\n AND dp.DepartmentCode IN('" + MySqlHelper.EscapeString(departmentCode) + "')";
        }
        if (txtMaterial != "")
        {
            query += "\r\n AND (m.MaterialCode LIKE '%" + MySqlHelper.EscapeString(txtMaterial) + "%' OR m.MaterialName LIKE '%" + MySqlHelper.EscapeString(txtMaterial) + "%')";
        }
        if (startDate != "" && endDate != "")
        {
            query += "\r\n AND d.DocumentDate BETWEEN '" + startDate + "' AND '" + endDate + "'";
        }

        rs = db.List(query, conn);
        return rs;
    }

    /// <summary>
    /// Renders the all-department layout. For each department in rsDepartment that has rows in rs,
    /// it writes a header row, one line per document detail, and a department subtotal, then ends
    /// with a grand total across all departments.
    /// </summary>
    protected string genAllDepartmentTable(DataTable rsDepartment, DataTable rs, int lang)
    {
        string tbl = "";
        string noData = "No Data.";
        string filter = "";
        decimal ProductAmount = 0;
        decimal TotalPrice = 0;
        decimal TotalAmount = 0;
        decimal UnitSmallRatio = 0;
        decimal avgCost = 0;
        decimal allTotal = 0;
        decimal total = 0;
        System.Data.DataRow[] filterRow = null;

        // Only the no-data message changes with lang; the column headers and total labels are
        // fixed Thai text.
        if (lang == 2)
        {
            noData = "ไม่มีข้อมูล";
        }

        tbl += "<table class='adminlist'>";
        tbl += "<thead>";
        tbl += "<tr style='height:30px;'>";
        tbl += "<th align='center' style='min-width:100px;'>รหัสสินค้า</th>";
        tbl += "<th align='center' style='min-width:100px;'>กลุ่ม</th>";
        tbl += "<th align='center' style='min-width:250px;'>รายละเอียด</th>";
        tbl += "<th align='center' style='min-width:60px;'>หน่วยนับ</th>";
        tbl += "<th align='center' style='min-width:60px;'>ปริมาณเบิกออก</th>";
        tbl += "<th align='center' style='min-width:100px;'>ต้นทุนเฉลี่ย</th>";
        tbl += "<th align='center' style='min-width:100px;'>รวม</th>";
        tbl += "</tr>";
        tbl += "</thead>";
        tbl += "<tbody>";
        
        // The no-data row is shown only when rs is empty. If rs has rows but none match a listed
        // department, only the grand total row of 0.00 appears.
        if (rs.Rows.Count == 0)
        {
            tbl += "<tr style='min-width:980px;height: 23px;'>";
            tbl += "<td colspan='6' align='center'>" + noData + "</td>";
            tbl += "</tr>";
        }
        else
        {
            for (int d = 0; d < rsDepartment.Rows.Count; d++)
            {
                total = 0;
                // DataTable.Select filters the rows already loaded in memory, so there is no extra
                // database call per department.
                filter = "DepartmentCode = '" + rsDepartment.Rows[d]["DepartmentCode"].ToString() + "'";
                filterRow = rs.Select(filter);

                // GetUpperBound(0) is -1 for an empty array, so this test means at least one
                // matching row; departments without rows produce no output.
                if (filterRow.GetUpperBound(0) >= 0)
                {
                    tbl += "<tr>";
                    tbl += "<td colspan='7' align='left'>" + System.Web.HttpUtility.HtmlEncode(rsDepartment.Rows[d]["DepartmentCode"].ToString()) + " : " + System.Web.HttpUtility.HtmlEncode(rsDepartment.Rows[d]["DepartmentName"].ToString()) + "</td>";
                    tbl += "</tr>";

                    for (int i = 0; i < filterRow.Length; i++)
                    {
                        // A DBNull column gives "" from ToString, and it is read as 0 so that
                        // Convert.ToDecimal does not throw.
                        if (filterRow[i]["ProductAmount"].ToString() != "")
                        {
                            ProductAmount = Convert.ToDecimal(filterRow[i]["ProductAmount"]);
                        }
                        else
                        {
                            ProductAmount = 0;
                        }

                        if (filterRow[i]["TotalPrice"].ToString() != "")
                        {
                            TotalPrice = Convert.ToDecimal(filterRow[i]["TotalPrice"]);
                        }
                        else
                        {
                            TotalPrice = 0;
                        }

                        if (filterRow[i]["TotalAmount"].ToString() != "")
                        {
                            TotalAmount = Convert.ToDecimal(filterRow[i]["TotalAmount"]);
                        }
                        else
                        {
                            TotalAmount = 0;
                        }

                        if (filterRow[i]["UnitSmallRatio"].ToString() != "")
                        {
                            UnitSmallRatio = Convert.ToDecimal(filterRow[i]["UnitSmallRatio"]);
                        }
                        else
                        {
                            UnitSmallRatio = 0;
                        }

                        // Average cost per line is TotalPrice × UnitSmallRatio ÷ TotalAmount. For
                        // example, a TotalPrice of 500, a ratio of 12 and a TotalAmount of 60 give
                        // 100. A TotalAmount of 0 yields 0 instead of a DivideByZeroException.
                        if (TotalAmount != 0)
                        {
                            avgCost = (TotalPrice * UnitSmallRatio) / TotalAmount;
                        }
                        else
                        {
                            avgCost = 0;
                        }

                        tbl += "<tr>";
                        tbl += "<td align='left'>" + System.Web.HttpUtility.HtmlEncode(filterRow[i]["MaterialCode"].ToString()) + "</td>";
                        tbl += "<td align='left'>" + System.Web.HttpUtility.HtmlEncode(filterRow[i]["MaterialDeptCode"].ToString()) + " : " + System.Web.HttpUtility.HtmlEncode(filterRow[i]["MaterialDeptName"].ToString()) + "</td>";
                        tbl += "<td align='left'>" + System.Web.HttpUtility.HtmlEncode(filterRow[i]["MaterialName"].ToString()) + "</td>";
                        tbl += "<td align='left'>" + System.Web.HttpUtility.HtmlEncode(filterRow[i]["UnitName"].ToString()) + "</td>";
                        // Quantity is shown with thousands separators and no decimals. Money
                        // columns use two decimals.
                        tbl += "<td align='right'>" + ProductAmount.ToString("#,##0") + "</td>";
                        tbl += "<td align='right'>" + avgCost.ToString("#,##0.00") + "</td>";
                        tbl += "<td align='right'>" + (ProductAmount * avgCost).ToString("#,##0.00") + "</td>";
                        tbl += "</tr>";

                        // The line value is quantity × average cost, so 3 units at 100 add 300
                        // both to the department subtotal and to the grand total. total is reset
                        // for each department, while allTotal is not.
                        total = total + (ProductAmount * avgCost);
                        allTotal = allTotal + (ProductAmount * avgCost);
                    }

                    tbl += "<tr>";
                    tbl += "<td colspan='6' align='right'>ยอดรวม</td>";
                    tbl += "<td align='right'>" + total.ToString("#,##0.00") + "</td>";
                    tbl += "</tr>";
                }
            }

            tbl += "<tr>";
            tbl += "<td colspan='6' align='right'>ยอดรวมทั้งสิ้น</td>";
            tbl += "<td align='right'>" + allTotal.ToString("#,##0.00") + "</td>";
            tbl += "</tr>";
        }

        tbl += "</tbody>";
        tbl += "</table>";
        return tbl;
    }

    /// <summary>
    /// Renders the layout for a single department. For each material in rsMaterial that has rows in
    /// rs, it writes a header with the material code, group, name and unit, one line per document,
    /// and a subtotal row.
    /// </summary>
    protected string genByDepartmentTable(DataTable rsMaterial, DataTable rs, int lang)
    {
        string tbl = "";
        string noData = "No Data.";
        string filter = "";
        decimal ProductAmount = 0;
        decimal TotalPrice = 0;
        decimal TotalAmount = 0;
        decimal UnitSmallRatio = 0;
        decimal avgCost = 0;
        decimal sumQty = 0;
        decimal sumCost = 0;
        decimal totalCost = 0;
        System.Data.DataRow[] filterRow = null;

        if (lang == 2)
        {
            noData = "ไม่มีข้อมูล";
        }

        tbl += "<table class='adminlist'>";
        tbl += "<thead>";
        tbl += "<tr style='height:30px;'>";
        tbl += "<th align='center' style='min-width:100px;'>เลขเอกสาร</th>";
        tbl += "<th align='center' style='min-width:100px;'>วันที่เอกสาร</th>";
        tbl += "<th align='center' style='min-width:250px;'>รายละเอียด</th>";
        tbl += "<th align='center' style='min-width:60px;'>ปริมาณเบิกออก</th>";
        tbl += "<th align='center' style='min-width:150px;'>ต้นทุนเบิกออก</th>";
        tbl += "<th align='center' style='min-width:100px;'>ราคาเฉลี่ย</th>";
        tbl += "</tr>";
        tbl += "</thead>";
        tbl += "<tbody>";

        if (rs.Rows.Count == 0)
        {
            tbl += "<tr style='min-width:980px;height: 23px;'>";
            tbl += "<td colspan='6' align='center'>" + noData + "</td>";
            tbl += "</tr>";
        }
        else
        {
            for (int m = 0; m < rsMaterial.Rows.Count; m++)
            {
                // All three subtotals are reset for each material, so each subtotal row covers
                // only that material's documents.
                sumCost = 0;
                sumQty = 0;
                totalCost = 0;

                // The material ID is quoted in the filter, so DataTable.Select compares it as text
                // against the MaterialID column of rs.
                filter = "MaterialID = '" + rsMaterial.Rows[m]["MaterialID"].ToString() + "'";
                filterRow = rs.Select(filter);

                if (filterRow.GetUpperBound(0) >= 0)
                {
                    tbl += "<tr>";
                    tbl += "<td colspan='7' align='left'>" + System.Web.HttpUtility.HtmlEncode(rsMaterial.Rows[m]["MaterialCode"].ToString()) + "&nbsp;&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(rsMaterial.Rows[m]["MaterialDeptCode"].ToString()) + " : " + System.Web.HttpUtility.HtmlEncode(rsMaterial.Rows[m]["MaterialDeptName"].ToString()) + "&nbsp;&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(rsMaterial.Rows[m]["MaterialName"].ToString()) + "&nbsp;&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(rsMaterial.Rows[m]["UnitName"].ToString()) + "</td>";
                    tbl += "</tr>";

                    for (int i = 0; i < filterRow.Length; i++)
                    {
                        if (filterRow[i]["ProductAmount"].ToString() != "")
                        {
                            ProductAmount = Convert.ToDecimal(filterRow[i]["ProductAmount"]);
                        }
                        else
                        {
                            ProductAmount = 0;
                        }

                        if (filterRow[i]["TotalPrice"].ToString() != "")
                        {
                            TotalPrice = Convert.ToDecimal(filterRow[i]["TotalPrice"]);
                        }
                        else
                        {
                            TotalPrice = 0;
                        }

                        if (filterRow[i]["TotalAmount"].ToString() != "")
                        {
                            TotalAmount = Convert.ToDecimal(filterRow[i]["TotalAmount"]);
                        }
                        else
                        {
                            TotalAmount = 0;
                        }

                        if (filterRow[i]["UnitSmallRatio"].ToString() != "")
                        {
                            UnitSmallRatio = Convert.ToDecimal(filterRow[i]["UnitSmallRatio"]);
                        }
                        else
                        {
                            UnitSmallRatio = 0;
                        }

                        // Same average cost rule as the all-department layout: TotalPrice ×
                        // UnitSmallRatio ÷ TotalAmount, or 0 when TotalAmount is 0.
                        if (TotalAmount != 0)
                        {
                            avgCost = (TotalPrice * UnitSmallRatio) / TotalAmount;
                        }
                        else
                        {
                            avgCost = 0;
                        }

                        tbl += "<tr>";
                        // The document number is the type header, then the year, the month as two
                        // digits, a slash and the number as six digits. For example, year 2024,
                        // month 3 and number 15 give the header followed by "202403/000015". A
                        // null month or number makes Convert.ToInt32 return 0.
                        tbl += "<td align='left'>" + System.Web.HttpUtility.HtmlEncode(filterRow[i]["DocumentTypeHeader"].ToString()) + filterRow[i]["DocumentYear"].ToString() + Convert.ToInt32(filterRow[i]["DocumentMonth"]).ToString("00") + "/" + Convert.ToInt32(filterRow[i]["DocumentNumber"]).ToString("000000") + "</td>";
                        // The document date is fixed to day/month/year with en-GB digits, whatever
                        // the server culture is.
                        tbl += "<td align='left'>" + Convert.ToDateTime(filterRow[i]["DocumentDate"]).ToString("dd/MM/yyyy", new CultureInfo("en-GB")) + "</td>";
                        tbl += "<td align='left'>&nbsp;</td>";
                        tbl += "<td align='right'>" + ProductAmount.ToString("#,##0") + "</td>";
                        tbl += "<td align='right'>" + (ProductAmount * avgCost).ToString("#,##0.00") + "</td>";
                        tbl += "<td align='right'>" + avgCost.ToString("#,##0.00") + "</td>";
                        tbl += "</tr>";

                        // sumQty and totalCost add up quantities and line values. sumCost is the
                        // plain sum of each line's average cost, so two lines averaging 100 and
                        // 120 show 220.
                        sumQty = sumQty + ProductAmount;
                        totalCost = totalCost + (ProductAmount * avgCost);
                        sumCost = sumCost + avgCost;
                    }

                    tbl += "<tr>";
                    tbl += "<td colspan='3' align='right'>ยอดรวม</td>";
                    tbl += "<td align='right'>" + sumQty.ToString("#,##0") + "</td>";
                    tbl += "<td align='right'>" + totalCost.ToString("#,##0.00") + "</td>";
                    tbl += "<td align='right'>" + sumCost.ToString("#,##0.00") + "</td>";
                    tbl += "</tr>";
                }
            }
        }

        tbl += "</tbody>";
        tbl += "</table>";
        return tbl;
    }

    /// <summary>
    /// Sends the HTML table to the browser as a UTF-8 download with an Excel content type and an
    /// .xls attachment name. Response.End stops the request, so nothing after this call runs.
    /// </summary>
    public void exportToExcel(string formTable, string fileName)
    {
        HttpContext context = System.Web.HttpContext.Current;
        // Clearing the buffered output removes the page markup, so the download holds only the
        // table HTML.
        context.Response.Clear();
        context.Response.Buffer = true;
        context.Response.ContentEncoding =  System.Text.Encoding.UTF8;
        context.Response.ContentType = "application/vnd.ms-excel";
        context.Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
        context.Response.Charset = "";
        context.Response.Write(formTable);
        context.Response.End();
    }
}
