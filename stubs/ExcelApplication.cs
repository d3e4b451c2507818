// Stand-in for Excel's application object, which can't be had here: it only keeps the
// Visible flag that the program sets. ExcelAgent creates it in place of a running Excel.
namespace Microsoft.Office.Interop.Excel
{
    public class ExcelApplication : _Application
    {
        public bool Visible { get; set; }
    }
}
