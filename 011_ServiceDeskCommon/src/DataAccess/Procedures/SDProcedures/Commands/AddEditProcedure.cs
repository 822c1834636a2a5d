/*
 * Builds the write statements for rows in kasadmin.KProc, with one constructor per statement. The
 * eleven-argument constructor inserts a complete procedure row, the six-argument one rewrites
 * name, tree links, description and body, and the two-argument one replaces only the body. Each
 * constructor binds its parameters and then sets the SQL text. SDProceduresDataProvider runs the
 * result with ExecuteNonQuery against the application connection. Both updates match on id alone,
 * so unlike the insert they do not look at partition.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    /// <summary>
    /// Insert/update new proc with general fields and body
    /// </summary>
    public class AddEditProcedure : NonQueryCommand
    {
        /// <summary>
        /// Sql statement to insert new procedure
        /// </summary>
        /// <param name="id"></param>
        /// <param name="refName"></param>
        /// <param name="treePresFK"></param>
        /// <param name="treePresNodeFK"></param>
        /// <param name="description"></param>
        /// <param name="procBody"></param>
        /// <param name="partitionID"></param>
        /// <param name="tranId"></param>
        /// <param name="effId"></param>
        /// <param name="status"></param>
        /// <param name="hasUserData"></param>
        public AddEditProcedure(decimal id, string refName, decimal treePresFK, decimal treePresNodeFK, string description, string procBody, decimal partitionID, decimal tranId, decimal effId, int status, string hasUserData)
        {
            // Values are bound by name, so the order they are added in need not match the column
            // list of the insert below; @refName feeds the ref column.
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@refName", refName);
            baseCommand.Parameters.AddWithValue("@treePresFK", treePresFK);
            baseCommand.Parameters.AddWithValue("@treePresNodeFK", treePresNodeFK);
            baseCommand.Parameters.AddWithValue("@description", description);
            baseCommand.Parameters.AddWithValue("@procBody", procBody);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@tranId", tranId);
            baseCommand.Parameters.AddWithValue("@effId", effId);
            baseCommand.Parameters.AddWithValue("@status", status);
            baseCommand.Parameters.AddWithValue("@hasUserData", hasUserData);

            // Inserts exactly one row with the id the caller supplies; nothing here checks whether
            // a row with that id already exists.
            BaseSqlStatement = @"Insert into kasadmin.KProc (id, ref, partitionId, tranId, effId, status, hasUserData, treePresFK, treePresNodeFK, description, procBody)
                                Values (@id, @refName, @partitionId, @tranId, @effId, @status, @hasUserData, @treePresFK, @treePresNodeFK, @description, @procBody)";
        }
        
        /// <summary>
        /// Update proc general fields
        /// </summary>
        /// <param name="id"></param>
        /// <param name="refName"></param>
        /// <param name="description"></param>
        public AddEditProcedure(decimal id, string refName, decimal treePresFK, decimal treePresNodeFK, string description, string procBody)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@refName", refName);
            baseCommand.Parameters.AddWithValue("@treePresFK", treePresFK);
            baseCommand.Parameters.AddWithValue("@treePresNodeFK", treePresNodeFK);
            baseCommand.Parameters.AddWithValue("@description", description);
            baseCommand.Parameters.AddWithValue("@procBody", procBody);

            // Targets one row by id only; tranId, effId, status, hasUserData and partitionId keep
            // their stored values.
            BaseSqlStatement = @"update kasadmin.KProc 
                                         set ref = @refName,
                                             treePresFK = @treePresFK,
                                             treePresNodeFK = @treePresNodeFK,
                                             description = @description,
                                             procBody = @procBody
                                         where id = @id";
        }
        
        /// <summary>
        /// Update proc body
        /// </summary>
        /// <param name="id"></param>
        /// <param name="procBody"></param>
        public AddEditProcedure(decimal id, string procBody)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@procBody", procBody);

            // Changes procBody alone, for callers that edit just the body text; an id with no row
            // simply updates nothing.
            BaseSqlStatement = @"update kasadmin.KProc 
                                         set 
                                             procBody = @procBody
                                         where id = @id";
        }
    }
}
