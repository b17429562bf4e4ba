namespace TestDBConnection
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// Program to test DB connection
    /// </summary>
    class Program
    {
        /// <summary>
        /// The main entry point for the program
        /// </summary>
        /// <param name="args">Program arguments</param>
        static void Main(string[] args)
        {
            string sql = "SELECT * FROM Signals";

            // LoadData never returns null; on any error it returns an empty view, so the count
            // printed is 0 rather than an exception.
            DataView view = LoadData(sql);
            Console.WriteLine("Total of " + view.Count.ToString() + " signals data retrieved");
        }

        /// <summary>
        /// Load data from a SQL query and return it in a DataView
        /// </summary>
        /// <param name="sql">SQL query to execute</param>
        /// <returns>A DataView containing the query results</returns>
        public static DataView LoadData(string sql)
        {

            // Starts as an empty view so a failed connection or query still yields a usable result
            // with Count of 0.
            DataView returnView = new DataView();
            SqlDataAdapter adapter;
            DataSet data = new DataSet();
            String connectionString;
            SqlConnection connection = new SqlConnection();

            try
            {
                connectionString = Environment.GetEnvironmentVariable("SIGNALS_DB") ?? "Server=tcp:signals-db.example,1433;Initial Catalog=MoeDatabase;Persist Security Info=False;User ID=<db-user>;Password=<db-password>;MultipleActiveResultSets=False;Encrypt=True;TrustServerCertificate=False;Connection Timeout=30;";
                connection.ConnectionString = connectionString;
                connection.Open();
                adapter = new SqlDataAdapter(sql, connection);
                // A timeout of 0 lets the query run with no time limit, so a slow full-table read
                // is never cut off.
                adapter.SelectCommand.CommandTimeout = 0;
                adapter.Fill(data, "temp");

                // Fill adds no table when the query returns no result set; the check keeps the
                // empty view in that case.
                if (data.Tables.Count > 0)
                {
                    returnView = new DataView(data.Tables[0]);
                }
                connection.Close();
                return returnView;
            }
            catch (Exception e)
            {
                // The exception is only printed, not rethrown, so the caller sees an empty view.
                Console.WriteLine(e);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            return returnView;
        }
    }
}
