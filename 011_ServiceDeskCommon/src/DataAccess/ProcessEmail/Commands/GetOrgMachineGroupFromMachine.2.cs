/*
 * Returns the machine group name of an agent matched either by bare machine name or by
 * group-qualified name, so 'sales.pc01' matches GroupName 'sales' with MachName 'pc01'.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetOrgMachineGroupFromMachine : SelectCommand
    {
        public GetOrgMachineGroupFromMachine(string machine)
        {

            baseCommand.Parameters.AddWithValue("@machine", machine);
            BaseSqlStatement = @"select machGrpName from agents where machname=@machine OR GroupName + '.' + MachName=@machine";

        }
    }
}
