using System;
using System.Data;
using System.Linq;
using System.Xml;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Reporting.Common;
using Hermes;

namespace MaintServDesk
{
    public class rMigrateTickets : ApplicationBase
    {
        public rMigrateTickets() : base("rMigrateTickets.xml")
        {
        }

        /// <summary>
        /// Set only by OnStart, so ModifyControls skips the prefix toggle on the first pass, when
        /// no radio value has been posted yet.
        /// </summary>
        bool onStart = false;
        protected override void ReadDataValues()
        {
            //Obtain the list of tickets that are selected to be migrated
            String[] currentMarkedItemSelection = GetMarkedItems("vbo_ticsummary_List");

            //Holds the ticketId response from the SQL 
            string ticketsMigrated = string.Empty;

            //Create a DataManager object for executing the SQL
            Hermes.DataManager ctlDataManager = new Hermes.DataManager(hermes.HermesHeader.ConnString);

            //Output the response from the SQL to a dataSet
            DataSet resultsDataSet = ctlDataManager.ExecuteDataSet("SELECT * FROM kasadmin.SDMigratedTickets", CommandType.Text);

            //Move the results of the query into a DataTable 
            DataTable resultsDataTable = resultsDataSet.Tables[0];

            //Boolean for breaking out of the foreach loops below
            Boolean breakLoop = false;

            //Loop through all the tickets in the ticket table
            foreach (DataRow dr in resultsDataTable.Rows)
            {
                //Convert the object in the ticketId column to a string and assign it to ticketsMigrated
                ticketsMigrated = dr["ticketId"].ToString();

                //Loop through all the tickets that were selected to be imported 
                foreach (string listElement in currentMarkedItemSelection)
                {
                    //If the ticket selected for import has already been imported, raise an error
                    if (listElement.Equals(ticketsMigrated))
                    {
                        // A fatal error is raised once, for the first selected ticket found in
                        // kasadmin.SDMigratedTickets; other duplicates are not reported
                        // separately.
                        AddFatalError(GetMessage("MigratedTicket"));

                        // The flag carries the match out of the inner loop so the outer loop over
                        // migrated rows stops too, giving at most one error per call.
                        breakLoop = true;
                        break;
                    }
                }

                //Inner loop is breaking and we should exit the outer too
                if (breakLoop == true)
                    break;
            }
            // The base read runs even after a fatal error, so the error is only recorded here and
            // does not stop the screen from loading.
            base.ReadDataValues();
        }

        protected override void OnStart()
        {
            onStart = true;
            base.OnStart();
        }
        protected override void ModifyControls()
        {
            // The prefix field is shown only when the radio holds exactly "new"; any other value,
            // including an empty one, hides it.
            if (!onStart)
            {
                if (GetValueFromUpdatedFieldCollection("serv_desk_radio").Equals("new"))
                {
                    Field prefixField = this.FindMetaField("prefix");
                    prefixField.visible = true;
                }
                else
                {
                    Field prefixField = this.FindMetaField("prefix");
                    prefixField.visible = false;

                }
            }
            base.ModifyControls();
        }

        protected override bool OnActionCommand(string actionCommand)
        {
            switch (actionCommand)
            {
                case "service_desk":
                    // Pressing the service desk action repeats the duplicate-migration check on
                    // the current selection before the base handling is skipped.
                    this.ReadDataValues();
                    return true;
            }
            return base.OnActionCommand(actionCommand);
        }

