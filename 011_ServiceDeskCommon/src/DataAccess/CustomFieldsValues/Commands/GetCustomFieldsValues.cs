using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    /// <summary>
    /// Serializes Custom Field Values from the JALDETRO.CustomFieldValues value set to a DataRecord
    /// </summary>
    public class GetCustomFieldsValues : SelectCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetCustomFieldsValues" /> class.
        /// </summary>
        /// <param name="ticketId">The ticket id.</param>
        /// <param name="command">The command.</param>
        public GetCustomFieldsValues(decimal ticketId, string command)
        {
            baseCommand.Parameters.AddWithValue("@ticketID", ticketId);
            // command is placed verbatim as the select list and can use the aliases si, cfv and
            // cfvb. The left joins keep the ticket row when it has no stored values; those values
            // then come back as NULL.
            this.BaseSqlStatement = string.Format(@"select {0} from
			    kasadmin.SDIncident AS si WITH (NOLOCK)
                LEFT JOIN JALDETRO.CustomFieldsValues cfv WITH (NOLOCK) ON cfv.entityId = si.id 
			    LEFT JOIN JALDETRO.CustomFieldsValuesBlob cfvb WITH (NOLOCK) ON cfvb.entityId = si.id", command);
             this.BaseWhereSqlStatement = "si.id = @ticketID";
        }
    }
}
