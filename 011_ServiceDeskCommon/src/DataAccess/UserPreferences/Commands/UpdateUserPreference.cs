/*
 * Writes one technician's display and calculation preferences back to kasadmin.SDIncidentAdmin.
 * The constructor binds each value from the UserPreference model as a named parameter. It then
 * gives the NonQueryCommand base the SET statement and, separately, the where clause that picks
 * the row by partner user and partition.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.UserPreferences.Commands
{
    /// <summary>
    /// The Update User Preference Command object
    /// Used to update the User Preference row in the DB
    /// </summary>
    public class UpdateUserPreference : NonQueryCommand
    {
        /// <summary>
        /// Initializer....
        /// </summary>
        public UpdateUserPreference(UserPreference objUserPreference)
        {
            //add the base params
            baseCommand.Parameters.AddWithValue("@color1", objUserPreference.Color1);
            // AddWithValue infers each parameter's SQL type from the runtime type of the property
            // value, so the model's property types decide how the values are sent.
            baseCommand.Parameters.AddWithValue("@color2", objUserPreference.Color2);
            baseCommand.Parameters.AddWithValue("@color3", objUserPreference.Color3);
            baseCommand.Parameters.AddWithValue("@emailSendDelay", objUserPreference.EmailSendDelay);
            baseCommand.Parameters.AddWithValue("@showNotesPaneFlag", objUserPreference.ShowNotesPaneFlag);
            baseCommand.Parameters.AddWithValue("@refreshInterval", objUserPreference.RefreshInterval);
            baseCommand.Parameters.AddWithValue("@incCalcMethod", objUserPreference.IncCalcMethod);
            baseCommand.Parameters.AddWithValue("@incCalcParam1", objUserPreference.IncCalcParam1);
            baseCommand.Parameters.AddWithValue("@incCalcParam2", objUserPreference.IncCalcParam2);
            // These two values are not updated; they are only referenced by the where clause to
            // select the row, so a preference with no matching partnerUserFK and partitionid pair
            // updates no rows.
            baseCommand.Parameters.AddWithValue("@partnerUserFK", objUserPreference.PartnerUserFK);
            baseCommand.Parameters.AddWithValue("@partitionid", objUserPreference.PartitionID);
            

            //the base sql statement

            const string SQLStatement = "UPDATE [kasadmin].[SDIncidentAdmin] \r\n" +
                                        "                                    SET [color1] = @color1, \r\n" +
                                        "                                        [color2] = @color2, \r\n" +
                                        "                                        [color3] = @color3, \r\n" +
                                        "                                        [emailSendDelay] = @emailSendDelay, \r\n" +
                                        "                                        [showNotesPaneFlag] = @showNotesPaneFlag, \r\n" +
                                        "                                        [refreshInterval] = @refreshInterval,\r\n" +
                                        "                                        [incCalcMethod] = @incCalcMethod, \r\n" +
                                        "                                        [incCalcParam1] = @incCalcParam1, \r\n" +
                                        "                                        [incCalcParam2] = @incCalcParam2";

            //the base where clause string
            const string Whereclause = "[partnerUserFK] = @partnerUserFK AND [partitionid] = @partitionid ";

            // The SET text has no WHERE of its own; the row filter is supplied only through
            // BaseWhereSqlStatement on the next line.
            BaseSqlStatement = SQLStatement;
            BaseWhereSqlStatement = Whereclause;
        }
    }
}
