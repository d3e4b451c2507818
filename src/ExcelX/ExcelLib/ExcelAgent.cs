using System.IO;
using Microsoft.Office.Interop.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelX.ExcelLib
{
    /// <summary>
    /// The program's Excel helper: opens a report template, creates the report's sheet and output
    /// file, reads and writes its cells and saves it. Rows and columns count from 1, as in Excel.
    /// The workbook is read and written as .xls with NPOI; _app is the Excel application that the
    /// finished workbook is handed to.
    /// </summary>
    public class ExcelAgent
    {
        public _Application _app = new ExcelApplication();
        public string Company = "";
        public string strExcelFile = "";

        private IWorkbook workbook;
        private ISheet sheet;
        private string outputFile;
        private readonly DataFormatter formatter = new DataFormatter();

        /// <summary>
        /// Opens the workbook file; its active sheet is the one worked on.
        /// </summary>
        public void Open(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                workbook = new HSSFWorkbook(stream);
            }
            sheet = workbook.GetSheetAt(workbook.ActiveSheetIndex);
        }

        /// <summary>
        /// Copies the open workbook's sheet sheetName, headers and all, into a new sheet named
        /// sheetName + sheetSpec, which becomes the active one and the one worked on; the workbook
        /// is saved as file. The last two arguments are taken for the callers' form and not used.
        /// </summary>
        public void CreateNewSheet(string file, string sheetName, string sheetSpec, string option1, string option2)
        {
            sheet = workbook.CloneSheet(workbook.GetSheetIndex(sheetName));
            int index = workbook.GetSheetIndex(sheet);
            workbook.SetSheetName(index, sheetName + sheetSpec);
            workbook.SetActiveSheet(index);
            workbook.SetSelectedTab(index);
            outputFile = file;
        }

        /// <summary>
        /// Writes the text into the cell. The last argument is taken for the callers' form and not
        /// used: every value is written as text.
        /// </summary>
        public void SetCellValue(int row, int col, string value, bool option)
        {
            IRow sheetRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell cell = sheetRow.GetCell(col - 1) ?? sheetRow.CreateCell(col - 1);
            cell.SetCellValue(value);
        }

        /// <summary>
        /// The text the cell shows, or "" for an empty cell.
        /// </summary>
        public object GetCellValue(int row, int col)
        {
            return GetRangeValue(row, row, col, col);
        }

        /// <summary>
        /// The text that every cell of the range shows, or "" when they differ.
        /// </summary>
        public string GetRangeValue(int row1, int row2, int col1, int col2)
        {
            string text = null;
            for (int row = row1; row <= row2; row++)
            {
                for (int col = col1; col <= col2; col++)
                {
                    ICell cell = sheet.GetRow(row - 1)?.GetCell(col - 1);
                    string cellText = cell == null ? "" : formatter.FormatCellValue(cell);
                    if (text != null && text != cellText)
                    {
                        return "";
                    }
                    text = cellText;
                }
            }
            return text ?? "";
        }

        /// <summary>
        /// Hides the rows row1 to row2; the columns are those of the range the caller read.
        /// </summary>
        public void HideRows(int row1, int col1, int row2, int col2)
        {
            for (int row = row1; row <= row2; row++)
            {
                (sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1)).ZeroHeight = true;
            }
        }

        /// <summary>
        /// Saves the workbook under the file name given to CreateNewSheet.
        /// </summary>
        public void Save()
        {
            using (FileStream stream = File.Create(outputFile))
            {
                workbook.Write(stream);
            }
        }
    }
}
