using System;
using MySql.Data.MySqlClient;

namespace CostingClass.pRoMiSeCosting
{
    public class CostClass
    {
        private POSMySQL.POSControl.CDBUtil db = new POSMySQL.POSControl.CDBUtil();

        // The month's standard cost: tempTable gets a row per material with TotalAmount, the small units received,
        // and TotalPrice, what they cost, over that month's approved documents of the inventory whose type brings stock in.
        public void MaterialStdCost(string tempTable, int month, int year, int inventoryId, MySqlConnection conn)
        {
            // tempTable is put into the SQL as given, so it must be a usable table name. The
            // integer filters are concatenated directly.
            string query = "CREATE TABLE " + tempTable + " AS SELECT dd.ProductID AS MaterialID,SUM(dd.ProductSmallAmount) AS TotalAmount,SUM(dd.ProductNetPrice) AS TotalPrice";
            query += "\r\n FROM docdetail AS dd";
            query += "\r\n INNER JOIN document AS d ON(dd.DocumentID = d.DocumentID)";
            query += "\r\n WHERE d.DocumentStatus=2 AND d.ProductLevelID=" + inventoryId;
            query += "\r\n AND YEAR(d.DocumentDate)=" + year + " AND MONTH(d.DocumentDate)=" + month;
            // IN keeps each detail row counted once even when documenttype holds several rows for
            // one type ID. A join would sum those rows again.
            query += "\r\n AND d.DocumentTypeID IN(SELECT dt.DocumentTypeID FROM documenttype AS dt WHERE dt.ShopID=d.ShopID AND dt.MovementInStock=1)";
            query += "\r\n GROUP BY dd.ProductID";

            // CREATE TABLE ... AS fails on an existing table, so a rerun with the same name
            // replaces the earlier result.
            db.sqlExecute("DROP TABLE IF EXISTS " + tempTable + ";", conn);
            db.sqlExecute(query, conn);
        }
    }
}
