/*
 * Runs a dialog that merges two service desk incidents into one. Initialize loads both incidents
 * twice, from a list view for display text and from the incident table for stored keys, with both
 * queries ordered by REF so that row 0 and row 1 name the same incident in each table.
 * ModifyControls and ReadDataList build the form from those rows. TranslateFieldValue turns the
 * user's choices into the values saved for the surviving and the closed incident. After a
 * successful base save, SaveData flags both incidents as merged, and FillTemplateDataTable copies
 * the other incident's notes. Every later step reads the tables and the list that Initialize
 * fills, so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Xml;

using System.Xml.Serialization;

using Pridavex.AppFoundation;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.ServiceDesk;

using Hermes;

namespace MaintServDesk
{
    /// <summary>
    /// Shared state is the pair of two-row tables plus incidentList. Every override indexes Rows[0]
    /// and Rows[1] directly, so it expects exactly the two incidents that Initialize loaded.
    /// </summary>
    public class IncidentMergeBase : IncidentPluginBase
    {
        /// <summary>
        /// Rows from the list view, ordered by REF. They supply display text such as summary,
        /// status and submitter_name.
        /// </summary>
        protected System.Data.DataTable dtIncidents;
        /// <summary>
        /// Rows from the incident table in the same REF order. They supply raw columns such as
        /// SDDESC, the *FK keys and ORGSERVDESKDEFNFK, which match dtIncidents by row index.
        /// </summary>
        protected System.Data.DataTable dtIncidents2;
        /// <summary>
        /// Holds one item per incident, with REF as the name and the ID as the value. Later steps
        /// use it to find the incident that was not chosen.
        /// </summary>
        private Pridavex.Model.Interaction.LIST incidentList = new Pridavex.Model.Interaction.LIST();

        protected IncidentMergeBase(string dialogFileName)
            : base(dialogFileName)
        {
        }

        public override bool Initialize()
        {
            bool result = base.Initialize();
            // Incidents are loaded only when the request is not a CHOICE command. On CHOICE
            // requests the tables and list stay as they were.
            if (result && InteractionDialogRequest.commandType != KS_REQUEST_ACTION_CMD_TYPES.CHOICE)
            {
                // For Initialization part.
                // with the chosen incidents sent in by the plugin that reaches this plugin, find those chosen incidents and list them for operation.

                string[] chosenIncidents = null;

                // A "chosenFromMerge" argument takes priority. Its records give the refs in record
                // order through the IncidentRef field. Without it, the refs come from the
                // incidents marked in the calling view.
                object objDataObject = GetActionArgument("chosenFromMerge", typeof(DataObject));
                if (objDataObject != null)
                {
                    DataObject curDataObject = (DataObject)objDataObject;
                    string[] ids = new string[curDataObject.DataRecord.Count];

                    int index = 0;
                    foreach (DataRecord drIncident in curDataObject.DataRecord)
                    {
                        string id = drIncident.GetStringField("IncidentRef");
                        ids[index] = id;
                        index++;
                    }
                    chosenIncidents = ids;
                }
                else
                {
                    chosenIncidents = GetMarkedIncidents();
                }

                /***************************************
                 * Save these incidents
                ***************************************/

                Hermes.DataManager chosenIncidentsManager = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                // Only the first two refs are used. With fewer than two, the array index throws
                // IndexOutOfRangeException before any query runs.
                chosenIncidentsManager.AddParameter("@Incident1", SqlDbType.VarChar, ParameterDirection.Input, 100, chosenIncidents[0]);
                chosenIncidentsManager.AddParameter("@Incident2", SqlDbType.VarChar, ParameterDirection.Input, 100, chosenIncidents[1]);
                chosenIncidentsManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                // ORDER BY REF sets the row order that every later Rows[0]/Rows[1] pairing depends
                // on. For example, refs "B7" and "A3" both load as row 0 = A3 and row 1 = B7 in
                // each table.
                DataSet chosenIncidentsDs = chosenIncidentsManager.ExecuteDataSet("SELECT * FROM kasadmin.vbo_SDIncidents_List WHERE (REF=@Incident1 or REF=@Incident2) AND partitionID=@PartitionID ORDER BY REF", CommandType.Text);
                dtIncidents = chosenIncidentsDs.Tables[0];

                Hermes.DataManager chosenIncidentsManager2 = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                chosenIncidentsManager2.AddParameter("@Incident1", SqlDbType.VarChar, ParameterDirection.Input, 100, chosenIncidents[0]);
                chosenIncidentsManager2.AddParameter("@Incident2", SqlDbType.VarChar, ParameterDirection.Input, 100, chosenIncidents[1]);
                chosenIncidentsManager2.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                // The same two refs and partition are read from the base incident table to get
                // columns the view lacks. The second query keeps the same ORDER BY so its rows
                // line up with dtIncidents.
                DataSet chosenIncidentsDs2 = chosenIncidentsManager2.ExecuteDataSet("SELECT * FROM kasadmin.SDIncident WHERE (REF=@Incident1 or REF=@Incident2) AND partitionID=@PartitionID ORDER BY REF", CommandType.Text);
                dtIncidents2 = chosenIncidentsDs2.Tables[0];


                // This assumes both refs matched a row. If a ref is missing from the partition,
                // Rows[1] throws.
                string refA = dtIncidents.Rows[0]["REF"].ToString();
                string refB = dtIncidents.Rows[1]["REF"].ToString();
                string id_A = dtIncidents.Rows[0]["ID"].ToString();
                string id_B = dtIncidents.Rows[1]["ID"].ToString();

                // REF goes in as the name and ID as the value. TranslateFieldValue and
                // FillTemplateDataTable compare names against the chosen ref and parse the value
                // as the incident number.
                incidentList.AddItem(refA, id_A);
                incidentList.AddItem(refB, id_B);

            }
            return result;
        }

        /// <summary>
        /// Scans the interactive input for the first object whose name matches, ignoring case. It
        /// then deserializes that object's XML node into type t. It returns null when there is no
        /// input or no match.
        /// </summary>
        private object GetActionArgument(string name, Type t)
        {
            /****
             * Retrieve the action argument that is sent to the plugin.
             * In this case, it's the rows of the chosen incidents to merge.
             ****/
            object argobj = null;
            if (InteractionDialogRequest.InteractiveInput != null)
            {
                InteractiveObject obj = null;
                System.Collections.IEnumerator ienum = InteractionDialogRequest.InteractiveInput.GetEnumerator();
                // The loop stops at the first match, so a later entry with the same name is
                // ignored.
                while (obj == null && ienum.MoveNext())
                {
                    InteractiveObject io = (InteractiveObject)ienum.Current;
                    if (io.name.Equals(name, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        obj = io;
                    }
                }
                if (obj != null)
                {
                    System.Xml.Serialization.XmlSerializer serializer = Pridavex.AppFoundation.Common.SerializationExtensions.GetXmlSerializer(t);
                    // The XML element held in Any is read through a node reader, so the serializer
                    // works on the node directly rather than on text.
                    XmlReader reader = new System.Xml.XmlNodeReader(obj.Any);
                    argobj = serializer.Deserialize(reader);
                }
            }
            return argobj;
        }

        /// <summary>
        /// Compares the two incidents field by field using their string forms. Each equal field has
        /// its combo hidden and its section collapsed to a borderless, untitled 1-pixel strip, so
        /// the user only sees fields that differ. Null and empty values both compare as "".
        /// </summary>
        protected override void ModifyControls()
        {
            // Hide the fields that both incidents have exactly the same value.

            string incidentA_summary = dtIncidents.Rows[0]["summary"].ToString();
            string incidentB_summary = dtIncidents.Rows[1]["summary"].ToString();
            if (incidentA_summary == incidentB_summary)
            {
                // hide control?
                Pridavex.Model.Interaction.Field controlSummary = FindMetaField("summary_combobox");
                // The summary combo gets special handling: besides hiding it, this branch writes
                // the shared summary into its data field, so a value is still saved even though
                // the user cannot pick one.
                controlSummary.hidden = true;

                // assign data value
                Pridavex.Model.Interaction.DataField dataSummary = (Pridavex.Model.Interaction.DataField)FindDataField("summary_combobox");
                dataSummary.Value = incidentA_summary;

                // hide the whole section?
                Pridavex.Model.Interaction.ViewSectionContainer sectionSummary = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("sectionSummary");
                sectionSummary.collapsed = true;
                sectionSummary.collapsedSpecified = true;
                sectionSummary.title = "";
                sectionSummary.border = false;
                sectionSummary.height = 1;
                sectionSummary.heightUnit = KS_UNIT_TYPE.KS_PIXEL;
            }

            // Descriptions come from dtIncidents2 because the view has no SDDESC column. Both the
            // chooser and the description text field are hidden when they match.
            string incidentA_desc = dtIncidents2.Rows[0]["SDDESC"].ToString();
            string incidentB_desc = dtIncidents2.Rows[1]["SDDESC"].ToString();
            if (incidentA_desc == incidentB_desc)
            {
                // hide control?
                Pridavex.Model.Interaction.Field controlDesc = FindMetaField("desc_combobox");
                controlDesc.hidden = true;

                Pridavex.Model.Interaction.Field controlDesc2 = FindMetaField("description");
                controlDesc2.hidden = true;

                // hide the whole section?
                Pridavex.Model.Interaction.ViewSectionContainer sectionDescription = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("sectionDescription");
                sectionDescription.collapsed = true;
                sectionDescription.collapsedSpecified = true;
                sectionDescription.title = "";
                sectionDescription.border = false;
                sectionDescription.height = 1;
                sectionDescription.heightUnit = KS_UNIT_TYPE.KS_PIXEL;
            }

            // The remaining checks for submitter, status, stage, priority, severity and category
            // all follow the summary pattern but leave the data value untouched.
            string incidentA_submitter_name = dtIncidents.Rows[0]["submitter_name"].ToString();
            string incidentB_submitter_name = dtIncidents.Rows[1]["submitter_name"].ToString();
            if (incidentA_submitter_name == incidentB_submitter_name)
            {
                // hide control?
                Pridavex.Model.Interaction.Field controlSubmitter = FindMetaField("submitter_name_combobox");
                controlSubmitter.hidden = true;

                // hide the whole section?
                Pridavex.Model.Interaction.ViewSectionContainer sectionSubmitter = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("sectionSubmitter");
                sectionSubmitter.collapsed = true;
                sectionSubmitter.collapsedSpecified = true;
                sectionSubmitter.title = "";
                sectionSubmitter.border = false;
                sectionSubmitter.height = 1;
                sectionSubmitter.heightUnit = KS_UNIT_TYPE.KS_PIXEL;
            }

            string incidentA_status = dtIncidents.Rows[0]["status"].ToString();
            string incidentB_status = dtIncidents.Rows[1]["status"].ToString();
            if (incidentA_status == incidentB_status)
            {
                // hide control?
                Pridavex.Model.Interaction.Field controlStatus = FindMetaField("status_combobox");
                controlStatus.hidden = true;

                // hide the whole section?
                Pridavex.Model.Interaction.ViewSectionContainer sectionStatus = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("sectionStatus");
                sectionStatus.collapsed = true;
                sectionStatus.collapsedSpecified = true;
                sectionStatus.title = "";
                sectionStatus.border = false;
                sectionStatus.height = 1;
                sectionStatus.heightUnit = KS_UNIT_TYPE.KS_PIXEL;
            }

            string incidentA_Stage = dtIncidents.Rows[0]["stage"].ToString();
            string incidentB_Stage = dtIncidents.Rows[1]["stage"].ToString();
            if (incidentA_Stage == incidentB_Stage)
            {
                // hide control?
                Pridavex.Model.Interaction.Field controlStage = FindMetaField("stage_combobox");
                controlStage.hidden = true;

                // hide the whole section?
                Pridavex.Model.Interaction.ViewSectionContainer sectionStage = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("sectionStage");
                sectionStage.collapsed = true;
                sectionStage.collapsedSpecified = true;
                sectionStage.title = "";
                sectionStage.border = false;
                sectionStage.height = 1;
                sectionStage.heightUnit = KS_UNIT_TYPE.KS_PIXEL;
            }

            string incidentA_Priority = dtIncidents.Rows[0]["priority"].ToString();
            string incidentB_Priority = dtIncidents.Rows[1]["priority"].ToString();
            if (incidentA_Priority == incidentB_Priority)
            {
                // hide control?
                Pridavex.Model.Interaction.Field controlPriority = FindMetaField("priority_combobox");
                controlPriority.hidden = true;

                // hide the whole section?
                Pridavex.Model.Interaction.ViewSectionContainer sectionPriority = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("sectionPriority");
                sectionPriority.collapsed = true;
                sectionPriority.collapsedSpecified = true;
                sectionPriority.title = "";
                sectionPriority.border = false;
                sectionPriority.height = 1;
                sectionPriority.heightUnit = KS_UNIT_TYPE.KS_PIXEL;
            }

            string incidentA_Severity = dtIncidents.Rows[0]["severity"].ToString();
            string incidentB_Severity = dtIncidents.Rows[1]["severity"].ToString();
            if (incidentA_Severity == incidentB_Severity)
            {
                // hide control?
                Pridavex.Model.Interaction.Field controlSeverity = FindMetaField("severity_combobox");
                controlSeverity.hidden = true;

                // hide the whole section?
                Pridavex.Model.Interaction.ViewSectionContainer sectionSeverity = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("sectionSeverity");
                sectionSeverity.collapsed = true;
                sectionSeverity.collapsedSpecified = true;
                sectionSeverity.title = "";
                sectionSeverity.border = false;
                sectionSeverity.height = 1;
                sectionSeverity.heightUnit = KS_UNIT_TYPE.KS_PIXEL;
            }

            string incidentA_Category = dtIncidents.Rows[0]["category"].ToString();
            string incidentB_Category = dtIncidents.Rows[1]["category"].ToString();
            if (incidentA_Category == incidentB_Category)
            {
                // hide control?
                Pridavex.Model.Interaction.Field controlCategory = FindMetaField("category_combobox");
                controlCategory.hidden = true;

                // hide the whole section?
                Pridavex.Model.Interaction.ViewSectionContainer sectionCategory = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("sectionCategory");
                sectionCategory.collapsed = true;
                sectionCategory.collapsedSpecified = true;
                sectionCategory.title = "";
                sectionCategory.border = false;
                sectionCategory.height = 1;
                sectionCategory.heightUnit = KS_UNIT_TYPE.KS_PIXEL;
            }

            // The base runs after the hiding so it sees the already adjusted controls.
            base.ModifyControls();
        }

        /// <summary>
        /// Handles the "description_change" action by re-reading data values. The description
        /// branch of TranslateFieldValue tests for this same name through activeController, so
        /// renaming it in one place breaks the refresh.
        /// </summary>
        protected override bool OnActionCommand(string actionCommand)
        {
            /****
             * For Refreshing the description field
             ****/
            if (actionCommand.Equals("description_change"))
            {
                ReadDataValues();
                return true;
            }
            return base.OnActionCommand(actionCommand);
        }

        /// <summary>
        /// Builds each combo's choices from the two cached rows, keyed only by fieldName. The data
        /// source and column arguments are not used. A field name with no branch gets an empty
        /// list.
        /// </summary>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string nameColumn, string valueColumn, ref string currentValue)
        {
            Pridavex.Model.Interaction.LIST list1 = new Pridavex.Model.Interaction.LIST();

            string refA = dtIncidents.Rows[0]["REF"].ToString();
            string refB = dtIncidents.Rows[1]["REF"].ToString();

            // Here both name and value are the REF. That makes the ref_combobox value the plain
            // REF that TranslateFieldValue and SaveData compare against refA and refB.
            if (fieldName == "ref_combobox")
            {
                list1.AddItem(refA, refA);
                list1.AddItem(refB, refB);
            }
            else if (fieldName == "summary_combobox")
            {
                string summaryA = dtIncidents.Rows[0]["summary"].ToString();
                string summaryB = dtIncidents.Rows[1]["summary"].ToString();
                // A third choice joins both summaries. For example, "Printer down" and "No print"
                // give "Printer down - No print".
                string both = summaryA + " - " + summaryB;

                list1.AddItem(summaryA, summaryA);
                list1.AddItem(summaryB, summaryB);
                list1.AddItem(both, both);
            }
            else if (fieldName == "desc_combobox")
            {
                string descA = dtIncidents2.Rows[0]["SDDESC"].ToString();
                string descB = dtIncidents2.Rows[1]["SDDESC"].ToString();

                // The choices are the two REFs, not the description text. The text is resolved
                // from the chosen REF later, in the desc_combobox_save and description branches of
                // TranslateFieldValue.
                list1.AddItem(refA, refA);
                list1.AddItem(refB, refB);
            }
            else if (fieldName == "creation_datetime_combobox")
            {
                string createA = dtIncidents.Rows[0]["creation_datetime"].ToString();
                string createB = dtIncidents.Rows[1]["creation_datetime"].ToString();

                list1.AddItem(createA, createA);
                list1.AddItem(createB, createB);
            }
            else if (fieldName == "submitter_name_combobox")
            {
                string submitterA = dtIncidents.Rows[0]["submitter_name"].ToString();
                string submitterB = dtIncidents.Rows[1]["submitter_name"].ToString();

                // An empty submitter shows the translated "No Submitter" label, but the item's
                // value stays the raw, possibly empty, name.
                list1.AddItem(
                    string.IsNullOrEmpty(dtIncidents.Rows[0]["submitter_name"].ToString()) ?
                        Translate("No Submitter") : dtIncidents.Rows[0]["submitter_name"].ToString(), submitterA);
                list1.AddItem(
                    string.IsNullOrEmpty(dtIncidents.Rows[1]["submitter_name"].ToString()) ?
                        Translate("No Submitter") : dtIncidents.Rows[1]["submitter_name"].ToString(), submitterB);

            }
            else if (fieldName == "status_combobox")
            {
                // The label comes from the view and the value is the status key from the raw table
                // at the same row index. This is correct only because both tables share the REF
                // ordering. An empty name shows a translated placeholder while keeping the key.
                string statusA = string.IsNullOrEmpty(dtIncidents.Rows[0]["status"].ToString()) ? Translate("No Status") : dtIncidents.Rows[0]["status"].ToString();
                string statusAID = dtIncidents2.Rows[0]["SDSTATUSFK"].ToString();
                string statusB = string.IsNullOrEmpty(dtIncidents.Rows[1]["status"].ToString()) ? Translate("No Status") : dtIncidents.Rows[1]["status"].ToString();
                string statusBID = dtIncidents2.Rows[1]["SDSTATUSFK"].ToString();
                list1.AddItem(statusA, statusAID);
                list1.AddItem(statusB, statusBID);
            }
            else if (fieldName == "stage_combobox")
            {
                // Stage, priority, severity and category follow the status pattern: view text as
                // label, matching *FK column as value.
                string stageA = string.IsNullOrEmpty(dtIncidents.Rows[0]["stage"].ToString()) ? Translate("No Stage") : dtIncidents.Rows[0]["stage"].ToString();
                string stageAID = dtIncidents2.Rows[0]["SDSTAGEFK"].ToString(); ;
                string stageB = string.IsNullOrEmpty(dtIncidents.Rows[1]["stage"].ToString()) ? Translate("No Stage") : dtIncidents.Rows[1]["stage"].ToString();
                string stageBID = dtIncidents2.Rows[1]["SDSTAGEFK"].ToString(); ;
                list1.AddItem(stageA, stageAID);
                list1.AddItem(stageB, stageBID);
            }
            else if (fieldName == "priority_combobox")
            {
                string priorityA = string.IsNullOrEmpty(dtIncidents.Rows[0]["priority"].ToString()) ? Translate("No Priority") : dtIncidents.Rows[0]["priority"].ToString();
                string priorityAID = dtIncidents2.Rows[0]["SDPRIORITYFK"].ToString(); ;
                string priorityB = string.IsNullOrEmpty(dtIncidents.Rows[1]["priority"].ToString()) ? Translate("No Priority") : dtIncidents.Rows[1]["priority"].ToString();
                string priorityBID = dtIncidents2.Rows[1]["SDPRIORITYFK"].ToString(); ;
                list1.AddItem(priorityA, priorityAID);
                list1.AddItem(priorityB, priorityBID);
            }
            else if (fieldName == "severity_combobox")
            {
                string severityA = string.IsNullOrEmpty(dtIncidents.Rows[0]["severity"].ToString()) ? Translate("No Severity") : dtIncidents.Rows[0]["severity"].ToString();
                string severityAID = dtIncidents2.Rows[0]["SDSEVERITYFK"].ToString(); ;
                string severityB = string.IsNullOrEmpty(dtIncidents.Rows[1]["severity"].ToString()) ? Translate("No Severity") : dtIncidents.Rows[1]["severity"].ToString();
                string severityBID = dtIncidents2.Rows[1]["SDSEVERITYFK"].ToString(); ;
                list1.AddItem(severityA, severityAID);
                list1.AddItem(severityB, severityBID);
            }
            else if (fieldName == "category_combobox")
            {
                string categoryA = string.IsNullOrEmpty(dtIncidents.Rows[0]["category"].ToString()) ? Translate("No Category") : dtIncidents.Rows[0]["category"].ToString();
                string categoryAID = dtIncidents2.Rows[0]["SDCATEGORYFK"].ToString(); ;
                string categoryB = string.IsNullOrEmpty(dtIncidents.Rows[1]["category"].ToString()) ? Translate("No Category") : dtIncidents.Rows[1]["category"].ToString();
                string categoryBID = dtIncidents2.Rows[1]["SDCATEGORYFK"].ToString(); ;
                list1.AddItem(categoryA, categoryAID);
                list1.AddItem(categoryB, categoryBID);
            }

            return list1;

        }

        /// <summary>
        /// Maps dialog fields to the values stored for the merge. Several fields target the
        /// incident that was not picked in ref_combobox, which is found as the first incidentList
        /// entry whose name differs from the chosen REF. Any branch that finds nothing to return
        /// falls through to the base translation.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            /****
             * Translate the chosen value to be the same in DB
             ****/
            if (fieldName.Equals("closed_incident_ref"))
            {
                // For example, with list entries A3 and B7 and B7 chosen, this returns A3. If both
                // entries equal the chosen ref, nothing is returned here.
                string chosenRef = GetValueFromUpdatedFieldCollection("ref_combobox");

                foreach (Item item in incidentList)
                {
                    if (!item.Name.Equals(chosenRef))
                        return item.Name;
                }
            }                 
            else if (fieldName.Equals("closed_incident_status"))
            {
                // Finds the unchosen incident's REF, then its service desk key, by matching that
                // REF against the raw rows. If neither row matches, servDeskID stays "".
                string chosenIncidentRef = GetValueFromUpdatedFieldCollection("ref_combobox");
                string unchosenRef = "";
                string servDeskID = "";
                foreach (Item item in incidentList)
                {
                    if (!item.Name.Equals(chosenIncidentRef))
                    {
                        unchosenRef = item.Name;
                        break;
                    }
                }

                if (unchosenRef.Equals(dtIncidents2.Rows[0]["REF"].ToString())) {
                    servDeskID = dtIncidents2.Rows[0]["ORGSERVDESKDEFNFK"].ToString();
                }
                else if (unchosenRef.Equals(dtIncidents2.Rows[1]["REF"].ToString()))
                {
                    servDeskID = dtIncidents2.Rows[1]["ORGSERVDESKDEFNFK"].ToString();
                }

                //Read status
                LIST statusList = Hermes.ReadDataLists.ReadDataListRefIDStatusByServDesk(hermes,
                       hermes.HermesHeader.PartitionId, "kasadmin.SDStatus",                           
                       "AND ORGSERVDESKDEFNFK = " + servDeskID);

                // Picks the first status of that service desk whose lower-cased name ends with
                // "||closed" or ".closed" and returns its value. If none qualifies, the base
                // translation is used.
                foreach (Pridavex.Model.Interaction.Item status in statusList)
                {
                    if (status.Name.ToLower().EndsWith("||closed") || status.Name.ToLower().EndsWith(".closed"))
                        return status.Value;
                }

            }
            else if (fieldName.Equals("closed_incident_stage"))
            {                
                // Locates the unchosen incident's service desk the same way as the status branch.
                string chosenIncidentRef = GetValueFromUpdatedFieldCollection("ref_combobox");
                string unchosenRef = "";
                string servDeskID = "";
                foreach (Item item in incidentList)
                {
                    if (!item.Name.Equals(chosenIncidentRef))
                    {
                        unchosenRef = item.Name;
                        break;
                    }
                }

                if (unchosenRef.Equals(dtIncidents2.Rows[0]["REF"].ToString()))
                {
                    servDeskID = dtIncidents2.Rows[0]["ORGSERVDESKDEFNFK"].ToString();
                }
                else if (unchosenRef.Equals(dtIncidents2.Rows[1]["REF"].ToString()))
                {
                    servDeskID = dtIncidents2.Rows[1]["ORGSERVDESKDEFNFK"].ToString();
                }
               
                //Read End Stage's id
                LIST stageList = new LIST();
                //Read Stages from DB
                Hermes.DataManager stageManger = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                // The desk key and the literal transition type "End" are passed as parameters. The
                // query returns every end-type stage defined for that desk.
                stageManger.AddParameter("@servDeskID", SqlDbType.Decimal, ParameterDirection.Input, 26, servDeskID);
                stageManger.AddParameter("@endStage", SqlDbType.NVarChar, ParameterDirection.Input, 100, "End");
                DataSet stageDs = stageManger.ExecuteDataSet("SELECT ref, id, codeRef FROM kasadmin.SDStage WHERE orgServDeskDefnFK=@servDeskID AND stageTranType=@endStage",
                                                                    CommandType.Text);
                if (stageDs.Tables != null && stageDs.Tables.Count > 0)
                {
                    DataTable stageTable = stageDs.Tables[0];

                    // A stage whose codeRef is exactly "Close" wins. Otherwise the first end stage
                    // returned is used. With no end stages the result is an empty string.
                    foreach (DataRow row in stageTable.Rows)
                    {
                        if (row["codeRef"].ToString().Equals("Close"))
                            return row["id"].ToString();
                    }
                    if (stageTable.Rows != null && stageTable.Rows.Count > 0)
                    {
                        DataRow row = stageTable.Rows[0];
                        return row["id"].ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            else if (fieldName.Equals("closed_date_time"))
            {
                // The close time is the local clock of the process running the plugin at the
                // moment of translation.
                return DateTime.Now;
            }
            else if (fieldName.Equals("desc_combobox_save"))
            {
                // desc_combobox holds a REF, so the description is read from the database for that
                // ref in the current partition. Any result that is not a string comes back as null
                // through the as cast.
                string chosenRef = GetValueFromUpdatedFieldCollection("desc_combobox");
                ADODataManager.AddParameter("@IncidentRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, chosenRef);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                object val = ADODataManager.ExecuteScalar("SELECT sdDesc FROM kasadmin.SDIncident WHERE ref=@IncidentRef AND partitionID=@PartitionID", CommandType.Text);
                return val as string;
            }
            else if (fieldName.Equals("description") && InteractionDialogRequest.activeController.Equals("description_change"))
            {
                string returnval = "";
                string chosenRef = GetValueFromUpdatedFieldCollection("desc_combobox");
                string refA = dtIncidents.Rows[0]["REF"].ToString();
                string refB = dtIncidents.Rows[1]["REF"].ToString();
                if (chosenRef.Equals(refA))
                {
                    returnval = dtIncidents2.Rows[0]["sdDesc"].ToString();
                }
                else if (chosenRef.Equals(refB))
                {
                    returnval = dtIncidents2.Rows[1]["sdDesc"].ToString();
                }
                return returnval;
            }
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        protected static DataTable ExecuteDataTable(Hermes.hermesHeader HermesHeader, string sCommandText, string sParamValue)
        {
            Hermes.DataManager DbManager = new Hermes.DataManager(HermesHeader.ConnString);
            DataSet ds = DbManager.ExecuteDataSet(sCommandText + sParamValue, CommandType.Text);
            return ds.Tables[0];
        }

        /// <summary>
        /// A base result of 0 is treated as success, and only then are the merge flags written.
        /// Both incidents get merged = 1. The chosen one gets mergedResult = 1 and the other gets
        /// 0.
        /// </summary>
        protected override int SaveData()
        {
            int result = base.SaveData();

            // When saving success, update the field merged and mergedResult in db for both incidents
            if (result == 0)
            {
                string refA = dtIncidents.Rows[0]["REF"].ToString();
                string refB = dtIncidents.Rows[1]["REF"].ToString();
                string chosenRef = GetValueFromUpdatedFieldCollection("ref_combobox");

                // These updates filter by REF within the current partition.
                string mergedResultUpdateQueryChosen = "update kasadmin.SDIncident set merged = 1, mergedResult = 1 where REF = @IncidentRef AND partitionID = @PartitionID";
                string mergedResultUpdateQueryUnchosen = "update kasadmin.SDIncident set merged = 1, mergedResult = 0 where REF = @IncidentRef AND partitionID = @PartitionID";
                string chosenIncidentRef;
                string unchosenIncidentRef;
                // Any chosen value other than refA, including an empty one, makes refB the
                // surviving incident.
                if (refA == chosenRef)
                {
                    chosenIncidentRef = refA;
                    unchosenIncidentRef = refB;
                }
                else
                {                    
                    chosenIncidentRef = refB;
                    unchosenIncidentRef = refA;
                }

                // Each update uses its own DataManager so the @IncidentRef parameter of one
                // statement does not mix with the other's.
                Hermes.DataManager mergedResultUpdateManager = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                mergedResultUpdateManager.AddParameter("@IncidentRef", SqlDbType.VarChar, ParameterDirection.Input, 100, chosenIncidentRef);
                mergedResultUpdateManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                mergedResultUpdateManager.ExecuteNonQuery(mergedResultUpdateQueryChosen, CommandType.Text);

                Hermes.DataManager mergedResultUpdateManager2 = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                mergedResultUpdateManager2.AddParameter("@IncidentRef", SqlDbType.VarChar, ParameterDirection.Input, 100, unchosenIncidentRef);
                mergedResultUpdateManager2.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                mergedResultUpdateManager2.ExecuteNonQuery(mergedResultUpdateQueryUnchosen, CommandType.Text);
            }

            return result;
        }

        /// <summary>
        /// Replaces the base handling of the "Notes" template only; every other template goes to
        /// the base. Notes are returned only when notes_check is set. Otherwise null is returned
        /// and no notes are supplied.
        /// </summary>
        protected override DataTable FillTemplateDataTable(string templateName, Pridavex.Application.TemplateAction action)
        {
            /***
             * Override the notes merging.
             * Instead of merging the notes of both incidents,
             * take the notes of the incident that is not chosen.
             ***/
            if (templateName.Equals("Notes"))
            {
                bool bNotes = GetDataFieldAsBool("notes_check");
                if (bNotes)
                {
                    System.Data.DataTable dt = new System.Data.DataTable(templateName);
                    // The column order here must match the order of values in each Rows.Add call
                    // below, because rows are added positionally.
                    dt.Columns.Add("SuppressNotify", typeof(System.Boolean));
                    dt.Columns.Add("Hidden", typeof(System.Boolean));
                    dt.Columns.Add("Text", typeof(System.String));
                    dt.Columns.Add("Billable", typeof(System.Boolean));
                    dt.Columns.Add("EditUser", typeof(System.String));
                    dt.Columns.Add("EditTime", typeof(System.DateTime));
                    dt.Columns.Add("Hours", typeof(System.Decimal));

                    string chosenRef = GetValueFromUpdatedFieldCollection("ref_combobox");

                    decimal? decUnChosenTicketNumber = null;
                    foreach (Item item in incidentList)
                    {
                        if (!item.Name.Equals(chosenRef))
                        {
                            // The list value is the incident ID loaded at initialization.
                            // decimal.Parse throws FormatException if it is not numeric.
                            decUnChosenTicketNumber = decimal.Parse(item.Value);
                            break;
                        }
                    }

                    // When no unchosen incident is found, the table goes back with its columns and
                    // no rows.
                    if (decUnChosenTicketNumber != null)
                    {
                        rGetIncident TransactionPlugin1 = new rGetIncident(this);
                        Incident unchosenIncident = TransactionPlugin1.GetIncident((decimal)decUnChosenTicketNumber, true);
                        if (unchosenIncident.Notes != null)
                        {

                            bool hidden = GetDataFieldAsBool("hidden_check");
                            foreach (Note note in unchosenIncident.Notes)
                            {
                                // Visible notes are always copied. Hidden notes are copied only
                                // when hidden_check is set, and they keep their Hidden flag.
                                if (hidden || !note.Hidden)
                                {
                                    // Optional note values whose *Specified flag is false are
                                    // stored as DBNull rather than as their type's default.
                                    object SuppressNotify = note.SuppressNotifySpecified ? (object)note.SuppressNotify : DBNull.Value;
                                    object Billable = note.BillableSpecified ? (object)note.Billable : DBNull.Value;
                                    object HoursWorked = note.HoursWorkedSpecified ? (object)note.HoursWorked : DBNull.Value;
                                    object Timestamp = note.TimestampSpecified ? (object)note.Timestamp : DBNull.Value;
                                    // Each copied note's text is wrapped by the "FromTicket"
                                    // message together with the source incident number, so the
                                    // merged notes show which incident they came from.
                                    string text = GetMessage("FromTicket", unchosenIncident.IncidentNumber, note.Text);
                                    dt.Rows.Add(new object[]{
                                SuppressNotify,
                                note.Hidden,
                                text,
                                Billable,
                                note.User,
                                Timestamp,
                                HoursWorked});
                                }
                            }
                        }
                    }
                    return dt;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return base.FillTemplateDataTable(templateName, action);
            }
        }

    }



    /// <summary>
    /// Connects the merge logic to the dialog definition file rIncidentMerge.xml.
    /// </summary>
    public class rIncidentMerge : IncidentMergeBase
    {
        public rIncidentMerge() : base("rIncidentMerge.xml") { }
    }
}
