/*
 * Converts between a service desk's ref and its id within one partition, reading orgServDeskDefn
 * without locks. Each query assigns into a variable and then selects it, so exactly one row
 * returns, and it is NULL when nothing matches.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetDeskId : NonQueryCommand
    {
        public GetDeskId(string deskRef, decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);  
            baseCommand.Parameters.AddWithValue("@DeskRef", deskRef);
        }

        protected override void Initialize()
        {
            BaseSqlStatement = @"DECLARE @ServiceDeskID NUMERIC(26,0)
                    SELECT @ServiceDeskID=ID FROM kasadmin.orgServDeskDefn WITH (NOLOCK) 
                    WHERE REF=@DeskRef AND PartitionID=@PartitionId 

                    SELECT @ServiceDeskID";

            base.Initialize();
        }
    }

    public class GetDeskRef : NonQueryCommand
    {
        /// <summary>
        /// Takes the id first, the reverse of GetDeskId's argument order, so swapped arguments
        /// still compile because both are ordinary parameters.
        /// </summary>
        public GetDeskRef(decimal deskId, decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);      
            baseCommand.Parameters.AddWithValue("@DeskId", deskId);
        }

        protected override void Initialize()
        {
            // The ref comes back as varchar(100), the type of the declared variable.
            BaseSqlStatement = @"DECLARE @ServiceDeskRef varchar(100)
                    SELECT @ServiceDeskRef = ref FROM kasadmin.orgServDeskDefn WITH (NOLOCK) 
                    WHERE id = @DeskId AND PartitionID=@PartitionId 

                    SELECT @ServiceDeskRef";

            base.Initialize();
        }
    }
}
