/*
 * Builds a parameterized SQL update that replaces one stored procedure's text and last-updated
 * time, matching the row by both id and partition.
 */
using Pridavex.AppFoundation.Data;
using System;

namespace ServiceDesk.Common.DataAccess.Procedures.JALDETROProcedures.Commands
{

    public class EditProcedure : NonQueryCommand
    {
        public EditProcedure(decimal id, decimal partitionID, string procedureText, DateTime lastUpdatedDateTime)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@lastUpdatedDateTime", lastUpdatedDateTime);
            baseCommand.Parameters.AddWithValue("@procedureText", procedureText);
            // Because the filter needs both keys, a row with the same id in another partition
            // stays unchanged, and a missing pair updates zero rows.
            BaseSqlStatement = @"Update JALDETRO.Procedures 
                                    set procedureText = @procedureText,
                                        lastUpdatedDateTime = @lastUpdatedDateTime
                                    where id = @id and partitionID = @partitionID";
        }
    }
}
