/*
 * Lists the stored files attached to one ticket request, with id, name, hash, content and length.
 * A file must be linked both from sdAttachment in the partition and from ticRequestAttachment for
 * the request, and a file with several sdAttachment rows appears once per row.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequestAttachments : SelectCommand
    {
        public GetTicRequestAttachments(decimal ticRequestId, decimal PartitionId)
        {
            
             baseCommand.Parameters.AddWithValue("@ticId", ticRequestId);
             baseCommand.Parameters.AddWithValue("@partitionId", PartitionId);
             BaseSqlStatement = @"select sfile.id,sfile.filename FILENAME,hash,content CONTENTS, length  from [kasadmin].[sdAttachmentFile] sfile INNER JOIN [kasadmin].[sdAttachment] sattach ON 
sfile.id=sattach.attachmentFileFK inner join  [jaldetro].[ticRequestAttachment]  sdarequest  ON sfile.id=sdarequest.attachmentFileFk where sattach.partitionId=@partitionId
 and sdarequest.TicketRequestFk=@ticId";

         
        }
    }
}
