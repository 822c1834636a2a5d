/*
 * Finds time notes with billable 'Y' or 'N' whose worked hours have no matching calendar time
 * event, returning each note with its incident, editor, organization and billing fields. A single
 * SQL template holds the query, and each constructor fills its {0} slot with a fixed filter: by
 * note id, by incident ref in a partition, or by edit time. The filter's values are bound as
 * parameters, and rows come back ordered by incident ref and then edit time.
 */
using System;

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Incidents.Commands
{
    public class SelectMissingTimeEntries : SelectCommand
    {
        /// <summary>
        /// The LEFT JOIN to orgCalendarTimeEvent pairs a note with an event on the same incident
        /// whose DATEPART day matches and whose duration equals the hours in minutes; o.id is null
        /// then keeps only the unpaired notes. For example, 0.75 hours pairs with an event of
        /// duration 45. Notes of .02 hours or less are skipped, resourceTypeFK falls back to the
        /// partition's default resource type, and enableServiceBilling reads 'N' when
        /// workOrdersFlag is null.
        /// </summary>
        private const string SelectStatementStringFormatTemplate = @"SELECT i.ref, a.incidentEditDateTime, PartnerUSer.REF as UserName, a.sdnote, o.duration, h.sdHoursWorked, a.overrideRate, 
                                                                            a.actualBillRate, a.billable, a.hiddenFlag, a.id as noteId, i.id as incidentId, org.ref as organization, 
                                                                            i.workOrderDetailFK, a.sdNote, isnull(a.resourceTypeFK, rt.id) as resourceTypeFK, isnull(def.workOrdersFlag, 'N') AS enableServiceBilling
                                                                     FROM kasadmin.SDIncidentActivity a
                                                                     JOIN kasadmin.SDIncident i on a.sdIncidentFK=i.id
                                                                     JOIN kasadmin.SDIncidentActivityHours h on h.sdIncidentActivityFK = a.id 
                                                                     JOIN kasadmin.orgServDeskDefn def on i.orgServDeskDefnFK = def.id 
                                                                     LEFT JOIN dbo.PartnerUser ON a.EditingPartnerUserFK=PartnerUser.ID
                                                                     LEFT JOIN dbo.orgCalendarTimeEvent o on o.SDIncidentFK = a.sdIncidentFK and DATEPART(day,a.incidentEditDateTime)=DATEPART(day,o.startdate) and (h.sdHoursWorked*60)=o.duration
                                                                     LEFT JOIN kasadmin.organization on organization.id = i.organizationFK
                                                                     LEFT JOIN kasadmin.org org on organization.orgFK=org.id
                                                                     LEFT JOIN kasadmin.ResourceType rt on isdefault = 1 and rt.partitionId = a.partitionId
                                                                     WHERE h.sdHoursWorked>.02 and o.id is null and a.billable in ('Y','N') AND {0}
                                                                     ORDER BY i.ref, a.incidentEditDateTime";
        public SelectMissingTimeEntries(decimal noteId)
        {
            baseCommand.Parameters.AddWithValue("@noteId", noteId);
            // Only fixed filter text goes through String.Format, while the note id is bound as a
            // parameter; the filter lands inside the WHERE, ahead of the template's ORDER BY.
            BaseSqlStatement = String.Format(SelectStatementStringFormatTemplate, "a.id = @noteId ");
        }
        /// <summary>
        /// Checks every note on one incident, by ticket ref within the partition.
        /// </summary>
        public SelectMissingTimeEntries(string incidentRef, decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@incidentRef", incidentRef);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            BaseSqlStatement = String.Format(SelectStatementStringFormatTemplate, "i.ref = @incidentRef AND i.partitionId = @partitionId ");
        }
        public SelectMissingTimeEntries(DateTime getNotesSince)
        {
            baseCommand.Parameters.AddWithValue("@getNotesSince", getNotesSince);
            // Only strictly later edits qualify, so a note edited exactly at getNotesSince is left
            // out.
            BaseSqlStatement = String.Format(SelectStatementStringFormatTemplate, "a.incidenteditdatetime > @getNotesSince ");
        }
        
    }
}
