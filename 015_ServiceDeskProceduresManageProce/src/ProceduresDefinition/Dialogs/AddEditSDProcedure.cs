/*
 * Opens the add/edit dialog for a service desk procedure and passes the ids it needs to an
 * embedded flash editor. Dialog_Init works out the add/edit Mode. It reads the mode from the
 * controller name when the controller is entered, and otherwise from session state. Dialog_Return
 * stores the mode in session state under the same type-based key. XmlFile_Loaded relies on Mode to
 * decide whether the marked id is the node being edited or the parent folder for a new procedure.
 * It then writes those ids, the procedure type and the partition into the container's flashVars.
 */
using System;
using System.Linq;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.Dialogs;
using Pridavex.AppFoundation.Presentation;
using ServiceDesk.Procedures.Model;

namespace ServiceDesk.Procedures.ManageProcedures.ProceduresDefinition.Dialogs
{
    public class AddEditSDProcedure : AddEditDialog
    {
        #region Fields

        //the controller name in which if  is defined will set the edit mode
        public const string EditControllerName = "edit";
        public const string AddControllerName = "new";

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AddEditSDProcedure()
         {
                DialogFileName = @"ServiceDesk\ManageProcedures\ProceduresDefinition\Dialogs\XML\AddEditSDProcedureDialogScreen.xml";
         }

        #endregion

        #region Methods

        protected override void Dialog_Init()
        {
            // The base initialization runs first, so InteractionRequest is available to the checks
            // below.
            base.Dialog_Init();

            if (this.InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.ENTER_CONTROLLER_REQUEST)
            {
                //Recive controller name from request
                if (this.InteractionRequest.activeController.ToLower().Contains(EditControllerName))
                    Mode = AddEditMode.Edit;
                else
                    Mode = AddEditMode.Add;
            }
            //on init controller we load mode values from Session State
            else
            {
                
                // The key is the full type name plus "_Mode", which must match the key
                // Dialog_Return writes, or the stored mode is not found.
                Mode = InteractiveObjects.FindValue<AddEditDialog.AddEditMode>(this.GetType().FullName + "_Mode");
            }
        }

        protected override void Dialog_Return()
        {
            // The mode is saved only when there is a response and this request entered the
            // controller, so later requests can restore it in Dialog_Init.
            if (Response != null)
            {
                if (InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.ENTER_CONTROLLER_REQUEST)
                {
                    //store mode values in case of the return is destination type controller
                    InteractiveObjects.Add(this.GetType().FullName + "_Mode", this.Mode);
                }
            }

            //end interaction
            base.Dialog_Return();
        }

        protected override void XmlFile_Loaded()
        {
            base.XmlFile_Loaded();

            //Get the marked folder Id from the marked object
            MarkedObject mo = null;
            ProcedureType procedureType = ProcedureType.SHARED_CS;
            // The lists are probed in a fixed order and the first marked one wins; procedureType
            // is reassigned with each probe, so it names the list that matched. For example, if
            // only the RecDup list is marked, the type ends as AUDIT_PROCEDURE. If none of the
            // earlier lists match, the type is left as SHARED_SCHEDULED.
            mo = MarkedObjects.Find("sbo_treePresFieldMapProcedures_List");
            if (mo == null)
            {
                mo = MarkedObjects.Find("sbo_treePresNoteProcedures_List");
                procedureType = ProcedureType.SHARED_DS;
                if (mo == null)
                {
                    mo = MarkedObjects.Find("sbo_treePresRecDupProcedures_List");
                    procedureType = ProcedureType.AUDIT_PROCEDURE;
                    if (mo == null)
                    {
                        mo = MarkedObjects.Find("sbo_treePresRecMapProcedures_List");
                        procedureType = ProcedureType.RECONSIDERATION_PROCEDURE;
                        if (mo == null)
                        {
                            mo = MarkedObjects.Find("sbo_treePresGoalProcedures_List");
                            procedureType = ProcedureType.GOAL_PROCEDURE;
                            if (mo == null)
                            {
                                mo = MarkedObjects.Find("sbo_treePresEscProcedures_List");
                                procedureType = ProcedureType.ESCALATION_PROCEDURE;
                                if (mo == null)
                                {
                                    mo = MarkedObjects.Find("sbo_treePresSharedSDProcedures_List");
                                    procedureType = ProcedureType.SHARED_SCHEDULED;
                                }
                            }
                        }
                    }
                }
            }

            string folderId = "";//only need in edit mode
            string parentId = "";//only need in add mode
            // Only the first id of the marked object is used; the unused id stays an empty string
            // in flashVars.
            if (Mode == AddEditMode.Edit)
            {
                folderId = mo.ID[0];
            }
            else
            {
                parentId = mo.ID[0];
            }

            //Send the launch ids to the flash container
            ViewFlashContainer ctr = Controls.Find<ViewFlashContainer>("AddEditSDProcedure");
            
            if (ctr != null)
            {
                // The values are concatenated into an object literal; procedureType.ToString()
                // gives the enum member name, e.g. initSDType:'GOAL_PROCEDURE'.
                ctr.flashVars = "{serverUrl:'/vsapres/Web20/providers/ServiceDeskProcedureProvider.ashx', userPrefsStateUrl:'/vsapres/web20/providers/stateprovider.ashx', logLevel :'debug', initSDType:'"+procedureType.ToString()+"', parentFolderId:'" + parentId + "', nodeId : '" + folderId + "', partitionId:'" + PartitionId + "' }";
            }
        }

        #endregion

        #region Handlers methods

        /// <summary>
        /// The attribute binds the "Save" action to a commit request.
        /// </summary>
        [InteractionControllerHandler("Save", KS_REQUEST_ACTION_CMD_TYPES.COMMIT_REQUEST)]
        protected void HandleSave()
        {
            
        }

        /// <summary>
        /// The attribute binds the "Cancel" action to an error-recover request.
        /// </summary>
        [InteractionControllerHandler("Cancel", KS_REQUEST_ACTION_CMD_TYPES.ERROR_RECOVER_REQUEST)]
        protected void HandleCancel()
        { }

        #endregion
    }

}
