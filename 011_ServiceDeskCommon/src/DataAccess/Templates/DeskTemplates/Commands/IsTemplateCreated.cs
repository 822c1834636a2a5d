/*
 * Looks for the orgServDeskDefn row of a partition whose ref equals CommonStrings.TemplateName and
 * selects all its columns. The template name is bound as @deskName like any other value.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common.DataAccess.Templates.DeskTemplates.Commands
{
    public class IsTemplateCreated : SelectCommand
    {
        public IsTemplateCreated(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskName", CommonStrings.TemplateName);

            BaseSqlStatement = "select * from orgServDeskDefn";

            BaseWhereSqlStatement = "partitionid = @partitionID and ref = @deskName";
        }
    }
}
