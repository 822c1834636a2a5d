/*
 * Handles each interaction request for a service-desk incident form and answers it. Process sorts
 * the request into cancel, normal command, child-dialog completion or async callback, restores the
 * per-session form state, lets a subclass-built IncidentEntryCore run the command, then saves or
 * drops that state and builds the response. The same object is the IIncidentHost the core calls
 * back into for database lookups (service desks, incidents, submitter and machine, work orders,
 * tasks) and for reading XML arguments and writing XML outputs. CreateIncident sets newTicketID
 * and SerializeOutput fills ioc, and GenerateResponse reads both when it builds the reply. Most
 * queries run through the inherited ADODataManager and clear its parameter cache around the call,
 * while a few open their own DataManager and close it afterwards.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Diagnostics;

using ServiceDesk.Common;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.DocumentEngine;
using Pridavex.Application;

using System.Collections.Generic;
using System.Text;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;

using Pridavex.Model.ViewDefinition;
using Hermes;
using Pridavex.Reporting.Common;
using System.Data;

namespace Pridavex.ServiceDesk
{

    /// <summary>
    /// Concrete subclasses only supply CreateForm; all request handling and host services live
    /// here. Because the class passes itself to the request helpers (rGetIncident, rCreateIncident
    /// and others), those helpers see the same partition, session and Hermes header as the current
    /// request.
    /// </summary>
    public abstract class IncidentEntryBase : Pridavex.Application.CommonPluginBase, IIncidentHost
    {
        #region Overrides
        private const string SHARED_SESSIONDATA = "IncidentEntrySessionData";

        /// <summary>
        /// Filled on the first GetMessage call for the language of that request and reused after
        /// that.
        /// </summary>
        private MessageMap messages = null;
        /// <summary>
        /// Stays null until SerializeOutput stores something. GenerateResponse attaches it as the
        /// response's output, so it is null there when nothing was serialized.
        /// </summary>
        private InteractiveObjectCollection ioc = null;
        /// <summary>
        /// Set from the response of CreateIncident. When it is non-null, GenerateResponse tries to
        /// mark the new ticket in the calling list view as the dialog closes.
        /// </summary>
        private string newTicketID = null;
        /// <summary>
        /// Worked out again on every request that gets past the locate callback, before the form
        /// core is created.
        /// </summary>
        private bool isMasterAdmin = false;
        /// <summary>
        /// Null means the billing check has not run yet. After the first query it holds the answer
        /// for the rest of this object's life.
        /// </summary>
        private bool? isServiceBillingInstalled;
        /// <summary>
        /// Built on first access by the GlobalSettings property.
        /// </summary>
        private GlobalSettings globalSettings;
        /// <summary>
        /// Built on first access by GetDataPlugin and then shared by Process and
        /// GetSelectedIncidents.
        /// </summary>
        private GetIncidentList pluginGetData = null;

        /// <summary>
        /// Process calls this once on the cancel path and once on the main path. Each call must
        /// return a fresh core, because session data is loaded into it right after.
        /// </summary>
        abstract protected IncidentEntryCore CreateForm();

        /// <summary>
        /// Returns true on every path that does not throw. Most paths set
        /// InteractionDialogResponse. The locate async callback returns early and leaves the
        /// response to the base class.
        /// </summary>
        public override bool Process()
        {
            // The timer exists only when performance debug logging is on. When it stays null, the
            // elapsed-time log at the end is skipped.
            Stopwatch overallInteractionSW = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.BasicPerformance, this.PartitionID))
            {
                overallInteractionSW = new Stopwatch();
                overallInteractionSW.Start();
            }

            CommonFunctions.LogDebug(base.PartitionID, "Beginning Execution");           
            try
            {
                // A cancel can arrive either as the Cancel command type or as a normal request
                // whose controller is named "Cancel" or "!CANCEL". All of these close the window.
                if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.Cancel || InteractionDialogRequest.activeController.Equals("Cancel") || InteractionDialogRequest.activeController.Equals("!CANCEL"))
                {
                    IncidentEntryCore cancelCore = CreateForm();
                    // LoadState can return null when there is no saved state. The core then never
                    // sees the cancel, but the response below still closes the window.
                    PrivateSessionData cancelData = LoadState<PrivateSessionData>();

                    
                    if (cancelData != null)
                    {
                        cancelCore.LoadSessionData(cancelData);
                        //if the incident was saved from this session, load the create empty form again because the user hit cancel.
                        if (cancelData.CurrentIncident != null && cancelData.ServiceDeskDefinition != null && cancelData.ServiceDeskDefinition.AutoSaveClock && cancelData.ServiceDeskDefinition.ShowSessionTimers)
                        {
                            // The tempData key joins the marker with the session, so session "123"
                            // gives "SDUserCancel123", and the value is the current incident's id.
                            // The row is written with a fixed far-off expiry.
                            ADODataManager.AddParameter("@key", SqlDbType.NVarChar, ParameterDirection.Input, 100, "SDUserCancel" + this.SessionID);
                            ADODataManager.AddParameter("@value", SqlDbType.NVarChar, ParameterDirection.Input, 100, (cancelData.CurrentIncident as IncidentSummary).id);
                            ADODataManager.ExecuteNonQuery("INSERT INTO tempData (tempName, tempValue, expireTemp) VALUES (@key, @value, '12/31/2099')", CommandType.Text);
                            ADODataManager.ClearParameterCache();
                        }
                        // The core gets the Cancel command only after its session data is loaded,
                        // so it acts on the incident being edited. Its return value is ignored,
                        // because the reply is always CancelAndCloseWindow.
                        cancelCore.OnFormCommand("Cancel");
                    }
                    InteractionDialogResponse = GenerateResponse(InteractionDialogRequest, null, null, null, FormCommandResponse.CancelAndCloseWindow);
                    // Dropping the state here means the next open of the form starts from new
                    // session data and not from the cancelled edit.
                    SaveState(null);
                }
                else
                {
                    // The command name comes from a different place for each request type. Normal
                    // requests and async callbacks use the active controller, and OnComplete reads
                    // the "InteractiveInterfaceCompletedAction" argument. Any other type, such as
                    // EditIntro, leaves it null.
                    string format;
                    if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.Normal)
                    {
                        format = InteractionDialogRequest.activeController;
                    }
                    else if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.OnComplete)
                    {
                        format = DeserializeResponseInput<string>("InteractiveInterfaceCompletedAction");
                    }
                    else if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.AsyncDataCallback)
                    {
                        format = InteractionDialogRequest.activeController.ToString();
                    }
                    else
                    {
                        format = null;
                    }

                    // For a locate async callback, the private session is replaced by the
                    // "||SD=FromLocate" marker and the method returns at once. The finally block
                    // still logs, but the performance log and the response building are skipped.
                    if (format == "FindIncidentLocate" && InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.AsyncDataCallback)
                    {
                        // let CommonPluginBase handle it
                        hermes.HermesHeader.PrivateSession = "||SD=FromLocate";
                        return true;
                    }
                    else 
                    {
                        // setup the isMasterAdmin latch
                        //
                        if (CurrentRoleID == 2)
                        {
                            isMasterAdmin = true;
                        }
                        else
                        {
                            // Any role other than ID 2 needs a database check: this counts the
                            // user's adminRoleTypeMap rows in this partition with role type 100. A
                            // count above zero sets the latch.
                            ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                            ADODataManager.AddParameter("@adminID", SqlDbType.Int, ParameterDirection.Input, 10, UserID);
                            int nAdminRoles = (Int32)ADODataManager.ExecuteScalar(
                                "SELECT COUNT(*) FROM adminRoleTypeMap WHERE partitionID=@PartitionID AND adminID=@adminID AND roleTypeFK=100",
                                CommandType.Text);
                            ADODataManager.ClearParameterCache();
                            isMasterAdmin = (nAdminRoles > 0);
                        }

                        // deal with session data and initialize incident form
                        //
                        bool clearToken = false;
                        // The core starts empty. The branch below either restores it from saved
                        // state or gives it new session data.
                        IncidentEntryCore coreForm = CreateForm();
                        string tempServiceDeskName;
                        // EditIntro always starts new session data. Every other request type
                        // restores what the last request saved.
                        if (InteractionDialogRequest.commandType != KS_REQUEST_ACTION_CMD_TYPES.EditIntro)
                        {
                            coreForm.LoadSessionData(LoadState<PrivateSessionData>());
                            // if a template was chosen externally then we need to load the template from that select context.
                            if (!string.IsNullOrEmpty(hermes.HermesHeader.PrivateSession) && hermes.HermesHeader.PrivateSession.Contains("||SD="))
                            {
                                // Takes the text after the last "||SD=" marker, which is five
                                // characters long. For example, "x||SD=Help Desk" gives "Help
                                // Desk".
                                tempServiceDeskName = hermes.HermesHeader.PrivateSession.Substring(hermes.HermesHeader.PrivateSession.LastIndexOf("||SD=") + 5);
                                // The switch happens only when a definition is already loaded and
                                // its name differs from the one in the header. It clears the
                                // editing template, loads the named desk's definition and sets
                                // clearToken. If no definition is loaded yet, the header name is
                                // not used here.
                                if (coreForm.SessionData.ServiceDeskDefinition != null && !coreForm.SessionData.ServiceDeskDefinition.Name.Equals(tempServiceDeskName))
                                {
                                    // clearToken later stops the posted data record from being
                                    // applied, because that record belongs to the desk that was
                                    // just replaced.
                                    clearToken = true;
                                    coreForm.SessionData.EditingTemplate = "";
                                    coreForm.SessionData.ServiceDeskDefinition = coreForm.GetServiceDeskDefinition(tempServiceDeskName);
                                }
                            }
                        }
                        else
                        {
                            coreForm.CreateSessionData();
                        }

                        // Only the view subclass fills the selection, and only when the session
                        // does not already hold one.
                        if (this is rIncidentView)
                        {
                            if ((coreForm.SessionData.SelectedIncidents == null || coreForm.SessionData.SelectedIncidents.Length == 0))
                            {
                                // GetSelectedIncidents returns null when there is no active marked
                                // object, and then nothing is filled. An empty array sends the
                                // code to the data plugin's filter marks.
                                string[] selectedItems = GetSelectedIncidents();
                                if (selectedItems != null && selectedItems.Length == 0)
                                {
                                    GetIncidentList plugIn = this.GetDataPlugin as GetIncidentList;
                                    if (plugIn != null && plugIn.filterHost != null && plugIn.filterHost.MarkedObjects != null && plugIn.filterHost.MarkedObjects.Count > 0)
                                    {
                                        // Uses the first ID of the first marked object in the
                                        // filter host, so the selection becomes that single
                                        // incident.
                                        coreForm.SessionData.sIncidentNo = plugIn.filterHost.MarkedObjects[0].ID[0];
                                        coreForm.SessionData.SelectedIncidents = new string[1] { coreForm.SessionData.sIncidentNo };   
                                    }
                                }
                                else if (selectedItems != null)
                                {
                                    // The whole list is kept as the selection, and the first entry
                                    // becomes the current incident number.
                                    coreForm.SessionData.SelectedIncidents = selectedItems;
                                    coreForm.SessionData.sIncidentNo = coreForm.SessionData.SelectedIncidents[0];
                                }
                            }
                        }

                        // create the form
                        //
                        coreForm.Create(format);

                        // The posted form data is not applied when returning from the locate
                        // dialog, or after the service desk was switched. Otherwise only the first
                        // data record is passed to the core.
                        if (!(format == "FindIncidentLocate" && InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.OnComplete))
                        {
                            if (clearToken == false && InteractionDialogRequest.DataObject != null && InteractionDialogRequest.DataObject.DataRecord != null && InteractionDialogRequest.DataObject.DataRecord.Count > 0)
                            {
                                coreForm.UpdateData(InteractionDialogRequest.DataObject.DataRecord[0]);
                            }
                        }
                        
                        // the form can return two types, coreResponse
                        FormCommandResponse coreResponse;
                        // A completed findmachine dialog sends its results as named inputs. They
                        // are scanned in order, so a later duplicate name overwrites an earlier
                        // one.
                        if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.OnComplete && format.ToLower() == "findmachine")
                        {
                            // If no chosenAsset input is present, machine ID 0 is passed on.
                            // overrideCurrentPrimaryContact defaults to true when its input is
                            // missing.
                            decimal machineID = 0;
                            bool overrideCurrentPrimaryContact = true;
                            for (int i = 0; i < InteractionDialogRequest.InteractiveInput.Count; i++) 
                            {
                                if (InteractionDialogRequest.InteractiveInput[i].name == "chosenAsset")
                                {
                                    // decimal.Parse throws a FormatException on non-numeric text,
                                    // and the catch below logs it and rethrows.
                                    machineID = decimal.Parse(InteractionDialogRequest.InteractiveInput[i].Any.InnerText);
                                }
                                else if (InteractionDialogRequest.InteractiveInput[i].name == "overrideCurrentPrimaryContact")
                                {
                                    overrideCurrentPrimaryContact = Boolean.Parse(InteractionDialogRequest.InteractiveInput[i].Any.InnerText);
                                }
                            }
                            coreResponse = coreForm.OnChildActionComplete(format, machineID, false, overrideCurrentPrimaryContact);
                        }
                        else if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.OnComplete)
                        {
                            // Any other child-dialog completion is passed on with machine ID 0 and
                            // override set to true.
                            coreResponse = coreForm.OnChildActionComplete(format, (decimal)0, false, true);
                        }
                        else
                        {
                            // process the current command.
                            coreResponse = coreForm.OnFormCommand(format);
                        }

                        // manage session data
                        if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.EditIntro || format != null)
                        {
                            // When the request was EditIntro or named a command, state is saved
                            // only if the core asks for it. Otherwise a completed-and-closed form
                            // drops its state. A request with no command and any other result
                            // leaves the stored state as it was.
                            if (coreForm.NeedsSessionData())
                            {
                                SaveState(coreForm.SessionData);
                            }
                        }
                        else if (coreResponse == FormCommandResponse.CompleteAndCloseWindow)
                        {
                            SaveState(null);
                        }

                        // The response carries the core's control tree, meta objects and data
                        // island, and its response code follows coreResponse.
                        InteractionDialogResponse = GenerateResponse(InteractionDialogRequest, coreForm.RootControl, coreForm.MetaObjects, 
                            coreForm.DataIsland, coreResponse);
                        InteractionDialogResponse.windowTitle = coreForm.WindowTitle;
                        if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.AsyncDataCallback)
                        {
                            // Async callbacks only return data. The client keeps its current
                            // controls, and the form is reported as clean no matter what the core
                            // says.
                            InteractionDialogResponse.InteractiveInterface.reconstructControlStructure = false;
                            InteractionDialogResponse.isDirty = false;
                        }
                        else 
                        {
                            if (InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.Normal || InteractionDialogRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.OnComplete) 
                            {
                                // For Normal and OnComplete requests the controls are rebuilt only
                                // when the core asks for a Repaint. Other request types, such as
                                // EditIntro, leave the flag as the new InteractiveInterface set
                                // it.
                                InteractionDialogResponse.InteractiveInterface.reconstructControlStructure = (coreResponse == FormCommandResponse.Repaint);
                            }

                            InteractionDialogResponse.isDirty = coreForm.IsDirty;
                        }
                        // Marking isDirty as specified makes the flag go out even when it is
                        // false.
                        InteractionDialogResponse.isDirtySpecified = true;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown with its stack intact. The finally block
                // still logs the request and response, and the performance log is skipped.
                CommonFunctions.LogException(this.PartitionID, e, "Error processing incident form");
                throw;
            }
            finally
            {
                // Runs on every exit, including the early locate return and exceptions. The
                // response it logs may be null or left over if nothing was assigned before the
                // exit.
                LogRequestResponse(base.InteractionDialogRequest, base.InteractionDialogResponse);
                CommonFunctions.LogDebug(this.PartitionID, "Completed Execution");    
            }

            // Reached only on normal completion, because both the early return and a rethrow skip
            // it.
            if (overallInteractionSW != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.BasicPerformance, this.PartitionID, "IncidentEntryCore::Process  '{0}'", overallInteractionSW.Elapsed);
            }

            return true;
        }

        /// <summary>
        /// Builds the wire response for this request. The close-window results get a closing
        /// response code, and all other results keep the dialog open with PendingResponse.
        /// </summary>
        private Response GenerateResponse(Request _Request, ViewComponent viewComponent, MetaComponent[] metaObjects, 
            DataObject dataIsland, FormCommandResponse formResponse)
        {
            Response response = new Response();
            // Uses the concrete subclass name, so each incident form type answers with its own id.
            response.id = this.GetType().Name;

            response.InteractiveInterface = new InteractiveInterface();
            response.InteractiveInterface.RootControl.Item = viewComponent;
            if (metaObjects != null)
            {
                foreach (MetaComponent metaObj in metaObjects)
                {
                    // Each meta component is cast to AbstractMetaObject, so an element of any
                    // other type throws InvalidCastException.
                    AbstractMetaObject metaObj2 = (AbstractMetaObject)metaObj;
                    response.InteractiveInterface.Items.Add(metaObj2);
                }
            }
            response.InteractiveInterface.DataObject = dataIsland;
            // Each value is paired with its Specified flag so that it is actually written out.
            response.InteractiveInterface.verboseUpdates = true;
            response.InteractiveInterface.verboseUpdatesSpecified = true;
            response.InteractiveInterface.includeModel = false;
            response.InteractiveInterface.includeModelSpecified = true;

            if (formResponse == FormCommandResponse.CompleteAndCloseWindow || formResponse == FormCommandResponse.CancelAndCloseWindow)
            {
                // Both close results start with CancelledCloseForm and clear the private session,
                // which drops any "||SD=" desk marker.
                response.responseCode = KS_RESPONSE_CODES.CancelledCloseForm;
                HermesHeader.PrivateSession = null;

                // NOTE:new tickets will have their own number and should use TempObjectSave
                //
                if (newTicketID != null && _Request.MarkedObjects.Count > 0)
                {
                    // NOTE: this is set to reload rIncidentBrowse because the new ticket isn't known to that view yet.
                    // there are many ways to do this guess credit that is least efficient but lets us move forwards.
                    //
                    string incidentHostView = InteractionDialogRequest.MarkedObjects[0].objectName;
                    if (incidentHostView == "sbo_SDIncidents_List")
                    {
                        response.InteractiveInterface.MarkedObjects = new MarkedObjectCollection();

                        response.InteractiveInterface.MarkedObjects.Add(new MarkedObject());
                        response.InteractiveInterface.MarkedObjects[0].selectionMode = KS_SELECTION_MODES.TempObjectSet;
                        response.InteractiveInterface.MarkedObjects[0].objectName = _Request.MarkedObjects[0].objectName;
                        response.InteractiveInterface.MarkedObjects[0].ID.Add(newTicketID);
                    }
                }
                else
                {
                    // A plain cancel normally answers CancellationCloseForm. A deserialized
                    // reloadOnCancel argument of true switches it back to CancelledCloseForm. A
                    // completion keeps CancelledCloseForm. Either way the request's marked objects
                    // are echoed back.
                    if (formResponse == FormCommandResponse.CancelAndCloseWindow)
                    {
                        response.responseCode = KS_RESPONSE_CODES.CancellationCloseForm;
                        object value = GetActionArgument("reloadOnCancel", typeof(bool));
                        if (value != null)
                        {
                            bool reloadOnCancel = (bool)value;
                            if (reloadOnCancel)
                            {
                                response.responseCode = KS_RESPONSE_CODES.CancelledCloseForm;
                            }
                        }
                    }
                    response.InteractiveInterface.MarkedObjects = _Request.MarkedObjects;
                }
            }
            else
            {
                // Any other result keeps the dialog open and waiting for the next request.
                response.responseCode = KS_RESPONSE_CODES.PendingResponse;
            }

            // Attaches whatever SerializeOutput collected during this request, or null when it
            // collected nothing.
            response.InteractiveOutput_ = ioc;
            return response;
        }
        #endregion

        #region Host Methods
        /// <summary>
        /// A new definition request object is built for each call, with this plugin as its host.
        /// </summary>
        public ServiceDeskDefinition GetServiceDeskDefinition(string serviceDeskName)
        {
            rGetServiceDeskDefinition request = new rGetServiceDeskDefinition(this);
            return request.GetServiceDeskDefinition(serviceDeskName);
        }
        /// <summary>
        /// Uses the same kind of helper as GetServiceDeskDefinition but returns the desk's default
        /// access rights.
        /// </summary>
        public AccessRights GetDefaultAccessRights(string serviceDeskName)
        {
            rGetServiceDeskDefinition request = new rGetServiceDeskDefinition(this);
            return request.GetDefaultAccessRights(serviceDeskName);
        }

        /// <summary>
        /// Returns the service desks of one template type that the current scope may use, and picks
        /// a default desk. The default comes first from the view's admin filter and otherwise from
        /// the first row flagged "Y". It also reports the desk type that the template type maps to.
        /// </summary>
        public Item[] GetServiceDesks(out string defaultServiceDesk, out ServiceDeskType serviceDeskType)
        {
            defaultServiceDesk = null;
            int templateType = 0;
            int defColumn;
            string sqlCmd;

            // Uses a separate DataManager, not the inherited one, and closes it before returning.
            DataManager ADODataManager = new DataManager(CommonStrings.ApplicationName, false);

            // service desk external default
            //
            if (String.IsNullOrEmpty(base.InteractionDialogRequest.argument))
            {
                throw new ArgumentException("The request from Presentation Services did not specify the service desk type in argument");
            }

            // The view name comes from the first marked object, or from the active object when
            // nothing is marked.
            string markedObject;
            if (base.InteractionDialogRequest.MarkedObjects.Count != 0)
            {
                markedObject = base.InteractionDialogRequest.MarkedObjects[0].objectName;
            }
            else
            {
                markedObject = base.InteractionDialogRequest.activeObjectName;
            }
            if (!String.IsNullOrEmpty(markedObject))
            {
                FilterParameterHost parameterHost = new FilterParameterHost(this);
                // The first ServiceDeskName field in the view's admin filter that has a value
                // becomes the default desk, and the loop stops there.
                FilterInstance filter = ViewDocument.GetAdminFilter(parameterHost, markedObject);
                if (filter != null && filter.Field != null)
                {
                    foreach (FieldInstance field in filter.Field)
                    {
                        if (field.name.Equals("ServiceDeskName", StringComparison.InvariantCultureIgnoreCase) &&
                            field.Value != null && field.Value.Length > 0)
                        {
                            defaultServiceDesk = field.Value[0];
                            break;
                        }
                    }
                }
            }

            if (defaultServiceDesk != null)
            {
                // code base 1 = use outer context
                // code base 2 = use table's template type
                //
                ADODataManager.AddParameter("@serviceDeskName", SqlDbType.NVarChar, ParameterDirection.Input, 100, defaultServiceDesk);
                // Reads that desk's template type. A missing row or a NULL keeps templateType at
                // 0, so the request argument decides instead.
                object tmpValue = ADODataManager.ExecuteScalar("SELECT templateType FROM kasadmin.orgServDeskDefn WHERE REF=@serviceDeskName", CommandType.Text);
                if (tmpValue != null && tmpValue != System.DBNull.Value)
                {
                    templateType = Convert.ToInt32(tmpValue);
                }
                ADODataManager.ClearParameterCache();
            }

            // if the table didn't match any service desk definitions then use the outer context
            if (templateType == 0)
            {
                // For example, the argument "3" gives template type 3, which maps to Request
                // below. A non-integer argument throws.
                if (!int.TryParse(base.InteractionDialogRequest.argument, out templateType))
                {
                    throw new ArgumentException("The request from Presentation Services specified an argument that was not an integer value required for the service desk type");
                }
            }
            
            // Template type 2 maps to Problem and 3 to Request. Every other value, including 1,
            // maps to Incident.
            if (templateType == 2)
            {
                serviceDeskType = ServiceDeskType.Problem;
            }
            else if (templateType == 3)
            {
                serviceDeskType = ServiceDeskType.Request;
            }
            else
            {
                serviceDeskType = ServiceDeskType.Incident;
            }

            ADODataManager.AddParameter("@TemplateType", SqlDbType.Int, ParameterDirection.Input, 0, templateType);
            ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, base.PartitionID);
            ADODataManager.AddParameter("@SessionId", SqlDbType.Decimal, ParameterDirection.Input, 26, base.SessionID);
            ADODataManager.AddParameter("@ScopeId", SqlDbType.Decimal, ParameterDirection.Input, 26, base.CurrentScopeID);
            // Org servicedesk definition also has a field for the template type
            List<Item> serviceDeskList = new List<Item>();
            // Filters by template type and partition, and keeps only the desks for which
            // fn_ScopeCanAccessSD returns 1 for this session and scope.
            sqlCmd = "SELECT * FROM kasadmin.vbo_OrgServDeskDefns_List WHERE templateType=@TemplateType AND PartitionId=@PartitionId AND 1=dbo.fn_ScopeCanAccessSD(@SessionId, @ScopeId, REF, PartitionId)";

            using (SqlDataReader reader = ADODataManager.ExecuteDataReader(sqlCmd, CommandType.Text))
            {
                
                // ref is a simple blob of text.
                try
                {
                    // GetOrdinal throws when the column is missing. The catch turns that into -1,
                    // which turns off default detection from the rows.
                    defColumn = reader.GetOrdinal("org_serv_desk_default");
                }
                catch
                {
                    defColumn = -1;
                }

                while (reader.Read())
                {
                    Item value = new Item();
                    // Each item uses the desk's ref as both its display name and its value.
                    value.Name = (string)reader["ref"];
                    value.Value = value.Name;
                    // Only the first row flagged "Y" becomes the default, and only when the admin
                    // filter gave none. Once the default is set, later flagged rows cannot replace
                    // it.
                    if (defaultServiceDesk == null && defColumn >= 0)
                    {
                        if (!(reader.IsDBNull(defColumn)) && reader.GetString(defColumn) == "Y")
                        {
                            defaultServiceDesk = value.Name;
                        }
                    }
                    serviceDeskList.Add(value);
                }
                reader.Close();
            }

            // Closes the private connection opened at the start of this method.
            ADODataManager.CloseConnection();
            return serviceDeskList.ToArray();
        }
        /// <summary>
        /// Returns incident numbers from one of two places. A context-screen argument wins;
        /// otherwise the active marked object is used. Returns null only when neither is present.
        /// </summary>
        public string[] GetSelectedIncidents()
        {
            string[] incidents;
            // this is used from context screen data being handed over. 
            Object iChoice = GetActionArgument("chosenFromContextScreen", typeof(DataObject));
            if (iChoice != null)
            {
                DataObject conchoice = (DataObject)iChoice;
                string[] items = new string[conchoice.DataRecord.Count];
                int i = 0;

                foreach (Pridavex.Model.Interaction.DataRecord actTable in conchoice.DataRecord)
                {
                    string value = actTable.GetStringField("IncidentRef");
                    items[i] = value;
                    i++;
                }
                incidents = items;
            }
            else
            {
                // batch operations with a list belonging to this record.
                MarkedObject mo = GetActiveMarkedObject();
                // With no active marked object there is nothing to read, so null is returned.
                // Process tells this null apart from an empty array.
                if (mo == null)
                {
                    return null;
                }

                // NOTE: these two lines had been removed but they are required for subsequent drilldowns
                // we could use the mark method we already use above for context screen passing to mark the table properly for later use (someday)
                //
                FilterParameterHost filterHost = new FilterParameterHost(this.GetDataPlugin);
                // The marked items are read through a filter host built on the data plugin, not on
                // this object.
                incidents = GetMarkedItems(mo.objectName, filterHost);
            }
            return incidents;
        }

        /// <summary>
        /// Gets an incident from the incident number e.g. by the incident number of SD-1234 to retrieve all information 
        /// about the incident
        /// </summary>
        /// <param name="incidentNumber">Ticket Id e.g. SD-1</param>
        /// <returns></returns>
        public Pridavex.Model.ServiceDesk.Incident GetIncident(string incidentNumber, bool LoadServiceDesk)
        {
            // Delegates to a new rGetIncident. LoadServiceDesk is passed through unchanged.
            rGetIncident request = new rGetIncident(this);
            return request.GetIncident(incidentNumber, LoadServiceDesk);
        }
        public Pridavex.Model.ServiceDesk.Incident GetIncident(decimal incidentID, bool LoadServiceDesk)
        {
            // Same as the overload above, but looks the incident up by its numeric ID.
            rGetIncident request = new rGetIncident(this);
            return request.GetIncident(incidentID, LoadServiceDesk);
        }

        /// <summary>
        /// Strips invalid XML characters from the description, summary, resolution note and every
        /// note's text. This changes the caller's incident object before it is created, and the
        /// number the create call returns is recorded.
        /// </summary>
        public Pridavex.Model.ServiceDesk.CreateIncidentResponse CreateIncident(Pridavex.Model.ServiceDesk.Incident incident)
        {
            Stopwatch overallInteractionSW = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.BasicPerformance, this.PartitionID))
            {
                overallInteractionSW = new Stopwatch();
                overallInteractionSW.Start();
            }

            rCreateIncident request = new rCreateIncident(this);
            (incident as IncidentSummary).Description = CommonFunctions.RemoveInvalidXMLChars((incident as IncidentSummary).Description);
            incident.ResolutionNote = CommonFunctions.RemoveInvalidXMLChars(incident.ResolutionNote);
            (incident as IncidentSummary).Summary = CommonFunctions.RemoveInvalidXMLChars((incident as IncidentSummary).Summary);

            if (incident.Notes != null)
            {
                foreach (Note note in incident.Notes)
                {
                    note.Text = CommonFunctions.RemoveInvalidXMLChars(note.Text);
                }
            }


            // The second argument is true when the incident already carries a number.
            var response = request.CreateIncident(incident, !string.IsNullOrEmpty((incident as IncidentSummary).IncidentNumber));
            // Kept so that GenerateResponse can mark the new ticket when the dialog closes.
            newTicketID = response.IncidentNumber;
            if (overallInteractionSW != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.BasicPerformance, this.PartitionID, "IncidentEntryCore::CreateIncident  '{0}'", overallInteractionSW.Elapsed);
            }

            return response;
        }

        /// <summary>
        /// Cleans the text fields the same way CreateIncident does, then updates the incident.
        /// ticketDeleted comes from the update request.
        /// </summary>
        public void UpdateIncident(Pridavex.Model.ServiceDesk.Incident incident, out bool ticketDeleted, string NoteToDeleteString)
        {

            Stopwatch overallInteractionSW = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.BasicPerformance, this.PartitionID))
            {
                overallInteractionSW = new Stopwatch();
                overallInteractionSW.Start();
            }

            (incident as IncidentSummary).Description = CommonFunctions.RemoveInvalidXMLChars((incident as IncidentSummary).Description);
            incident.ResolutionNote = CommonFunctions.RemoveInvalidXMLChars(incident.ResolutionNote);
            (incident as IncidentSummary).Summary = CommonFunctions.RemoveInvalidXMLChars((incident as IncidentSummary).Summary);

            if (incident.Notes != null)
            {
                foreach (Note note in incident.Notes)
                {
                    note.Text = CommonFunctions.RemoveInvalidXMLChars(note.Text);
                }
            }

            rUpdateIncident request = new rUpdateIncident(this);
            if (!string.IsNullOrEmpty(NoteToDeleteString))
            {
                // Any requested time-tracking deletion is sent as a message before the incident
                // update runs.
                request.SendMessage(NoteToDeleteString, "MaintServDesk", "Pridavex.ServiceDesk.Core", "DeleteTimeTrackingEntries");
            }
            request.UpdateIncident(incident, out ticketDeleted);
            // Closes the inherited connection after the update, so any later query on
            // ADODataManager in this request runs after that close.
            ADODataManager.CloseConnection();
            if (overallInteractionSW != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.BasicPerformance, this.PartitionID, "IncidentEntryCore::UpdateIncident  '{0}'", overallInteractionSW.Elapsed);
            }
        }

        public string CurrentUserName
        {
            get
            {
                // Returns null when there is no user ID (0).
                return UserID != 0 ? UserName : null;
            }
        }
        public int AdminID
        {
            get
            {
                // The admin ID is the same number as the user ID.
                return UserID;
            }
        }
        public int HermesLangID
        {
            get
            {
                // Returns the language ID from the current request's Hermes header.
                return hermes.HermesHeader.langId;
            }
        }
        public string CurrentUserEmail
        {
            get
            {
                string @return;
                if (UserID == 0)
                {
                    @return = null;
                }
                else
                {
                    // Looks up the email by the current user name with a private DataManager. Only
                    // the first matching row is used, and null is returned when there is none.
                    DataManager ADODataManager = new DataManager(CommonStrings.ApplicationName, false);
                    ADODataManager.AddParameter("@name", SqlDbType.VarChar, ParameterDirection.Input, 100, CurrentUserName);

                    using (SqlDataReader actpg = ADODataManager.ExecuteDataReader("SELECT adminEmail from adminDefaults WHERE adminName=@name", CommandType.Text))
                    {
                        if (actpg.Read())
                        {
                            @return = actpg.GetString(0);
                        }
                        else
                        {
                            @return = null;
                        }
                        actpg.Close();
                    }
                    ADODataManager.CloseConnection();
                }
                return @return;
            }
        }

        public SelectedMachine CurrentMachine
        {
            get
            {
                SelectedMachine @return;
                // The machine lookup runs only when UserID is 0. Any non-zero user gets null.
                if (UserID != 0)
                {
                    @return = null;
                }
                else
                {
                    ADODataManager.AddParameter("@sessionID", SqlDbType.Int, ParameterDirection.Input, 16, SessionID);
                    // Joins this app session to its machine by display name and then to that
                    // machine's group. The first row gives the agent guid and display name for the
                    // machine, and the group guid and name for the group. With no row, the result
                    // is null.
                    using (SqlDataReader reader = ADODataManager.ExecuteDataReader("SELECT agentGuid, displayName, machGroup.machGroupGuid, machGroup.groupName FROM machNameTab INNER JOIN appSession ON appSession.machineIdFil=machNameTab.displayName INNER JOIN machGroup ON machNameTab.machGroupGuid=machGroup.machGroupGuid WHERE appSessionId=@sessionID", CommandType.Text))
                    {
                        if (reader.Read())
                        {
                            @return = new SelectedMachine();
                            @return.Machine = new Pridavex.Model.Interaction.MachineRefItem();
                            @return.Machine.id = reader.GetDecimal(0);
                            @return.Machine.@ref = reader.GetString(1);
                            @return.MachineGroup = new Pridavex.Model.Interaction.MachineRefItem();
                            @return.MachineGroup.id = reader.GetDecimal(2);
                            @return.MachineGroup.@ref = reader.GetString(3);
                        }
                        else
                        {
                            @return = null;
                        }
                        reader.Close();
                    }
                    ADODataManager.ClearParameterCache();
                }
                return @return;
            }
        }

        public SubmitterInfo SubmitterInfo
        {
            get
            {
                // The cache is cleared first so that parameters left over from earlier calls do
                // not reach the stored procedure.
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@sessionID", SqlDbType.Decimal, ParameterDirection.Input, 26, SessionID);

                SubmitterInfo submitter;

                using (SqlDataReader source = ADODataManager.ExecuteDataReader("kasadmin.sp_GetSubmitterInfo", CommandType.StoredProcedure))
                {
                    using (SafeDataReader reader = new SafeDataReader(source))
                    {
                        // SubmitterInfo fills itself from the stored procedure's rows, read
                        // through SafeDataReader.
                        submitter = new SubmitterInfo(reader);
                    }
                }

                // If the procedure found no contact and the request comes from
                // OrganizationTickets, a contact is taken from the ContactList view. The view is
                // filtered by the first marked organization's ID.
                if (submitter.Contact == null && base.InteractionDialogRequest.activeObjectName.Equals("OrganizationTickets"))
                {
                    string[] orgIDs = this.GetMarkedItems("OrganizationsList");
                    FilterParameterHost parameterHost = new FilterParameterHost(this);
                    ViewDocument doc = ViewDocument.Create("ContactList", parameterHost, base.CurrentRoleName);
                    FilterInstance custfilterInstance = new FilterInstance();
                    custfilterInstance.AddField("keyField", orgIDs[0]);

                    using (SqlDataReader actpg = doc.ExecuteQuery(parameterHost, custfilterInstance, 1, null))
                    {
                        // Only the first row is used. The organization part is always filled,
                        // while the staff name, phone and email are set only when their columns
                        // are not NULL.
                        if (actpg.Read())
                        {
                            submitter.Contact = new SelectedContact();
                            submitter.Contact.Organization = new Pridavex.Model.ServiceDesk.RefItem();
                            submitter.Contact.Organization.id = (decimal)actpg["OrganizationID"];
                            submitter.Contact.Organization.@ref = (string)actpg["OrgRef"];
                            submitter.Contact.Organization.Value = (string)actpg["OrgName"];

                            // The ordinal variable is reused for the phone and email columns.
                            int orgStaffIDOrdinal = actpg.GetOrdinal("OrgStaffID");
                            if (!actpg.IsDBNull(orgStaffIDOrdinal))
                            {
                                submitter.Contact.ContactName = new Pridavex.Model.ServiceDesk.RefItem();
                                submitter.Contact.ContactName.id = actpg.GetDecimal(orgStaffIDOrdinal);
                                submitter.Contact.ContactName.@ref = (string)actpg["ref"];
                                submitter.Contact.ContactName.Value = (string)actpg["StaffFullName"];

                                orgStaffIDOrdinal = actpg.GetOrdinal("phoneNumber");
                                if (!actpg.IsDBNull(orgStaffIDOrdinal))
                                {
                                    submitter.Contact.PhoneNumber = actpg.GetString(orgStaffIDOrdinal);
                                }

                                orgStaffIDOrdinal = actpg.GetOrdinal("emailAddress");
                                if (!actpg.IsDBNull(orgStaffIDOrdinal))
                                {
                                    submitter.Contact.EmailAddress = actpg.GetString(orgStaffIDOrdinal);
                                }

                            }
                        }
                    }
                }
                ADODataManager.ClearParameterCache();

                return submitter;
            }
        }

        // WorkOrder Details - Service Billing Methods
        public bool IsServiceBillingInstalled()
        {
            // The first call reads the partner app row for this partition and caches the result.
            // If there are several rows, the last one wins. If there are none, both strings stay
            // empty and the result is false.
            if (isServiceBillingInstalled == null)
            {
                string activatedFlag = "";
                string status = "";

                ADODataManager.ClearParameterCache();
                // 42 - ServiceBilling PluginId
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, base.PartitionID);
                using (SqlDataReader actpg = ADODataManager.ExecuteDataReader("SELECT activatedFlag, status FROM dbo.partnerApp WHERE partitionId=@PartitionID AND id=42", CommandType.Text))
                {
                    while (actpg.Read())
                    {
                        activatedFlag = (string)actpg["activatedFlag"];
                        status = (string)actpg["status"];
                    }
                    actpg.Close();
                }

                // Billing counts as installed only when the status is exactly "Installed" and the
                // activated flag is exactly "Y".
                isServiceBillingInstalled = status.Equals("Installed") && activatedFlag.Equals("Y");
            }

            return (bool)isServiceBillingInstalled;
        }


        /// <summary>
        /// Returns null when billing is not installed, when the org ref is empty, when no
        /// non-archived customer row exists, or when the customer has no work orders with a
        /// non-zero ID. isCustomer is true whenever the customer row was found, even if no work
        /// orders come back.
        /// </summary>
        public Pridavex.Model.ServiceDesk.RefItem[] GetWorkOrdersFromOrg(string OrganizationRef, out bool isCustomer)
        {
            isCustomer = false;

            if (IsServiceBillingInstalled())
            {
                if (String.IsNullOrEmpty(OrganizationRef))
                {
                    return null;
                }

                List<Pridavex.Model.ServiceDesk.RefItem> workOrdersList = null;
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, base.PartitionID);
                ADODataManager.AddParameter("@OrganizationRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, OrganizationRef);
                // Finds the non-archived customer row for the org ref in this partition. With no
                // row the result is null, and the work-order query is skipped.
                object customerId = ADODataManager.ExecuteScalar(
                    "SELECT CustomerId FROM PSA.Customer c INNER JOIN kasadmin.org o ON c.orgid=o.id WHERE o.ref=@OrganizationRef AND o.partitionId=@PartitionID and c.Archived = 0",
                    CommandType.Text);
                if (customerId != null)
                {
                    isCustomer = true;
                    workOrdersList = new List<Pridavex.Model.ServiceDesk.RefItem>();
                    decimal ciValue = (decimal)customerId;
                    ADODataManager.AddParameter("@CustomerId", SqlDbType.Decimal, ParameterDirection.Input, 26, ciValue);
                    using (SqlDataReader dbReader = ADODataManager.ExecuteDataReader("SELECT * FROM KSB.fn_GetWorkOrders(@CustomerId)", CommandType.Text))
                    {
                        while (dbReader.Read())
                        {
                            Pridavex.Model.ServiceDesk.RefItem item = new Pridavex.Model.ServiceDesk.RefItem();
                            item.id = (decimal)dbReader["id"];
                            // Rows whose id is 0 are left out of the list.
                            if (item.id != 0)
                            {
                                item.@ref = (string)dbReader["WorkOrderNumber"];
                                item.Value = (string)dbReader["WorkOrderName"];
                                item.description = (string)dbReader["Description"];
                                workOrdersList.Add(item);
                            }

                        }
                        dbReader.Close();
                    }
                }
                ADODataManager.ClearParameterCache();
                // An empty list is returned as null, not as an empty array.
                if (workOrdersList != null && workOrdersList.Count > 0)
                {
                    Pridavex.Model.ServiceDesk.RefItem[] resultList = workOrdersList.ToArray();
                    return resultList;
                }
            }

            return null;
        }

        public ResourceType[] GetResourceTypesForUser(string OrganizationId)
        {
            // Without billing there are no resource types, so the result is null.
            if (!IsServiceBillingInstalled())
            {
                return null;
            }

            return ResourceType.GetResourceTypes(ADODataManager, PartitionID, OrganizationId);
        }

        public ActivityType[] GetActivityTypes()
        {
            // Returns null without billing. Otherwise the session ID is parsed as a decimal, which
            // throws on a non-numeric session string.
            if (!IsServiceBillingInstalled())
            {
                return null;
            }

            return ActivityType.GetActivityTypes(ADODataManager, decimal.Parse(SessionID));
        }

        public WorkOrderDetails GetWorkOrder(decimal id)
        {
            // Loads the work order details by numeric ID for this session.
            return WorkOrderDetails.GetWorkOrderDetails(ADODataManager, decimal.Parse(SessionID), id);
        }

        public WorkOrderDetails GetWorkOrder(string workOrderNumber)
        {
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@workOrderNumber", SqlDbType.NVarChar, ParameterDirection.Input, 100, workOrderNumber);
            ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            // First turns the work order number into an ID within this partition. A missing row or
            // a NULL makes the method return null.
            Object workOrderID = ADODataManager.ExecuteScalar("SELECT ID FROM ksb.WorkOrders WHERE workOrderNumber=@workOrderNumber AND partitionID=@partitionID", CommandType.Text);
            ADODataManager.ClearParameterCache();
            if (workOrderID == null || workOrderID == System.DBNull.Value)
            {
                return null;
            }

            return WorkOrderDetails.GetWorkOrderDetails(ADODataManager, decimal.Parse(SessionID), (decimal)workOrderID);
        }
        /// <summary>
        /// Reads one permission column, named by permissionFlag, from the role permission row for
        /// this desk, current role and partition. It returns an empty string when no row matches,
        /// and a NULL value also becomes empty through DBNull's ToString.
        /// </summary>
        public string GetRolePermissionInfo(decimal serviceDeskID, string permissionFlag)
        {
            string returnValue = "";

            // The flag is placed into the query text as a column name, so only identifiers are
            // accepted: a letter or underscore, then letters, digits or underscores. Anything else
            // returns the empty string without a query.
            if (string.IsNullOrEmpty(permissionFlag) || !System.Text.RegularExpressions.Regex.IsMatch(permissionFlag, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                return returnValue;
            }

            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@serviceDeskID", SqlDbType.Decimal, ParameterDirection.Input, 26, serviceDeskID);
            // The role ID is passed as text.
            ADODataManager.AddParameter("@adminRoleID", SqlDbType.NVarChar, ParameterDirection.Input, 100, CurrentRoleID.ToString());
            ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);            

            Object _sqlReturnValue = ADODataManager.ExecuteScalar("SELECT " + permissionFlag + " FROM kasadmin.SDRolePermission WHERE orgServDeskDefnFK=@serviceDeskID AND adminGroupId=@adminRoleID AND partitionID=@partitionID", 
                CommandType.Text);
            if (_sqlReturnValue != null)
            {
                returnValue = _sqlReturnValue.ToString();
            }

            return returnValue;
        }

        /**
         * This is a Hack, because we changed the bo_SDTaskStatus_List to return ref as Pending or Complete, this
         * a closed task is one that has a status with this ref in kasadmin.sdTaskStatus.codeRef that is not "" in the view
         */
        public string GetTaskStatusCodeRef(string sTaskStatusRef)
        {
            // Returns the codeRef for the status ref in this partition. When no row matches, the
            // result is an empty string.
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@TaskStatusRef", SqlDbType.NVarChar, ParameterDirection.Input, 26, sTaskStatusRef);
            ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);

            Object _sql2ReturnValue = ADODataManager.ExecuteScalar("SELECT codeRef FROM kasadmin.sdTaskStatus WHERE ref=@TaskStatusRef AND partitionID=@partitionID",
                CommandType.Text);

            if (_sql2ReturnValue != null)
            {
                string sReturnValue = _sql2ReturnValue.ToString();
                return sReturnValue;
            }

            return string.Empty;
        }
        public string GetTaskAssignees(string sTaskID)
        {
            ADODataManager.ClearParameterCache();
            // The task ID is sent as text to fn_GetTaskAssignees, and a null scalar result becomes
            // an empty string.
            ADODataManager.AddParameter("@TaskID", SqlDbType.NVarChar, ParameterDirection.Input, 26, sTaskID);

            // We assume all tasks are assigned to only one person.
            Object _sql2ReturnValue = ADODataManager.ExecuteScalar("SELECT kasadmin.fn_GetTaskAssignees(@TaskID)",
                CommandType.Text);

            if (_sql2ReturnValue != null)
            {
                string sReturnValue = _sql2ReturnValue.ToString();
                return sReturnValue;
            }

            return string.Empty;
        }

       public bool GetTaskNotes(string sTaskID) {
             // ExecuteScalar gives the first column of the first row, or null when there are no
             // rows. So the result is true when any activity row exists for the task, even one
             // whose first column is NULL.
             ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@TaskID", SqlDbType.NVarChar, ParameterDirection.Input, 26, sTaskID);

             Object _sql2ReturnValue = ADODataManager.ExecuteScalar("SELECT * FROM kasadmin.SDIncidentActivity WHERE sdTaskDetailFK=@TaskID",
                 CommandType.Text);

            if (_sql2ReturnValue != null) {
                return true;
            }
                
            return false;

        }
       public void RecordSessionTimer(string IncidentId, string SessionTimerId)
       {
           // Stores the incident ID as the name and the timer ID as the value in tempData, the
           // same table the cancel path writes to, with a fixed far-off expiry.
           ADODataManager.AddParameter("@key", SqlDbType.NVarChar, ParameterDirection.Input, 100, IncidentId);
           ADODataManager.AddParameter("@value", SqlDbType.NVarChar, ParameterDirection.Input, 100, SessionTimerId);
           ADODataManager.ExecuteNonQuery("INSERT INTO tempData (tempName, tempValue, expireTemp) VALUES (@key, @value, '12/31/2099')", CommandType.Text);
           ADODataManager.ClearParameterCache();
       }

        #endregion

        #region IIncidentHost Members

        decimal IIncidentHost.PartitionID
        {
            // Exposes the inherited partition ID through the host interface.
            get { return PartitionID; }
        }

        string IIncidentHost.SessionID
        {
            // Exposes the inherited session ID through the host interface.
            get { return SessionID; }
        }

        int IIncidentHost.LanguageID
        {
            // Exposes the request's Hermes language as the host's language ID.
            get { return hermes.HermesHeader.langId; }
        }

        string IIncidentHost.HermesPrivateSession
        {
            get
            {
                return hermes.HermesHeader.PrivateSession;
            }
            set
            {
                // The setter cuts off everything from the last "||SD=" marker and then appends the
                // value. For example, "abc||SD=Old" set to "||SD=New" becomes "abc||SD=New". With
                // no marker the value is simply appended, and a null header becomes the value
                // itself.
                if (hermes.HermesHeader.PrivateSession != null &&
                    hermes.HermesHeader.PrivateSession.IndexOf("||SD=") >= 0)
                {
                    hermes.HermesHeader.PrivateSession =
                        hermes.HermesHeader.PrivateSession.Remove(
                        hermes.HermesHeader.PrivateSession.LastIndexOf("||SD="));
                }
                hermes.HermesHeader.PrivateSession += value;
            }
        }

        public string GetNoteTemplate(string name)
        {
            string @return;
            // Reads the response template body by ref and partition with a private DataManager. It
            // returns null when there is no match and closes the connection afterwards.
            DataManager ADODataManager = new DataManager(CommonStrings.ApplicationName, false);
            ADODataManager.AddParameter("@name", SqlDbType.VarChar, ParameterDirection.Input, 100, name);
            ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            
            using (SqlDataReader actpg = ADODataManager.ExecuteDataReader("SELECT body from kasadmin.SDResponseTemplate WHERE REF=@name AND PartitionID=@PartitionID", CommandType.Text))
            {
                if (actpg.Read())
                {
                    @return = actpg.GetString(0);
                }
                else
                {
                    @return = null;
                }
                actpg.Close();
            }
            ADODataManager.CloseConnection();
            return @return;
        }

        /// <summary>
        /// Returns the first interactive input whose name matches, ignoring case, deserialized as
        /// type t. It returns null when there are no inputs or no match. Callers cast the result
        /// themselves.
        /// </summary>
        public object GetActionArgument(string name, System.Type t)
        {
            object value = null;
            
            if (InteractionDialogRequest.InteractiveInput != null)
            {
                InteractiveObject argObject = null;
                IEnumerator argEnum = InteractionDialogRequest.InteractiveInput.GetEnumerator();
                // The loop stops at the first match, so later inputs with the same name are
                // ignored.
                while (argObject == null && argEnum.MoveNext())
                {
                    InteractiveObject actObject = (InteractiveObject)argEnum.Current;
                    if (actObject.name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        argObject = actObject;
                    }
                }

                if (argObject != null)
                {
                    XmlSerializer serializer = t.GetXmlSerializer();
                    XmlReader reader = new XmlNodeReader(argObject.Any);
                    value = serializer.Deserialize(reader);
                }
            }
            return value;
        }

        /// <summary>
        /// Copies the IDs of the marked object named fieldName. It returns null when there is no
        /// such object, and an empty array when the object has no IDs.
        /// </summary>
        public string[] GetMarkedObjects(string fieldName)
        {
            List<string> list = null;

            MarkedObject argList = GetMarkedObject(fieldName);
            if (argList != null)
            {
                if (list == null)
                {
                    list = new List<string>();
                }

                foreach (string id in argList.ID)
                {
                    list.Add(id);
                }
            }

            if (list == null)
            {
                return null;
            }

            return list.ToArray();
        }
        /// <summary>
        /// Builds a split request from the incident number and the note ID and passes it to a new
        /// rSplitIncident.
        /// </summary>
        public void SplitIncident(string incidentNumber, decimal noteID)
        {
            SplitIncidentRequest request = new SplitIncidentRequest();
            request.IncidentNumber = incidentNumber;
            request.NoteID = noteID;
            rSplitIncident updReq = new rSplitIncident(this);
            updReq.SplitIncident(request);
        }
        

        public void SetTicketStatus(string ticketNumber, Pridavex.Model.ServiceDesk.TicketStatus ticketStatus)
        {
            // Only runs when UserID is not 0; otherwise it does nothing.
            if (UserID != 0)
            {
                SetTicketStatusRequest request = new SetTicketStatusRequest();
                request.IncidentNumber = ticketNumber;
                request.TicketStatus = ticketStatus;
                rSetTicketStatus updReq = new rSetTicketStatus(this);
                updReq.SetTicketStatus(request);
            }
        }
       
        #region Form Rendering API

        /// <summary>
        /// Only a missing file gives null. Any other error from FormManager goes up to the caller.
        /// </summary>
        public FormManager LoadForm(string fileName)
        {
            FormManager theForm;
            try
            {
                FilterParameterHost parameterHost = new FilterParameterHost(this);
                theForm = new FormManager(fileName, parameterHost);
            }
            catch (System.IO.FileNotFoundException)
            {
                theForm = null;
            }
            return theForm;
        }

        string IIncidentHost.GetMessage(string key)
        {
            if (messages == null)
            {
                // The message file is loaded for the language of the first call. Later calls reuse
                // it, even if a later request uses another language.
                messages = new MessageMap("IncidentEntryErrors.xml", hermes.HermesHeader.langId);
            }
            return messages.GetMessage(key);
        }

        /// <summary>
        /// Null values are skipped. Each other value is serialized with its runtime type, and the
        /// XML root is stored as a named output. Outputs are only appended, so repeated names
        /// appear more than once, and GenerateResponse sends them all.
        /// </summary>
        public void SerializeOutput(string name, object value)
        {
            if (value != null)
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNodeWriter writer = new XmlNodeWriter(xmlDoc, false);
                XmlSerializer serializer = value.GetType().GetXmlSerializer();
                serializer.Serialize(writer, value);

                InteractiveObject io = new InteractiveObject();
                io.name = name;
                io.Any = xmlDoc.DocumentElement;

                if (ioc == null)
                {
                    ioc = new InteractiveObjectCollection();
                }

                ioc.Add(io);
            }
        }
        #endregion
        /// <summary>
        /// Returns the status code from the CASE below for the machine. -999 means no users row,
        /// and 0 means offline. 11, 12, 21 and 22 cover online and idle combined with whether a
        /// login name is present. 198 means suspended, and otherwise the value is online plus idle.
        /// With no row it returns 199 and an empty badge.
        /// </summary>
        public int GetAgentStatus(decimal machineID, out string _badgeId_)
        {
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@agentGuid", SqlDbType.NVarChar, ParameterDirection.Input, 26, machineID);
            ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            string sql = @"SELECT CASE
			                WHEN u.agentGuid IS NULL THEN -999
			                WHEN ISNULL(t.[online],199)=0 THEN 0
			                WHEN t.[online]=1 AND ISNULL(t.[idle],0)=0 AND ISNULL(i.loginName, '') <> '' THEN 11
			                WHEN t.[online]=1 AND ISNULL(t.[idle],0)=0 AND ISNULL(i.loginName, '') = '' THEN 12
			                WHEN t.[online]=1 AND t.[idle]=1 AND ISNULL(i.loginName, '') <> '' THEN 21
			                WHEN t.[online]=1 AND t.[idle]=1 AND ISNULL(i.loginName, '') = '' THEN 22
			                WHEN ISNULL(u.suspendAgent,0)=1 THEN 198
			                ELSE (ISNULL(t.[online],199)+ISNULL(t.idle,0))
			                END AS online, IsNUll(u.showToolTip, 0) as _badgeId_
			                    FROM machNameTab m
			                    LEFT JOIN users u WITH (NOLOCK) ON m.agentGuid = u.agentGuid
			                LEFT OUTER JOIN userIpInfo i WITH (NOLOCK) ON u.agentGuid=i.agentGuid
			                LEFT OUTER JOIN agentState t WITH (NOLOCK) ON u.agentGuid=t.agentGuid
			                where m.agentGuid = @agentGuid";

            SqlDataReader reader = ADODataManager.ExecuteDataReader(sql, CommandType.Text);
            Int32 returnValue = 199; // kResult.unknown
            _badgeId_ = "";
            // Only the first row is read, and the loop breaks after it.
            while (reader.Read())
            {
                returnValue = (Int32)reader["online"];
                // The badge comes from showToolTip, which the query turns into 0 when it is NULL.
                _badgeId_ = reader["_badgeId_"].ToString();
                break;
            }
            reader.Close();
            return returnValue; // kResult.unknown
        }

        public string FormatRelativeTime(DateTime when)
        {
            // A public pass-through that lets callers of this host reach the base class formatter.
            return base.FormatRelativeTime(when);
        }

        // centralized reference to semi-static settings used by SD such as number scales trigger values.
        public GlobalSettings GlobalSettings
        {
            get
            {
                // Built once on first access with the inherited data manager and this partition,
                // then reused.
                if (globalSettings == null)
                {
                    globalSettings = new GlobalSettings(ADODataManager, PartitionID);
                }

                return globalSettings;
            }
        }

        public GetIncidentList GetDataPlugin
        {
            get
            {
                if (pluginGetData == null)
                {
                    // Built on first use with this plugin as its host, so every caller in this
                    // request shares the same filter host and marked objects.
                    pluginGetData = new GetIncidentList(this);
                }

                return pluginGetData;
            }
        }

        #endregion
    }
}
