/*
 * Reads the list values of custom fields in one partition, sorted by listValue. They are looked up
 * either by the owning field's id or by matching ref.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class GetCustomFieldListValues : SelectCommand
    {
        public GetCustomFieldListValues(decimal partitionID, decimal id)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@Id", id);

            BaseSqlStatement = "select * from JALDETRO.CustomFieldListValues";
            BaseWhereSqlStatement = "customFieldID=@Id AND PartitionID=@partitionID";
            DefaultOrderBySqlStatement = "listValue";
        }

        public GetCustomFieldListValues(decimal partitionID, String RefStr)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@RefStr", RefStr);

            BaseSqlStatement = "select * from JALDETRO.CustomFieldListValues";
            // LIKE lets the caller pass wildcards such as "ABC%" to match many refs. A string
            // without wildcards matches only that exact ref.
            BaseWhereSqlStatement = "ref like @RefStr AND PartitionID=@partitionID";
            DefaultOrderBySqlStatement = "listValue";
        }


    }
}
