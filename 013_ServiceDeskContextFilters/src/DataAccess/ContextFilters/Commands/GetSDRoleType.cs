/*
 * Returns the role type of an admin group in a partition as a single value. The result is 0 unless
 * a matching row has type 100 or 101.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands
{
    public class GetSDRoleType : NonQueryCommand
    {
        public GetSDRoleType(decimal partitionId, int roleId)
        {
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@RoleId", roleId);
  
        }
        protected override void Initialize()
        {
			BaseSqlStatement = @"Declare @roleType int
                                    SET @roleType = 0
            SELECT top 1  @roleType = roleTypeFK FROM roleTypeList WHERE adminGroupID=@RoleId AND partitionID=@PartitionId AND roleTypeFK IN (100,101)
            SELECT @roleType";

			// Base initialization runs only after the statement has been assigned.
			base.Initialize();
		}

    }
}
