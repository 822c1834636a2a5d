/*
 * Lists custom fields joined to their service desk definition, in one of two ways. The first
 * returns every field in the partition whose desk the session's scope may access. The second
 * returns the fields of one desk named by its ref.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class GetCustomFields : SelectCommand
    {
        public GetCustomFields(decimal partitionID, decimal sessionID, decimal scopeID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);
            baseCommand.Parameters.AddWithValue("@scopeID", scopeID);
            
            // deskAndName joins the desk ref and the field name with a dot, so desk "HR" and field
            // "Start" give "HR.Start". It is also the sort key.
            BaseSqlStatement = @"select c.*, o.ref + '.' + c.fieldNameRef as deskAndName
                                FROM JALDETRO.CustomFields c
                                join kasadmin.orgServDeskDefn o on c.deskID = o.id";
            // A desk is kept only when dbo.fn_ScopeCanAccessSD returns 1 for this session, scope,
            // desk ref and partition.
            BaseWhereSqlStatement = @"c.partitionID = @partitionID AND 
                dbo.fn_ScopeCanAccessSD(@sessionID, @scopeID, o.ref, @partitionID)=1";
            
            DefaultOrderBySqlStatement = "deskAndName";
        }

        public GetCustomFields(decimal partitionID, string deskRef)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskRef", deskRef);

            BaseSqlStatement = @"select c.*
                                FROM JALDETRO.CustomFields c
                                join kasadmin.orgServDeskDefn o on c.deskID = o.id";
            BaseWhereSqlStatement = @"c.partitionID = @partitionID and o.ref = @deskRef";

            DefaultOrderBySqlStatement = "o.sequenceName, c.caption";
        }
    }
}
