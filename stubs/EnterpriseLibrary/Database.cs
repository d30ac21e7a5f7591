// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data (Enterprise Library Data Access Block):
// only the members the site calls, handing on to MySqlConnector against MariaDB.
using System.Configuration;
using System.Data;
using System.Linq;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
            {
                throw new ConfigurationErrorsException("No connection string named '" + name + "' in the configuration.");
            }
            return new Database(settings.ConnectionString);
        }
    }

    public class Database
    {
        private readonly string strConnectionString;

        public Database(string connectionString)
        {
            strConnectionString = connectionString;
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection conn = new MySqlConnection(strConnectionString))
            using (MySqlCommand cmd = CreateCommand(conn, storedProcedureName, parameterValues))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        public object ExecuteScalar(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection conn = new MySqlConnection(strConnectionString))
            using (MySqlCommand cmd = CreateCommand(conn, storedProcedureName, parameterValues))
            {
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        private static MySqlCommand CreateCommand(MySqlConnection conn, string storedProcedureName, object[] parameterValues)
        {
            object[] values = parameterValues ?? new object[0];
            // Values are bound by position with no count check, unlike Enterprise Library, which
            // derives the procedure's parameters and throws when the number of values differs.
            MySqlCommand cmd = new MySqlCommand("CALL " + storedProcedureName + "(" + string.Join(", ", values.Select((v, i) => "@p" + i)) + ")", conn);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return cmd;
        }
    }
}
