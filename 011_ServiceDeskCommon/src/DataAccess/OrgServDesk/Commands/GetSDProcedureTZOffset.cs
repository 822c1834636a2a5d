using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.OrgServDesk.Commands
{
  /// <summary>
  /// Despite the name, this reads the stored time zone name, not an offset, for one desk in one
  /// partition.
  /// </summary>
  internal class GetSDProcedureTZOffset : SelectCommand
  {
      /// <summary>
      /// Empty override keeps the base setup out of this command; the constructor sets everything.
      /// </summary>
      protected override void Initialize()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="GetSDProcedureTZOffset"/> class.
      /// </summary>
      /// <param name="partitionId">The partition id.</param>
      /// <param name="deskId">The desk id.</param>
      public GetSDProcedureTZOffset(decimal partitionId, decimal deskId) 
    {
      baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
      baseCommand.Parameters.AddWithValue("@deskId", deskId);

      CommandType = CommandType.Text;
      // Only sdProcedureTZName is read by the caller; id and partitionid come back with it.
      BaseSqlStatement = "select id, partitionid, sdProcedureTZName from kasadmin.orgServDeskDefn WITH (NOLOCK)";

      BaseWhereSqlStatement = "partitionId = @partitionId AND id = @deskId";

    }
  }
}
