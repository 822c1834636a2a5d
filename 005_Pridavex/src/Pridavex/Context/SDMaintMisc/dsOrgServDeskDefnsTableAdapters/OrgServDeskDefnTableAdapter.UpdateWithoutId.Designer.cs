namespace Pridavex.Context.SDMaintMisc.dsOrgServDeskDefnsTableAdapters {
    
    
    /// <summary>
    ///Represents the connection and commands used to retrieve and save data.
    ///</summary>
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.ComponentModel.DataObjectAttribute(true)]
    [global::System.ComponentModel.DesignerAttribute("Microsoft.VSDesigner.DataSource.Design.TableAdapterDesigner, Microsoft.VSDesigner" +
        ", Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
    public partial class OrgServDeskDefnTableAdapter : global::System.ComponentModel.Component {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DataObjectMethodAttribute(global::System.ComponentModel.DataObjectMethodType.Update, true)]
        [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
        public virtual int Update(
                    string REF, 
                    decimal PARTITIONID, 
                    decimal TRANID, 
                    decimal EFFID, 
                    int STATUS, 
                    string HASUSERDATA, 
                    string ROWDESC, 
                    string SEQUENCENAME, 
                    string REQUIRETIMEFLAG, 
                    string DISPLAYMACHINEINFOFLAG, 
                    string REQUIREMACHINEINFOFLAG, 
                    string DISPLAYORGINFOFLAG, 
                    string REQUIREORGINFOFLAG, 
                    string DISPLAYCIFLAG, 
                    string REQUIRECIFLAG, 
                    string ALLADMINSFLAG, 
                    string AUTOSAVECLOCKFLAG, 
                    string AUTOSTARTCLOCKFLAG, 
                    string SDPREFIX, 
                    decimal SDSTAGEFK, 
                    decimal SDSTATUSFK, 
                    decimal SDPRIORITYFK, 
                    decimal SDSEVERITYFK, 
                    decimal SDSOLUTIONTYPEFK, 
                    decimal SDCATEGORYFK, 
                    string DEFAULTSERVDESKDEFNFLAG, 
                    decimal DEFAULTFIELDMAPFK, 
                    decimal DEFAULTPOLICYRULEFK, 
                    string SYNCCENTRALFLAG, 
                    string TIMEZONE, 
                    decimal TEMPLATETYPE, 
                    string TEMPLATENAME, 
                    string TEMPLATELOCAL, 
                    string AUTOINSERTNOTEFLAG, 
                    string AUTOHIDDENNOTEFLAG, 
                    string NEEDSTATUSNOTEFLAG, 
                    decimal DEFAULTGOALKPROCFK, 
                    decimal DEFAULTNOTIFICATIONKPROCFK, 
                    int GOALTIME, 
                    int GOALTIMEUNIT, 
                    decimal SDROLEPERMISSIONFK, 
                    global::System.Nullable<decimal> sdEmailFK, 
                    string editingTemplate, 
                    global::System.Nullable<decimal> partnerUserFK, 
                    string showNotesPaneFlag, 
                    string workOrdersFlag, 
                    string sessionTimersFlag, 
                    string tasksFlag, 
                    string noteDeleteFlag, 
                    string sdProcedureTZName, 
                    string sdProcedureAutoDST, 
                    string MasterUnassignedOnly, 
                    string emailDisplayName, 
                    int autoArchiveTime, 
                    decimal Original_ID, 
                    string Original_REF, 
                    decimal Original_PARTITIONID, 
                    decimal Original_TRANID, 
                    decimal Original_EFFID, 
                    int Original_STATUS, 
                    string Original_HASUSERDATA, 
                    string Original_ROWDESC, 
                    string Original_SEQUENCENAME, 
                    string Original_REQUIRETIMEFLAG, 
                    string Original_DISPLAYMACHINEINFOFLAG, 
                    string Original_REQUIREMACHINEINFOFLAG, 
                    string Original_DISPLAYORGINFOFLAG, 
                    string Original_REQUIREORGINFOFLAG, 
                    string Original_DISPLAYCIFLAG, 
                    string Original_REQUIRECIFLAG, 
                    string Original_ALLADMINSFLAG, 
                    string Original_AUTOSAVECLOCKFLAG, 
                    string Original_AUTOSTARTCLOCKFLAG, 
                    string Original_SDPREFIX, 
                    decimal Original_SDSTAGEFK, 
                    decimal Original_SDSTATUSFK, 
                    decimal Original_SDPRIORITYFK, 
                    decimal Original_SDSEVERITYFK, 
                    decimal Original_SDSOLUTIONTYPEFK, 
                    decimal Original_SDCATEGORYFK, 
                    string Original_DEFAULTSERVDESKDEFNFLAG, 
                    decimal Original_DEFAULTFIELDMAPFK, 
                    decimal Original_DEFAULTPOLICYRULEFK, 
                    string Original_SYNCCENTRALFLAG, 
                    string Original_TIMEZONE, 
                    decimal Original_TEMPLATETYPE, 
                    string Original_TEMPLATENAME, 
                    string Original_TEMPLATELOCAL, 
                    string Original_AUTOINSERTNOTEFLAG, 
                    string Original_AUTOHIDDENNOTEFLAG, 
                    string Original_NEEDSTATUSNOTEFLAG, 
                    decimal Original_DEFAULTGOALKPROCFK, 
                    decimal Original_DEFAULTNOTIFICATIONKPROCFK, 
                    int Original_GOALTIME, 
                    int Original_GOALTIMEUNIT, 
                    decimal Original_SDROLEPERMISSIONFK, 
                    global::System.Nullable<decimal> Original_sdEmailFK, 
                    string Original_editingTemplate, 
                    global::System.Nullable<decimal> Original_partnerUserFK, 
                    string Original_showNotesPaneFlag, 
                    string Original_workOrdersFlag, 
                    string Original_sessionTimersFlag, 
                    string Original_tasksFlag, 
                    string Original_noteDeleteFlag, 
                    string Original_sdProcedureTZName, 
                    string Original_sdProcedureAutoDST, 
                    int Original_autoArchiveTime, 
                    string Original_emailDisplayName, 
                    string Original_MasterUnassignedOnly) {
            return this.Update(Original_ID, REF, PARTITIONID, TRANID, EFFID, STATUS, HASUSERDATA, ROWDESC, SEQUENCENAME, REQUIRETIMEFLAG, DISPLAYMACHINEINFOFLAG, REQUIREMACHINEINFOFLAG, DISPLAYORGINFOFLAG, REQUIREORGINFOFLAG, DISPLAYCIFLAG, REQUIRECIFLAG, ALLADMINSFLAG, AUTOSAVECLOCKFLAG, AUTOSTARTCLOCKFLAG, SDPREFIX, SDSTAGEFK, SDSTATUSFK, SDPRIORITYFK, SDSEVERITYFK, SDSOLUTIONTYPEFK, SDCATEGORYFK, DEFAULTSERVDESKDEFNFLAG, DEFAULTFIELDMAPFK, DEFAULTPOLICYRULEFK, SYNCCENTRALFLAG, TIMEZONE, TEMPLATETYPE, TEMPLATENAME, TEMPLATELOCAL, AUTOINSERTNOTEFLAG, AUTOHIDDENNOTEFLAG, NEEDSTATUSNOTEFLAG, DEFAULTGOALKPROCFK, DEFAULTNOTIFICATIONKPROCFK, GOALTIME, GOALTIMEUNIT, SDROLEPERMISSIONFK, sdEmailFK, editingTemplate, partnerUserFK, showNotesPaneFlag, workOrdersFlag, sessionTimersFlag, tasksFlag, noteDeleteFlag, sdProcedureTZName, sdProcedureAutoDST, MasterUnassignedOnly, emailDisplayName, autoArchiveTime, Original_ID, Original_REF, Original_PARTITIONID, Original_TRANID, Original_EFFID, Original_STATUS, Original_HASUSERDATA, Original_ROWDESC, Original_SEQUENCENAME, Original_REQUIRETIMEFLAG, Original_DISPLAYMACHINEINFOFLAG, Original_REQUIREMACHINEINFOFLAG, Original_DISPLAYORGINFOFLAG, Original_REQUIREORGINFOFLAG, Original_DISPLAYCIFLAG, Original_REQUIRECIFLAG, Original_ALLADMINSFLAG, Original_AUTOSAVECLOCKFLAG, Original_AUTOSTARTCLOCKFLAG, Original_SDPREFIX, Original_SDSTAGEFK, Original_SDSTATUSFK, Original_SDPRIORITYFK, Original_SDSEVERITYFK, Original_SDSOLUTIONTYPEFK, Original_SDCATEGORYFK, Original_DEFAULTSERVDESKDEFNFLAG, Original_DEFAULTFIELDMAPFK, Original_DEFAULTPOLICYRULEFK, Original_SYNCCENTRALFLAG, Original_TIMEZONE, Original_TEMPLATETYPE, Original_TEMPLATENAME, Original_TEMPLATELOCAL, Original_AUTOINSERTNOTEFLAG, Original_AUTOHIDDENNOTEFLAG, Original_NEEDSTATUSNOTEFLAG, Original_DEFAULTGOALKPROCFK, Original_DEFAULTNOTIFICATIONKPROCFK, Original_GOALTIME, Original_GOALTIMEUNIT, Original_SDROLEPERMISSIONFK, Original_sdEmailFK, Original_editingTemplate, Original_partnerUserFK, Original_showNotesPaneFlag, Original_workOrdersFlag, Original_sessionTimersFlag, Original_tasksFlag, Original_noteDeleteFlag, Original_sdProcedureTZName, Original_sdProcedureAutoDST, Original_autoArchiveTime, Original_emailDisplayName, Original_MasterUnassignedOnly);
        }
    }
}

#pragma warning restore 1591
