/*
 * Looks up a machine by display name and returns its group name and the REF of the org that group
 * belongs to, following machNameTab to machGroup to kasadmin.org.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetOrgMachineGroupFromMachine : SelectCommand
    {
        public GetOrgMachineGroupFromMachine(string machine)
        {
            baseCommand.Parameters.AddWithValue("@Machine", machine);

            BaseSqlStatement = @"SELECT kasadmin.org.Ref, machGroup.groupName FROM machNameTab WITH(NOLOCK) 
                      INNER JOIN machGroup WITH(NOLOCK) ON machNameTab.machGroupGuid = machGroup.machGroupGuid
                      INNER JOIN kasadmin.org WITH(NOLOCK) ON machGroup.orgFK = kasadmin.org.id";
            BaseWhereSqlStatement = "machNameTab.displayName=@Machine";
        }
    }
}
