/*
 * Lists the context filter instances that a user may run for one context, by default
 * sbo_SDIncidents_List. The batch first finds the user's partnerUser ID, then returns distinct REF
 * and ID pairs ordered by REF.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.SDViews.Commands
{
    public class GetSDViews : SelectCommand
    {
        public GetSDViews(decimal adminID, decimal partitionID, decimal roleID, string contextFilterType = "sbo_SDIncidents_List")
        {
            baseCommand.Parameters.AddWithValue("@adminID", adminID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@roleID", roleID);
            baseCommand.Parameters.AddWithValue("@contextFilterType", contextFilterType);

            // AND binds tighter than OR. A row qualifies when the user owns it in the partition,
            // or when a share detail names the user's partnerUser or role with executeFlag "Y". If
            // no partnerUser row exists, @partnerUser stays NULL and only role shares can match.
            BaseSqlStatement = @"DECLARE @partnerUser NUMERIC(26,0); 
                SELECT @partnerUser=ID FROM partnerUser WITH (NOLOCK) WHERE adminId=@adminID AND partitionID=@partitionID; 
                SELECT distinct cfi.REF, cfi.ID  
                FROM contextFilterInstance cfi  WITH (NOLOCK)
                     INNER JOIN context ctx WITH (NOLOCK) ON cfi.contextFK = ctx.ID  
                     LEFT OUTER JOIN dbo.share sh WITH (NOLOCK)  ON sh.id = cfi.shareFK  
                     LEFT JOIN dbo.shareDtl shd WITH (NOLOCK)  ON shd.shareFK = cfi.shareFK  
                     WHERE ctx.REF = @contextFilterType  
                     AND 
                     (cfi.adminId=@adminID AND cfi.partitionid=@partitionID OR  
                          ((shd.partnerUserFk = @partnerUser OR shd.roleFK = @roleID) AND shd.executeFlag='Y'))  
                ORDER BY cfi.REF";
        }
    }
}
