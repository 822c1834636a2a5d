/*
 * Pages through a ticket's notes by ticket ref within a partition, using the DataRequest passed to
 * the base, and adds systemFlag to the output. It differs from the id-based query in labelling:
 * system notes show as 'System' and are colored by systemFlag rather than by a missing editing
 * user, and minutes come back as text.
 */
using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Notes.Commands
{
    public class GetNotesByTicketRef : PagedSelectCommand
    {
        public GetNotesByTicketRef(DataRequest request, string refName, decimal partitionID, int canViewHiddenNotes) : base(request)
        {
            baseCommand.Parameters.AddWithValue("@refName", refName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@canViewHiddenNotes", canViewHiddenNotes);

            // noteMinutes is text with two decimals, so 0.5 hours gives '30.00', and a note with
            // no hours row gives an empty string instead of null. noteAdmin falls back to an empty
            // string when no editing user is joined. In the color CASE the system check comes
            // before the hidden check, so a hidden system note outside a task gets the system
            // color.
            BaseSqlStatement = @"Select
				    a.id, a.incidentEditDateTime noteTime,  CASE WHEN a.SystemFlag=1 THEN 'System' ELSE ISNULL(pu.ref,'') END noteAdmin,
                    CASE WHEN h.sdHoursWorked IS NULL THEN '' ELSE CONVERT(NVARCHAR, CONVERT(numeric(16,2),h.sdHoursWorked * 60)) END noteMinutes, 
                    a.sdnote,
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

            // Hidden notes pass only when @canViewHiddenNotes is 1; with any other value, only
            // rows with hiddenFlag 'N' appear.
            BaseWhereSqlStatement = @"i.ref=@refName AND i.partitionID=@partitionID AND (a.hiddenFlag='N' OR @canViewHiddenNotes=1)";

            ColumnMap.Add("noteTime", "a.incidentEditDateTime");
            ColumnMap.Add("ID", "a.id");
            ColumnMap.Add("noteAdmin", "pu.ref");
        }
    }
}
