using System.Web.UI;
using System.Web.UI.WebControls;

namespace Pridavex.ServiceDesk.Web
{
    /// <summary>A bar of buttons above a grid: renders its content in a div of class "toolbar".</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class Toolbar : WebControl
    {
        public Toolbar() : base(HtmlTextWriterTag.Div)
        {
            CssClass = "toolbar";
        }
    }
}
