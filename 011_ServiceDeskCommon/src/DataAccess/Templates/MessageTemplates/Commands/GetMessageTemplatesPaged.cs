/*
 * Pages over the template list view kasadmin.vbo_SDTemplates_List for one partition. The
 * DataRequest is handed to the PagedSelectCommand base, and this class adds only the partition
 * filter.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Templates.MessageTemplates.Commands
{
    public class GetMessageTemplatesPaged : PagedSelectCommand
    {
        public GetMessageTemplatesPaged(DataRequest request, decimal partitionID)
            : base(request)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "select * from kasadmin.vbo_SDTemplates_List";

            BaseWhereSqlStatement = "partitionID = @partitionID";
        }

    }
}
