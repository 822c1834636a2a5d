/*
 * Reports in one row which desk templates already exist in a partition. Each column is a CASE over
 * EXISTS against kasadmin.orgServDeskDefn and yields 'Y' or 'N'. statDemo,
 * statCustomerServiceBasic and statCustomerServiceAutomation test ref, and the other five test
 * templateName. keyField is the constant '1'.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Templates.DeskTemplates.Commands
{
    public class IsTemplateCreated : SelectCommand
    {
        public IsTemplateCreated(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            // The statement has no FROM clause, so it always returns exactly one row. For a
            // partition with no desks, all eight flags are 'N'. A desk whose ref is 'Demo' sets
            // statDemo to 'Y' whatever its templateName is.
            BaseSqlStatement = @"select '1' as keyField,
				case
				when exists(SELECT * from kasadmin.orgServDeskDefn where ref='Demo' AND PartitionID=@PartitionID) then 'Y'
				ELSE 'N'
				end as statDemo,
				case
				when exists(SELECT * from kasadmin.orgServDeskDefn where templateName='Standard' AND PartitionID=@PartitionID) then 'Y'
				ELSE 'N'
				end as statStandard,
				case
				when exists(SELECT * from kasadmin.orgServDeskDefn where templateName='ITIL Incident' AND PartitionID=@PartitionID) then 'Y'
				ELSE 'N'
				end as statIncident,
				case
				when exists(SELECT * from kasadmin.orgServDeskDefn where templateName='ITIL Problem' AND PartitionID=@PartitionID) then 'Y'
				ELSE 'N'
				end as statProblem,
				case
				when exists(SELECT * from kasadmin.orgServDeskDefn where templateName='ITIL ChangeRequest' AND PartitionID=@PartitionID) then 'Y'
				ELSE 'N'
				end as statChangeRequest,
				case
				when exists(SELECT * from kasadmin.orgServDeskDefn where templateName='ITIL KnowledgeBase' AND PartitionID=@PartitionID) then 'Y'
				ELSE 'N'
				end as statKnowledgeBase,
				case
				when exists(SELECT * from kasadmin.orgServDeskDefn where ref='Customer_SD_Basic' AND PartitionID=@PartitionID) then 'Y'
				ELSE 'N'
				end as statCustomerServiceBasic,
				case
				when exists(SELECT * from kasadmin.orgServDeskDefn where ref='Customer_SD_Automation' AND PartitionID=@PartitionID) then 'Y'
				ELSE 'N'
				end as statCustomerServiceAutomation";
        }
    }
}
