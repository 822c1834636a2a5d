/*
 * Stores the last filter values a user chose on a page as XML, updating the existing row for that
 * partition, user and page type, or inserting one if none exists.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.ContextFilters.enums;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class SaveFilterValues : NonQueryCommand
    {
        public SaveFilterValues(decimal adminID, decimal agentGuid, decimal partitionID, PageTypes pageTypeId, string xmlForLastValues)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionID);
            baseCommand.Parameters.AddWithValue("@adminID", adminID);
            baseCommand.Parameters.AddWithValue("@pageTypeId", pageTypeId);
            // A nonzero adminID makes the admin the key and stores agentGuid as 0. For example,
            // adminID 12 with agentGuid 99 saves under (12, 0). Only when adminID is 0 does the
            // agent GUID take part in the key.
            if (adminID != 0)
            {
                baseCommand.Parameters.AddWithValue("@agentGuid", 0m);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@agentGuid", agentGuid);
            }
            baseCommand.Parameters.AddWithValue("@xmlForLastValues", xmlForLastValues);

            // The count test and the update or insert use the same four key columns, so each key
            // keeps a single row. New rows get their id from dbo.fn_GenerateKid.
            BaseSqlStatement = @"IF (select count(1) from JALDETRO.FilterValues where partitionId = @partitionId and adminid = @adminID 
                                            and agentGuid = @agentGuid and pageTypeId = @pageTypeId) > 0
	                    BEGIN
		                    Update JALDETRO.FilterValues
							        set lastValues = @xmlForLastValues
                                    where partitionId = @partitionId and adminid = @adminID 
                                        and agentGuid = @agentGuid and pageTypeId = @pageTypeId
	                    END
                    ELSE
	                    BEGIN
		                    Insert into JALDETRO.FilterValues (id, partitionId, adminId, agentGuid, pageTypeId, LastValues)
			                    values (dbo.fn_GenerateKid(), @partitionId, @adminID, @agentGuid, @pageTypeId, @xmlForLastValues) 
	                    END";          
        }
    }
}
