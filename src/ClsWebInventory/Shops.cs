/*
 * Reads the inventories for stock screens and builds the option lists for year, month and day
 * pickers. The inventory query turns productlevel rows into Shop_Data. The nested DropDownListDate
 * builds its DropDownListDate_Data entries through one shared Item factory. Where lang is 2 it
 * uses Thai month names and Buddhist-era years; any other value gives English names or plain
 * digits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using POSMySQL.POSControl;
using MySql.Data.MySqlClient;

namespace ClsWebInventory
{
    public class Shops
    {
        // The inventories (productlevel) not deleted, in their order; no table says which role sees which, so staffRoleID narrows nothing.
        public static List<Shop_Data> GetInventoryViewForStock(CDBUtil db, MySqlConnection conn, int staffRoleID, string condition)
        {
            List<Shop_Data> rsList = new List<Shop_Data>();
            // condition is spliced in right after Deleted=0, so it must be empty or start with a
            // space and AND, as in " AND ProductLevelID=2".
            string query = "SELECT ProductLevelID,ProductLevelName FROM productlevel WHERE Deleted=0" + condition + " ORDER BY ProductLevelOrder";

            System.Data.DataTable rs = db.List(query, conn);
            for (int i = 0; i < rs.Rows.Count; i++)
            {
                Shop_Data data = new Shop_Data();
                data.ProductLevelID = Convert.ToInt32(rs.Rows[i]["ProductLevelID"]);
                data.ProductLevelName = rs.Rows[i]["ProductLevelName"].ToString();
                rsList.Add(data);
            }
            return rsList;
        }

        public static class DropDownListDate
        {
            // This year and the count years before it, newest first; Text in the Buddhist era for lang 2
            public static List<DropDownListDate_Data> Year(int lang, int count)
            {
                List<DropDownListDate_Data> rsList = new List<DropDownListDate_Data>();
                // The bound is inclusive, so count 3 yields four entries, from this year down to
                // three years back, and count 0 yields this year alone.
                for (int year = DateTime.Now.Year; year >= DateTime.Now.Year - count; year--)
                {
                    // Only Text is shifted; Value stays the Gregorian year, so a Value of 2000
                    // shows as 2543.
                    rsList.Add(Item((lang == 2 ? year + 543 : year).ToString(), year));
                }
                return rsList;
            }

            public static List<DropDownListDate_Data> Month(int lang)
            {
                List<DropDownListDate_Data> rsList = new List<DropDownListDate_Data>();
                string[] thaiMonths = { "มกราคม", "กุมภาพันธ์", "มีนาคม", "เมษายน", "พฤษภาคม", "มิถุนายน", "กรกฎาคม", "สิงหาคม", "กันยายน", "ตุลาคม", "พฤศจิกายน", "ธันวาคม" };
                for (int month = 1; month <= 12; month++)
                {
                    // Non-Thai text uses the invariant culture's English names, so month 1 reads
                    // January whatever the server culture is.
                    rsList.Add(Item(lang == 2 ? thaiMonths[month - 1] : CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month), month));
                }
                return rsList;
            }

            public static List<DropDownListDate_Data> Day(int lang)
            {
                List<DropDownListDate_Data> rsList = new List<DropDownListDate_Data>();
                // There are always 31 entries whatever month is picked, and no day is checked
                // against its month.
                for (int day = 1; day <= 31; day++)
                {
                    rsList.Add(Item(day.ToString(), day));
                }
                return rsList;
            }

            private static DropDownListDate_Data Item(string text, int value)
            {
                DropDownListDate_Data data = new DropDownListDate_Data();
                data.Text = text;
                data.Value = value;
                return data;
            }
        }
    }
}
