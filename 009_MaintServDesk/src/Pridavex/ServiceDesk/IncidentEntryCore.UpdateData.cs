using ServiceDesk.Common;

namespace Pridavex.ServiceDesk
{
    using Pridavex.Model.Interaction;
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Application;
    using Pridavex.Model.CoreModels;
    using Pridavex.Model.ServiceDesk;
    using Pridavex.Reporting.Common;
    using Pridavex.ScriptEngine;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Xml;

    
    public abstract partial class IncidentEntryCore
    {        
        /// <summary>
        /// The ViewIncident action forces view mode before the layout is loaded, so later steps see
        /// view mode.
        /// </summary>
        public void Create(string Action)
        {
            // The stopwatch only exists when debug logging is enabled, and the null check below
            // skips the timing log otherwise.
            var stopwatch = SysLog.IsDebugEnabled(ServiceDeskLogs.Widgets, host.PartitionID)
                                ? Stopwatch.StartNew()
                                : null;
            
            //reset the form manager otherwise it will be re-used on Action = undo
            if (!hasValidationErrors)
                form = null;

            // force incident widget to be in view mode if necessary
            if (!string.IsNullOrEmpty(Action) && Action.Equals("ViewIncident"))
                SessionData.EditMode = EditMode.View;

            // get the fields from the appropriate layout file
            LoadFieldControls();

            DataBindingContext context = new DataBindingContext(sessionData, host, accessRights);

            // if there are no editable fields then we can't edit
            if (!HasEditableFields(context, viewForm))
            {
                // This only moves Edit to View. Any other mode is left as it is.
                if (sessionData.EditMode == EditMode.Edit)
                    SessionData.EditMode = EditMode.View;
            }
            
            // Grids are loaded only after the final edit mode has been decided.
            LoadGrids();
            if (stopwatch != null)
                CommonFunctions.LogDebug(ServiceDeskLogs.Widgets, host.PartitionID, "IncidentEntryCore::Create  '{0}'", stopwatch.Elapsed);
        }

