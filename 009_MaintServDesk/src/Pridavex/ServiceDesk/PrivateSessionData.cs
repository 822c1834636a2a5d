using System;
using System.Data.SqlClient;
using System.Collections.Generic;

using Hermes;

using Pridavex.Model.CoreModels.Messaging;

using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;

using Pridavex.Application;
using ServiceDesk.Common;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Serializable state of the ticket being edited, carried across requests; the string fields
    /// start empty rather than null.
    /// </summary>
    [Serializable]
    public class PrivateSessionData 
    {
        public ServiceDeskDefinition ServiceDeskDefinition;

        public Incident CurrentIncident;

        public SelectedContact SelectedContact;

        public string[] SelectedIncidents;

        public RefItem[] ServiceDesks;

        public string sCurrentUserName;

        public string sOrgServDeskDefn;

        public bool sNewIncidentflag;

        public string sIncidentNo;

        public string sNewIncidentNo;

        /// <summary>
        /// Zero means no machine is chosen.
        /// </summary>
        public decimal dMachineID = 0;

        public string sSummary = "";

        public string sDescription = "";

        public string sSubmitterType = "";

        public string sSubmitterName = "";

        public string sSubmitterEmailAddr = "";

        public string sOrganization = "";

        public string sOrganizationID = "";

        public string sOrganizationAddress = "";

        public string sOrganizationAddressCity = "";

        public string sOrganizationAddressState = "";

        public string sOrganizationAddressZipCode = "";

        public string sOrganizationAddressCountry = "";

        public string sContactPhone = "";

        public string sContactEmail = "";

        public string sLocation = "";

        public string sStaff = "";

        public string sSubmitterPhone = "";

        public string sOwner = "";

        public string sAssignee = "";

        public string sMachineGroupID = "";

        public string sMachine = "";

        public string sIncidentDesc = "";

        public string sParticipant = "";

        public string sNote = "";

        public string sStatus = "";
        
        public string sCategory = "";

        public string sCategory2 = "";

        public string sCategory3 = "";

        public string sCategory4 = "";

        public string sCategory5 = "";

        public string sPriority = "";

        public string sSeverity = "";

        public string sStage = "";

        public string sSolutionType = "";

        /// <summary>
        /// Null means no hours were entered, which is different from zero hours worked.
        /// </summary>
        public decimal? dHoursWorked = null;
        
        public string sPartnerUser = "";

        public string sAdminAccess = ""; 
        
        public string sSolutionDesc = "";
       
        public bool bArchive;

        //Flag set for Hidden note         
        public bool bHiddenFlag;

        //Flag set for no notification         
        public bool bNoNotify;

        public bool bBillable = false;

        public DateTime dtStart;

        public StringDictionary CustomFieldValues; 

        public StringDictionary ToggledNotes;

        public List<RelatedIncident> IncidentsToLink;

        public DateTime dtCreate;

        public DateTime dtEdit;
        
        public DateTime dtClosed;

        public DateTime dtDueDate;

        public DateTime dtEscalation;

        public DateTime dtGoal;

        public DateTime dtPromised;

        public DateTime dtResolution;

        /// <summary>
        /// Starts as EditRequest; the view screen switches it to View as soon as the session data
        /// is created.
        /// </summary>
        public EditMode EditMode = EditMode.EditRequest;
       
        public string sNoteTemplate;

        public string sPolicy;

        public List<Note> NotesToAdd;

        public bool IsDirty;

        // The current user's access rights with regard to this object
        public AccessRights DefaultAccessRights;

        public string EditingTemplate;

        public List<TaskDetail> Tasks;
        
        public DateTime dtWorkPerformed;

        #region WorkOrder Stuff

        // This isn't in the database, but we calculate it based on the
        // workOrderID that we store in the database.  We keep it as
        // state so that anything which changes it can cause a repaint.        
        public WorkOrderDetails WorkOrder;

        public string ResourceType;
        public string ActivityType;
        public string WorkOrderNumber;
        public string WorkOrderLine;

        // These are suggestions carried from the WorkOrder.  We clear the
        // WorkOrder when anything happens which prevents the WorkOrder from
        // being stored, but we keep these around so that whether we "preserve"
        // the user's choice of WorkOrder is based solely on whether these values
        // still match the session.
        public decimal? BillRate;
        /// <summary>
        /// The override rate counts only while UseOverrideRate is true; otherwise BillRate or the
        /// line's default rate applies.
        /// </summary>
        public bool UseOverrideRate = false;
        public decimal OverrideRate;
        public bool ShowOnInvoice = false;
        public bool IsCustomer = false;

        #endregion

        /// <summary>
        /// Null when the ticket has no inventory asset.
        /// </summary>
        public decimal? InventoryAssetID;

        public string InventoryAssetName;
    }
}
