/*
 * Builds an update that replaces the CustomFieldList of one desk, matched by id and partition,
 * with fieldList. The id and the partition arrive as strings and are bound as string parameters.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class UpdateCustomFieldList : NonQueryCommand
    {
        public UpdateCustomFieldList(string Id, string partitionid, string fieldList)
        {
            this.baseCommand.Parameters.AddWithValue("@Id", Id);
            this.baseCommand.Parameters.AddWithValue("@partitionId", partitionid);
            this.baseCommand.Parameters.AddWithValue("@fieldList", fieldList);
            this.BaseSqlStatement = @"update kasadmin.orgServDeskDefn set CustomFieldList = @fieldList where id = @Id and partitionId=@partitionId";
        }
    }
}