        public void UpdateData(DataRecord rootObject)
        {
            FieldMap map;
            string value, oldValue, name;

            bool valuesChanged = false;

            DataRecord data = rootObject;

            DataBindingContext context = new DataBindingContext(sessionData, host, accessRights);

            // In view mode nothing is written to the session, and nested DataObject items are not
            // visited either.
            if (sessionData.EditMode == EditMode.View)
                return;
                              
            // The loop ends as soon as OnFieldChanged returns true, so the fields after the one
            // that reported a change are not copied into the session on this pass.
            for (int i = 0; !valuesChanged && i < data.Items.Count; i++)
            {
                DataField field = data.Items[i] as DataField;
                if (field == null)
                {
                    // Nested DataObject items go to the virtual overload, which does nothing by
                    // default. Their result never sets valuesChanged, so they cannot end the loop.
                    DataObject infoObject = (object)data.Items[i] as DataObject;
                    if (infoObject != null)
                        this.UpdateData(infoObject);
                }
                else
                {
                    //get the value from the model object
                    if (field.FieldValue != null && field.FieldValue.Count == 1)
                        value = field.FieldValue[0].value;
                    else
                        value = null;

                    //lookup the control ID in our field collection
                    oldValue = null;
                    name = field.name;
                    object obj;
                    if (controls.TryGetValue(name, out map))
                    {
                        //ok. attempt to retrieve the value
                        obj = map.GetIncidentField(context);
                        // Only string values are used for comparison; any other field value leaves
                        // oldValue null, so a non-null posted value always counts as different.
                        if (obj is String)
                            oldValue = obj.ToString();

                    }
                    else
                        map = null;
                    //Compare values and update the session data object

                    //For Backward Compatibility with V5 layouts, IncidentNo field cannot be updated
                    if (String.Compare(name, FieldIncidentNumber,true) == 0)
                    {
                        // The incident number is never written through its map; a differing value
                        // is only reported through OnFieldChanged.
                        if(!string.Equals(oldValue, value))
                            valuesChanged = OnFieldChanged(name, value);
                    }
                    else if (String.Compare(name, FieldServiceDesk, true) == 0)
                    {
                        // For strings, != compares contents the same way as string.Equals above.
                        // Like the incident number, this field is only reported and never set.
                        if (oldValue != value)
                            valuesChanged = OnFieldChanged(name, value);
                    }
                    else{
                        // Timer values are recorded only when the current incident's service desk
                        // definition has AutoSaveClock set. An empty timer value is skipped.
                        if (name.Equals(FieldSessionTimersButton, StringComparison.InvariantCultureIgnoreCase))
                        {
                            //Iff auto save is enabled, save the changes
                            //NOte: on changing Summary, Description and Notes and saving through session timer button
                            // are stored on updating the same through their respective widgets
                            if (sessionData.CurrentIncident != null
                                && sessionData.CurrentIncident.ServiceDeskDefinition != null
                                && sessionData.CurrentIncident.ServiceDeskDefinition.AutoSaveClock)
                            {
                                var timerValue = value;
                                // The id is converted to a string here. The empty check below only
                                // guards against ToString returning an empty result.
                                var Incidentid = sessionData.CurrentIncident.id.ToString();
                                if(!String.IsNullOrEmpty(Incidentid) && !String.IsNullOrEmpty(timerValue))
                                    host.RecordSessionTimer(Incidentid, timerValue);
                            }
                
                        }
                        else if(String.Compare(name, FieldSubmitterType, true) == 0)
                            sessionData.sSubmitterType = value;
                        else if (String.Compare(name, FieldNoteText, true) == 0)
                        {
                            // Blank rich text is stored as null, so an editor's blank content does
                            // not count as a note.
                            if (IsBlankRichText(value))
                                value = null;
                            
                            sessionData.sNote = value;
                            // IsDirty is set even when the note is unchanged or was cleared to
                            // null.
                            sessionData.IsDirty = true;
                        }
                        //Support CKEditor blank value for Incident Detail "Summary"
                        else if (name.EndsWith(FieldDescription, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // This branch matches any field name ending in FieldDescription. A
                            // field whose name ends that way never reaches the map or custom field
                            // branches below.
                            if (IsBlankRichText(value))
                                value = null;

                            sessionData.sDescription = value;
                            sessionData.IsDirty = true;
                        }
                        else if (String.Compare(name, FieldNoteHoursWorked, true) == 0)
                        {
                            decimal dHoursWorked;
                            // A null or unparseable hours value is ignored and leaves the earlier
                            // hours and dirty flag unchanged.
                            if (value != null)
                            {
                                if (Decimal.TryParse(value, out dHoursWorked))
                                {
                                    sessionData.dHoursWorked = dHoursWorked;
                                    sessionData.IsDirty = true;
                                }
                            }
                        }
                        else if (String.Compare(name, FieldPropOverrideRate, true) == 0)
                        {
                            decimal rate;
                            if (value != null)
                            {
                                // As with hours, text that cannot be parsed is ignored without an
                                // error, and the previous rate is kept.
                                if (Decimal.TryParse(value, out rate))
                                {
                                    sessionData.OverrideRate = rate;
                                    sessionData.IsDirty = true;
                                }
                            }
                        }
                //On PostBack, Machine Information web part is rendered empty. When customized layout has 2 machine infromation webparts, machine info gets overwritten. 
                //Now the field value does not get recorded else it will get emptied.
                        else if (String.Compare(name, FieldSubmitterMachine, true) == 0)
                        {
                            //do nothing.                            
                        }
                        //Incident fields and custom fields are handled here
                        else if (map != null)
                        {
                            //For forms like RMM Ticketing, default type drop down is added on click of cancel button
                            //Donot update the value iff the value is empty
                            //cp and actual_cp is not decided hence check for entryform cancel button is added here
                            if (!name.Equals(FieldEditingTemplate, StringComparison.InvariantCultureIgnoreCase) || !string.IsNullOrEmpty(value))
                            {

                                // The editing template field is skipped only when its value is
                                // empty. Every other mapped field is written even when its value
                                // is null or empty.
                                map.SetIncidentField(context, value);
                                sessionData.IsDirty = true;
                            }
                            
                        }
                        else if(sessionData.CustomFieldValues != null) //check if this is a custom field
                        {
                            //Custom fields are present in container. If its a new incident
                            //container is populated after incident is created
                            // Hence check for cf prefix
                            // ex. cf27 is updated whereas model contains value for 27

                            if (name.StartsWith("cf") &&  sessionData.CustomFieldValues.TryGetValue(name.Substring(2).ToLower(),out oldValue))
                                sessionData.CustomFieldValues[name.Substring(2).ToLower()] = value;

                            else if (oldValue != value)
                                valuesChanged = OnFieldChanged(name, value);
                        }
                        else if (oldValue != value)
                            valuesChanged = OnFieldChanged(name, value);
                    }
                }
            }

            // The record keeps its nested data objects (the form's grids) beside its fields; each
            // goes to the virtual overload as well.
            foreach (DataObject infoObject in data.DataObjects)
                this.UpdateData(infoObject);
        }

        public virtual void UpdateData(DataObject data)
        {
            //do nothing by default
        }


        public virtual void OnSubActionComplete(XmlElement subActionData)
        {
            // Only a SelectedContact element is deserialized; any other sub-action element is
            // ignored.
            if (subActionData.LocalName.Equals("SelectedContact"))
            {
                XmlSerializer rootSerializer = SerializationExtensions.GetXmlSerializer(typeof(SelectedContact));
                XmlNodeReader rootReader = new XmlNodeReader(subActionData);
                var selectedContact = (SelectedContact)rootSerializer.Deserialize(rootReader);
                
            }
        }

        
    }
}
