/*
 * Builds a SqlDataAdapter for kasadmin.SDIncident on first use, generating its INSERT and UPDATE
 * text from one comma-separated column list. Column i maps to parameter @pi in both statements.
 * The connection is created lazily from the platform connection string unless one is set. Setting
 * a connection after the adapter exists rewires both commands.
 */
using System.Data.SqlClient;
using System.Linq;

namespace Pridavex.Context.SDIncidents.dsSDReceiptsTableAdapters
{
    /// <summary>
    /// The connection and commands of the SDIncident adapter of dsSDReceipts: the INSERT of its 71 columns and the
    /// UPDATE of them by id (with the 201 parameters its Update method fills: the new values, the original id, then
    /// the original values it passes for the concurrency check).
    /// </summary>
    public partial class SDIncidentTableAdapter
    {
        private const string ColumnList = "id,ref,partitionId,tranId,effId,status,hasUserData,incidentSequence,orgServDeskDefnFK,sdStageFK,sdStageTranFK,sdStatusFK,sdPriorityFK,sdSeverityFK,sdSolutionTypeFK,sdCategoryFK,sdSubCategoryFK,creationDateTime,promiseDateTime,participantFlag,incidentClosedFlag,closedDateTime,sdSummary,sdDesc,submitterType,partnerUserFK,sdParticipantFK,submitterName,submitterEmailAddr,submitterPhone,assigneeType,assigneePoolFK,assigneeParticipantFK,assigneeAdminGroupId,assigneePartnerUserFK,actualCompletedDate,expectedDueDate,actualResolutionDate,organizationFK,orgStaffFK,machineGroupID,machineFK,markUnreadFLAG,sdArchieveFlag,sdErrorFlag,sdErrorMessage,currentStageFK,currentStageStartDateTime,currentStageEscDateTime,currentStageGoalDateTime,escProcAssignedFlag,goalProcAssignedFlag,goalExceedFlag,policyRuleFK,kprocEscFK,kprocGoalFK,notificationFlag,changeMask,editingpartnerUserFK,incidentEditorFK,incidentEditDateTime,susKprocEscFK,susKprocGoalFK,sdIncidentActivityFK,systemGenFlag,dueDateTime,sdReceiptFK,ciElementFK,solutionNote,customFields,escLevel";

        private SqlDataAdapter adapter;
        /// <summary>
        /// Null until the getter creates a connection or a caller assigns one.
        /// </summary>
        private SqlConnection connection;

        public SqlConnection Connection
        {
            // Once created, the same instance is returned on later reads.
            get { return connection ?? (connection = new SqlConnection(Hermes.PlatformSettings.ConnectionString)); }
            // Before the adapter exists, nothing needs rewiring here, because InitAdapter reads
            // this property when it builds the commands.
            set { connection = value; if (adapter != null) adapter.InsertCommand.Connection = adapter.UpdateCommand.Connection = value; }
        }

        protected internal SqlDataAdapter Adapter
        {
            get
            {
                // The first read builds the commands, so Connection should be set before then or
                // rely on the setter's rewiring.
                if (adapter == null)
                    InitAdapter();
                return adapter;
            }
        }

        private void InitAdapter()
        {
            string[] columns = ColumnList.Split(',');
            adapter = new SqlDataAdapter();
            // Produces "INSERT INTO kasadmin.SDIncident ([id], [ref], ..., [escLevel]) VALUES
            // (@p0, @p1, ..., @p70)". Reading Connection here creates a connection if none was
            // set.
            adapter.InsertCommand = new SqlCommand("INSERT INTO kasadmin.SDIncident (" + string.Join(", ", columns.Select(c => "[" + c + "]")) + ") VALUES ("
                                                   + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", Connection);
            for (int i = 0; i < columns.Length; i++)
                adapter.InsertCommand.Parameters.Add(new SqlParameter("@p" + i, null));
            // Produces "[id] = @p0, ..., [escLevel] = @p70 WHERE id = @p71", because
            // columns.Length is 71.
            adapter.UpdateCommand = new SqlCommand("UPDATE kasadmin.SDIncident SET " + string.Join(", ", columns.Select((c, i) => "[" + c + "] = @p" + i))
                                                   + " WHERE id = @p" + columns.Length, Connection);
            // Creates parameters @p0 through @p200.
            for (int i = 0; i < 201; i++)
                adapter.UpdateCommand.Parameters.Add(new SqlParameter("@p" + i, null));
        }
    }
}
