/*
 * Holds small ticket commands, each limited to one partition. They read kasadmin.SDIncident by
 * ref, by id, for the id alone, or as an id-and-ref list, and one command deletes a
 * kasadmin.SDIncidentAssoc row. The reads use NOLOCK, so they may see uncommitted changes.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
	public class GetTicketByRef : SelectCommand
	{
        public GetTicketByRef(string refName, decimal partitionID)
		{
			baseCommand.Parameters.AddWithValue("@refName", refName);
			baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

			BaseSqlStatement = "SELECT * FROM kasadmin.SDIncident WITH(NOLOCK)";
            BaseWhereSqlStatement = "ref = @refName and partitionID = @partitionID";
		}
    }

    /// <summary>
    /// Removes an association row by its own id, not by the ticket's id. The partition condition
    /// stops an id from another partition from matching.
    /// </summary>
    public class DeleteRelatedItem : NonQueryCommand
    {
        public DeleteRelatedItem(decimal relatedItemID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@relatedItemID", relatedItemID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = @"delete from kasadmin.SDIncidentAssoc";
            BaseWhereSqlStatement = "id=@relatedItemID and partitionID = @partitionID";
        }
    }

    /// <summary>
    /// Uses the same filter as GetTicketByRef but returns only the ID column.
    /// </summary>
    public class GetIncidentID : SelectCommand
    {
        public GetIncidentID(string incidentRef, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@incidentRef", incidentRef);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "SELECT ID FROM kasadmin.SDIncident WITH(NOLOCK)";
            BaseWhereSqlStatement = "ref = @incidentRef and partitionID = @partitionID";
        }
    }

    public class GetTicketByID : SelectCommand
    {
        public GetTicketByID(decimal id, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "SELECT * FROM kasadmin.SDIncident WITH(NOLOCK)";
            BaseWhereSqlStatement = "id = @id and partitionID = @partitionID";
        }
    }

	/// <summary>
	/// Returns id and ref of every ticket in the partition, with ref as the default ordering.
	/// </summary>
	public class GetTicketRefs : SelectCommand
	{
        public GetTicketRefs(decimal partitionID)
		{
			baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "select id, ref FROM kasadmin.SDIncident WITH(NOLOCK)";
            BaseWhereSqlStatement = "partitionID = @partitionID";
			DefaultOrderBySqlStatement = "ref";
		}
	} 
}
