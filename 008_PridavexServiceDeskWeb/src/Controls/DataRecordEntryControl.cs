/*
 * Provides two web controls: Division lays out Column children side by side in a single-row table
 * inside a div, and Debug writes a ticket page's messages and render time. Division keeps only
 * Column children parsed from markup, giving each a back-reference to itself, and renders each one
 * in its own top-aligned cell.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;

using System.Web.UI.WebControls;

namespace Pridavex.ServiceDesk.Web.Controls
{
    [PersistChildren(false)]
    [ParseChildren(typeof(Column))]

    [ToolboxData("<{0}:Division runat=\"server\"> </{0}:Division>")]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class Division : WebControl
    {
        /// <summary>
        /// Whitespace and markup literals between Column tags are dropped; any other child makes
        /// parsing fail.
        /// </summary>
        protected override void AddParsedSubObject(object obj)
        {
          Column column = obj as Column;
          if (column != null)
          {
            column.Division = this;
              
                Controls.Add(column);
            }
          else if (!(obj is LiteralControl))
            {
                throw new HttpException("Only Column objects may be added to a division");
            }
        }

        [Category("Behavior")]
        [Description("The column collection")]
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

        public System.Web.UI.ControlCollection Columns
        {
            get
            {
                return Controls;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }


        /// <summary>
        /// Each child control is cast to Column, so Controls must hold only Column objects, as
        /// AddParsedSubObject ensures for markup.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
          writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding,"5");
          writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
          
          writer.RenderBeginTag(HtmlTextWriterTag.Table);
          writer.RenderBeginTag(HtmlTextWriterTag.Tr);
          foreach (Column c in Controls)
          {
            writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            c.RenderControl(writer);
            writer.RenderEndTag();
          }
          writer.RenderEndTag();
          writer.RenderEndTag();
        }

        public string LabelClass { get; set; }
    }

  /// <summary>
  /// Outputs nothing unless the page is a TicketPage, and never the label's own Text, because
  /// base.Render is not called.
  /// </summary>
  public class Debug : Label
  {
    protected override void Render(HtmlTextWriter writer)
    {
      TicketPage page = Page as TicketPage;
      if (page != null)
      {
        string[] messages = page.Messages;
        if (messages != null)
        {
          foreach (string message in messages)
          {
            writer.Write(message);
          }
        }
        // Elapsed time runs from the page's PreInitTime to this render.
        DateTime t = DateTime.Now;


        writer.Write(string.Format("Time to render: {0} seconds<br/>", t.Subtract(page.PreInitTime).TotalSeconds));
      }

    }
  }
}
