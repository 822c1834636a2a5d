/*
 * Renders a column as an HTML table with one row per child control. Each row has two cells: the
 * control's column label in the first, or an empty cell when the control has no label, and the
 * control itself in the second. The label cell takes the Division's LabelClass when a Division is
 * set and the class is non-empty. Child literals that hold only whitespace get no row.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Pridavex.ServiceDesk.Web.Controls
{
    /// <summary>A control that a column shows with a label.</summary>
    public interface IColumnControl
    {
        string ColumnLabel { get; set; }
    }

    /// <summary>
    /// A column of a division: its controls one under the other, each labelled control (IColumnControl) after
    /// its label in the division's label class.
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class Column : WebControl
    {
        public Division Division { get; set; }

        /// <summary>
        /// Making the control's own tag a table lets the rows written in RenderContents sit
        /// directly inside it, with the control's attributes on the table.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Table; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (Control control in Controls)
            {
                // Whitespace between child tags in the markup arrives as LiteralControl children;
                // without this skip each one would render as an empty row.
                if (control is LiteralControl && ((LiteralControl)control).Text.Trim().Length == 0)
                    continue;
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                IColumnControl labelled = control as IColumnControl;
                if (labelled != null && !string.IsNullOrEmpty(labelled.ColumnLabel))
                {
                    // AddAttribute applies to the next RenderBeginTag, so the class must be added
                    // just before the label cell opens.
                    if (Division != null && !string.IsNullOrEmpty(Division.LabelClass))
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, Division.LabelClass);
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(labelled.ColumnLabel);
                    writer.RenderEndTag();
                }
                else
                {
                    // An empty first cell keeps unlabelled controls in the second column, aligned
                    // with the labelled ones.
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.RenderEndTag();
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                control.RenderControl(writer);
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
        }
    }
}
