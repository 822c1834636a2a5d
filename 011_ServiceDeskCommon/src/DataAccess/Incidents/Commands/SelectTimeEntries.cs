

/*
 * Two constructors build the same time-entry query and differ only in the filter. One picks a
 * single note by id and the other picks every note of an incident by its ref. Both return only
 * activity rows with billable set to Y or N and more than zero hours worked, ordered by incident
 * ref and then edit time.
 */
namespace ServiceDesk.Common.DataAccess.Incidents.Commands
{
    /// <summary>
    /// Selects the time entries for a given note or ticket reference
    /// </summary>
    public class SelectTimeEntries : Pridavex.AppFoundation.Data.SelectCommand
    {
        public SelectTimeEntries(decimal noteId, decimal partitionId)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@noteId", noteId);
            // These parameter names must match the @noteId and @partitionId used inside the SQL
            // text below.
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);


            // The inner join to SDIncidentActivityHours drops notes that have no hours row. The
            // left joins keep a row even when the user, calendar event or organization is missing,
            // leaving those columns null. A calendar event matches when it has the same incident,
            // the same day of month as the edit, and a duration equal to hours times 60, so 1.5
            // hours matches a 90-minute event. When the note has no resource type, the partition's
            // default resource type is used.
            BaseSqlStatement = @"select i.ref,a.incidentEditDateTime, PartnerUSer.REF as UserName ,a.sdnote, o.duration, h.sdHoursWorked, a.overrideRate, a.actualBillRate, a.billable, a.hiddenFlag, a.id as noteId, i.id as incidentId,
                        org.ref as organization, i.workOrderDetailFK, a.sdNote, isnull(a.resourceTypeFK, rt.id) as resourceTypeFK
                    from kasadmin.SDIncidentActivity a
                    join kasadmin.SDIncident i on a.sdIncidentFK=i.id
                    join kasadmin.SDIncidentActivityHours h on h.sdIncidentActivityFK = a.id 
                    LEFT JOIN dbo.PartnerUser ON a.EditingPartnerUserFK=PartnerUser.ID
                    left join dbo.orgCalendarTimeEvent o on o.SDIncidentFK = a.sdIncidentFK and DATEPART(day,a.incidentEditDateTime)=DATEPART(day,o.startdate) and (h.sdHoursWorked*60)=o.duration
                    left join kasadmin.organization on organization.id = i.organizationFK
                    left join kasadmin.org org on organization.orgFK=org.id
                    left join kasadmin.ResourceType rt on isdefault = 1 and rt.partitionId = a.partitionId
                where h.sdHoursWorked> 0 and a.billable in ('Y','N')
                and a.id = @noteId and a.partitionid = @partitionId
                order by i.ref, a.incidentEditDateTime";
        }

        /// <summary>
        /// Filters by incident ref, so every qualifying note of that ticket is returned; partition
        /// is checked on the incident (i.partitionid) here, while the note constructor checks it on
        /// the activity.
        /// </summary>
        public SelectTimeEntries(string incidentRef, decimal partitionId)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@incidentRef", incidentRef);
            // The parameter names must match @incidentRef and @partitionId in the SQL text.
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);

            // complete the SQL Statement
            BaseSqlStatement = @"select i.ref,a.incidentEditDateTime, PartnerUSer.REF as UserName, 
                        a.sdnote, o.duration, h.sdHoursWorked, a.overrideRate, a.actualBillRate, a.billable, a.hiddenFlag, a.id as noteId, i.id as incidentId,
                        org.ref as organization, i.workOrderDetailFK, a.sdNote, isnull(a.resourceTypeFK, rt.id) as resourceTypeFK
                    from kasadmin.SDIncidentActivity a
                    join kasadmin.SDIncident i on a.sdIncidentFK=i.id
                    join kasadmin.SDIncidentActivityHours h on h.sdIncidentActivityFK = a.id 
                    LEFT JOIN dbo.PartnerUser ON a.EditingPartnerUserFK=PartnerUser.ID
                    left join dbo.orgCalendarTimeEvent o on o.SDIncidentFK = a.sdIncidentFK and DATEPART(day,a.incidentEditDateTime)=DATEPART(day,o.startdate) and (h.sdHoursWorked*60)=o.duration
                    left join kasadmin.organization on organization.id = i.organizationFK
                    left join kasadmin.org org on organization.orgFK=org.id
                    left join kasadmin.ResourceType rt on isdefault = 1 and rt.partitionId = a.partitionId
                where h.sdHoursWorked> 0 and a.billable in ('Y','N')
                and i.ref = @incidentRef and i.partitionid = @partitionId
                order by i.ref, a.incidentEditDateTime";
        }
    }
}
