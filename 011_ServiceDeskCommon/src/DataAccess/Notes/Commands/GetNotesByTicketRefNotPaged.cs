/*
 * Returns every note of a ticket, by ref within a partition, in one unpaged result, with
 * SelectCommand as the base so no DataRequest is involved. The select list, joins, color rules and
 * hidden-note filter match the paged by-ref query, except for how noteMinutes is built.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Notes.Commands
{
    public class GetNotesByTicketRefNotPaged : SelectCommand
    {
        public GetNotesByTicketRefNotPaged(string refName, decimal partitionID, int canViewHiddenNotes)
        {
            // All three placeholders are bound here; @partitionID is used in the WHERE filter and
            // in each sdGlobals color join, so the colors come from the ticket's own partition.
            baseCommand.Parameters.AddWithValue("@refName", refName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@canViewHiddenNotes", canViewHiddenNotes);

            // noteMinutes here is a whole number because CONVERT to INT drops the fraction: 1.5
            // hours gives 90 and 0.26 hours gives 15. A note with no hours row yields null rather
            // than an empty string.
            BaseSqlStatement = @"Select
				    a.id, a.incidentEditDateTime noteTime,  CASE WHEN a.SystemFlag=1 THEN 'System' ELSE ISNULL(pu.ref,'') END noteAdmin,
                    CONVERT(INT,h.sdHoursWorked * 60) noteMinutes, a.sdnote,
                    CASE WHEN td.taskSequence IS NOT NULL AND a.hiddenFlag='Y' THEN ISNULL(cht.paramValue, '#66CCFF')
                    WHEN td.taskSequence IS NOT NULL AND a.hiddenFlag='N' THEN ISNULL(ct.paramValue, '#66CCFF')
                    WHEN a.systemFlag = 1 THEN ISNULL(csys.paramValue, '#FFCC00')
                    WHEN a.hiddenFlag='Y' THEN ISNULL(cpriv.paramValue, '#FFCC00')
                    ELSE ISNULL(cn.paramValue, '0') END color,
                    a.hiddenFlag hidden, td.taskSequence, i.orgServDeskDefnFK,
                    a.systemFlag
				From
				    kasadmin.sdincidentactivity a
				    inner join kasadmin.sdincident i on a.sdincidentFK=i.id
				    left join partneruser pu on a.editingPartnerUserFK=pu.id
				    LEFT JOIN kasadmin.SDIncidentActivityHours h on h.sdIncidentActivityFK=a.id
				    LEFT JOIN kasadmin.sdTaskDetail td ON a.sdTaskDetailFK=td.id
				    LEFT JOIN kasadmin.sdGlobals csys ON csys.partitionID=@partitionID AND csys.adminGroupID IS NULL AND csys.paramName='ColorSystem'
				    LEFT JOIN kasadmin.sdGlobals cpriv ON cpriv.partitionID=@partitionID AND cpriv.adminGroupID IS NULL AND cpriv.paramName='ColorPrivate'
				    LEFT JOIN kasadmin.sdGlobals ct ON ct.partitionID=@partitionID AND ct.adminGroupID IS NULL AND ct.paramName='ColorTask'
				    LEFT JOIN kasadmin.sdGlobals cht ON cht.partitionID=@partitionID AND cht.adminGroupID IS NULL AND cht.paramName='ColorHiddenTask'
				    LEFT JOIN kasadmin.sdGlobals cn ON cn.partitionID=@partitionID AND cn.adminGroupID IS NULL AND cn.paramName='ColorNormal'";

            // Only notes with hiddenFlag 'N' pass, unless @canViewHiddenNotes is exactly 1.
            BaseWhereSqlStatement = @"i.ref=@refName AND i.partitionID=@partitionID AND (a.hiddenFlag='N' OR @canViewHiddenNotes=1)";

            ColumnMap.Add("noteTime", "a.incidentEditDateTime");
            ColumnMap.Add("ID", "a.id");
            ColumnMap.Add("noteAdmin", "pu.ref");
        }
    }
}
