/*
 * Extends GetData in two ways: once base initialization succeeds it creates a view document for
 * the incident list, and when fields are built it renders comma-separated column lists as HTML
 * lines.
 */
using System;

using Pridavex.Application;

namespace MaintServDesk
{
    public class PreferencesData : GetData
    {
        private ViewDocument incidentView;

        public override bool Initialize()
        {
            bool result = base.Initialize();
            if (result)
            {
                // Created only when base initialization succeeds, so the field stays null if it
                // fails.
                incidentView = ViewDocument.Create("sbo_SDIncidents_List", host, null);
            }

            return result;
        }

        protected override Pridavex.Model.Interaction.DataField CreateDataField(Pridavex.Model.ViewDefinition.Field field, object value)
        {
            Pridavex.Model.Interaction.DataField df;
            if (value != null)
            {
                if (field.name.Equals("COLUMNSREQUIRED") || field.name.Equals("COLUMNSELECT"))
                {
                    // Example: "A,B,C" becomes "A<br />B<br />C", so each column shows on its own
                    // line.
                    value = value.ToString().Replace(",", "<br />");
                    df = base.CreateDataField(field, value);
                }
                else
                {
                    df = base.CreateDataField(field, value);
                }
            }
            else
            {
                df = base.CreateDataField(field, value);
            }
            return df;
        }
    }
}
