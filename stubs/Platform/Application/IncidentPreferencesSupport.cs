// Stand-in for the platform (continued), as 009's incident preference dialogs call it: whether a response carries the
// form's model (IncludeModel: the stand-in's responses always do), the action a plug-in sets for its transaction's
// top-level table (ActionOverride, applied by SaveData) and the column list a desk role's incident preferences keep (ReadDataListIncidentAdmin).
using System.Data;
using System.Globalization;
using Pridavex.Model.Interaction;

namespace Pridavex.Application
{
    public partial class ApplicationBase
    {
        /// <summary>Whether the response carries the form's model (meta-objects); the stand-in's responses always do.</summary>
        public bool IncludeModel { get; set; }

        /// <summary>The action (a TransactionModel name: Add, Update) of the transaction's top-level table; null keeps the definition's.</summary>
        protected string ActionOverride { get; set; }
    }
}

namespace Hermes
{
    public static partial class ReadDataLists
    {
        /// <summary>The columns (comma-separated) the incident preferences of a desk role (kasadmin.SDRole id) select; empty when it has none.</summary>
        public static string ReadDataListIncidentAdmin(hermes message, string partitionId, string roleId)
        {
            var manager = new DataManager(message.HermesHeader.ConnString);
            Partition(manager, partitionId);
            manager.AddParameter("@role", SqlDbType.Decimal, ParameterDirection.Input, 26, decimal.Parse(roleId, CultureInfo.InvariantCulture));
            object columns = manager.ExecuteScalar("SELECT columnSelect FROM kasadmin.SDIncidentAdmin WHERE sdRoleFK = @role AND partitionId = @PartitionID", CommandType.Text);
            manager.CloseConnection();
            return columns == null || columns is System.DBNull ? string.Empty : (string)columns;
        }
    }
}
