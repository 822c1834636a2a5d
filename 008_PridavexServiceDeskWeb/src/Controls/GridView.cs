using System;
using System.Web.UI.WebControls;

namespace Pridavex.ServiceDesk.Web.Controls
{
    /// <summary>How the rows of a grid are selected: not at all, one (a radio button a row) or several (a check box a row).</summary>
    public enum RowSelectionMode
    {
        None,
        Single,
        Multi
    }

    public delegate void ColumnsCreatedEventHandler(object sender, ColumnsCreatedEventArgs e);

    /// <summary>The columns a grid has just built.</summary>
    public class ColumnsCreatedEventArgs : EventArgs
    {
        public ColumnsCreatedEventArgs(DataControlField[] columns)
        {
            Columns = columns;
        }

        public DataControlField[] Columns { get; private set; }
    }
}
