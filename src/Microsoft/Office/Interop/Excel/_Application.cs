/*
 * Declares a COM interop view of the Excel application object that exposes only the Visible
 * property, read and written through dispatch ID 558 with no locale conversion.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows;

using Microsoft.Win32;
using System.Windows.Controls; 

namespace Microsoft.Office.Interop.Excel
{
    [ComImport()]
    [DefaultMemberAttribute("_Default")]
    [TypeIdentifierAttribute()]
    [GuidAttribute("000208D5-0000-0000-C000-000000000046")]
    public interface _Application
    {
        #region IIntellisenseSupport
        bool Visible { [LCIDConversion(0)][DispId(558)]get; [DispId(558)][LCIDConversion(0)][param: InAttribute()]set; }
           #endregion
    }
}
