/*
 * Fills the local MariaDB tables with nine orders and their step values, colours, order positions
 * and factories, then runs QCORDERData.BuildGBBEW on a filter row built the way the screen builds
 * it. It checks the matching rows, the status messages and the failure case. Each test that reads
 * rows calls WriteOrders first, so the tests don't depend on the order they run in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Text;
using MySqlConnector;
using ReflectionStudio.Core.Events;
using WPFExcelReport;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// The query job through QCORDERData, joined as QCORDER.SetUp and btnQuery_Click join it, on
    /// rows written into the MariaDB database that stands in for Intex.
    /// </summary>
    public class QueryTests
    {
        private const string Database = "Server=localhost;Database=intex;User ID=intex;Password=intex";

        /// <summary>
        /// proxyConnection picks the database the report server runs on; the unreachable-server
        /// test passes one on a closed port.
        /// </summary>
        private static QCORDERData NewData(string proxyConnection)
        {
            QCORDERData data = new QCORDERData();
            data.OracleDB = new OracleConnection("Data Source=INTEX");
            data.proxy = new IntexReptServBLClient(proxyConnection);
            return data;
        }

        private static DataRow Filter(QCORDERData data, string article, string lot, string fkrs, string flfd, string fpos, string from, string end)
        {
            DataTable tableUI = new DataTable("TableUI");
            foreach (string column in new[] { "ARTICLE", "LOT", "FKRS", "FLFD", "FPOS", "FROMDATE", "ENDDATE" })
            {
                tableUI.Columns.Add(column, typeof(string));
            }
            DataRow dwUI = tableUI.NewRow();
            dwUI["FKRS"] = fkrs.Trim();
            // Right pads with zeros to a fixed width: "123" becomes "000000123" and then "000123",
            // and "1" becomes "001"; an empty field gives "000000" and "000".
            dwUI["FLFD"] = data.Right("000000" + flfd.Trim(), 6);
            dwUI["FPOS"] = data.Right("000" + fpos.Trim(), 3);
            dwUI["FROMDATE"] = from;
            dwUI["ENDDATE"] = end;
            dwUI["ARTICLE"] = article.Trim();
            dwUI["LOT"] = lot.Trim();
            return dwUI;
        }

        // Intex keeps Chinese text as GB2312 bytes in single-byte columns.
        private static string Gb2312Bytes(string text)
        {
            // ISO-8859-1 maps each byte to the character of the same code, so every GB2312 byte
            // becomes one single-byte character, and the test expects the query to return the
            // original text.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
        }

        private static void Execute(MySqlConnection connection, string sql, params object[] values)
        {
            MySqlCommand command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                // Values bind in order as @p0, @p1 and so on.
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            command.ExecuteNonQuery();
        }

        private static void WriteOrders()
        {
            using (MySqlConnection connection = new MySqlConnection(Database))
            {
                connection.Open();
                // Emptying all five tables first makes every test see exactly these rows, whatever
                // ran before.
                foreach (string table in new[] { "QORDER", "QOSTEP", "SDDAT", "ABPOS", "LIEFDAT" })
                {
                    Execute(connection, "DELETE FROM " + table);
                }
                // order, inspection date, lot, article, colour code, order number
                string[][] orders =
                {
                    new[] { "1001", "20260510", "LOT100", "ART1", "C1", "10", "000123", "001" },
                    new[] { "1002", "20260531", "LOT101", "ART1", "C2", "10", "000123", "001" },
                    new[] { "1003", "20260510", "LOT100", "ART2", "C1", "10", "000123", "001" },
                    new[] { "1004", "20260510", "LOT200", "ART1", "C1", "10", "000123", "001" },
                    new[] { "1005", "20260430", "LOT100", "ART1", "C1", "10", "000123", "001" },
                    new[] { "1006", "20260601", "LOT100", "ART1", "C1", "10", "000123", "001" },
                    new[] { "1007", "20260510", "LOT100", "ART1", "C1", "11", "000123", "001" },
                    new[] { "1008", "20260510", "LOT100", "ART1", "C1", "10", "000124", "001" },
                    new[] { "1009", "20260510", "LOT100", "ART1", "C1", "10", "000123", "002" },
                };
                // Order 1001 matches the first test's filter, and 1002 matches with another lot,
                // colour and a date on the range's last day; each of 1003 to 1009 differs from
                // 1001 in one field (article, lot, date before or after, FKRS, FLFD or FPOS), so
                // each exclusion is checked once.
                foreach (string[] o in orders)
                {
                    Execute(connection, "INSERT INTO QORDER (QOKMANDANT, QOKORDER, QOKNEUD, QOKPRODPART, QOKART, QOKFARBE, QOKVAR," +
                        " QOKBESCHICH, QOKAUFKRS, QOKAUFLFD, QOKAUFPOS, QOKPNRKRS, QOKPLFDNR, QOKTP, QOKVKAUFKRS, QOKVKAUFLFD, QOKVKAUFPOS)" +
                        " VALUES ('00', @p0, @p1, @p2, @p3, 'RED', '01', @p4, @p5, @p6, @p7, 'QP', '000042', '005', 'VK', '000077', '003')",
                        o[0], o[1], o[2], o[3], o[4], o[5], o[6], o[7]);
                }
                // Only order 1001 gets step values; the first test expects 1250 and 980 back as
                // 1.25 and 0.98, and DBNull for 1002.
                Execute(connection, "INSERT INTO QOSTEP VALUES ('00', '1001', 'JS  ', 1250), ('00', '1001', 'WS  ', 980)");
                // The '9997' row has the same colour code but is expected not to be picked, and
                // the leading X is expected to be gone from COLORDES.
                Execute(connection, "INSERT INTO SDDAT VALUES ('9998', '00C1', @p0), ('9998', '00C2', @p1), ('9997', '00C1', 'XOTHER')",
                    "X" + Gb2312Bytes("中国红"), "X" + Gb2312Bytes("天蓝"));
                Execute(connection, "INSERT INTO ABPOS VALUES ('00', '10', '000123', '001', 'L1'), ('00', '10', '000124', '001', 'L2')");
                Execute(connection, "INSERT INTO LIEFDAT VALUES ('00', 'L1', @p0), ('00', 'L2', @p1)",
                    Gb2312Bytes("上海工厂"), Gb2312Bytes("苏州工厂"));
            }
        }

        [Fact]
        public void QueryReturnsTheMatchingOrdersWithColourFactoryAndValues()
        {
            WriteOrders();
            QCORDERData data = NewData(Database);
            List<string> status = new List<string>();
            Action<string, StatusEventType> onStatus = (message, type) => status.Add(message);
            // EventDispatcher.Instance is shared by the whole process, so the handler is removed
            // in finally to keep it from collecting other tests' messages.
            EventDispatcher.Instance.OnStatus += onStatus;
            DataSet result;
            try
            {
                result = data.BuildGBBEW(Filter(data, "ART1-R", "LOT1", "10", "123", "1", "20260501", "20260531"));
            }
            finally
            {
                EventDispatcher.Instance.OnStatus -= onStatus;
            }

            Assert.Equal(new[] { "查询开始", "查询完成" }, status);
            DataRow[] rows = result.Tables["QCORDER"].Select("", "QCORDER");
            Assert.Equal(new[] { 1001, 1002 }, Array.ConvertAll(rows, r => Convert.ToInt32(r["QCORDER"])));
            Assert.Equal("中国红", rows[0]["COLORDES"]);
            Assert.Equal("天蓝", rows[1]["COLORDES"]);
            Assert.Equal("上海工厂", rows[0]["FACTORY"]);
            Assert.Equal("上海工厂", rows[1]["FACTORY"]);
            // The expected ARTICLE joins article, colour and variant with dashes; VORDER shows the
            // order number without leading zeros.
            Assert.Equal("ART1-RED-01", rows[0]["ARTICLE"]);
            Assert.Equal("10-123-1", rows[0]["VORDER"]);
            Assert.Equal(1.25m, Convert.ToDecimal(rows[0]["JS"]));
            Assert.Equal(0.98m, Convert.ToDecimal(rows[0]["WS"]));
            Assert.Equal(DBNull.Value, rows[1]["JS"]);
        }

        [Fact]
        public void EmptyFilterReturnsEveryOrder()
        {
            WriteOrders();
            QCORDERData data = NewData(Database);

            DataSet result = data.BuildGBBEW(Filter(data, "", "", "", "", "", "", ""));

            DataRow[] rows = result.Tables["QCORDER"].Select("", "QCORDER");
            Assert.Equal(9, rows.Length);
            // Sorted by QCORDER, index 7 is order 1008, the only one on 000124, which ABPOS maps
            // to L2.
            Assert.Equal("苏州工厂", rows[7]["FACTORY"]);
        }

        [Fact]
        public void UnreachableReportServerGivesAnEmptyResult()
        {
            QCORDERData data = NewData("Server=localhost;Port=1;Database=intex;User ID=intex;Password=intex;Connection Timeout=5");

            DataSet result = data.BuildGBBEW(Filter(data, "", "", "", "", "", "", ""));

            // The connection error is expected to stay inside BuildGBBEW, leaving a set with no
            // tables.
            Assert.Empty(result.Tables);
        }
    }
}
