#pragma warning disable 1591

namespace Pridavex.Context.SDIncidents {
    
    public partial class dsSDIncidents : global::System.Data.DataSet {

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public sdTaskDetailDataTable sdTaskDetail {
            get {
                return this.tablesdTaskDetail;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public sdTaskAssigneeDataTable sdTaskAssignee {
            get {
                return this.tablesdTaskAssignee;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public ResourceTypeDataTable ResourceType {
            get {
                return this.tableResourceType;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public workordersDataTable workorders {
            get {
                return this.tableworkorders;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public SDEmailIncidentDataTable SDEmailIncident {
            get {
                return this.tableSDEmailIncident;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public override global::System.Data.SchemaSerializationMode SchemaSerializationMode {
            get {
                return this._schemaSerializationMode;
            }
            set {
                this._schemaSerializationMode = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new global::System.Data.DataTableCollection Tables {
            get {
                return base.Tables;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new global::System.Data.DataRelationCollection Relations {
            get {
                return base.Relations;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override void InitializeDerivedDataSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        public override global::System.Data.DataSet Clone() {
            dsSDIncidents cln = ((dsSDIncidents)(base.Clone()));
            cln.InitVars();
            cln.SchemaSerializationMode = this.SchemaSerializationMode;
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override bool ShouldSerializeTables() {
            return false;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override bool ShouldSerializeRelations() {
            return false;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                this.Reset();
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXml(reader);
                if ((ds.Tables["SDIncident"] != null)) {
                    this.Tables.Add(new SDIncidentDataTable(ds.Tables["SDIncident"]));
                }
                if ((ds.Tables["SDIncidentActivity"] != null)) {
                    this.Tables.Add(new SDIncidentActivityDataTable(ds.Tables["SDIncidentActivity"]));
                }
                if ((ds.Tables["SDReceipt"] != null)) {
                    this.Tables.Add(new SDReceiptDataTable(ds.Tables["SDReceipt"]));
                }
                if ((ds.Tables["OrgServDeskDefn"] != null)) {
                    this.Tables.Add(new OrgServDeskDefnDataTable(ds.Tables["OrgServDeskDefn"]));
                }
                if ((ds.Tables["Organization"] != null)) {
                    this.Tables.Add(new OrganizationDataTable(ds.Tables["Organization"]));
                }
                if ((ds.Tables["SDPolicy"] != null)) {
                    this.Tables.Add(new SDPolicyDataTable(ds.Tables["SDPolicy"]));
                }
                if ((ds.Tables["SDStage"] != null)) {
                    this.Tables.Add(new SDStageDataTable(ds.Tables["SDStage"]));
                }
                if ((ds.Tables["SDStageTran"] != null)) {
                    this.Tables.Add(new SDStageTranDataTable(ds.Tables["SDStageTran"]));
                }
                if ((ds.Tables["SDStatus"] != null)) {
                    this.Tables.Add(new SDStatusDataTable(ds.Tables["SDStatus"]));
                }
                if ((ds.Tables["SDPriority"] != null)) {
                    this.Tables.Add(new SDPriorityDataTable(ds.Tables["SDPriority"]));
                }
                if ((ds.Tables["SDSeverity"] != null)) {
                    this.Tables.Add(new SDSeverityDataTable(ds.Tables["SDSeverity"]));
                }
                if ((ds.Tables["SDSolutionType"] != null)) {
                    this.Tables.Add(new SDSolutionTypeDataTable(ds.Tables["SDSolutionType"]));
                }
                if ((ds.Tables["SDCategory"] != null)) {
                    this.Tables.Add(new SDCategoryDataTable(ds.Tables["SDCategory"]));
                }
                if ((ds.Tables["SDIncidentActivityHours"] != null)) {
                    this.Tables.Add(new SDIncidentActivityHoursDataTable(ds.Tables["SDIncidentActivityHours"]));
                }
                if ((ds.Tables["SDIncidentActivityAttach"] != null)) {
                    this.Tables.Add(new SDIncidentActivityAttachDataTable(ds.Tables["SDIncidentActivityAttach"]));
                }
                if ((ds.Tables["SDIncidentRead"] != null)) {
                    this.Tables.Add(new SDIncidentReadDataTable(ds.Tables["SDIncidentRead"]));
                }
                if ((ds.Tables["machNameTab"] != null)) {
                    this.Tables.Add(new machNameTabDataTable(ds.Tables["machNameTab"]));
                }
                if ((ds.Tables["OrgStaff"] != null)) {
                    this.Tables.Add(new OrgStaffDataTable(ds.Tables["OrgStaff"]));
                }
                if ((ds.Tables["SDPolicyAssoc"] != null)) {
                    this.Tables.Add(new SDPolicyAssocDataTable(ds.Tables["SDPolicyAssoc"]));
                }
                if ((ds.Tables["Org"] != null)) {
                    this.Tables.Add(new OrgDataTable(ds.Tables["Org"]));
                }
                if ((ds.Tables["SDIncidentAssoc"] != null)) {
                    this.Tables.Add(new SDIncidentAssocDataTable(ds.Tables["SDIncidentAssoc"]));
                }
                if ((ds.Tables["adminGroup"] != null)) {
                    this.Tables.Add(new adminGroupDataTable(ds.Tables["adminGroup"]));
                }
                if ((ds.Tables["SDIncidentAdmin"] != null)) {
                    this.Tables.Add(new SDIncidentAdminDataTable(ds.Tables["SDIncidentAdmin"]));
                }
                if ((ds.Tables["CustomFields"] != null)) {
                    this.Tables.Add(new CustomFieldsDataTable(ds.Tables["CustomFields"]));
                }
                if ((ds.Tables["CustomFieldListValues"] != null)) {
                    this.Tables.Add(new CustomFieldListValuesDataTable(ds.Tables["CustomFieldListValues"]));
                }
                if ((ds.Tables["SDPool"] != null)) {
                    this.Tables.Add(new SDPoolDataTable(ds.Tables["SDPool"]));
                }
                if ((ds.Tables["partnerUser"] != null)) {
                    this.Tables.Add(new partnerUserDataTable(ds.Tables["partnerUser"]));
                }
                if ((ds.Tables["userIpInfo"] != null)) {
                    this.Tables.Add(new userIpInfoDataTable(ds.Tables["userIpInfo"]));
                }
                if ((ds.Tables["machGroup"] != null)) {
                    this.Tables.Add(new machGroupDataTable(ds.Tables["machGroup"]));
                }
                if ((ds.Tables["sdTaskStatus"] != null)) {
                    this.Tables.Add(new sdTaskStatusDataTable(ds.Tables["sdTaskStatus"]));
                }
                if ((ds.Tables["sdTaskDetail"] != null)) {
                    this.Tables.Add(new sdTaskDetailDataTable(ds.Tables["sdTaskDetail"]));
                }
                if ((ds.Tables["sdTaskAssignee"] != null)) {
                    this.Tables.Add(new sdTaskAssigneeDataTable(ds.Tables["sdTaskAssignee"]));
                }
                if ((ds.Tables["ResourceType"] != null)) {
                    this.Tables.Add(new ResourceTypeDataTable(ds.Tables["ResourceType"]));
                }
                if ((ds.Tables["workorders"] != null)) {
                    this.Tables.Add(new workordersDataTable(ds.Tables["workorders"]));
                }
                if ((ds.Tables["SDEmailIncident"] != null)) {
                    this.Tables.Add(new SDEmailIncidentDataTable(ds.Tables["SDEmailIncident"]));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXml(reader);
                this.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {
            global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
            this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
            stream.Position = 0;
            return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        internal void InitVars() {
            this.InitVars(true);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        internal void InitVars(bool initTable) {
            this.tableSDIncident = ((SDIncidentDataTable)(base.Tables["SDIncident"]));
            if ((initTable == true)) {
                if ((this.tableSDIncident != null)) {
                    this.tableSDIncident.InitVars();
                }
            }
            this.tableSDIncidentActivity = ((SDIncidentActivityDataTable)(base.Tables["SDIncidentActivity"]));
            if ((initTable == true)) {
                if ((this.tableSDIncidentActivity != null)) {
                    this.tableSDIncidentActivity.InitVars();
                }
            }
            this.tableSDReceipt = ((SDReceiptDataTable)(base.Tables["SDReceipt"]));
            if ((initTable == true)) {
                if ((this.tableSDReceipt != null)) {
                    this.tableSDReceipt.InitVars();
                }
            }
            this.tableOrgServDeskDefn = ((OrgServDeskDefnDataTable)(base.Tables["OrgServDeskDefn"]));
            if ((initTable == true)) {
                if ((this.tableOrgServDeskDefn != null)) {
                    this.tableOrgServDeskDefn.InitVars();
                }
            }
            this.tableOrganization = ((OrganizationDataTable)(base.Tables["Organization"]));
            if ((initTable == true)) {
                if ((this.tableOrganization != null)) {
                    this.tableOrganization.InitVars();
                }
            }
            this.tableSDPolicy = ((SDPolicyDataTable)(base.Tables["SDPolicy"]));
            if ((initTable == true)) {
                if ((this.tableSDPolicy != null)) {
                    this.tableSDPolicy.InitVars();
                }
            }
            this.tableSDStage = ((SDStageDataTable)(base.Tables["SDStage"]));
            if ((initTable == true)) {
                if ((this.tableSDStage != null)) {
                    this.tableSDStage.InitVars();
                }
            }
            this.tableSDStageTran = ((SDStageTranDataTable)(base.Tables["SDStageTran"]));
            if ((initTable == true)) {
                if ((this.tableSDStageTran != null)) {
                    this.tableSDStageTran.InitVars();
                }
            }
            this.tableSDStatus = ((SDStatusDataTable)(base.Tables["SDStatus"]));
            if ((initTable == true)) {
                if ((this.tableSDStatus != null)) {
                    this.tableSDStatus.InitVars();
                }
            }
            this.tableSDPriority = ((SDPriorityDataTable)(base.Tables["SDPriority"]));
            if ((initTable == true)) {
                if ((this.tableSDPriority != null)) {
                    this.tableSDPriority.InitVars();
                }
            }
            this.tableSDSeverity = ((SDSeverityDataTable)(base.Tables["SDSeverity"]));
            if ((initTable == true)) {
                if ((this.tableSDSeverity != null)) {
                    this.tableSDSeverity.InitVars();
                }
            }
            this.tableSDSolutionType = ((SDSolutionTypeDataTable)(base.Tables["SDSolutionType"]));
            if ((initTable == true)) {
                if ((this.tableSDSolutionType != null)) {
                    this.tableSDSolutionType.InitVars();
                }
            }
            this.tableSDCategory = ((SDCategoryDataTable)(base.Tables["SDCategory"]));
            if ((initTable == true)) {
                if ((this.tableSDCategory != null)) {
                    this.tableSDCategory.InitVars();
                }
            }
            this.tableSDIncidentActivityHours = ((SDIncidentActivityHoursDataTable)(base.Tables["SDIncidentActivityHours"]));
            if ((initTable == true)) {
                if ((this.tableSDIncidentActivityHours != null)) {
                    this.tableSDIncidentActivityHours.InitVars();
                }
            }
            this.tableSDIncidentActivityAttach = ((SDIncidentActivityAttachDataTable)(base.Tables["SDIncidentActivityAttach"]));
            if ((initTable == true)) {
                if ((this.tableSDIncidentActivityAttach != null)) {
                    this.tableSDIncidentActivityAttach.InitVars();
                }
            }
            this.tableSDIncidentRead = ((SDIncidentReadDataTable)(base.Tables["SDIncidentRead"]));
            if ((initTable == true)) {
                if ((this.tableSDIncidentRead != null)) {
                    this.tableSDIncidentRead.InitVars();
                }
            }
            this.tablemachNameTab = ((machNameTabDataTable)(base.Tables["machNameTab"]));
            if ((initTable == true)) {
                if ((this.tablemachNameTab != null)) {
                    this.tablemachNameTab.InitVars();
                }
            }
            this.tableOrgStaff = ((OrgStaffDataTable)(base.Tables["OrgStaff"]));
            if ((initTable == true)) {
                if ((this.tableOrgStaff != null)) {
                    this.tableOrgStaff.InitVars();
                }
            }
            this.tableSDPolicyAssoc = ((SDPolicyAssocDataTable)(base.Tables["SDPolicyAssoc"]));
            if ((initTable == true)) {
                if ((this.tableSDPolicyAssoc != null)) {
                    this.tableSDPolicyAssoc.InitVars();
                }
            }
            this.tableOrg = ((OrgDataTable)(base.Tables["Org"]));
            if ((initTable == true)) {
                if ((this.tableOrg != null)) {
                    this.tableOrg.InitVars();
                }
            }
            this.tableSDIncidentAssoc = ((SDIncidentAssocDataTable)(base.Tables["SDIncidentAssoc"]));
            if ((initTable == true)) {
                if ((this.tableSDIncidentAssoc != null)) {
                    this.tableSDIncidentAssoc.InitVars();
                }
            }
            this.tableadminGroup = ((adminGroupDataTable)(base.Tables["adminGroup"]));
            if ((initTable == true)) {
                if ((this.tableadminGroup != null)) {
                    this.tableadminGroup.InitVars();
                }
            }
            this.tableSDIncidentAdmin = ((SDIncidentAdminDataTable)(base.Tables["SDIncidentAdmin"]));
            if ((initTable == true)) {
                if ((this.tableSDIncidentAdmin != null)) {
                    this.tableSDIncidentAdmin.InitVars();
                }
            }
            this.tableCustomFields = ((CustomFieldsDataTable)(base.Tables["CustomFields"]));
            if ((initTable == true)) {
                if ((this.tableCustomFields != null)) {
                    this.tableCustomFields.InitVars();
                }
            }
            this.tableCustomFieldListValues = ((CustomFieldListValuesDataTable)(base.Tables["CustomFieldListValues"]));
            if ((initTable == true)) {
                if ((this.tableCustomFieldListValues != null)) {
                    this.tableCustomFieldListValues.InitVars();
                }
            }
            this.tableSDPool = ((SDPoolDataTable)(base.Tables["SDPool"]));
            if ((initTable == true)) {
                if ((this.tableSDPool != null)) {
                    this.tableSDPool.InitVars();
                }
            }
            this.tablepartnerUser = ((partnerUserDataTable)(base.Tables["partnerUser"]));
            if ((initTable == true)) {
                if ((this.tablepartnerUser != null)) {
                    this.tablepartnerUser.InitVars();
                }
            }
            this.tableuserIpInfo = ((userIpInfoDataTable)(base.Tables["userIpInfo"]));
            if ((initTable == true)) {
                if ((this.tableuserIpInfo != null)) {
                    this.tableuserIpInfo.InitVars();
                }
            }
            this.tablemachGroup = ((machGroupDataTable)(base.Tables["machGroup"]));
            if ((initTable == true)) {
                if ((this.tablemachGroup != null)) {
                    this.tablemachGroup.InitVars();
                }
            }
            this.tablesdTaskStatus = ((sdTaskStatusDataTable)(base.Tables["sdTaskStatus"]));
            if ((initTable == true)) {
                if ((this.tablesdTaskStatus != null)) {
                    this.tablesdTaskStatus.InitVars();
                }
            }
            this.tablesdTaskDetail = ((sdTaskDetailDataTable)(base.Tables["sdTaskDetail"]));
            if ((initTable == true)) {
                if ((this.tablesdTaskDetail != null)) {
                    this.tablesdTaskDetail.InitVars();
                }
            }
            this.tablesdTaskAssignee = ((sdTaskAssigneeDataTable)(base.Tables["sdTaskAssignee"]));
            if ((initTable == true)) {
                if ((this.tablesdTaskAssignee != null)) {
                    this.tablesdTaskAssignee.InitVars();
                }
            }
            this.tableResourceType = ((ResourceTypeDataTable)(base.Tables["ResourceType"]));
            if ((initTable == true)) {
                if ((this.tableResourceType != null)) {
                    this.tableResourceType.InitVars();
                }
            }
            this.tableworkorders = ((workordersDataTable)(base.Tables["workorders"]));
            if ((initTable == true)) {
                if ((this.tableworkorders != null)) {
                    this.tableworkorders.InitVars();
                }
            }
            this.tableSDEmailIncident = ((SDEmailIncidentDataTable)(base.Tables["SDEmailIncident"]));
            if ((initTable == true)) {
                if ((this.tableSDEmailIncident != null)) {
                    this.tableSDEmailIncident.InitVars();
                }
            }
            this.relationFK_OrgServDeskDefn_SDStage = this.Relations["FK_OrgServDeskDefn_SDStage"];
            this.relationReceipts = this.Relations["Receipts"];
            this.relationActivities = this.Relations["Activities"];
            this.relationLastActivity = this.Relations["LastActivity"];
            this.relationIncidentAssoc2 = this.Relations["IncidentAssoc2"];
            this.relationStatus = this.Relations["Status"];
            this.relationPolicy = this.Relations["Policy"];
            this.relationOrganization = this.Relations["Organization"];
            this.relationServDeskDefn = this.Relations["ServDeskDefn"];
            this.relationAssigneeAdminGroup = this.Relations["AssigneeAdminGroup"];
            this.relationIncidentRead = this.Relations["IncidentRead"];
            this.relationCategory = this.Relations["Category"];
            this.relationResolutionType = this.Relations["ResolutionType"];
            this.relationSeverity = this.Relations["Severity"];
            this.relationPriority = this.Relations["Priority"];
            this.relationEditingPartnerUser = this.Relations["EditingPartnerUser"];
            this.relationAssigneePartnerUser = this.Relations["AssigneePartnerUser"];
            this.relationSubmitterUser = this.Relations["SubmitterUser"];
            this.relationActivities_Hours = this.Relations["Activities_Hours"];
            this.relationAssigneePool = this.Relations["AssigneePool"];
            this.relationOrgStaff = this.Relations["OrgStaff"];
            this.relationIncidentAssoc1 = this.Relations["IncidentAssoc1"];
            this.relationAttachments = this.Relations["Attachments"];
            this.relationStage = this.Relations["Stage"];
            this.relationActivityAttachments = this.Relations["ActivityAttachments"];
            this.relationHours = this.Relations["Hours"];
            this.relationActivityEditingPartnerUser = this.Relations["ActivityEditingPartnerUser"];
            this.relationPreferencePartnerUser = this.Relations["PreferencePartnerUser"];
            this.relationReadBy = this.Relations["ReadBy"];
            this.relationPreferenceAdminGroup = this.Relations["PreferenceAdminGroup"];
            this.relationServDeskAssocPolicies = this.Relations["ServDeskAssocPolicies"];
            this.relationServDeskAssocPoliciesPolicy = this.Relations["ServDeskAssocPoliciesPolicy"];
            this.relationServDeskAssocPoliciesOrganization = this.Relations["ServDeskAssocPoliciesOrganization"];
            this.relationFK_Organization_Org = this.Relations["FK_Organization_Org"];
            this.relationFK_Org_OrgStaff = this.Relations["FK_Org_OrgStaff"];
            this.relationStageTran = this.Relations["StageTran"];
            this.relationFK_OrgServDeskDefn_SDStageTran = this.Relations["FK_OrgServDeskDefn_SDStageTran"];
            this.relationFK_OrgServDeskDefn_SDStatus = this.Relations["FK_OrgServDeskDefn_SDStatus"];
            this.relationFK_OrgServDeskDefn_SDCategory = this.Relations["FK_OrgServDeskDefn_SDCategory"];
            this.relationFK_OrgServDeskDefn_SDSolutionType = this.Relations["FK_OrgServDeskDefn_SDSolutionType"];
            this.relationFK_OrgServDeskDefn_SDPool = this.Relations["FK_OrgServDeskDefn_SDPool"];
            this.relationFK_OrgServDeskDefn_SDSeverity = this.Relations["FK_OrgServDeskDefn_SDSeverity"];
            this.relationFK_OrgServDeskDefn_SDPriority = this.Relations["FK_OrgServDeskDefn_SDPriority"];
            this.relationMachineGUID = this.Relations["MachineGUID"];
            this.relationmachNameTab_userIpInfo = this.Relations["machNameTab_userIpInfo"];
            this.relationFK_MachGroup_SDPolicyAssoc = this.Relations["FK_MachGroup_SDPolicyAssoc"];
            this.relationMachineGroupGuid = this.Relations["MachineGroupGuid"];
            this.relationFK_OrgServDeskDefn_sdTaskStatus = this.Relations["FK_OrgServDeskDefn_sdTaskStatus"];
            this.relationTaskStatus = this.Relations["TaskStatus"];
            this.relationTaskDetail = this.Relations["TaskDetail"];
            this.relationTaskActivity = this.Relations["TaskActivity"];
            this.relationTaskAssigneeUser = this.Relations["TaskAssigneeUser"];
            this.relationTaskAssignee = this.Relations["TaskAssignee"];
            this.relationTaskApprover = this.Relations["TaskApprover"];
            this.relationOrgServDeskDefn_sdTaskDetail = this.Relations["OrgServDeskDefn_sdTaskDetail"];
            this.relationResourceType = this.Relations["ResourceType"];
            this.relationWorkOrder = this.Relations["WorkOrder"];
            this.relationResourceType_SDIncidentActivity = this.Relations["ResourceType_SDIncidentActivity"];
            this.relationFK_SDEmailIncident_SDIncident = this.Relations["FK_SDEmailIncident_SDIncident"];
            this.relationFK_OrgServDeskDefn_SDPolicy = this.Relations["FK_OrgServDeskDefn_SDPolicy"];
        }
    }
}

#pragma warning restore 1591
