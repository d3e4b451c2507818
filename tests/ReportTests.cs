/*
 * Builds a two-row QCORDER table with the report's columns and writes it through the workbook of a
 * QCORDERData created in a temporary folder. It then reads the saved .xls back with NPOI and
 * checks the title, the header row, the two data rows and that nothing follows them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using WPFExcelReport;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// The Excel report job through QCORDERReport and the ExcelAgent of a QCORDERData, joined as
    /// QCORDER.GenerateReport joins them.
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void ReportWritesTheShownOrdersFromRowThree()
        {
            // The template's install path is a plain file name in the working folder on Linux.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENVARELInventory.xls"),
                Path.Combine(folder, @"C:\intex.w\Report\ZENVAREL\ZENVARELInventory.xls"));
            Dictionary<string, object> dicParamater = new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection("Data Source=INTEX") },
                { "proxy", new IntexReptServBLClient("Server=localhost;Database=intex") },
                { "Company", "ZENVAREL" },
                { "ExcelFile", @"ZENVAREL\ZENVARELStandard.xls" },
            };
            QCORDERReport report = new QCORDERReport(dicParamater);
            DataSet shown = new DataSet();
            DataTable table = shown.Tables.Add("QCORDER");
            foreach (string column in report.columns)
            {
                // JS is a double and the other columns strings; row i holds the column name with i
                // appended, and 1.25 for JS.
                table.Columns.Add(column, column == "JS" ? typeof(double) : typeof(string));
            }
            for (int i = 1; i <= 2; i++)
            {
                DataRow row = table.NewRow();
                foreach (string column in report.columns)
                {
                    row[column] = column == "JS" ? (object)1.25 : column + i;
                }
                table.Rows.Add(row);
            }
            // The second row's WS is empty and is expected as empty text in the sheet.
            table.Rows[1]["WS"] = DBNull.Value;

            string previousFolder = Environment.CurrentDirectory;
            // QCORDERData is created only after the switch, so its relative template name points
            // into the temporary folder; the process-wide folder is restored in finally.
            Environment.CurrentDirectory = folder;
            QCORDERData dataX = new QCORDERData(dicParamater);
            try
            {
                report.dsSource = shown;
                report.PrintType = "JustExcel";
                // Sharing the data object's agent makes the report write into the sheet and output
                // file set up for it.
                report.exAgent = dataX.exAgent;
                report.WriteExcelReport("EXCEL");
            }
            finally
            {
                Environment.CurrentDirectory = previousFolder;
            }

            string output = Directory.GetFiles(folder).Single(f => Path.GetFileName(f).StartsWith(@"Warehouse\质检单"));
            ISheet sheet;
            using (FileStream stream = File.OpenRead(output))
            {
                IWorkbook workbook = new HSSFWorkbook(stream);
                sheet = workbook.GetSheetAt(workbook.ActiveSheetIndex);
            }
            Func<int, string[]> rowText = r => Enumerable.Range(0, report.columns.Count)
                .Select(c => sheet.GetRow(r).GetCell(c).StringCellValue).ToArray();
            Assert.Equal("质检单", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal(report.columns.Cast<string>(), rowText(1));
            for (int i = 1; i <= 2; i++)
            {
                string[] expected = report.columns.Cast<string>().Select(c => c == "JS" ? "1.25" : c + i).ToArray();
                if (i == 2)
                {
                    expected[report.columns.IndexOf("WS")] = "";
                }
                // Row i lands at sheet index i + 1: title at 0, headers at 1, data at 2 and 3.
                Assert.Equal(expected, rowText(i + 1));
            }
            // Nothing is written past the two shown rows.
            Assert.Null(sheet.GetRow(4));
        }
    }
}
