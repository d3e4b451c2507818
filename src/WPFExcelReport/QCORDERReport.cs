/*
 * Writes queried quality-control orders into an Excel worksheet through the inherited Excel agent.
 * The constructor fixes the ordered list of source columns. WriteExcelReport opens a template
 * workbook and creates a dated sheet. It then copies each QCORDER row into one sheet row and hands
 * over to the base report. The caller must set exAgent and dsSource before calling
 * WriteExcelReport.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using ExcelX.ExcelLib;
using Microsoft.Office.Interop.Excel;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Components.UserControls;

namespace WPFExcelReport
{
    public class QCORDERReport : BaseReport
    {
        #region Variables declaration
        string strCompany = "ZENVAREL";
        string strExcelFile = "";       
        string sheetName="";
        string filePath = @"C:\intex.w\Report\ZENVAREL\ZENVARELStandard.xls";
        string Standard = "QCORDER";
        #endregion Variables declaration

        #region Constructors
        public QCORDERReport()
        {
        }

        /// <summary>
        /// The dictionary must contain Company and ExcelFile. The ExcelFile value is read but then
        /// replaced by a fixed relative path, which WriteExcelReport replaces again.
        /// </summary>
        public QCORDERReport(Dictionary<string, object> dicParamater):base(dicParamater)
        {
            this.strCompany = dicParamater["Company"].ToString().Trim();
            this.strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
            strExcelFile = @"ZENVAREL\ZENVARELStandard.xls";

            // List order is sheet column order. With yStart 1, QCORDER lands in column 1, FACTORY
            // in column 11 and XHWY in column 25. Every name must be a column of the QCORDER
            // table.
            columns.Add("QCORDER");
            columns.Add("QOKNEUD");
            columns.Add("QOKERLDAT");
            columns.Add("QOKGEBINDE");
            columns.Add("QOKRESULT");
            columns.Add("QOKPRODPART");
            columns.Add("QOKKUNDPART");
            columns.Add("ARTICLE");
            columns.Add("COLORDES");
            columns.Add("VORDER");   
            columns.Add("FACTORY");   
            columns.Add("JS");
            columns.Add("WS");
            columns.Add("XQMF");
            columns.Add("XHMF");
            columns.Add("QMQ");
            columns.Add("GMC");
            columns.Add("SMC");
            columns.Add("KZ");
            columns.Add("BJSP");
            columns.Add("AJSP");
            columns.Add("BWSP");
            columns.Add("AWSP");
            columns.Add("WX");
            columns.Add("XHWY");
            
        }
        #endregion
        
        #region Funciton

        /// <summary>
        /// i walks rows from xStart and j walks columns from yStart. DBNull values are written as
        /// empty text. A column name missing from the table throws; this is logged and leaves the
        /// sheet filled only up to that cell.
        /// </summary>
        public void FillInExcelData(ArrayList columns, DataSet setSoruce, int xStart = 2, int yStart = 1)                          
        {
            try
            {
                int i = xStart;
                int j = yStart;

                DataTable dtSource = setSoruce.Tables["QCORDER"];
                //以DataTable作为数据源进行填充    
                foreach (DataRow dwSource in dtSource.Rows)
                {
                    j = yStart;
                    foreach (string columnName in columns)
                    {
                        exAgent.SetCellValue(i, j, dwSource[columnName].ToString(), false);
                        j = j + 1;
                    }
                    i = i + 1;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Checks rows 5 to 26 and hides each row whose text over columns 6 to 7 trims to exactly
        /// '0'. num counts the hidden rows.
        /// </summary>
        private void HideNullRows()
        {
            int num;
            int firstRow;
            int lastRow;
            int firstColumn;
            int lastColumn;
            try
            {
                num = 0;
                Object result = this.exAgent.GetCellValue(1, 1);
                firstRow = 5;
                lastRow = 26;
                firstColumn = 6;
                lastColumn = 7;
                for (int i = firstRow; i <= lastRow; i++)
                {
                    result = this.exAgent.GetRangeValue(i, i, firstColumn, lastColumn).Trim();
                    if ((string)result == "0")
                    {
                        num++;
                        exAgent.HideRows(i, firstColumn, i, lastColumn);
                    }
                }                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
        #endregion Funciton

        #region Excel Report Functions       
       
        public override void WriteExcelReport(String fileType)
        {
            String xlsFilePath = "";
            String xlsFileSpec = "";
            String strSheetName = "QCORDER";
            strExcelFile = @"ZENVAREL\ZENVARELInventory.xls";
            // The template is opened from the fixed folder C:\intex.w\Report, not from filePath.
            String Excelfile = @"C:\intex.w\Report\" + strExcelFile;
            this.exAgent.Open(Excelfile);
            this.exAgent.Company = this.strCompany;
            this.exAgent.strExcelFile = this.strExcelFile;            
            // Month and day are padded to two digits, so 1 November gives "20241101" and 11 January "20240111".
            String currentdate = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00");
            xlsFilePath = @"Warehouse\质检单"+ currentdate + ".xls";
            // The sheet spec is the short time with its colons removed, so 14:05 becomes 1405. Its
            // exact form follows the current culture's time format.
            xlsFileSpec = System.DateTime.Now.ToShortTimeString().Replace(":", "");
            exAgent.CreateNewSheet(xlsFilePath, strSheetName, xlsFileSpec, "", "");
            // Data starts at sheet row 3, column 1.
            this.FillInExcelData(this.columns, this.dsSource, 3, 1);
            // The base report receives fileType, which is 'EXCEL' when called from the window, and
            // completes the output.
            base.WriteExcelReport(fileType);
        }
        #endregion     
    }
}
