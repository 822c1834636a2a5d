
/*
 * Tests whether an association row links incident id incidentId1 to the incident whose ref is
 * incidentRef2, yielding one row holding 1 if so and none otherwise; RelatedIncidentAlreadyEntered
 * turns a returned record into true.
 */
using Pridavex.AppFoundation.Data;



namespace ServiceDesk.Common.DataAccess.Incidents.Commands
{
    public class SelectHasRelatedIncidents : SelectCommand
    {
        public SelectHasRelatedIncidents(decimal incidentId1, string incidentRef2)
        {
            baseCommand.Parameters.AddWithValue("@incidentId1", incidentId1);
            baseCommand.Parameters.AddWithValue("@incidentRef2", incidentRef2);

            BaseSqlStatement = @"SELECT TOP 1 1 FROM kasadmin.sdIncidentAssoc sa WITH (NOLOCK) 
                                    JOIN kasadmin.sdIncident si WITH(NOLOCK) ON sa.sdIncident2FK = si.id
                                    WHERE sa.sdIncident1FK=@incidentId1 and si.ref=@incidentRef2";
        }
    }
}
