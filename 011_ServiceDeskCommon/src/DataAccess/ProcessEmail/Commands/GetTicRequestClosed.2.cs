/*
 * Lists sdEmailIncident rows not marked deleted whose incident has statusClosedFlag 'Y', with the
 * request subject, message id and the incident's ref and partition; DeleteTicRequestClosed marks a
 * row so this query stops listing it.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequestClosed : SelectCommand
    {
        public GetTicRequestClosed()
        {
            BaseSqlStatement = "SELECT TIC.id, REQ.subject, TIC.messageId, SI.ref, SI.partitionID FROM ticRequest REQ inner join (select * from kasadmin.sdEmailIncident where sdIncidentFK>0 and deleted=0) TIC ON REQ.ticId=TIC.ticRequestTicFK" +
                                " INNER JOIN kasadmin.sdIncident SI on SI.id = TIC.sdIncidentFK" +
                                " WHERE SI.statusClosedFlag = 'Y'";

        }


    }
}
