namespace Pridavex.Context.SDMaintMisc {
    public partial class dsOrgServDeskDefns : global::System.Data.DataSet {

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                this.Reset();
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXml(reader);
                if ((ds.Tables["OrgServDeskDefn"] != null)) {
                    base.Tables.Add(new OrgServDeskDefnDataTable(ds.Tables["OrgServDeskDefn"]));
                }
                if ((ds.Tables["Organization"] != null)) {
                    base.Tables.Add(new OrganizationDataTable(ds.Tables["Organization"]));
                }
                if ((ds.Tables["OrgType"] != null)) {
                    base.Tables.Add(new OrgTypeDataTable(ds.Tables["OrgType"]));
                }
                if ((ds.Tables["CustomFields"] != null)) {
                    base.Tables.Add(new CustomFieldsDataTable(ds.Tables["CustomFields"]));
                }
                if ((ds.Tables["SDCategory"] != null)) {
                    base.Tables.Add(new SDCategoryDataTable(ds.Tables["SDCategory"]));
                }
                if ((ds.Tables["SDPolicy"] != null)) {
                    base.Tables.Add(new SDPolicyDataTable(ds.Tables["SDPolicy"]));
                }
                if ((ds.Tables["SDPolicyAssoc"] != null)) {
                    base.Tables.Add(new SDPolicyAssocDataTable(ds.Tables["SDPolicyAssoc"]));
                }
                if ((ds.Tables["SDPriority"] != null)) {
                    base.Tables.Add(new SDPriorityDataTable(ds.Tables["SDPriority"]));
                }
                if ((ds.Tables["SDSeverity"] != null)) {
                    base.Tables.Add(new SDSeverityDataTable(ds.Tables["SDSeverity"]));
                }
                if ((ds.Tables["SDStage"] != null)) {
                    base.Tables.Add(new SDStageDataTable(ds.Tables["SDStage"]));
                }
                if ((ds.Tables["SDStageTran"] != null)) {
                    base.Tables.Add(new SDStageTranDataTable(ds.Tables["SDStageTran"]));
                }
                if ((ds.Tables["SDStatus"] != null)) {
                    base.Tables.Add(new SDStatusDataTable(ds.Tables["SDStatus"]));
                }
                if ((ds.Tables["SDSolutionType"] != null)) {
                    base.Tables.Add(new SDSolutionTypeDataTable(ds.Tables["SDSolutionType"]));
                }
                if ((ds.Tables["TreePresNode"] != null)) {
                    base.Tables.Add(new TreePresNodeDataTable(ds.Tables["TreePresNode"]));
                }
                if ((ds.Tables["CustomFieldListValues"] != null)) {
                    base.Tables.Add(new CustomFieldListValuesDataTable(ds.Tables["CustomFieldListValues"]));
                }
                if ((ds.Tables["adminGroup"] != null)) {
                    base.Tables.Add(new adminGroupDataTable(ds.Tables["adminGroup"]));
                }
                if ((ds.Tables["SDFieldPermission"] != null)) {
                    base.Tables.Add(new SDFieldPermissionDataTable(ds.Tables["SDFieldPermission"]));
                }
                if ((ds.Tables["SDRolePermission"] != null)) {
                    base.Tables.Add(new SDRolePermissionDataTable(ds.Tables["SDRolePermission"]));
                }
                if ((ds.Tables["SDEmailConfigure"] != null)) {
                    base.Tables.Add(new SDEmailConfigureDataTable(ds.Tables["SDEmailConfigure"]));
                }
                if ((ds.Tables["machGroup"] != null)) {
                    base.Tables.Add(new machGroupDataTable(ds.Tables["machGroup"]));
                }
                if ((ds.Tables["partnerUser"] != null)) {
                    base.Tables.Add(new partnerUserDataTable(ds.Tables["partnerUser"]));
                }
                if ((ds.Tables["SDPool"] != null)) {
                    base.Tables.Add(new SDPoolDataTable(ds.Tables["SDPool"]));
                }
                if ((ds.Tables["sdTaskStatus"] != null)) {
                    base.Tables.Add(new sdTaskStatusDataTable(ds.Tables["sdTaskStatus"]));
                }
                if ((ds.Tables["sdTaskDefinition"] != null)) {
                    base.Tables.Add(new sdTaskDefinitionDataTable(ds.Tables["sdTaskDefinition"]));
                }
                if ((ds.Tables["ResourceType"] != null)) {
                    base.Tables.Add(new ResourceTypeDataTable(ds.Tables["ResourceType"]));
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
            this.tableOrgType = ((OrgTypeDataTable)(base.Tables["OrgType"]));
            if ((initTable == true)) {
                if ((this.tableOrgType != null)) {
                    this.tableOrgType.InitVars();
                }
            }
            this.tableCustomFields = ((CustomFieldsDataTable)(base.Tables["CustomFields"]));
            if ((initTable == true)) {
                if ((this.tableCustomFields != null)) {
                    this.tableCustomFields.InitVars();
                }
            }
            this.tableSDCategory = ((SDCategoryDataTable)(base.Tables["SDCategory"]));
            if ((initTable == true)) {
                if ((this.tableSDCategory != null)) {
                    this.tableSDCategory.InitVars();
                }
            }
            this.tableSDPolicy = ((SDPolicyDataTable)(base.Tables["SDPolicy"]));
            if ((initTable == true)) {
                if ((this.tableSDPolicy != null)) {
                    this.tableSDPolicy.InitVars();
                }
            }
            this.tableSDPolicyAssoc = ((SDPolicyAssocDataTable)(base.Tables["SDPolicyAssoc"]));
            if ((initTable == true)) {
                if ((this.tableSDPolicyAssoc != null)) {
                    this.tableSDPolicyAssoc.InitVars();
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
            this.tableSDSolutionType = ((SDSolutionTypeDataTable)(base.Tables["SDSolutionType"]));
            if ((initTable == true)) {
                if ((this.tableSDSolutionType != null)) {
                    this.tableSDSolutionType.InitVars();
                }
            }
            this.tableTreePresNode = ((TreePresNodeDataTable)(base.Tables["TreePresNode"]));
            if ((initTable == true)) {
                if ((this.tableTreePresNode != null)) {
                    this.tableTreePresNode.InitVars();
                }
            }
            this.tableCustomFieldListValues = ((CustomFieldListValuesDataTable)(base.Tables["CustomFieldListValues"]));
            if ((initTable == true)) {
                if ((this.tableCustomFieldListValues != null)) {
                    this.tableCustomFieldListValues.InitVars();
                }
            }
            this.tableadminGroup = ((adminGroupDataTable)(base.Tables["adminGroup"]));
            if ((initTable == true)) {
                if ((this.tableadminGroup != null)) {
                    this.tableadminGroup.InitVars();
                }
            }
            this.tableSDFieldPermission = ((SDFieldPermissionDataTable)(base.Tables["SDFieldPermission"]));
            if ((initTable == true)) {
                if ((this.tableSDFieldPermission != null)) {
                    this.tableSDFieldPermission.InitVars();
                }
            }
            this.tableSDRolePermission = ((SDRolePermissionDataTable)(base.Tables["SDRolePermission"]));
            if ((initTable == true)) {
                if ((this.tableSDRolePermission != null)) {
                    this.tableSDRolePermission.InitVars();
                }
            }
            this.tableSDEmailConfigure = ((SDEmailConfigureDataTable)(base.Tables["SDEmailConfigure"]));
            if ((initTable == true)) {
                if ((this.tableSDEmailConfigure != null)) {
                    this.tableSDEmailConfigure.InitVars();
                }
            }
            this.tablemachGroup = ((machGroupDataTable)(base.Tables["machGroup"]));
            if ((initTable == true)) {
                if ((this.tablemachGroup != null)) {
                    this.tablemachGroup.InitVars();
                }
            }
            this.tablepartnerUser = ((partnerUserDataTable)(base.Tables["partnerUser"]));
            if ((initTable == true)) {
                if ((this.tablepartnerUser != null)) {
                    this.tablepartnerUser.InitVars();
                }
            }
            this.tableSDPool = ((SDPoolDataTable)(base.Tables["SDPool"]));
            if ((initTable == true)) {
                if ((this.tableSDPool != null)) {
                    this.tableSDPool.InitVars();
                }
            }
            this.tablesdTaskStatus = ((sdTaskStatusDataTable)(base.Tables["sdTaskStatus"]));
            if ((initTable == true)) {
                if ((this.tablesdTaskStatus != null)) {
                    this.tablesdTaskStatus.InitVars();
                }
            }
            this.tablesdTaskDefinition = ((sdTaskDefinitionDataTable)(base.Tables["sdTaskDefinition"]));
            if ((initTable == true)) {
                if ((this.tablesdTaskDefinition != null)) {
                    this.tablesdTaskDefinition.InitVars();
                }
            }
            this.tableResourceType = ((ResourceTypeDataTable)(base.Tables["ResourceType"]));
            if ((initTable == true)) {
                if ((this.tableResourceType != null)) {
                    this.tableResourceType.InitVars();
                }
            }
            this.relationAssocPolicies = base.Relations["AssocPolicies"];
            this.relationDefaultPolicy = base.Relations["DefaultPolicy"];
            this.relationAssocPolicies_Organization = base.Relations["AssocPolicies_Organization"];
            this.relationAssocPolicies_OrgType = base.Relations["AssocPolicies_OrgType"];
            this.relationDefaultSeverity = base.Relations["DefaultSeverity"];
            this.relationDefaultCategory = base.Relations["DefaultCategory"];
            this.relationDefaultPriority = base.Relations["DefaultPriority"];
            this.relationDefaultSolutionType = base.Relations["DefaultSolutionType"];
            this.relationSolutionTypes = base.Relations["SolutionTypes"];
            this.relationCategories = base.Relations["Categories"];
            this.relationPriorities = base.Relations["Priorities"];
            this.relationSeverities = base.Relations["Severities"];
            this.relationStatuses = base.Relations["Statuses"];
            this.relationGoalKProc = base.Relations["GoalKProc"];
            this.relationNotificationKProc = base.Relations["NotificationKProc"];
            this.relationAssocPolicies_Policy = base.Relations["AssocPolicies_Policy"];
            this.relationValues = base.Relations["Values"];
            this.relationAddFields = base.Relations["AddFields"];
            this.relationCustomFieldPermission = base.Relations["CustomFieldPermission"];
            this.relationDefaultStatus = base.Relations["DefaultStatus"];
            this.relationStages = base.Relations["Stages"];
            this.relationStage_FromStageTran = base.Relations["Stage_FromStageTran"];
            this.relationStage_ToStageTran = base.Relations["Stage_ToStageTran"];
            this.relationStageTransitions = base.Relations["StageTransitions"];
            this.relationStageKProc = base.Relations["StageKProc"];
            this.relationExitStage = base.Relations["ExitStage"];
            this.relationEscKProc = base.Relations["EscKProc"];
            this.relationDefaultStage = base.Relations["DefaultStage"];
            this.relationSDEmailConfigure = base.Relations["SDEmailConfigure"];
            this.relationFK_MachGroup_SDPolicyAssoc = base.Relations["FK_MachGroup_SDPolicyAssoc"];
            this.relationpartnerUser_OrgServDeskDefn = base.Relations["partnerUser_OrgServDeskDefn"];
            this.relationgoalKproc = base.Relations["goalKproc"];
            this.relationPool = base.Relations["Pool"];
            this.relationadminGroup = base.Relations["adminGroup"];
            this.relationAssocRolePermissions = base.Relations["AssocRolePermissions"];
            this.relationAssocFieldPermissions = base.Relations["AssocFieldPermissions"];
            this.relationTaskStatus = base.Relations["TaskStatus"];
            this.relationDefaultTaskStatus = base.Relations["DefaultTaskStatus"];
            this.relationTaskApprover = base.Relations["TaskApprover"];
            this.relationDefaultTaskResourceType = base.Relations["DefaultTaskResourceType"];
            this.relationTaskDefinition = base.Relations["TaskDefinition"];
        }
    }
}
