
namespace ServiceDesk.Common.DataAccess.OrgServDesk.Commands
{
    class GetSDInfoByTicket : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Returns the service desk definition of one ticket. Top 1 limits the result to a single
        /// row.
        /// </summary>
        public GetSDInfoByTicket(decimal ticketId)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@ticketId", ticketId);

            CommandType = System.Data.CommandType.Text;

            // complete the SQL Statement
            BaseSqlStatement = @"SELECT TOP 1 sd.* 
                FROM kasadmin.orgServDeskDefn sd WITH (NOLOCK)
                JOIN kasadmin.SDIncident i WITH (NOLOCK) ON i.orgServDeskDefnFK = sd.id";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "i.id = @ticketId";
        }
    }
}
