/*
 * Updates the kasadmin.sdEmailStatus row of one reader configuration in one partition, either
 * writing the full poll outcome or only the last poll time. Both constructors match on
 * sdEmailConfigureIDFK and partitionId, so a configId and partition pair without a row changes
 * nothing.
 */
using System;

using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class SetSDEmailStatus : NonQueryCommand
    {
        public SetSDEmailStatus(decimal Id, string Ref, decimal partitionId, decimal tranId, decimal effId, int status, string hasUserData, int pollInterval, DateTime lastPoll, decimal configId)
        {



            // The generic names map as follows: @decVal is tranId into ticRequestTranFK, @decVal1
            // effId into ticRequestProcPostFK, @intVal status, @intVal1 pollInterval and
            // @dateStamp lastPoll into lastPolled.
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@decVal", tranId);
            baseCommand.Parameters.AddWithValue("@dateStamp", lastPoll);
            baseCommand.Parameters.AddWithValue("@decVal1", effId);
            baseCommand.Parameters.AddWithValue("@intVal", status);
            baseCommand.Parameters.AddWithValue("@txtVal", hasUserData);
            baseCommand.Parameters.AddWithValue("@intVal1", pollInterval);
            baseCommand.Parameters.AddWithValue("@SDEmailConfigureId", configId);
            


                BaseSqlStatement = @"UPDATE kasadmin.sdEmailStatus SET ticRequestTranFK=@decVal, pollInterval=@intVal1,  ticRequestProcPostFK=@decVal1, lastPolled=@dateStamp, status=@intVal,hasUserData=@txtVal 
      WHERE sdEmailConfigureIDFK=@SDEmailConfigureId and partitionId=@PartitionId";

        

        }

        /// <summary>
        /// Moves only lastPolled; status, interval and procedure keys keep their stored values.
        /// </summary>
        public SetSDEmailStatus(decimal partitionId,  DateTime lastPoll, decimal configId)
        {

            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@dateStamp", lastPoll);
            baseCommand.Parameters.AddWithValue("@SDEmailConfigureId", configId);
            

            
            BaseSqlStatement = @"UPDATE kasadmin.sdEmailStatus SET  lastPolled=@dateStamp
                                WHERE sdEmailConfigureIDFK=@SDEmailConfigureId and partitionId=@PartitionId";
            

        }
    }
}
