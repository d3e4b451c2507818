/*
 * Runs a WPF window that queries quality-control orders and exports them to Excel. SetUp must run
 * first: it takes the Oracle connection and service proxy from the parameter dictionary, hands
 * them to a QCORDERData helper and builds the filter row schema. The date pickers and text boxes
 * fill a detached filter row. btnQuery_Click passes that row to BuildGBBEW and merges the result
 * into the shared setUI resource, which the grid shows. GenerateReport then gives the same setUI
 * to a QCORDERReport.
 */
using System;
using System.Data;
using System.Windows;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;

using System.Data.OleDb;
using System.Data.OracleClient;
using Microsoft.Office.Interop.Excel;

using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Components.UserControls;
using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for QCORDER.xaml
    /// </summary>
    /// 
    public partial class QCORDER : DocumentBase
    {
        #region Variables declaration
        //Variables declaration
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;

        /// <summary>
        /// Host-supplied parameters. SetUp reads the OracleDB and proxy entries, and GenerateReport
        /// passes the whole dictionary on to the report classes.
        /// </summary>
        private Dictionary<String, object> dicParamater = null;        
        /// <summary>
        /// m_Data serves queries and date parsing. m_DataX is created anew for each report, only to
        /// supply the Excel agent.
        /// </summary>
        private QCORDERData m_Data;
        private QCORDERData m_DataX;
        public DataSet setResult;
        /// <summary>
        /// A detached row of tableUI that carries the filter values to QCORDERData. It is never
        /// added to the table, so only its column schema matters.
        /// </summary>
        private DataRow dwUI;
        private QCORDERReport m_rpt = null;
        public OracleCommand orlReadCommand = new OracleCommand();
        DataSet setANINFOR = new DataSet();
         
        /// <summary>
        /// Looked up in the XAML resources on every access, so all callers share the one
        /// INTEXDataSet the grid binds to. It is null if the resource is missing.
        /// </summary>
        public INTEXDataSet setUI
        {
            get { return (INTEXDataSet)this.TryFindResource("iNTEXDataSet"); }
        }       
        /// <summary>
        /// Set by the date pickers' change handlers and copied into dwUI on each query. Empty means
        /// no bound on that side.
        /// </summary>
        string frominspectiondate = "";
        string endinspectiondate = "";
        Boolean flagRegenerateLastMonthData = false;
        private ExcelX.ExcelLib.ExcelAgent m_exAgent;
        private DataTable tableUI;
        private string LASTINVDATE;
        private DatePicker dateChooser;
        #endregion

        #region Funciton     
        int ThreadCount = 0;
        int finishedcount = 0;
        int totalrecord = 0;
        #endregion

        #region Constructors

        public QCORDER()
        {
            this.InitializeComponent();            
            this.Name = "质检订单";
            this.Title = "质检订单";          
        }
        #endregion

        /// <summary>
        /// Any query needs this method to have run, because it creates m_Data. A missing dictionary
        /// entry or a failed cast is only logged and leaves m_Data null, so later queries fail and
        /// are logged too.
        /// </summary>
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            try
            {
                base.SetUp(dicParamater);
                this.InitializeComponent();
                this.dicParamater = dicParamater;
                this.OracleDB = (OracleConnection)dicParamater["OracleDB"];
                this.proxy = (IntexReptServBLClient)dicParamater["proxy"];
                orlReadCommand = this.OracleDB.CreateCommand();
                orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

                m_Data = new QCORDERData();
                m_Data.OracleDB = this.OracleDB;
                m_Data.proxy = proxy;               
                // These column names are the keys GetRawData reads from the filter row, so
                // renaming one needs the same change there.
                tableUI = new DataTable("TableUI");
                tableUI.Columns.Add("ARTICLE", typeof(string));              
                tableUI.Columns.Add("LOT", typeof(string));
                tableUI.Columns.Add("FKRS", typeof(string));
                tableUI.Columns.Add("FLFD", typeof(string));
                tableUI.Columns.Add("FPOS", typeof(string));
                tableUI.Columns.Add("FROMDATE", typeof(string));                
                tableUI.Columns.Add("ENDDATE", typeof(string));
             
                dwUI = tableUI.NewRow();
                this.setUI.Tables.Clear();
                flagRegenerateLastMonthData = false;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void btnQuery_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                finishedcount = 0;
                this.setUI.Clear(); //这个函数可以清除DataGrid   
                this.setUI.AcceptChanges();
                String _FKRS = txtFKRS.Text.ToString().Trim();
                // Zero-padding before taking the right six characters turns '12' into '000012' and
                // an empty box into '000000', which GetRawData's query treats as any run number.
                // Positions become three digits the same way: '5' gives '005' and empty gives
                // '000'.
                String _FLFD = m_Data.Right("000000" + txtFLFD.Text.ToString().Trim(), 6);
                string _FPOS = m_Data.Right("000" + txtFPOS.Text.ToString().Trim(), 3);
                dwUI["FKRS"] = _FKRS;
                dwUI["FLFD"] = _FLFD; 
                dwUI["FPOS"] = _FPOS;
                dwUI["FROMDATE"] = frominspectiondate;
                dwUI["ENDDATE"] = endinspectiondate;
                dwUI["ARTICLE"] = ARTICLE.Text.ToString().Trim();
                dwUI["LOT"] = LOT.Text.ToString().Trim();

                // BuildGBBEW returns a new set on each call. Merging it into setUI keeps the bound
                // dataset instance, and the grid is then pointed at its QCORDER table.
                using (var ctx = new LongOperation(this, "读取符合条件的记录"))
                {
                    setResult = m_Data.BuildGBBEW(dwUI);
                    this.setUI.Merge(setResult);
                    this.MasterDg.DataContext = this.setUI.Tables["QCORDER"];
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {              
                dateChooser= (DatePicker)this.FindName("DateChooser");
                // Replacing the row here discards any filter values written before loading.
                dwUI = tableUI.NewRow();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataRowView dwSelect = null;
            try
            {
                ItemsControl sendgrid = sender as ItemsControl;
                ICollectionView view = CollectionViewSource.GetDefaultView(sendgrid.ItemsSource);
                if (e.AddedItems.Count > 0)
                {
                    dwSelect = e.AddedItems[0] as DataRowView;
                }               
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void btnReport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {                
                String PrintType = "JustExcel";
                this.GenerateReport(PrintType);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        #region Excel Report Functions
        /// <summary>
        /// Writes whatever rows the last query left in setUI, so the sheet is empty unless a query
        /// has run.
        /// </summary>
        public void GenerateReport(String PrintType)
        {                    
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("EXCEL");       
            using (var ctx = new LongOperation(this, "读取符合条件的记录"))
            {
                m_DataX = new QCORDERData(dicParamater);
                this.m_DataX.exAgent._app.Visible = false;
                m_DataX.OracleDB = this.OracleDB;
                m_DataX.proxy = proxy;            
                m_rpt = new QCORDERReport(dicParamater);
                // The report reads the QCORDER table of this shared set.
                m_rpt.dsSource = this.setUI;
                m_rpt.PrintType = PrintType;
                // Because the agent is shared, the report writes into the Excel instance that was
                // hidden just above.
                m_rpt.exAgent = this.m_DataX.exAgent;
                m_rpt.WriteExcelReport("EXCEL");
            }
        }       
        #endregion
        #region Event Handling
        //Event Handling Helper function
        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox txt = sender as TextBox;
        }

        private void FROM_INSPECTION_DATE_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {                
               // Clearing the value first means a failing GetDate leaves the bound empty instead
               // of keeping the previous date.
               frominspectiondate = ""; 
               frominspectiondate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void END_INSPECTION_DATE_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
               endinspectiondate = "";
               endinspectiondate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// The flag is true only while the synchronous query runs. btnQuery_Click does not use its
        /// sender or event arguments, so passing null is fine.
        /// </summary>
        private void btnRegenerateLastInv_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            flagRegenerateLastMonthData = true;
            btnQuery_Click(null, null);
            flagRegenerateLastMonthData = false;
        }        
        #endregion        
    }
}
