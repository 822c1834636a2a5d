/*
 * Configures the form for adding a stage to a service desk definition, loaded from rAddStage.xml.
 * ReadDataList fills the procedure and target-stage drop-downs, and the "stages" choices depend on
 * the selected stage_type. Validate checks a new stage against the stages already stored for the
 * current desk. FillTemplateDataTable then turns each chosen target stage into a transition row.
 * Stage references are built from the parent_ref and name fields, so these methods work on the
 * same updated field values during one submit.
 */
namespace MaintServDesk {
	using System;
	using System.Data;
	using System.Security;

	using Pridavex.Application;
	using Pridavex.Model;
	using Pridavex.Model.Interaction;
	using Hermes;

	public class rAddStageNew : ServiceDeskDefnBase
	{
		#region Constructor
        public rAddStageNew()
            : base("rAddStage.xml")
		{
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Picks a lookup source by field name: three procedure lookups scoped to the header's
		/// partition, a stage list filtered by stage_type, or the base definition-driven list.
		/// </summary>
		protected override LIST ReadDataList(
		  string fieldName,
		  string sDataSourceName,
		  string dataSourceNameColumn,
		  string dataSourceValueColumn,
		  ref string currentValue)
		{
			LIST list = new LIST();
			if(fieldName == "escKProc") {
				list = ReadDataLists.ReadDataListEscalationProcedures(hermes, hermes.HermesHeader.PartitionId);
			} else if (fieldName == "goalProc") {
				list = ReadDataLists.ReadDataListGoalKProc(hermes, hermes.HermesHeader.PartitionId);
			} else if (fieldName == "stageProc") {
				list =  ReadDataLists.ReadDataListStageProcedures(hermes, hermes.HermesHeader.PartitionId);
			} else if (fieldName == "exitStage") {
				list = ReadDataLists.ReadDataListStageProcedures(hermes, hermes.HermesHeader.PartitionId);
			} else if (fieldName == "stages") {
          
                // The current desk's general row supplies the ID, which is passed as text to
                // ReadDataListStage to scope the stage lookup to this desk.
                DataRow table = base.GetDataRow(hermes, "OrgServDeskDefns", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
				
                string orgServDeskRef = string.Empty;
                orgServDeskRef = table["ID"].ToString();				

				string selectedValue = string.Empty; 
				selectedValue = GetValueFromUpdatedFieldCollection("stage_type");

				// Empty and "Middle" are both mapped to "Begin" before the lookup, so those two
				// types are offered the same list as a Begin stage.
				if(string.IsNullOrEmpty(selectedValue)) {
					selectedValue = "Begin";
					list = ReadDataListStage(fieldName,  sDataSourceName,  dataSourceNameColumn, dataSourceValueColumn,  ref currentValue, orgServDeskRef, selectedValue);
				} else if (selectedValue.Equals("Middle")) {
					selectedValue = "Begin";
					list = ReadDataListStage(fieldName,  sDataSourceName,  dataSourceNameColumn, dataSourceValueColumn,  ref currentValue, orgServDeskRef, selectedValue);
				} else if (selectedValue.Equals("Begin")) {
					list = ReadDataListStage(fieldName,  sDataSourceName,  dataSourceNameColumn, dataSourceValueColumn,  ref currentValue, orgServDeskRef, selectedValue);
				} else if (selectedValue.Equals("End")) {
					// An End stage has no outgoing transitions, so it gets an empty list. Any
					// other unrecognised type also falls through to the empty list.
					return list;
				}
			} else {
				list = base.ReadDataList(fieldName,  sDataSourceName,  dataSourceNameColumn, dataSourceValueColumn,  ref currentValue);
			}
			return list;
		}
		
		/// <summary>
		/// For "ref", the value is rebuilt from parent_ref and name only when it comes from the
		/// control. Values going to the control go to the base translation.
		/// </summary>
		protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
		{
			object retValue;
			if(fieldName == "ref" && fromControl != false){
				retValue = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), 
				  GetValueFromUpdatedFieldCollection("name"));
			} else if (fieldName == "escTimeUnit"){
				retValue = TranslateTimeUnit(value as string, fromControl);
				
			} else if (fieldName == "stage_type") {
				// The incoming value is ignored, and the submitted stage_type is read back as it
				// is.
				retValue = GetValueFromUpdatedFieldCollection("stage_type");
			} else {
				retValue =  base.TranslateFieldValue(fieldName, fromControl, value);
			}
			return retValue;
		}
		
