/*
 * Adds a settable ColumnLabel to the standard drop-down list so it can serve as an IColumnControl.
 */
using System.Web.UI.WebControls;

namespace Pridavex.ServiceDesk.Web.Controls
{
    public class DropDownList : System.Web.UI.WebControls.DropDownList , IColumnControl
    {
        #region IColumnControl Members

        public string ColumnLabel { get; set; }

        #endregion
    }
}
