/*
 * Updates a dbo.ticRequest row, selected by ID, in one of three ways: storing the created
 * incident's reference and key, marking a failed attempt, or setting the key directly together
 * with an error message. LEFT in the SQL cuts any error message to 500 characters.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class UpdateTicRequest : NonQueryCommand
    {
        public UpdateTicRequest(string Id, string strref, decimal fk)
        {
            baseCommand.Parameters.AddWithValue("@ID", Id);
            baseCommand.Parameters.AddWithValue("@sdIncidentRef", strref);
            baseCommand.Parameters.AddWithValue("@sdIncidentFk", fk);

            BaseSqlStatement = "UPDATE [dbo].[ticRequest] SET sdIncidentRef=@sdIncidentRef, sdIncidentFK=@sdIncidentFK";
            BaseWhereSqlStatement = "ID=@ID";
        }

        /// <summary>
        /// Lowers sdIncidentFK by one on each call, starting from -94 when it is NULL: NULL becomes
        /// -95, the next call gives -96, and so on. The reference and the truncated error are
        /// overwritten on each call.
        /// </summary>
        public UpdateTicRequest(bool bVal, string Id, string ErrorMsg, string strref)
        {
            baseCommand.Parameters.AddWithValue("@ID", Id);
            baseCommand.Parameters.AddWithValue("@sdIncidentRef", strref);
            baseCommand.Parameters.AddWithValue("@ErrorMsg", ErrorMsg);

            BaseSqlStatement = "UPDATE [dbo].[ticRequest] SET sdIncidentFK=ISNULL(sdIncidentFK, -94) -1, ErrorMsg = LEFT(@ErrorMsg,500), sdIncidentRef=@sdIncidentRef";
            BaseWhereSqlStatement = "ID=@ID";
        }

        public UpdateTicRequest(string Id, string Value, string ErrorMsg)
        {
            baseCommand.Parameters.AddWithValue("@ID", Id);
            baseCommand.Parameters.AddWithValue("@ErrorMsg", ErrorMsg);
            // A Value for which IsNullOrEmpty is true clears sdIncidentFK to SQL NULL through
            // DBNull. Any other string is bound as it is.
            if (Value.IsNullOrEmpty())
            {
                baseCommand.Parameters.AddWithValue("@Value", System.DBNull.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@Value", Value);
            }

            BaseSqlStatement = "UPDATE [dbo].[ticRequest] SET sdIncidentFK=@Value, ErrorMsg = LEFT(@ErrorMsg,500)";
            BaseWhereSqlStatement = "ID=@ID";
        }
    }
}
