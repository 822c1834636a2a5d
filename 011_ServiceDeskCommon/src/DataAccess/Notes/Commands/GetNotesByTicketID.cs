/*
 * Pages through the notes of one ticket, found by its id within a partition, with paging taken
 * from the DataRequest given to the base. Each row carries the edit time, the editing user's ref,
 * minutes worked, the note text, a display color and the hidden flag. Hidden notes appear only
 * when canViewHiddenNotes is 1; any other value hides them.
 */
using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Notes.Commands
{
    public class GetNotesByTicketID : PagedSelectCommand
    {
        public GetNotesByTicketID(DataRequest request, decimal id, decimal partitionID, int canViewHiddenNotes)
            : base(request)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@canViewHiddenNotes", canViewHiddenNotes);

            // The color CASE is tried in order. Task notes get ColorHiddenTask or ColorTask by
            // hidden flag; other hidden notes get ColorSystem when no editing user is set, or
            // ColorPrivate when one is; all others get ColorNormal. Each color comes from a
            // partition-wide sdGlobals row (adminGroupID null), with a literal fallback.
            // noteMinutes converts hours to whole minutes, so 1.25 hours gives 75 and 0.51 hours
            // gives 30, because CONVERT to INT drops the fraction.
            BaseSqlStatement = @"Select
				    a.id, a.incidentEditDateTime noteTime, pu.ref noteAdmin,
				    CONVERT(INT,h.sdHoursWorked * 60) noteMinutes, a.sdnote,
				    CASE WHEN td.taskSequence IS NOT NULL AND a.hiddenFlag='Y' THEN ISNULL(cht.paramValue, '#66CCFF')
				    WHEN td.taskSequence IS NOT NULL AND a.hiddenFlag='N' THEN ISNULL(ct.paramValue, '#66CCFF')
				    WHEN a.hiddenFlag='Y' AND a.editingPartnerUserFK IS NULL THEN ISNULL(csys.paramValue, '#FFCC00')
				    WHEN a.hiddenFlag='Y' AND a.editingPartnerUserFK IS NOT NULL THEN ISNULL(cpriv.paramValue, '#FFCC00')
				    ELSE ISNULL(cn.paramValue, '0') END color,
				    a.hiddenFlag hidden, td.taskSequence, i.orgServDeskDefnFK 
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

            BaseWhereSqlStatement = @"i.id=@id AND i.partitionID=@partitionID AND (a.hiddenFlag='N' OR @canViewHiddenNotes=1)";

            // ColumnMap ties the aliases noteTime, ID and noteAdmin to the underlying columns of
            // the query.
            ColumnMap.Add("noteTime", "a.incidentEditDateTime");
            ColumnMap.Add("ID", "a.id");
            ColumnMap.Add("noteAdmin", "pu.ref");
        }
    }
}
