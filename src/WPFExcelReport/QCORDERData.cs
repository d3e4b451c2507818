/*
 * Fetches quality-control orders from Oracle and adds a colour description and a supplier name to
 * each one. BuildGBBEW is the entry point: it raises start and finish status events around
 * GetRawData, which runs the main QORDER query using the filter row from the window. For each
 * order row, GetRawData calls GetCOLORDES and GetFACTORY. Each of these runs a lookup, re-decodes
 * the text as GB2312, writes it into that row and keeps its result as a separate table. Errors are
 * logged, and whatever has been gathered is returned.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Data.ProviderBase;
using System.Data.OracleClient;
using System.Windows.Forms;
using System.Collections.Generic;

using ExcelX.ExcelLib;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    public class QCORDERData : BaseFunction
    {       
        #region Constructors
        public QCORDERData()//该类函数可以添加一些出初始化变量和要执行的方法     
        {
        }

        public QCORDERData(Dictionary<String, object> DicGlobalPara)
            : base(DicGlobalPara)
        {
        }
        #endregion Constructors

        #region Funciton
        /// <summary>
        /// The filter row needs ARTICLE, LOT, FROMDATE, ENDDATE, FKRS, FLFD and FPOS columns. The
        /// first four are read outside the try block, so a missing one throws to the caller instead
        /// of being logged.
        /// </summary>
        public DataSet GetRawData(DataRow dwABPOS)
        {
            DataSet setResult = new DataSet();
            DataSet readresult = new DataSet();
            DataSet totalds = new DataSet();
            DataTable firsttable=null;

            String ARTICLE = dwABPOS["ARTICLE"].ToString().Trim();
            String PRODPART = dwABPOS["LOT"].ToString().Trim();
            String fromdate = dwABPOS["FROMDATE"].ToString().Trim();
            String enddate = dwABPOS["ENDDATE"].ToString().Trim();

            try
            {
                OracleCommand command = this.OracleDB.CreateCommand();

                // Each scalar subquery reads one measurement for this order from QOSTEP by
                // characteristic code and scales it by 0.001, so a stored 1250 becomes 1.25; a
                // missing measurement gives NULL. The codes are blank-padded to four characters,
                // as in 'JS  ', and must match exactly. TO_NUMBER drops leading zeros, so in
                // VORDER a run number '000012' shows as 12.
                command.CommandText=" select TO_NUMBER(A.QOKORDER) AS QCORDER,A.QOKNEUD,A.QOKERLDAT,A.QOKGEBINDE,A.QOKSTATUS,A.QOKRESULT," +
                 "  A.QOKPNRKRS||'-'||TO_NUMBER(A.QOKPLFDNR) AS QPLAN,A.QOKPRODPART,A.QOKARTST,A.QOKAUFKRS,A.QOKAUFLFD,A.QOKAUFPOS," +
                 "  TRIM(A.QOKART)||'-'||TRIM(A.QOKFARBE)||'-'||A.QOKVAR AS ARTICLE, A.QOKBESCHICH AS COLORDES ," +
                 "  A.QOKAUFKRS||'-'||TO_NUMBER(A.QOKAUFLFD)||'-'||TO_NUMBER(A.QOKAUFPOS) AS VORDER,A.QOKKUNDPART,'' AS FACTORY," +
                 "  TO_NUMBER(A.QOKTP) AS TP,A.QOKVKAUFKRS||'-'||TO_NUMBER(A.QOKVKAUFLFD)||'-'||TO_NUMBER(A.QOKVKAUFPOS) AS KORDER," +
                 "  (SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'JS  ') AS JS,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'WS  ') AS WS,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'XQMF') AS XQMF,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'XHMF') AS XHMF,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'QMQ ') AS QMQ,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'GMC ') AS GMC,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'SMC ') AS SMC,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'KZ  ') AS KZ,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'BJSP') AS BJSP,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'AJSP') AS AJSP,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'BWSP') AS BWSP,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'AWSP') AS AWSP,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'WX  ') AS WX,(SELECT B.QOEMWERT*0.001 FROM QOSTEP B" +
                 "   WHERE B.QOEMANDANT = A.QOKMANDANT AND B.QOEORDER = A.QOKORDER" +
                 "   AND B.QOEMERKM = 'XHWY') AS XHWY" +
                 "  from QORDER A WHERE A.QOKMANDANT = '00'" +
                 "  AND TRIM(A.QOKART)||'-'||TRIM(A.QOKFARBE)||'-'||A.QOKVAR LIKE :ARTICLE||'%' " +
                 "  AND  A.QOKPRODPART  LIKE :PRODPART||'%' " +                
                 "  AND  (A.QOKNEUD  >= :FROMDATE or :FROMDATE is null) " +
                 "  AND  (A.QOKNEUD <=  :ENDDATE  or :ENDDATE is null) " +
                 "  AND (A.QOKAUFKRS = :QOKAUFKRS OR :QOKAUFKRS IS NULL)" +
                 "  AND (A.QOKAUFLFD = :QOKAUFLFD OR :QOKAUFLFD = '000000')" +
                 "  AND (A.QOKAUFPOS = :QOKAUFPOS OR :QOKAUFPOS = '000') ";

                 // Oracle treats an empty string as NULL. An empty article or lot therefore leaves
                 // the pattern as '%', and an empty date or FKRS switches its condition off
                 // through the IS NULL branch. Run number and position use '000000' and '000'
                 // instead.
                 command.Parameters.Add("ARTICLE", OracleType.NVarChar).Value = ARTICLE;
                 command.Parameters.Add("PRODPART", OracleType.NVarChar).Value = PRODPART;
                 command.Parameters.Add("FROMDATE", OracleType.NVarChar).Value = fromdate;
                 command.Parameters.Add("ENDDATE", OracleType.NVarChar).Value = enddate;
                 command.Parameters.Add("QOKAUFKRS", OracleType.NVarChar).Value = dwABPOS["FKRS"].ToString();
                 command.Parameters.Add("QOKAUFLFD", OracleType.NVarChar).Value = dwABPOS["FLFD"].ToString();
                 command.Parameters.Add("QOKAUFPOS", OracleType.NVarChar).Value = dwABPOS["FPOS"].ToString();

                readresult = this.Connect2Proxy(command);

                if (readresult.Tables.Count > 0 )
                {
                    // Renamed because the enrichment loop, the window's grid and the report all
                    // look this table up as QCORDER.
                    firsttable = readresult.Tables[0];
                    firsttable.TableName = "QCORDER";

                    // Each returned table is imported into totalds, and then every row of its
                    // QCORDER table goes through both lookups. These overwrite the row's COLORDES
                    // and FACTORY values in place.
                    foreach (DataTable t in readresult.Tables)
                    {
                        totalds = this.ImportDataTable(totalds, t);
                        DataTable t1 = totalds.Tables["QCORDER"];
                        foreach (DataRow r in t1.Rows)
                        {
                            // The returned set replaces totalds. Since each lookup clears its own
                            // table first, the lookup tables left at the end belong to the last
                            // row processed.
                            totalds = GetCOLORDES(totalds,r);
                            totalds = GetFACTORY(totalds, r);                                                       
                        }
                    }
                    setResult.Merge(totalds);                    
                }              
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return setResult;
        }

        /// <summary>
        /// Uses the code in the row's COLORDES column (QOKBESCHICH from the main query). It matches
        /// SDDAT keys that start with '00', whose next ten characters trimmed equal the code, with
        /// SDSA '9998', and takes 30 characters of SDDATEN from position 2.
        /// </summary>
        public DataSet GetCOLORDES(DataSet dsTarget, DataRow dwABPOS)
        {
            string tableName = "COLORDES";
            try
            {
                // orlReadCommand and dsResult are inherited members, so each lookup replaces the
                // command and result left by the previous one.
                orlReadCommand = this.OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT DISTINCT SUBSTR(SDDATEN,2,30) AS COLORDES FROM SDDAT " +
                                             " WHERE SUBSTR(SDKEY,1,2)='00' AND trim(SUBSTR(SDKEY,3,10))=:ABPBESCHICH " +
                                             " AND SDSA = '9998' ";
                //define and set a parameter.DO NOT use '?' symbol for passing parameters
                //此处没有附加英文中文对照表因此搜索出来的内容若含有中文则显示乱码，如需要显示中文字符需附加编码
                orlReadCommand.Parameters.Add("ABPBESCHICH", OracleType.NVarChar).Value = dwABPOS["COLORDES"].ToString().Trim();
                dsResult = this.Connect2Proxy(orlReadCommand);
                
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = tableName;
                    string columnName = "";
                    foreach (DataRow r in dsResult.Tables[tableName].Rows)
                    {
                        columnName = "COLORDES";
                        // ISO-8859-1 maps each character to exactly one byte, so this recovers the
                        // raw bytes of the stored text, which are then decoded as GB2312.
                        byte[] btGB2312 = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(r[columnName].ToString().Trim());
                        string decodedText = System.Text.Encoding.GetEncoding("gb2312").GetString(btGB2312);
                        //当转换编码后保存这个新字符串到数据集的指定行的指定列去以供调用
                        r[columnName] = decodedText;
                        // Each result row overwrites the order's COLORDES, so with several matches
                        // the last one wins. With no match, the raw code stays.
                        dwABPOS["COLORDES"] = r["COLORDES"];
                    }
                }
                // Clearing an existing COLORDES table before the import keeps only this call's
                // rows instead of adding to them.
                foreach (DataTable t in dsResult.Tables)
                {
                    if (dsTarget.Tables.Contains(tableName))
                    {
                        dsTarget.Tables[tableName].Clear();
                    }
                    dsTarget = this.ImportDataTable(dsTarget, t);
                }
                //此功能让数据集中的所有列刷新下
                dsTarget.AcceptChanges();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>
        /// Finds the supplier name for the order's run, number and position by joining ABPOS to
        /// LIEFDAT on client and supplier number. Decoding, overwriting and clearing work as in
        /// GetCOLORDES.
        /// </summary>
        public DataSet GetFACTORY(DataSet dsTarget, DataRow dwABPOS)
        {
            string tableName = "FACTORY";
            try
            {                
                orlReadCommand = this.OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT TRIM(LSNAME1)AS FACTORY FROM ABPOS A,LIEFDAT B " +
                                             " WHERE A.ABPMANDANT = B.LSMANDANT AND A.ABPLIEFNR = B.LSLIEFNR " +
                                             " AND A.ABPAUFKRS = :AUFKRS AND A.ABPAUFLFD = :AUFLFD " +
                                             " AND A.ABPAUFPOS = :AUFPOS ";
                //define and set a parameter
                orlReadCommand.Parameters.Add("AUFKRS", OracleType.NVarChar).Value = dwABPOS["QOKAUFKRS"].ToString().Trim();
                orlReadCommand.Parameters.Add("AUFLFD", OracleType.NVarChar).Value = dwABPOS["QOKAUFLFD"].ToString().Trim();
                orlReadCommand.Parameters.Add("AUFPOS", OracleType.NVarChar).Value = dwABPOS["QOKAUFPOS"].ToString().Trim();
                dsResult = this.Connect2Proxy(orlReadCommand);
                
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = tableName;
                    string columnName = "";
                    foreach (DataRow r in dsResult.Tables[tableName].Rows)
                    {
                        columnName = "FACTORY";
                        byte[] btGB2312 = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(r[columnName].ToString().Trim());
                        string decodedText = System.Text.Encoding.GetEncoding("gb2312").GetString(btGB2312);
                        //当转换编码后保存这个新字符串到数据集的指定行的指定列去以供调用
                        r[columnName] = decodedText;
                        // The last matching supplier wins. With no match, FACTORY keeps the empty
                        // string from the main query.
                        dwABPOS["FACTORY"] = r["FACTORY"];
                    }
                }
                foreach (DataTable t in dsResult.Tables)
                {
                    if (dsTarget.Tables.Contains(tableName))
                    {
                        dsTarget.Tables[tableName].Clear();
                    }
                    dsTarget = this.ImportDataTable(dsTarget, t);
                }
                //此功能让数据集中的所有列刷新下
                dsTarget.AcceptChanges();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }

        /// <summary>
        /// Query errors are logged inside GetRawData, so the finish status is still raised when
        /// that query failed and setBA is empty.
        /// </summary>
        public DataSet BuildGBBEW(DataRow dwUI)
        {
            String Message = "查询完成";

            DataSet setBA = new DataSet();
            DataSet setGB = new DataSet();
            try
            {
                //RaiseStatus开始状态栏提示
                EventDispatcher.Instance.RaiseStatus("查询开始",  StatusEventType.Start);      
                      
                setGB = this.GetRawData(dwUI);
                  
                //构建报表数据    
                setBA.Merge(setGB);                            
                //RaiseStatus结束状态栏提示，参数:提示信息，状态(开始，完成，错误)
                EventDispatcher.Instance.RaiseStatus(Message,  StatusEventType.Finish);

            }
            catch (Exception ex)
            {
                Tracer.Error(ABPOS + ex.StackTrace, ex);
            }
            return setBA;
        } 
        #endregion Funciton
    }
}
