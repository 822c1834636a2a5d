/*
 * Selects a named desk's id only when dbo.fn_ScopeCanAccessSD grants the session and scope access,
 * so the result is either a row or nothing. DesksDataProvider turns that result into a boolean
 * without reading the row.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class ScopeCanAccess : SelectCommand
    {
        /// <summary>
        /// Accepts template types 1 or 2 only, the same as the five-argument form with
        /// knowledgeBase false.
        /// </summary>
        public ScopeCanAccess(decimal partitionID, decimal sessionID, decimal scopeId, string deskName)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@SessionId", sessionID);
            this.baseCommand.Parameters.AddWithValue("@scopeId", scopeId);
            this.baseCommand.Parameters.AddWithValue("@desk", deskName);
            this.BaseSqlStatement = @"select d.id FROM kasadmin.vbo_OrgServDeskDefns_List d";
            this.BaseWhereSqlStatement = @"d.ref = @desk AND
                                    (templateType=1 OR templateType=2) AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1";
            
        }
        /// <summary>
        /// knowledgeBase switches the template filter between type 3 and types 1 or 2; the name
        /// match and the access check stay the same.
        /// </summary>
        public ScopeCanAccess(decimal partitionID, decimal sessionID, decimal scopeId, string deskName, bool knowledgeBase)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@SessionId", sessionID);
            this.baseCommand.Parameters.AddWithValue("@scopeId", scopeId);
            this.baseCommand.Parameters.AddWithValue("@desk", deskName);
            this.BaseSqlStatement = @"select d.id FROM kasadmin.vbo_OrgServDeskDefns_List d";
            if (knowledgeBase)
            {
                this.BaseWhereSqlStatement = @"d.ref = @desk AND
                                    templateType=3 AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1";
            }
            else
            {
                this.BaseWhereSqlStatement = @"d.ref = @desk AND
                                    (templateType=1 OR templateType=2) AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1";
            }
        }
    }
}
