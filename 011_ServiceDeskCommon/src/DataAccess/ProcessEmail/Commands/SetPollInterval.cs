
/*
 * Writes the transfer, map, duplicate and post-processing procedure keys and the hasUserData text
 * into kasadmin.sdEmailStatus.
 */
using Pridavex.AppFoundation.Data;



namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class SetPollInterval : NonQueryCommand
    {
        public SetPollInterval(decimal mapId, decimal dupId, decimal tranId, decimal effId, string hasUserData)
        {



            // The generic names map as follows: @decVal is mapId, @decVal1 dupId, @decVal2 tranId
            // and @decVal3 effId, which feeds ticRequestProcPostFK.
            baseCommand.Parameters.AddWithValue("@decVal", mapId);
            baseCommand.Parameters.AddWithValue("@decVal1", dupId);
            baseCommand.Parameters.AddWithValue("@decVal2", tranId);
            baseCommand.Parameters.AddWithValue("@decVal3", effId);
            baseCommand.Parameters.AddWithValue("@txtVal", hasUserData);



                BaseSqlStatement = @"UPDATE kasadmin.sdEmailStatus SET ticRequestTranFK=@decVal2, ticRequestMapProcFK=@decVal, ticRequestDupProcFK = @decVal1, ticRequestProcPostFK=@decVal3
		      ,hasUserData=@txtVal";

        

        }
    }
}
