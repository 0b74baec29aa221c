using System.Data;
using Cryptographys;
using MySqlConnector;

namespace DataAccessLayer
{
    /// <summary>
    /// Runs SQL against the application's database. Values are passed as parameters @p0, @p1, ...
    /// </summary>
    public class SqlHelper
    {
        private readonly string connectionString;

        /// <summary>
        /// Every instance made this way decrypts the connection string when it is built.
        /// </summary>
        public SqlHelper() : this(Cryptography.GetDecryptedConnectionString())
        {
        }

        public SqlHelper(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataSet ExecuteDataset(string sql, params object[] values)
        {
            DataSet ds = new DataSet();
            // Fill opens the closed connection itself and closes it again. The using blocks
            // dispose both.
            using (MySqlConnection con = new MySqlConnection(connectionString))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(CreateCommand(con, sql, values)))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        public int ExecuteNonQuery(string sql, params object[] values)
        {
            using (MySqlConnection con = new MySqlConnection(connectionString))
            {
                // Opened here because ExecuteNonQuery, unlike Fill, needs an open connection.
                con.Open();
                return CreateCommand(con, sql, values).ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string sql, params object[] values)
        {
            using (MySqlConnection con = new MySqlConnection(connectionString))
            {
                con.Open();
                return CreateCommand(con, sql, values).ExecuteScalar();
            }
        }

        private static MySqlCommand CreateCommand(MySqlConnection con, string sql, object[] values)
        {
            MySqlCommand cmd = new MySqlCommand(sql, con);
            // values[i] binds to @pi, so placeholders follow argument order. Repeating @p0 in the
            // SQL reuses one value.
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return cmd;
        }
    }
}
