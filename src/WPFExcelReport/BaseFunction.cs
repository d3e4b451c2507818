using System;
using System.Data;
using System.Globalization;
using System.Data.OracleClient;
using System.Windows.Controls;
using System.Collections.Generic;

using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// The base of the screens' data classes: the Intex connection, the report server that runs
    /// their commands, and the helpers they share.
    /// </summary>
    public class BaseFunction
    {
        #region Variables declaration
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet dsResult = new DataSet();
        public ExcelAgent exAgent;
        public string ABPOS = "";
        #endregion

        #region Constructors
        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> dicParamater)
        {
            exAgent = new ExcelAgent();
        }
        #endregion

        #region Funciton
        /// <summary>
        /// Hands the command's text and parameters to the report server, which runs it on the
        /// Intex database, and returns the rows it sends back.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in command.Parameters)
            {
                parameters[parameter.ParameterName] = parameter.Value;
            }
            return proxy.RunSql(command.CommandText, parameters);
        }

        /// <summary>
        /// Brings the table's rows into the set under the table's name, adding them to the table
        /// of that name when the set has one.
        /// </summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable tbSource)
        {
            if (!dsTarget.Tables.Contains(tbSource.TableName))
            {
                dsTarget.Tables.Add(tbSource.Clone());
            }
            DataTable tbTarget = dsTarget.Tables[tbSource.TableName];
            foreach (DataRow row in tbSource.Rows)
            {
                tbTarget.ImportRow(row);
            }
            return dsTarget;
        }

        /// <summary>
        /// The last length characters of the text, or all of it when it is shorter.
        /// </summary>
        public string Right(string text, int length)
        {
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }

        /// <summary>
        /// The date chosen in the sending DatePicker as yyyyMMdd, the text that QOKNEUD holds, or
        /// an empty string when no date is chosen.
        /// </summary>
        public string GetDate(object sender)
        {
            DateTime? date = ((DatePicker)sender).SelectedDate;
            return date.HasValue ? date.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : "";
        }
        #endregion
    }
}
