/*
 * Inserts one row into SDIncidentAdmin from the values of a UserPreference object. Every property
 * is passed through as a named parameter, and no value is generated or defaulted here, including
 * the id, which the caller must already have assigned.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.UserPreferences.Commands
{
    public class AddUserPreference : NonQueryCommand
    {
        public AddUserPreference(UserPreference objUserPreference)
        {
            // Each AddWithValue infers the parameter's SQL type from the runtime type of the
            // property, so the property types decide how the values are sent.
            baseCommand.Parameters.AddWithValue("@id", objUserPreference.ID);
            baseCommand.Parameters.AddWithValue("@ref", objUserPreference.Ref);
            baseCommand.Parameters.AddWithValue("@partitionid", objUserPreference.PartitionID);
            baseCommand.Parameters.AddWithValue("@tranId", objUserPreference.TranID);
            baseCommand.Parameters.AddWithValue("@effId", objUserPreference.EffID);
            baseCommand.Parameters.AddWithValue("@status", objUserPreference.Status);
            baseCommand.Parameters.AddWithValue("@hasUserData", objUserPreference.HasUserData);
            // The three colour values and the incMethodFlag and incCalc settings are stored
            // exactly as the object holds them, with no range or format check on this side.
            baseCommand.Parameters.AddWithValue("@color1", objUserPreference.Color1);
            baseCommand.Parameters.AddWithValue("@color2", objUserPreference.Color2);
            baseCommand.Parameters.AddWithValue("@color3", objUserPreference.Color3);
            baseCommand.Parameters.AddWithValue("@incMethodFlag", objUserPreference.IncMethodFlag);
            baseCommand.Parameters.AddWithValue("@incCalcMethod", objUserPreference.IncCalcMethod);
            baseCommand.Parameters.AddWithValue("@incCalcParam1", objUserPreference.IncCalcParam1);
            baseCommand.Parameters.AddWithValue("@incCalcParam2", objUserPreference.IncCalcParam2);
            // adminGroupId, partnerUserFK, emailSendDelay, showNotesPaneFlag, refreshInterval and
            // columnConstrainedStringField complete the row. None of them is looked up or
            // validated here.
            baseCommand.Parameters.AddWithValue("@adminGroupId", objUserPreference.AdminGroupID);
            baseCommand.Parameters.AddWithValue("@partnerUserFK", objUserPreference.PartnerUserFK);
            baseCommand.Parameters.AddWithValue("@emailSendDelay", objUserPreference.EmailSendDelay);
            baseCommand.Parameters.AddWithValue("@showNotesPaneFlag", objUserPreference.ShowNotesPaneFlag);
            baseCommand.Parameters.AddWithValue("@refreshInterval", objUserPreference.RefreshInterval);
            baseCommand.Parameters.AddWithValue("@columnConstrainedStringField", objUserPreference.ColumnConstrainedStringField);

            // The VALUES list matches the column list by position, not by name. A new column must
            // therefore go into both lists at the same position and also get its own AddWithValue
            // call above. A column dropped from one list but not the other shifts every later
            // value into the wrong column or makes the insert fail. The leading ref, partitionid,
            // tranId, effId, status and hasUserData columns are the same common set that
            // AddFieldPermissionRole copies from its parent row.
            BaseSqlStatement = @"INSERT INTO [kasadmin].[SDIncidentAdmin] ( [id], 
                                                                            [ref], 
                                                                            [partitionid], 
                                                                            [tranId], 
                                                                            [effId], 
                                                                            [status], 
                                                                            [hasUserData], 
                                                                            [color1], 
                                                                            [color2], 
                                                                            [color3], 
                                                                            [incMethodFlag], 
                                                                            [incCalcMethod], 
                                                                            [incCalcParam1], 
                                                                            [incCalcParam2], 
                                                                            [adminGroupId], 
                                                                            [partnerUserFK], 
                                                                            [emailSendDelay], 
                                                                            [showNotesPaneFlag], 
                                                                            [refreshInterval],
                                                                            [columnConstrainedStringField] ) 
                                                                    VALUES (@id, 
                                                                            @ref, 
                                                                            @partitionid, 
                                                                            @tranId, 
                                                                            @effId, 
                                                                            @status, 
                                                                            @hasUserData, 
                                                                            @color1, 
                                                                            @color2, 
                                                                            @color3, 
                                                                            @incMethodFlag, 
                                                                            @incCalcMethod, 
                                                                            @incCalcParam1, 
                                                                            @incCalcParam2, 
                                                                            @adminGroupId, 
                                                                            @partnerUserFK, 
                                                                            @emailSendDelay, 
                                                                            @showNotesPaneFlag, 
                                                                            @refreshInterval,
                                                                            @columnConstrainedStringField )";
        }
    }
}
