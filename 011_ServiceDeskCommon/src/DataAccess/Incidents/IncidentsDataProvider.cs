using System;


using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common.DataAccess.Incidents.Commands;

namespace ServiceDesk.Common.DataAccess.Incidents
{
    /// <summary>
    /// Static helpers that run incident commands under the shared application name.
    /// </summary>
    public class IncidentsDataProvider
    {

        /// <summary>
        /// Returns true if the incidents are already related.
        /// </summary>
        /// <param name="incidentId1">PKID of the first incident</param>
        /// <param name="incidentRef2">REF of the second incident</param>
        /// <returns><c>true</c> if [related incident already entered] [the specified incident id1]; otherwise, <c>false</c>.</returns>
        public static bool RelatedIncidentAlreadyEntered(decimal incidentId1, string incidentRef2)
        {
            // Any returned row means a link exists, whatever its contents.
            DataRecord dr = DataHelper.ExecuteDataRecord(new SelectHasRelatedIncidents(incidentId1, incidentRef2), CommonStrings.ApplicationName);

            return (dr != null);
        }


        /// <summary>
        /// Three overloads select missing time entries by a start time, an incident ref or a note
        /// id; each returns a "missingEntries" object.
        /// </summary>
        public static DataObject getMissingTimeEntries(DateTime sinceWhen)
        {
            return DataHelper.ExecuteDataObject(new SelectMissingTimeEntries(sinceWhen), "missingEntries", CommonStrings.ApplicationName);
        }

        public static DataObject getMissingTimeEntries(string incidentRef, decimal partitionId)
        {
            return DataHelper.ExecuteDataObject(new SelectMissingTimeEntries(incidentRef, partitionId), "missingEntries", CommonStrings.ApplicationName);
        }

        public static DataObject getMissingTimeEntries(decimal noteId)
        {
            return DataHelper.ExecuteDataObject(new SelectMissingTimeEntries(noteId), "missingEntries", CommonStrings.ApplicationName);
        }

        public static DataObject getTimeEntries(string incidentRef, decimal PartitionId)
        {
            return DataHelper.ExecuteDataObject(new SelectTimeEntries(incidentRef, PartitionId), "timeEntries", CommonStrings.ApplicationName);
        }

        public static DataObject getTimeEntries(decimal noteId, decimal PartitionId)
        {
            return DataHelper.ExecuteDataObject(new SelectTimeEntries(noteId, PartitionId), "timeEntries", CommonStrings.ApplicationName);
        }


        /// <summary>
        /// Determines whether [is incident closed] [the specified ref name].
        /// </summary>
        /// <param name="refName">Name of the ref.</param>
        /// <param name="partitionID">The partition ID.</param>
        /// <returns>
        ///     <c>true</c> if [is incident closed] [the specified ref name]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IncidentIsClosed(string refName, decimal partitionID)
        {           
            // An incident with no matching row counts as open.
            bool closed = false;

            DataRecord dr = DataHelper.ExecuteDataRecord(new IncidentIsClosed(refName, partitionID), CommonStrings.ApplicationName);

            if (dr != null)
            {
                // A missing incidentClosedFlag defaults to "N", and only an exact "Y" counts as
                // closed.
                closed = dr.FindValue<string>("incidentClosedFlag", "N").Equals("Y");
            }

            return closed;
        }

    }
}
