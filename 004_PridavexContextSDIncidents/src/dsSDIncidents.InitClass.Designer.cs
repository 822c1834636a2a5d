namespace Pridavex.Context.SDIncidents {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("dsSDIncidents")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class dsSDIncidents : global::System.Data.DataSet {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private void InitClass() {
            this.DataSetName = "dsSDIncidents";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/dsSDIncidents.xsd";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;
            this.tableSDIncident = new SDIncidentDataTable();
            base.Tables.Add(this.tableSDIncident);
            this.tableSDIncidentActivity = new SDIncidentActivityDataTable();
            base.Tables.Add(this.tableSDIncidentActivity);
            this.tableSDReceipt = new SDReceiptDataTable();
            base.Tables.Add(this.tableSDReceipt);
            this.tableOrgServDeskDefn = new OrgServDeskDefnDataTable();
            base.Tables.Add(this.tableOrgServDeskDefn);
            this.tableOrganization = new OrganizationDataTable();
            base.Tables.Add(this.tableOrganization);
            this.tableSDPolicy = new SDPolicyDataTable();
            base.Tables.Add(this.tableSDPolicy);
            this.tableSDStage = new SDStageDataTable();
            base.Tables.Add(this.tableSDStage);
            this.tableSDStageTran = new SDStageTranDataTable();
            base.Tables.Add(this.tableSDStageTran);
            this.tableSDStatus = new SDStatusDataTable();
            base.Tables.Add(this.tableSDStatus);
            this.tableSDPriority = new SDPriorityDataTable();
            base.Tables.Add(this.tableSDPriority);
            this.tableSDSeverity = new SDSeverityDataTable();
            base.Tables.Add(this.tableSDSeverity);
            this.tableSDSolutionType = new SDSolutionTypeDataTable();
            base.Tables.Add(this.tableSDSolutionType);
            this.tableSDCategory = new SDCategoryDataTable();
            base.Tables.Add(this.tableSDCategory);
            this.tableSDIncidentActivityHours = new SDIncidentActivityHoursDataTable();
            base.Tables.Add(this.tableSDIncidentActivityHours);
            this.tableSDIncidentActivityAttach = new SDIncidentActivityAttachDataTable();
            base.Tables.Add(this.tableSDIncidentActivityAttach);
            this.tableSDIncidentRead = new SDIncidentReadDataTable();
            base.Tables.Add(this.tableSDIncidentRead);
            this.tablemachNameTab = new machNameTabDataTable();
            base.Tables.Add(this.tablemachNameTab);
            this.tableOrgStaff = new OrgStaffDataTable();
            base.Tables.Add(this.tableOrgStaff);
            this.tableSDPolicyAssoc = new SDPolicyAssocDataTable();
            base.Tables.Add(this.tableSDPolicyAssoc);
            this.tableOrg = new OrgDataTable();
            base.Tables.Add(this.tableOrg);
            this.tableSDIncidentAssoc = new SDIncidentAssocDataTable();
            base.Tables.Add(this.tableSDIncidentAssoc);
            this.tableadminGroup = new adminGroupDataTable();
            base.Tables.Add(this.tableadminGroup);
            this.tableSDIncidentAdmin = new SDIncidentAdminDataTable();
            base.Tables.Add(this.tableSDIncidentAdmin);
            this.tableCustomFields = new CustomFieldsDataTable();
            base.Tables.Add(this.tableCustomFields);
            this.tableCustomFieldListValues = new CustomFieldListValuesDataTable();
            base.Tables.Add(this.tableCustomFieldListValues);
            this.tableSDPool = new SDPoolDataTable();
            base.Tables.Add(this.tableSDPool);
            this.tablepartnerUser = new partnerUserDataTable();
            base.Tables.Add(this.tablepartnerUser);
            this.tableuserIpInfo = new userIpInfoDataTable();
            base.Tables.Add(this.tableuserIpInfo);
            this.tablemachGroup = new machGroupDataTable();
            base.Tables.Add(this.tablemachGroup);
            this.tablesdTaskStatus = new sdTaskStatusDataTable();
            base.Tables.Add(this.tablesdTaskStatus);
            this.tablesdTaskDetail = new sdTaskDetailDataTable();
            base.Tables.Add(this.tablesdTaskDetail);
            this.tablesdTaskAssignee = new sdTaskAssigneeDataTable();
            base.Tables.Add(this.tablesdTaskAssignee);
            this.tableResourceType = new ResourceTypeDataTable();
            base.Tables.Add(this.tableResourceType);
            this.tableworkorders = new workordersDataTable();
            base.Tables.Add(this.tableworkorders);
            this.tableSDEmailIncident = new SDEmailIncidentDataTable();
            base.Tables.Add(this.tableSDEmailIncident);
            this.relationFK_OrgServDeskDefn_SDStage = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDStage", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDStage.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDStage);
            this.relationReceipts = new global::System.Data.DataRelation("Receipts", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDReceipt.sdIncidentFKColumn}, false);
            this.Relations.Add(this.relationReceipts);
            this.relationActivities = new global::System.Data.DataRelation("Activities", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivity.sdIncidentFKColumn}, false);
            this.Relations.Add(this.relationActivities);
            this.relationLastActivity = new global::System.Data.DataRelation("LastActivity", new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivity.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdIncidentActivityFKColumn}, false);
            this.Relations.Add(this.relationLastActivity);
            this.relationIncidentAssoc2 = new global::System.Data.DataRelation("IncidentAssoc2", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentAssoc.sdIncident2FKColumn}, false);
            this.Relations.Add(this.relationIncidentAssoc2);
            this.relationStatus = new global::System.Data.DataRelation("Status", new global::System.Data.DataColumn[] {
                        this.tableSDStatus.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdStatusFKColumn}, false);
            this.Relations.Add(this.relationStatus);
            this.relationPolicy = new global::System.Data.DataRelation("Policy", new global::System.Data.DataColumn[] {
                        this.tableSDPolicy.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.policyRuleFKColumn}, false);
            this.Relations.Add(this.relationPolicy);
            this.relationOrganization = new global::System.Data.DataRelation("Organization", new global::System.Data.DataColumn[] {
                        this.tableOrganization.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.organizationFKColumn}, false);
            this.Relations.Add(this.relationOrganization);
            this.relationServDeskDefn = new global::System.Data.DataRelation("ServDeskDefn", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationServDeskDefn);
            this.relationAssigneeAdminGroup = new global::System.Data.DataRelation("AssigneeAdminGroup", new global::System.Data.DataColumn[] {
                        this.tableadminGroup.adminGroupIdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.assigneeAdminGroupIdColumn}, false);
            this.Relations.Add(this.relationAssigneeAdminGroup);
            this.relationIncidentRead = new global::System.Data.DataRelation("IncidentRead", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentRead.sdIncidentFKColumn}, false);
            this.Relations.Add(this.relationIncidentRead);
            this.relationCategory = new global::System.Data.DataRelation("Category", new global::System.Data.DataColumn[] {
                        this.tableSDCategory.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdCategoryFKColumn}, false);
            this.Relations.Add(this.relationCategory);
            this.relationResolutionType = new global::System.Data.DataRelation("ResolutionType", new global::System.Data.DataColumn[] {
                        this.tableSDSolutionType.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdSolutionTypeFKColumn}, false);
            this.Relations.Add(this.relationResolutionType);
            this.relationSeverity = new global::System.Data.DataRelation("Severity", new global::System.Data.DataColumn[] {
                        this.tableSDSeverity.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdSeverityFKColumn}, false);
            this.Relations.Add(this.relationSeverity);
            this.relationPriority = new global::System.Data.DataRelation("Priority", new global::System.Data.DataColumn[] {
                        this.tableSDPriority.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdPriorityFKColumn}, false);
            this.Relations.Add(this.relationPriority);
            this.relationEditingPartnerUser = new global::System.Data.DataRelation("EditingPartnerUser", new global::System.Data.DataColumn[] {
                        this.tablepartnerUser.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.editingpartnerUserFKColumn}, false);
            this.Relations.Add(this.relationEditingPartnerUser);
            this.relationAssigneePartnerUser = new global::System.Data.DataRelation("AssigneePartnerUser", new global::System.Data.DataColumn[] {
                        this.tablepartnerUser.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.assigneePartnerUserFKColumn}, false);
            this.Relations.Add(this.relationAssigneePartnerUser);
            this.relationSubmitterUser = new global::System.Data.DataRelation("SubmitterUser", new global::System.Data.DataColumn[] {
                        this.tablepartnerUser.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.partnerUserFKColumn}, false);
            this.Relations.Add(this.relationSubmitterUser);
            this.relationActivities_Hours = new global::System.Data.DataRelation("Activities_Hours", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdIncidentActivityFKColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivityHours.idColumn}, false);
            this.Relations.Add(this.relationActivities_Hours);
            this.relationAssigneePool = new global::System.Data.DataRelation("AssigneePool", new global::System.Data.DataColumn[] {
                        this.tableSDPool.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.assigneePoolFKColumn}, false);
            this.Relations.Add(this.relationAssigneePool);
            this.relationOrgStaff = new global::System.Data.DataRelation("OrgStaff", new global::System.Data.DataColumn[] {
                        this.tableOrgStaff.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.orgStaffFKColumn}, false);
            this.Relations.Add(this.relationOrgStaff);
            this.relationIncidentAssoc1 = new global::System.Data.DataRelation("IncidentAssoc1", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentAssoc.sdIncident1FKColumn}, false);
            this.Relations.Add(this.relationIncidentAssoc1);
            this.relationAttachments = new global::System.Data.DataRelation("Attachments", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivityAttach.sdIncidentFKColumn}, false);
            this.Relations.Add(this.relationAttachments);
            this.relationStage = new global::System.Data.DataRelation("Stage", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdStageFKColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDStage.idColumn}, false);
            this.Relations.Add(this.relationStage);
            this.relationActivityAttachments = new global::System.Data.DataRelation("ActivityAttachments", new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivity.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivityAttach.sdIncidentActivityFKColumn}, false);
            this.Relations.Add(this.relationActivityAttachments);
            this.relationHours = new global::System.Data.DataRelation("Hours", new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivity.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivityHours.sdIncidentActivityFKColumn}, false);
            this.Relations.Add(this.relationHours);
            this.relationActivityEditingPartnerUser = new global::System.Data.DataRelation("ActivityEditingPartnerUser", new global::System.Data.DataColumn[] {
                        this.tablepartnerUser.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivity.editingPartnerUserFKColumn}, false);
            this.Relations.Add(this.relationActivityEditingPartnerUser);
            this.relationPreferencePartnerUser = new global::System.Data.DataRelation("PreferencePartnerUser", new global::System.Data.DataColumn[] {
                        this.tablepartnerUser.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentAdmin.partnerUserFKColumn}, false);
            this.Relations.Add(this.relationPreferencePartnerUser);
            this.relationReadBy = new global::System.Data.DataRelation("ReadBy", new global::System.Data.DataColumn[] {
                        this.tablepartnerUser.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentRead.partnerUserFKColumn}, false);
            this.Relations.Add(this.relationReadBy);
            this.relationPreferenceAdminGroup = new global::System.Data.DataRelation("PreferenceAdminGroup", new global::System.Data.DataColumn[] {
                        this.tableadminGroup.adminGroupIdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentAdmin.adminGroupIdColumn}, false);
            this.Relations.Add(this.relationPreferenceAdminGroup);
            this.relationServDeskAssocPolicies = new global::System.Data.DataRelation("ServDeskAssocPolicies", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDPolicyAssoc.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationServDeskAssocPolicies);
            this.relationServDeskAssocPoliciesPolicy = new global::System.Data.DataRelation("ServDeskAssocPoliciesPolicy", new global::System.Data.DataColumn[] {
                        this.tableSDPolicy.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDPolicyAssoc.sdPolicyFKColumn}, false);
            this.Relations.Add(this.relationServDeskAssocPoliciesPolicy);
            this.relationServDeskAssocPoliciesOrganization = new global::System.Data.DataRelation("ServDeskAssocPoliciesOrganization", new global::System.Data.DataColumn[] {
                        this.tableOrganization.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDPolicyAssoc.organizationFKColumn}, false);
            this.Relations.Add(this.relationServDeskAssocPoliciesOrganization);
            this.relationFK_Organization_Org = new global::System.Data.DataRelation("FK_Organization_Org", new global::System.Data.DataColumn[] {
                        this.tableOrganization.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableOrg.parentOrgFKColumn}, false);
            this.Relations.Add(this.relationFK_Organization_Org);
            this.relationFK_Org_OrgStaff = new global::System.Data.DataRelation("FK_Org_OrgStaff", new global::System.Data.DataColumn[] {
                        this.tableOrg.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableOrgStaff.orgFKColumn}, false);
            this.Relations.Add(this.relationFK_Org_OrgStaff);
            this.relationStageTran = new global::System.Data.DataRelation("StageTran", new global::System.Data.DataColumn[] {
                        this.tableSDStageTran.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.sdStageTranFKColumn}, false);
            this.Relations.Add(this.relationStageTran);
            this.relationFK_OrgServDeskDefn_SDStageTran = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDStageTran", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDStageTran.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDStageTran);
            this.relationFK_OrgServDeskDefn_SDStatus = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDStatus", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDStatus.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDStatus);
            this.relationFK_OrgServDeskDefn_SDCategory = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDCategory", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDCategory.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDCategory);
            this.relationFK_OrgServDeskDefn_SDSolutionType = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDSolutionType", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDSolutionType.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDSolutionType);
            this.relationFK_OrgServDeskDefn_SDPool = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDPool", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDPool.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDPool);
            this.relationFK_OrgServDeskDefn_SDSeverity = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDSeverity", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDSeverity.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDSeverity);
            this.relationFK_OrgServDeskDefn_SDPriority = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDPriority", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDPriority.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDPriority);
            this.relationMachineGUID = new global::System.Data.DataRelation("MachineGUID", new global::System.Data.DataColumn[] {
                        this.tablemachNameTab.agentGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.machineFKColumn}, false);
            this.Relations.Add(this.relationMachineGUID);
            this.relationmachNameTab_userIpInfo = new global::System.Data.DataRelation("machNameTab_userIpInfo", new global::System.Data.DataColumn[] {
                        this.tablemachNameTab.agentGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableuserIpInfo.agentGuidColumn}, false);
            this.Relations.Add(this.relationmachNameTab_userIpInfo);
            this.relationFK_MachGroup_SDPolicyAssoc = new global::System.Data.DataRelation("FK_MachGroup_SDPolicyAssoc", new global::System.Data.DataColumn[] {
                        this.tablemachGroup.machGroupGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDPolicyAssoc.sdMachineGroupFKColumn}, false);
            this.Relations.Add(this.relationFK_MachGroup_SDPolicyAssoc);
            this.relationMachineGroupGuid = new global::System.Data.DataRelation("MachineGroupGuid", new global::System.Data.DataColumn[] {
                        this.tablemachGroup.machGroupGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.machineGroupFKColumn}, false);
            this.Relations.Add(this.relationMachineGroupGuid);
            this.relationFK_OrgServDeskDefn_sdTaskStatus = new global::System.Data.DataRelation("FK_OrgServDeskDefn_sdTaskStatus", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tablesdTaskStatus.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_sdTaskStatus);
            this.relationTaskStatus = new global::System.Data.DataRelation("TaskStatus", new global::System.Data.DataColumn[] {
                        this.tablesdTaskStatus.idColumn}, new global::System.Data.DataColumn[] {
                        this.tablesdTaskDetail.sdTaskStatusFKColumn}, false);
            this.Relations.Add(this.relationTaskStatus);
            this.relationTaskDetail = new global::System.Data.DataRelation("TaskDetail", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.idColumn}, new global::System.Data.DataColumn[] {
                        this.tablesdTaskDetail.sdIncidentFKColumn}, false);
            this.Relations.Add(this.relationTaskDetail);
            this.relationTaskActivity = new global::System.Data.DataRelation("TaskActivity", new global::System.Data.DataColumn[] {
                        this.tablesdTaskDetail.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivity.sdTaskDetailFKColumn}, false);
            this.Relations.Add(this.relationTaskActivity);
            this.relationTaskAssigneeUser = new global::System.Data.DataRelation("TaskAssigneeUser", new global::System.Data.DataColumn[] {
                        this.tablepartnerUser.idColumn}, new global::System.Data.DataColumn[] {
                        this.tablesdTaskAssignee.assigneePartnerUserFKColumn}, false);
            this.Relations.Add(this.relationTaskAssigneeUser);
            this.relationTaskAssignee = new global::System.Data.DataRelation("TaskAssignee", new global::System.Data.DataColumn[] {
                        this.tablesdTaskDetail.idColumn}, new global::System.Data.DataColumn[] {
                        this.tablesdTaskAssignee.sdTaskDetailFKColumn}, false);
            this.Relations.Add(this.relationTaskAssignee);
            this.relationTaskApprover = new global::System.Data.DataRelation("TaskApprover", new global::System.Data.DataColumn[] {
                        this.tablepartnerUser.idColumn}, new global::System.Data.DataColumn[] {
                        this.tablesdTaskDetail.approverPartnerUserFKColumn}, false);
            this.Relations.Add(this.relationTaskApprover);
            this.relationOrgServDeskDefn_sdTaskDetail = new global::System.Data.DataRelation("OrgServDeskDefn_sdTaskDetail", new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.idColumn}, new global::System.Data.DataColumn[] {
                        this.tablesdTaskDetail.orgServDeskDefnFKColumn}, false);
            this.Relations.Add(this.relationOrgServDeskDefn_sdTaskDetail);
            this.relationResourceType = new global::System.Data.DataRelation("ResourceType", new global::System.Data.DataColumn[] {
                        this.tableResourceType.idColumn}, new global::System.Data.DataColumn[] {
                        this.tablesdTaskDetail.resourceTypeFKColumn}, false);
            this.Relations.Add(this.relationResourceType);
            this.relationWorkOrder = new global::System.Data.DataRelation("WorkOrder", new global::System.Data.DataColumn[] {
                        this.tableworkorders.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncident.workOrderDetailFKColumn}, false);
            this.Relations.Add(this.relationWorkOrder);
            this.relationResourceType_SDIncidentActivity = new global::System.Data.DataRelation("ResourceType_SDIncidentActivity", new global::System.Data.DataColumn[] {
                        this.tableResourceType.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDIncidentActivity.resourceTypeFKColumn}, false);
            this.Relations.Add(this.relationResourceType_SDIncidentActivity);
            this.relationFK_SDEmailIncident_SDIncident = new global::System.Data.DataRelation("FK_SDEmailIncident_SDIncident", new global::System.Data.DataColumn[] {
                        this.tableSDIncident.partitionidColumn,
                        this.tableSDIncident.refColumn}, new global::System.Data.DataColumn[] {
                        this.tableSDEmailIncident.partitionidColumn,
                        this.tableSDEmailIncident.IncidentIdFKColumn}, false);
            this.Relations.Add(this.relationFK_SDEmailIncident_SDIncident);
            this.relationFK_OrgServDeskDefn_SDPolicy = new global::System.Data.DataRelation("FK_OrgServDeskDefn_SDPolicy", new global::System.Data.DataColumn[] {
                        this.tableSDPolicy.idColumn}, new global::System.Data.DataColumn[] {
                        this.tableOrgServDeskDefn.defaultPolicyRuleFKColumn}, false);
            this.Relations.Add(this.relationFK_OrgServDeskDefn_SDPolicy);
        }
    }
}
#pragma warning restore 1591
