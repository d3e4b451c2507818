// Stand-in for the Intex report server and the Oracle database behind it, which can't be had
// here: it runs the program's Oracle SQL on a MariaDB database on this machine (schema in
// stubs/intex.sql), in sql_mode ORACLE with EMPTY_STRING_IS_NULL so that the SQL runs as
// written: || skips NULL and an empty string is NULL.
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        private readonly string connectionString;

        /// <summary>
        /// connectionString: the MariaDB database on this machine, a setting of the start or test.
        /// </summary>
        public IntexReptServBLClient(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Runs the SQL, whose :NAME binds are filled from the parameters of the same names, and
        /// returns its rows under the column names that the SQL gives.
        /// </summary>
        public DataSet RunSql(string commandText, Dictionary<string, object> parameters)
        {
            DataSet result = new DataSet();
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                new MySqlCommand("SET SESSION sql_mode = 'ORACLE,EMPTY_STRING_IS_NULL'", connection).ExecuteNonQuery();
                // :NAME outside a string literal becomes MySqlConnector's @NAME.
                string sql = Regex.Replace(commandText, @"'[^']*'|:(\w+)",
                    m => m.Groups[1].Success ? "@" + m.Groups[1].Value : m.Value);
                MySqlCommand command = new MySqlCommand(sql, connection);
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.AddWithValue("@" + parameter.Key, parameter.Value);
                }
                new MySqlDataAdapter(command).Fill(result);
            }
            return result;
        }
    }
}
