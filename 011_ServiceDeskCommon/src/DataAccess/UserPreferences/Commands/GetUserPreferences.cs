using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.UserPreferences.Commands
{
    /// <summary>
    /// The Get User Preferences Command object
    /// Used to retrieve the information from a database to populate the User Preferences
    /// </summary>
    public class GetUserPreferences : SelectCommand
    {
        /// <summary>
        /// Initializer....
        /// </summary>
        public GetUserPreferences(decimal partitionID, int adminID, int languageID, decimal partnerUserFK)
        {
            //get the parameters ready for the sql statements
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionID);
            // The four parameter names must match the placeholders in the SQL below, and
            // @PartitionId and @AdminId are passed to the table function, not used as column
            // filters.
            baseCommand.Parameters.AddWithValue("@AdminId", adminID);
            // The language id only chooses the translated label; if no translation exists for it,
            // the join yields null and the label falls back to the untranslated domain item, then
            // to the raw PreferenceType.
            baseCommand.Parameters.AddWithValue("@LanguageID", languageID);
            // Filters the function's rows by ContextId in the where clause; the function itself is
            // called with null for its third argument.
            baseCommand.Parameters.AddWithValue("@partnerUserFK", partnerUserFK);

            //the base sql statement
            const string SQLStatement="SELECT kasadmin.fn_SDPreferences.*, IsNull(dbo.DomainItemLangs.Value, IsNull(dbo.DomainItems.Value, \r\n" +
                                    "                                    kasadmin.fn_SDPreferences.PreferenceType)) as XPreferenceType  \r\n" +
                                    "                                    FROM kasadmin.fn_SDPreferences(@PartitionId, @AdminId, null)  \r\n" +
                                    "                                    LEFT OUTER JOIN dbo.DomainItems on dbo.DomainItems.Ref=kasadmin.fn_SDPreferences.PreferenceType \r\n" +
                                    "                                    AND dbo.DomainItems.DomainRef='PreferenceTypes'  \r\n" +
                                    "                                    LEFT OUTER JOIN dbo.DomainItemLangs on dbo.DomainItemLangs.ItemFK=dbo.DomainItems.ID AND dbo.DomainItemLangs.LangId=@LanguageID";

            //the base where clause
            const string WhereClause="kasadmin.fn_SDPreferences.ContextId = @partnerUserFK";


            //assign the select element
            BaseSqlStatement = SQLStatement;
            //assign the where clause element
            BaseWhereSqlStatement = WhereClause;

        }
    }


}
