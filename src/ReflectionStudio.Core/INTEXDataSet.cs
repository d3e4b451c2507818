using System.Data;

namespace ReflectionStudio.Core.Database
{
    /// <summary>
    /// The DataSet a screen keeps in its resources and binds its grids to; the query results are
    /// merged into it.
    /// </summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
            : base("INTEXDataSet")
        {
        }
    }
}