		/// <summary>
		/// Builds one transition row per selected target stage. It returns null when nothing is
		/// selected in "stages", which leaves no transitions for the template.
		/// </summary>
		protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
		{
			string value = GetValueFromUpdatedFieldCollection("stages");
			if(!string.IsNullOrEmpty(value)) {
				DataTable returnTable = new DataTable(templateName);
				LIST list = new LIST();
				string ref1 = string.Empty;
				string ref2 = string.Empty;
				string ref3 = string.Empty;
				string ref4 = string.Empty;
				string[] stages = GetDataValues("stages");
				// GetDataValues can return null here. That leaves the list empty and yields a
				// table with columns but no rows.
				if(stages!=null) {
					foreach(string stage in stages) {
						list.AddItem(stage, stage);
					}
				}
				
				returnTable.Columns.Add("stage_tran_ref", System.Type.GetType("System.String"));
				returnTable.Columns.Add("stage_tran_code_ref", System.Type.GetType("System.String"));
				returnTable.Columns.Add("from_stage", System.Type.GetType("System.String"));
				returnTable.Columns.Add("to_stage", System.Type.GetType("System.String"));
				
			
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
					// Blank entries, such as an empty multi-select value, produce no transition.
					if(!string.IsNullOrEmpty(item.Name)) {
						// The parent prefix is stripped from the target's name. With parent_ref
						// "SD1", the stage "SD1||Closed" becomes "Closed" before it is combined
						// with this stage's name.
						ref1 = CompoundStageRef(GetValueFromUpdatedFieldCollection("parent_ref"), 
					  		GetValueFromUpdatedFieldCollection("name"), item.Name.Replace(GetValueFromUpdatedFieldCollection("parent_ref")+"||", ""));
						ref2 = CompoundStageRef(GetValueFromUpdatedFieldCollection("name"), 
					  		item.Name.Replace(GetValueFromUpdatedFieldCollection("parent_ref")+"||", ""));
						// from_stage gets this new stage's own compound ref, which is the same for
						// every row. to_stage gets the target's full stored name.
						ref3 = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"),
					  		GetValueFromUpdatedFieldCollection("name"));
						ref4 = item.Name;
						returnTable.Rows.Add(new Object[] {ref1, ref2, ref3, ref4});
					}
				}
				return returnTable;
			}
			return null;
		}
		/// <summary>
		/// Handles multi-value fields. escTimeUnit converts directly, and everything else is routed
		/// through TranslateFieldValue and cast back to string.
		/// </summary>
		protected override string TranslateFieldValueMulti(string fieldName, bool fromControl, string value, string sValue)
		{
			string retValue;
			if(fieldName == "escTimeUnit"){
				retValue = TranslateTimeUnit((string)value, fromControl);
				
			} else {
				retValue = (string)this.TranslateFieldValue(fieldName, fromControl, (object)value);
			}
			return retValue;
		}
		
		/// <summary>
		/// Runs the checks in order and stops at the first failure group. Base validation runs only
		/// when every local check passes.
		/// </summary>
		protected override  bool Validate()
		{
			//local copy of the row table
            DataRow table = base.GetDataRow(hermes, "OrgServDeskDefns", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
			
            string orgServDeskRef = string.Empty; 
			orgServDeskRef = table["ID"].ToString();

            decimal orgServDeskID = (decimal)table["ID"];

			string name = string.Empty;
            name = GetValueFromUpdatedFieldCollection("name").Trim();
			
			string parentRef = string.Empty;
			parentRef = GetValueFromUpdatedFieldCollection("parent_ref").Trim();
			
			string combinedRefs = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), name);

			// The name must be unused as a code ref within this desk, and so must the
			// parent-qualified ref. Both failures report the same message on the name field.
			if(StringValueExists(hermes, "codeRef", "SDStage", name, orgServDeskID)) {
				AddValidationError("name", GetMessage("UniqueCodeRef"));
				return false;
			}
			
			if(StringValueExists(hermes, "ref", "SDStage", combinedRefs, orgServDeskID)) {
				AddValidationError("name", GetMessage("UniqueCodeRef"));
				return false;
			}
			
			string selectedValue = GetValueFromUpdatedFieldCollection("stage_type");
			
			// Only one Begin stage is allowed: if the stage lookup for this desk already returns
			// any Begin entry, the new one is rejected.
			if(selectedValue.Equals("Begin")) {
				string fieldValue = "";
				string stageFieldName = "";
				string srcTable = "SDStage";
				string dataSourceShowColumn = string.Empty;
				string dataSourceValueColumn = string.Empty;
				
				LIST list = ReadDataListStage2(stageFieldName, srcTable, dataSourceShowColumn, dataSourceValueColumn, ref fieldValue, orgServDeskRef, selectedValue);
				if(!list.Count.Equals(0)) {
					AddValidationError("stage_type", GetMessage("beginStageValidate"));
					return false;
				}
			}
			
			selectedValue = GetValueFromUpdatedFieldCollection("stage_type");
			// Every stage except End must lead somewhere. A single selected value that is an empty
			// string counts as no selection.
			if (!selectedValue.Equals("End")) {
				string[] stages = GetDataValues("stages");
				if(stages.Length.Equals(0)) {
					AddValidationError("stages", GetMessage("toStagesValidate"));
					return false;
				}
				if (stages.Length.Equals(1)) {
					foreach(string temp in stages) {
						if(temp.Equals("")) {
							AddValidationError("stages", GetMessage("toStagesValidate"));
							return false;
						}
					}
					
				}
			}
			if(!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("goalProc"))) {
				// This is the value the "no default" list entries carry in the service desk
				// definition form. A goal time is only required when a real procedure is chosen.
				if(!GetValueFromUpdatedFieldCollection("goalProc").Equals("99999999999999999999999999")) {
					if(string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("goalTime").ToString()) || 
						string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("goalTimeUnit"))) {
						if(string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("goalTime").ToString())){
						AddValidationError("goalTime", GetMessage("emptyGoalTime"));
						}
						if(string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("goalTimeUnit"))){
							AddValidationError("goalTimeUnit", GetMessage("emptyGoalTimeUnit"));
						}
						// Both missing parts are flagged before returning, so the user sees every
						// empty field at once.
						return false;
					}
				}
			
			}
			// Escalation follows the same rule as the goal: a real procedure needs both escTime
			// and escTimeUnit.
			if(!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("escKProc"))) {
				if(!GetValueFromUpdatedFieldCollection("escKProc").Equals("99999999999999999999999999")) {
					if(string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("escTime").ToString()) || 
						string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("escTimeUnit"))) {
						if(string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("escTime").ToString())){
							AddValidationError("escTime", GetMessage("emptyEscalationTime"));
						}
						if(string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("escTimeUnit"))){
							AddValidationError("escTimeUnit", GetMessage("emptyEscalationTimeUnit"));
						}
						return false;
					}
				}
			
			}
				
			// Common definition checks run last, once stage-specific rules have passed.
			return base.Validate();
		}
		#endregion
	}
}
