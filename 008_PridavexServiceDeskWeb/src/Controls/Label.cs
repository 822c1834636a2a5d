/*
 * A web forms label that also carries a settable ColumnLabel string, so it can be used as an
 * IColumnControl.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Pridavex.ServiceDesk.Web.Controls
{
    public class Label : System.Web.UI.WebControls.Label, IColumnControl
    {
        public string ColumnLabel { get; set; }
    }
}
