using System.Data;
using System.Collections;
using System.Collections.Generic;

using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// The base of the screens' Excel reports: the columns to write, the data they come from, and
    /// the finishing of the workbook for the print type.
    /// </summary>
    public class BaseReport
    {
        #region Variables declaration
        public ArrayList columns = new ArrayList();
        public DataSet dsSource;
        public string PrintType = "";
        public ExcelAgent exAgent;
        #endregion

        #region Constructors
        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }
        #endregion

        /// <summary>
        /// Saves the workbook under the file name given to CreateNewSheet; for "JustExcel" the
        /// workbook is then handed to the user in Excel.
        /// </summary>
        public virtual void WriteExcelReport(string fileType)
        {
            exAgent.Save();
            if (PrintType == "JustExcel")
            {
                exAgent._app.Visible = true;
            }
        }
    }
}
