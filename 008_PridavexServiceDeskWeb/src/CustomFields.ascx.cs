/*
 * Builds an input table during initialization from the custom field definitions of the hosting
 * page's incident. Each field gets a caption cell, then a value cell holding a select list,
 * checkbox or text box chosen by its format, then a spacer cell. Fields are laid out two per row.
 * The page must be a ShowTicket whose Incident, with its ServiceDeskDefinition, is already
 * available when OnInit runs.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk.Web
{
    public class CustomFields : System.Web.UI.UserControl
    {
        protected HtmlTable tblControls;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The cast throws InvalidCastException if this control is placed on any other page
            // type.
            ShowTicket thePage = (ShowTicket)this.Page;
            Incident incident = thePage.Incident;
            ServiceDeskDefinition sdDef = incident.ServiceDeskDefinition;

            HtmlTableRow row = null;

            // With no custom fields defined, the table is left with no rows.
            if (sdDef.CustomFields != null)
            {
                int index = 0;
                foreach (CustomFieldType field in sdDef.CustomFields)
                {
                    // index counts the fields already placed in the current row, and a new row
                    // starts when it is 0. For example, three fields give two rows: fields one and
                    // two share the first row, and field three opens the second.
                    if (index == 0)
                    {
                        row = new HtmlTableRow();
                        this.tblControls.Rows.Add(row);
                    }

                    //
                    // Append Field Label Cell.
                    // 
                    HtmlTableCell cell = new HtmlTableCell();
                    cell.Attributes.Add("class", "FieldLabel");
                    cell.InnerText = field.Caption + ":";
                    row.Cells.Add(cell);

                    //
                    // Append Field Value Cell.
                    //
                    cell = new HtmlTableCell();
                    if (field.FieldFormat == FieldFormat.List)
                    {
                        HtmlSelect ctrl = new HtmlSelect();
                        if (field.Values != null)
                        {
                            foreach (RefItem value in field.Values)
                            {
                                // Each option shows the item's Value as its text and carries its
                                // @ref as the option value.
                                ctrl.Items.Add(new ListItem(value.Value, value.@ref));
                            }
                        }
                        ctrl.Attributes.Add("class", "FieldControl");
                        cell.Controls.Add(ctrl);
                    }
                    else if (field.FieldFormat == FieldFormat.Boolean)
                    {
                        HtmlInputCheckBox ctrl = new HtmlInputCheckBox();
                        ctrl.Attributes.Add("class", "FieldControl");
                        cell.Controls.Add(ctrl);
                    }
                    else
                    {                        
                        // Any format other than List or Boolean falls back to a plain text box.
                        HtmlInputText ctrl = new HtmlInputText();
                        ctrl.Attributes.Add("class", "FieldControl");
                        cell.Controls.Add(ctrl);
                    }
                    row.Cells.Add(cell);

                    //
                    // Append Spacing Cell.
                    //
                    cell = new HtmlTableCell();
                    cell.InnerHtml = "&nbsp;";
                    row.Cells.Add(cell);

                    //
                    // Will only have 2 controls per row.
                    //
                    if (++index == 2)
                    {
                        index = 0;
                    }
                }
            }
        }

        public void UpdateIncident(Incident incident)
        {
        }
    }
}
