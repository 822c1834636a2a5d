/*
 * Runs the GetAgentProcedures command for a partition and admin and returns its rows as a
 * DataObject named "Procs", using the application name from CommonStrings.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Procedures.AgentProcedures.Commands;
using Pridavex.Model.Interaction;
namespace ServiceDesk.Common.DataAccess.Procedures.AgentProcedures
{
    public class AgentProceduresDataProvider
    {
        public static DataObject GetAgentProcedures(decimal partitionID, decimal adminID)
        {
            return DataHelper.ExecuteDataObject(new GetAgentProcedures(partitionID, adminID), "Procs", CommonStrings.ApplicationName);
        }
    }
}
