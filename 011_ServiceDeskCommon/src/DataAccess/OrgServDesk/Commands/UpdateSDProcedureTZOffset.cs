/*
 * Builds an update that writes a time zone name and daylight-saving flag onto every service desk
 * definition whose procedure time zone is still null or empty.
 */
using System.Data;
using Pridavex.AppFoundation.Data;
namespace ServiceDesk.Common.DataAccess.OrgServDesk.Commands
{
  internal class UpdateSDProcedureTZOffset : NonQueryCommand
  {
      protected override void Initialize()
      {
      }

      public UpdateSDProcedureTZOffset(string TZName, string AutoDST) 
    {
      baseCommand.Parameters.AddWithValue("@TZName", TZName);
      baseCommand.Parameters.AddWithValue("@AutoDST", AutoDST);

      CommandType = CommandType.Text;

      BaseSqlStatement = @"UPDATE kasadmin.orgservdeskdefn 
                SET     [sdProcedureAutoDST] = @AutoDST,
                        [sdProcedureTZName] = @TZName ";
        // Has no partition condition, and rows already holding a name are left unchanged.
        BaseWhereSqlStatement = "ISNULL(sdProcedureTZName,'') = ''";

    }

  }
}
