using System;
using System.Configuration;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// The program's start: reads App.config, hands its settings to the QC-order screen and shows
    /// the screen in a window with a status line.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            // The Oracle connection is never opened: the commands it creates run on the report server.
            dicParamater["OracleDB"] = new OracleConnection(ConfigurationManager.ConnectionStrings["OracleDB"].ConnectionString);
            dicParamater["proxy"] = new IntexReptServBLClient(ConfigurationManager.ConnectionStrings["IntexReptServ"].ConnectionString);
            dicParamater["Company"] = ConfigurationManager.AppSettings["Company"];
            dicParamater["ExcelFile"] = ConfigurationManager.AppSettings["ExcelFile"];

            QCORDER document = new QCORDER();
            document.SetUp(dicParamater);

            StatusBarItem status = new StatusBarItem();
            EventDispatcher.Instance.OnStatus += (message, type) => status.Content = message;
            StatusBar statusBar = new StatusBar();
            statusBar.Items.Add(status);
            DockPanel.SetDock(statusBar, Dock.Bottom);
            DockPanel panel = new DockPanel();
            panel.Children.Add(statusBar);
            panel.Children.Add(document);

            new Application().Run(new Window { Title = document.Title, Content = panel });
        }
    }
}
