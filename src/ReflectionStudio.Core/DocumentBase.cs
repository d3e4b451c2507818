using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// The UserControl a screen derives from: the shell shows it under its Title and hands it the
    /// program's shared objects through SetUp.
    /// </summary>
    public class DocumentBase : UserControl
    {
        public string Title { get; set; }

        /// <summary>
        /// Receives the shell's parameters ("OracleDB", "proxy", "Company", "ExcelFile"); each
        /// screen takes what it needs in its override.
        /// </summary>
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}
