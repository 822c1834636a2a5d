/*
 * Writes the poll state of a partition's email reader to kasadmin.SDEmailStatus. The ten-argument
 * constructor inserts a complete new row. The three-argument constructor updates the last poll
 * time and the current configuration of the rows that already exist for the partition. Both
 * constructors only set parameters and statement text; running them is left to the caller.
 */
using Pridavex.AppFoundation.Data;
using System;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class SetSDEmailStatus : NonQueryCommand 
    {
        /// <summary>
        /// Each argument fills one column of the insert, and configId lands in currentConfigureFK.
        /// </summary>
        public SetSDEmailStatus(decimal Id, string Ref, decimal partitionId, decimal tranId, decimal effId, 
                        int status, string hasUserData, int pollInterval, DateTime lastPoll, decimal configId)
        {
            baseCommand.Parameters.AddWithValue("@id", Id);
            baseCommand.Parameters.AddWithValue("@Ref", Ref);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@tranId", tranId);
            baseCommand.Parameters.AddWithValue("@effId", effId);
            baseCommand.Parameters.AddWithValue("@status", status);
            baseCommand.Parameters.AddWithValue("@hasUserData", hasUserData);
            baseCommand.Parameters.AddWithValue("@pollInterval", pollInterval);
            baseCommand.Parameters.AddWithValue("@lastPoll", lastPoll);
            baseCommand.Parameters.AddWithValue("@currentConfig", configId);

            BaseSqlStatement = @"INSERT INTO kasadmin.SDEmailStatus (id, ref, partitionid, tranid, effid, status, hasUserData, pollInterval, lastPoll, currentConfigureFK) 
                                VALUES (@id, @Ref, @partitionId, @tranId, @effId, @status, @hasUserData, @pollInterval, @lastPoll, @currentConfig)";
        }

        /// <summary>
        /// Updates every SDEmailStatus row of the partition, and none if no row exists yet. The
        /// update only has an effect after a row has been inserted, for example by the other
        /// constructor.
        /// </summary>
        public SetSDEmailStatus(decimal partitionId, DateTime lastPoll, decimal configId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@lastPoll", lastPoll);
            baseCommand.Parameters.AddWithValue("@currentConfig", configId);

            BaseSqlStatement = "UPDATE kasadmin.SDEmailStatus SET CurrentConfigureFK=@currentConfig, LastPoll=@lastPoll";
            BaseWhereSqlStatement = "partitionID=@partitionId";
        }
    }
}
