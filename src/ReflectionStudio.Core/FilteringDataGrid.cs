using System.Windows.Controls;

namespace Labs.Filtering
{
    /// <summary>
    /// The grid the screens place; it shows its bound table as a DataGrid does.
    /// </summary>
    public class FilteringDataGrid : DataGrid
    {
    }
}
