/*
 * Prepares a preferences dialog that holds a column selector. ModifyControls sets IncludeModel,
 * finds the selector control and fetches the row of the vbo_SDRoles_General document through
 * GetDataRow. It then reads the incident admin data list for that row's ID and splits the text on
 * commas. TranslateFieldValue looks up the selector control by name for the
 * column_selector_control field and leaves the value conversion itself to the base class.
 */
using System;
using System.Data;
using Pridavex;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Pridavex.Application;

namespace MaintServDesk
{
    /// <summary>
    /// Base Class for Incident Prferences
    /// </summary>
    public class PreferencesBase : ApplicationBase
    {
        protected PreferencesBase(string dialogFileName) : base(dialogFileName) { }



        protected override void ModifyControls()
        {

            string controlName = "column_selector_control";
            IncludeModel = true;

            {

                ViewColumnSelectorField selector = (ViewColumnSelectorField)FindControlByName(controlName);


                // The role row's ID column, as text, is the key passed to the incident admin data
                // list read below.
                DataRow dr = GetDataRow(this.hermes, "SDRole", "kasadmin.vbo_SDRoles_General", "vbo_SDRoles_General");

                string roleFK = dr["ID"].ToString();

                {

                    string IncidentAdmin = Hermes.ReadDataLists.ReadDataListIncidentAdmin(hermes, hermes.HermesHeader.PartitionId, roleFK);

                    string[] vals = IncidentAdmin.Split(',');
                }
            }
        }


        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {


            if (fieldName.Equals("column_selector_control"))
            {
                ViewColumnSelectorField selector = (ViewColumnSelectorField)FindControlByName(fieldName);
            }



            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

    }
}
