using System;

namespace ServiceDesk.Common.DataAccess.Preferences.Commands
{
    /// <summary>
    /// Overwrites the column preference for one admin group. If the group has no row, nothing is
    /// updated and no row is inserted.
    /// </summary>
    public class UpdateColumnConstrainedField : Pridavex.AppFoundation.Data.NonQueryCommand
    {
        /// <summary>
        /// Update the ColSortField with the new value
        /// </summary>
        /// <param name="adminGroupID">Preference ID</param>
        /// <param name="val">col you want to sort by</param>
        public UpdateColumnConstrainedField(decimal adminGroupID, String val)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@adminGroupID", adminGroupID);
            // A null val is passed straight through to the column.
            baseCommand.Parameters.AddWithValue("@columnConstrainedStringField", val);

            // complete the SQL Statement
            BaseSqlStatement = @"Update kasadmin.SDIncidentAdmin 
                                    set columnConstrainedStringField = @columnConstrainedStringField";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "adminGroupID = @adminGroupID";


        }
    }
}
