/*
 * Runs a fixed sequence of upgrade and repair steps for the service desk, driven by one partition
 * id taken from the request. Process does some steps directly through data providers and queues
 * others as messages or events to other handlers. Among the queued steps are HandleTemplateFiles
 * and HandleTicketCustomFieldMigration, both sent with "All". Each step has its own try/catch that
 * logs under the field PartitionId, so a failing step does not stop the later ones, and Process
 * always returns true. Some steps cover every partition with desks, others only the requested
 * partition, and a few run only when that partition is 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.Asset;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.CustomFieldsValues;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.IgnoreSubject;
using ServiceDesk.Common.DataAccess.OrgServDesk;
using ServiceDesk.Common.DataAccess.Orgs;
using ServiceDesk.Common.DataAccess.RolePermissions;
using ServiceDesk.Common.enums;
using ServiceDesk.Common.Managers;
using ServiceDesk.Common.Managers.ProcessEmail;

namespace ServiceDesk.Common
{
    public class HotfixEndpoint : TransactionGenericBase
    {
        private decimal PartitionId;

        public override bool Initialize()
        {
            // The request data must be a bare decimal partition id: "All" or any other text makes
            // Initialize throw.
            this.PartitionId = decimal.Parse(hermes.MTTransaction.Request.Data);

            return base.Initialize();
        }

        public override bool Process()
        {
            //RootOrg needs to be updated
            try
            {
                // UpdateRootOrg takes no partition, so it runs the same way whichever partition
                // was requested.
                OrgsDataProvider.UpdateRootOrg();
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error Updating RootOrg");
            }

            //Walk through the desks and send the transactions to "upload" view mappings 
            try
            {
                DataObject partitions = DesksDataProvider.GetPartitionsWithDesks();
                if (partitions != null)
                {
                    foreach (DataRecord partition in partitions.DataRecord)
                    {
                        // This local PartitionId hides the field inside the loop. The events carry
                        // the looped partition, while the catch below still logs the field's
                        // value.
                        decimal PartitionId = partition.FindValue<decimal>("partitionId",
                                                                              -1);

                        DataObject desks = DesksDataProvider.GetDesks(PartitionId);
                        foreach (DataRecord desk in desks.DataRecord)
                        {
                            decimal deskId = desk.FindValue<decimal>("id", -1);

                            // For partition 3 and desk 12 the event data is "3|12". A pair where
                            // either value fell back to -1 is not queued.
                            string data = string.Format("{0}|{1}", PartitionId, deskId);

                            if (PartitionId != -1 && deskId != -1)
                            {
                                CommonDataProvider.AddHermesEvent(
                                    "Create/Update Service Desk Data Set Registrations - Called From ServiceDesk.Common.HotFixEndpoint",
                                    "ServiceDesk.ServiceDesk.Common.HandleTicketDataSetDefinition", data, 0, 1);
                            }
                        }
                    }

                    
                }
				
				// The report registration event is queued once, with empty data, after the
				// per-desk events. It is skipped if the partition walk throws first.
				CommonDataProvider.AddHermesEvent(
					"Report Center Registration - Called From ServiceDesk.Common.HotFixEndpoint",
					"ReportRegistration.Pridavex.Reporting.ReportRegistration.ReportRegistrationEndpoint", "", 0, 1);
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error handling ignoreSubject.txt");
            }

			//The Archiver schedule is only for partitionId 1
			//This call will only add the schedule if it is partition 1
			if (PartitionId == 1)
			{
				try
				{
					CommonDataProvider.AddArchiverSchedule(PartitionId, hermes.HermesHeader.AdminID,
						hermes.HermesHeader.langId,
						hermes.HermesHeader.TranID,
						hermes.HermesHeader.EffectiveID);
				}
				catch (Exception e)
				{
					CommonFunctions.LogException(PartitionId, e, "HotfixEndpoint AddArchiverSchedule Error.");
				}

				try
				{
					// Create SDProcedures table  and procedures by partition on first install
					// This call will only add the procedures if it is partition 1
					base.SendMessageOneWay(PartitionId.ToString(), "ServiceDesk",
											"ServiceDesk.Common", "HandleProcedures");

				}
				catch (Exception e)
				{
					CommonFunctions.LogException(PartitionId, e, "HotfixEndpoint HandleProcedures Error.");
				}
			} //end partitionId 1 only

			try
			{
				CommonFunctions.LogInfo(PartitionId, "fixDuplicateCustomFieldsValues Called");
				// This call takes no partition, so it covers whatever the data provider covers.
				CustomFieldsValuesDataProvider.fixDuplicateCustomFieldsValues();
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error updating fixDuplicateCustomFieldsValues");
			}

            try
            {
                DataObject partitions = DesksDataProvider.GetPartitionsWithDesks();
                if (partitions != null)
                {
                    foreach (DataRecord partition in partitions.DataRecord)
                    {
                        // Records without a partitionId are skipped. Each partition gets the time
                        // zone offset update and the send-email dedup in separate handlers, so one
                        // failing does not block the other. Both log under the field PartitionId,
                        // not under the looped partitionId.
                        decimal partitionId = partition.FindValue<decimal>("partitionId", -1);

                        if (partitionId == -1)
                            continue;

                        try
                        {
                            OrgServDeskDataProvider.UpdateSDProcedureTZOffset(partitionId);
                        }
                        catch (Exception e)
                        {
                            CommonFunctions.LogException(PartitionId, e, "Error updating SDProcedureTZOffset");
                        }

						try
						{
							CommonDataProvider.fixSendEmailMapDeDup(partitionId);
						}
						catch (Exception e)
						{
							CommonFunctions.LogException(PartitionId, e,
														 "Error updating SendEmail mapping and dudupe procuedrues");
						}
					}
                }
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "HotfixEndpoint Walk PartitionIds.");
            }

            // Create ignoreSubject.txt
            try
            {
                // The file is read once, saved for every partition with desks, then deleted, so
                // the import happens only on the run after the file appears. If a save throws, the
                // delete is skipped and the file is still there for the next run.
                string filterFile = Path.Combine(Util.GetPathKserver(), "ignoreSubject.txt");

                if (File.Exists(filterFile))
                {
                    var readFilterFile = new StreamReader(filterFile);
                    string filter = readFilterFile.ReadToEnd();
                    readFilterFile.Close();

                    DataObject partitions = DesksDataProvider.GetPartitionsWithDesks();
                    if (partitions != null)
                    {
                        foreach (DataRecord partition in partitions.DataRecord)
                        {
                            // This local again hides the field, and records that fell back to -1
                            // are not saved.
                            decimal PartitionId = partition.FindValue<decimal>("partitionId", -1);

                            if (PartitionId != -1)
                            {
                                IgnoreSubjectDataProvider.SaveIgnoreSubject(PartitionId, filter);
                            }
                        }
                    }

                    File.Delete(filterFile);
                }
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error handling ignoreSubject.txt");
            }

            // Create new Admin All Region Context Filters
            try
            {
                string data = "All";
                base.SendMessageOneWay(data, "ServiceDesk", "ServiceDesk.Common", "HandleContextScreens");
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error Migrating Custom Fields");
            }

            //Move Template files
            try
            {
                // These two template messages go through SendMessage, while most neighbouring
                // steps use SendMessageOneWay. Both are sent before the HandleTemplateFiles
                // message below.
                base.SendMessage("All", "ServiceDesk", "ServiceDesk.Common", "HandleMoveCustomTemplates");
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error Moving Custom Templates");
            }

            //Fix Custom template reading file bug in 6.3.4523
            try
            {
                base.SendMessage("All", "ServiceDesk", "ServiceDesk.Common", "HandleCustomTemplatesFix");
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error Handling Custom TemplatesFix");
            }

            // Generate the XML template files
            try
            {
                bool bGenerateTemplateFiles = false;

                bGenerateTemplateFiles = true;

                if (bGenerateTemplateFiles)
                {
                    CommonFunctions.LogInfo(PartitionId, "Generating the Template Files");

                    // With "All", HandleTemplateFiles walks every desk. The
                    // EditingTemplateMigration default is then recorded for the requested
                    // partition only.
                    base.SendMessageOneWay("All", "ServiceDesk", "ServiceDesk.Common",
                                           "HandleTemplateFiles");

                    DefaultsDataProvider.AddEditDefault(PartitionId, "0", defaults.EditingTemplateMigration, "Handle Template Files");
                }
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error handling Template Migration");
            }

	        try
			{
				string data = string.Format("{0}", "All");
		
				// With "All", HandleTicketCustomFieldMigration walks every partition that has
				// desks.
				base.SendMessage(data, "ServiceDesk", "ServiceDesk.Common",
									"HandleTicketCustomFieldMigration");
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error Migrating Custom Fields");
			}

			// Handle category migration from TicketDataMap to Ticket table
	        try
			{
				// Unlike the "All" messages, category migration is queued only for the requested
				// partition.
				base.SendMessageOneWay(PartitionId.ToString(), "ServiceDesk",
						"ServiceDesk.Common", "HandleCategory");
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error handling Category");
			}

			// Update Inventory Asset Id for existing Assets should be default to values= 2 
			// and only get changed back to 0 when a user creates a ticket request from agent To Do And selects  not associated
	        try
			{
			    AssetDataProvider.UpdateInventoryAssetID();
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error updating inventory asset id");
			}

			try
			{
				CommonDataProvider.UpdateNoteCreationDateDefaultValue();
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error updating creationdatetime default value");
			}

			try
			{
				CommonDataProvider.UpdateRoleTypeList();
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error updating role type list");
			}


            try
            {
                string tblName;
                tblName = "Policy";
                // For each of the Policy and WorkPerformed tables, every role that
                // GetNonExistantFieldPermissionRolesByCodeRef returns gets one new row with its
                // own new id. The two tables' calls differ only in their literal arguments.
                List<decimal> pRoles = RolePermissionsDataProvider.GetNonExistantFieldPermissionRolesByCodeRef(tblName);
                foreach (decimal role in pRoles)
                {
                    RolePermissionsDataProvider.AddFieldPermissionRole(
                        GetKID(),
                        tblName,
                        2,
                        1,
                        70,
                        role);
                }

                tblName = "WorkPerformed";
                List<decimal> wpRoles = RolePermissionsDataProvider.GetNonExistantFieldPermissionRolesByCodeRef(tblName);
                foreach (decimal role in wpRoles)
                {
                    RolePermissionsDataProvider.AddFieldPermissionRole(
                        GetKID(),
                        tblName,
                        2,
                        0,
                        71,
                        role);
                }
             }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error updating Field Permissions");
            }

	        //Clear out Email Parser xsl Directories
	        try
			{
                // The whole Session\EmailParser folder under the managed files path is removed
                // together with its contents. A missing folder is left alone.
                string fileDir = Path.Combine(Util.GetPathWebManagedFiles(), "Session\\EmailParser");

                var dirInfo = new DirectoryInfo(fileDir);

                //Delete the email parser directory if it exists
                if (dirInfo.Exists)
                   dirInfo.Delete(true);

                
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error removing Email Parser Directory");
			}

			// set any null boolean custom fields to false
			try
			{
				
				//Get all the custom fields
				DataObject tdmCustomFieldMetaDatas = CustomFieldsDataProvider.GetCustomFieldsByFormat("Boolean");

				if (tdmCustomFieldMetaDatas != null && tdmCustomFieldMetaDatas.DataRecord != null)
				{
					foreach (DataRecord tdmCustomFieldMetaData in tdmCustomFieldMetaDatas.DataRecord)
					{
						string cfvRef = tdmCustomFieldMetaData.FindValue<string>("cfvRef", string.Empty);

						// PartitionId here is a local read from each metadata record and hides the
						// field. A record is skipped when either id is 0 or missing, or when
						// cfvRef is empty.
						decimal PartitionId = tdmCustomFieldMetaData.FindValue<decimal>("PartitionId", 0);

						decimal DeskId = tdmCustomFieldMetaData.FindValue<decimal>("DeskId", 0);

						if (DeskId > 0 && PartitionId > 0 && !string.IsNullOrEmpty(cfvRef))
						{
							CustomFieldsDataProvider.UpdateCustomFieldNullBooleanValues(cfvRef, PartitionId, DeskId);
						}
					}
				}
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error setting null boolean values to 0 in JALDETRO.CustomFieldsValues");
			}


			try
			{
				//Full text index  JALDETRO Ticket Descrption and JALDETRO Note message fields
				CommonDataProvider.FullTextIndexing();
			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error in FullText Indexing.");
			}

			try
			{
				ProcessEmailManager pManager = new ProcessEmailManager();

				//To avoid having all of the Ticrequest tickets/notes processed on deployment
				pManager.HandleIgnoreOldTicRequestRecords();

			}
			catch (Exception e)
			{
				CommonFunctions.LogException(PartitionId, e, "Error calling IgnoreOldTicRequestRecords().");
			}

            return true;
        }
    }
}
