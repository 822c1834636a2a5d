using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Models;
using Pridavex.AppFoundation.Service;
using Pridavex.AppFoundation.Validation;
using Pridavex.Model.Entity;
using ServiceDesk.Common.DataAccess.Procedures.AgentProcedures.Commands;
using Pridavex.Model.Interaction;
using Pridavex.Model.GlobalShared;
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