        /// <summary>
        /// Builds one row per marked ticket for the transaction template; every row shares the desk
        /// reference, prefix and partition, and only the new-desk flag differs.
        /// </summary>
        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {

            DataTable dt = new DataTable(templateName);

            // The marked ticket ids go in as both name and value; the rows below read them back
            // through Name.
            Pridavex.Model.Interaction.LIST issList = new Pridavex.Model.Interaction.LIST();
            string newServDeskName = string.Empty;
            string newServDeskSanitized = string.Empty;
            string newFlag = string.Empty;
            string newPref = "";
            
             //Obtain the list of tickets that are selected to be migrated
            String[] currentMarkedItemSelection = GetMarkedItems("vbo_ticsummary_List");
            foreach (String currentElement in currentMarkedItemSelection)
            {
               issList.AddItem(currentElement, currentElement);
            }

            //New service desk is being created
            if (GetValueFromUpdatedFieldCollection("serv_desk_radio").Equals("new")) 
            {
                //Set flag so we know this service desk is new
                newFlag = "Y";

                //Obtain the new service desk name the user has entered
                newServDeskName = GetValueFromUpdatedFieldCollection("new_servdesk_string");

                //Sanitize the new service desk name
                newServDeskSanitized = SanitizePath(newServDeskName).Replace(" ", "");

                //Obtain prefix entered by user
                newPref = GetValueFromUpdatedFieldCollection("prefix");
            }
            else //Existing service desk is selected
            {
                //Set flag so we know this service desk already exists
                newFlag = "N";

                //Obtain the existing service desk the user has selected in the combo box
                string existingServDesk = GetValueFromUpdatedFieldCollection("servdesk_combobox");

                //Create a parameter containing the value in the servdesk_combobox which stores the service desk
                ADODataManager.AddParameter("@ServDeskID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, existingServDesk);

                //Set the parameters from the SQL query output
                newServDeskSanitized = ADODataManager.ExecuteScalar("SELECT ref FROM kasadmin.orgServDeskDefn WHERE id=@ServDeskID", CommandType.Text).ToString();
            }

             //Define the columns of the table
            dt.Columns.Add("serv_desk_name", typeof(System.String));
            // "Y" tells the transaction to create the desk, "N" to reuse an existing one.
            dt.Columns.Add("new_serv_desk_flag", typeof(System.String));
            dt.Columns.Add("new_serv_desk_prefix", typeof(System.String));
            dt.Columns.Add("partitionID", typeof(System.String));
            dt.Columns.Add("incident_ref", typeof(System.String));

            //Loop through all tickets that are being imported
            for (int i=0; i < issList.Count; i++)
            {
                //We need to ensure first entry in table is a new service desk, all other entries must be flagged to use existing service desk
                if (GetValueFromUpdatedFieldCollection("serv_desk_radio").Equals("new"))
                {
                    // Only the first row may say "Y", so the desk is created once and the later
                    // tickets join it. For three tickets the flags are Y, N, N.
                    if (i != 0)
                    {
                        newFlag = "N";
                    }
                }

                //Create a new row and populate it with the required fields
                dt.Rows.Add(new object[] { newServDeskSanitized, newFlag, newPref, PartitionID, issList[i].Name });
            }

            //Return the populated table
            return dt;
        
        }

        //Validation to check the Service Desk dialog
        protected override bool Validate()
        {
            //Service desk is being created
            if (GetValueFromUpdatedFieldCollection("serv_desk_radio").Equals("new"))
            {
                //Holds user entered service desk name
                string serviceDeskName = GetValueFromUpdatedFieldCollection("new_servdesk_string");
                // The name is sanitized the same way as in FillTemplateDataTable, so a name made
                // only of spaces or removed characters is treated as empty.
                string serviceDeskNameSanitized = SanitizePath(serviceDeskName).Replace(" ", "");
                // Once spaces are stripped, an empty result means there is no usable desk name.
                if (String.IsNullOrEmpty(serviceDeskNameSanitized))
                {
                    //Add error output to the user
                    AddValidationError("new_servdesk_string", GetMessage("NewServiceDesk"));

                    //Trap validation error
                    return false;
                }

                //Holds the existing service desk name list
                Pridavex.Model.Interaction.LIST sIssName = Hermes.ReadDataLists.ReadDataListServDeskDefn(this.hermes, this.hermes.HermesHeader.PartitionId);

                //Loop through the list checking for duplicates
                foreach (Pridavex.Model.Interaction.Item servDeskName in sIssName)
                {
                    //Service desk name found
                    if (servDeskName.Value.ToUpper().Equals(serviceDeskNameSanitized.ToUpper()))
                    {
                        //Add an error output to the user
                        AddValidationError("new_servdesk_string", GetMessage("uniqueServiceDesk"));
                        
                        //Trap validation error
                        return false;
                    }
                }
                //Holds the existing service desk prefix list
                Pridavex.Model.Interaction.LIST sIssPref = Hermes.ReadDataLists.ReadDataListServDeskDefnPrefix(this.hermes, this.hermes.HermesHeader.PartitionId);
                
                //Holds user entered prefix
                string userPrefix = GetValueFromUpdatedFieldCollection("prefix");
                // A new desk needs a prefix; this check comes before the uniqueness scan so a
                // blank prefix is never compared against the list.
                if (String.IsNullOrEmpty(userPrefix))
                {
                    AddValidationError("prefix", GetMessage("blankPrefix"));
                    //Trap validation error
                    return false;
                }
                //Loop through the list checking for duplicates
                foreach (Pridavex.Model.Interaction.Item pref in sIssPref)
                {
                    //Prefix found
                    if (pref.Value.ToUpper().Equals(userPrefix.ToUpper()))
                    {
                        //Add an error output to the user
                        AddValidationError("prefix", GetMessage("uniquePrefix"));

                        //Trap validation error
                        return false;
                    }
                }
            }
            else if (GetValueFromUpdatedFieldCollection("serv_desk_radio").Equals("existing"))
            {
                // For an existing desk only a selection is required; nothing here checks whether
                // the id is still present.
                string servDeskComboText = GetValueFromUpdatedFieldCollection("servdesk_combobox");
                if (String.IsNullOrEmpty(servDeskComboText))
                {
                    AddValidationError("servdesk_combobox", GetMessage("ExistingServiceDesk"));
                    //Trap validation error
                    return false;
                }
            }
            else
            {
                // Reached when neither "new" nor "existing" is chosen, including when the radio is
                // empty.
                AddValidationError("serv_desk_radio", GetMessage("ServiceDesk"));
                //Trap validation error
                return false;
            }

            // The base validation runs only after every local check here has passed.
            return base.Validate();
        }

          //Handle transaction
        protected override int ExecuteTransaction(XmlElement transactionElement)
        {
            //Have the plugin run the transaction
            this.SendMessageOneWay(transactionElement.OuterXml, "BackendTransaction", "Common", "Write");

            //Return defaulted value
            return 0;
        }
    }
}
