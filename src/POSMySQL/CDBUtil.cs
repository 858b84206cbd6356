/*
 * Thin helpers over MySql.Data: one opens a connection from the POSMySQL connection string in the
 * application config, one fills a DataTable from a query, and one runs a statement that returns no
 * rows. The last two work on the caller's connection and neither of them closes it.
 */
using System;
using System.Configuration;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySql.Data.MySqlClient.MySqlConnection EstablishConnection()
        {
            // The connection comes back already open, and the caller must close it.
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            conn.Open();
            return conn;
        }

        public System.Data.DataTable List(string query, MySql.Data.MySqlClient.MySqlConnection conn)
        {
            System.Data.DataTable rs = new System.Data.DataTable();
            MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(query, conn);
            adapter.Fill(rs);
            return rs;
        }

        public void sqlExecute(string query, MySql.Data.MySqlClient.MySqlConnection conn)
        {
            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
            cmd.ExecuteNonQuery();
        }
    }
}
