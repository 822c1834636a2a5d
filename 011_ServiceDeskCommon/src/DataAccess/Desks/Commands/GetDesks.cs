using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetDesks : SelectCommand
    {
        /// <summary>
        /// All desks in the partition, shown by ref with id as value.
        /// </summary>
        public GetDesks(decimal partitionID)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.BaseSqlStatement = @"select * FROM kasadmin.orgServDeskDefn";
            this.BaseWhereSqlStatement = @"partitionID = @partitionID";
            this.DefaultOrderBySqlStatement = "ref";
            this.DisplayColumnName = "ref";
            this.ValueColumnName = "id";
        }

        // ticket task 38812 Regression - 10/1/13
        public GetDesks(decimal partitionID, decimal sessionID, decimal scopeId, char includeKB = 'N')
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@SessionId", sessionID);
            this.baseCommand.Parameters.AddWithValue("@scopeId", scopeId);
            this.BaseSqlStatement = @"select d.* FROM kasadmin.vbo_OrgServDeskDefns_List d";
            string includeKbSql = "";
            if (includeKB == 'Y')
            {
                includeKbSql = " OR templateType=3";
            }
            // includeKbSql is a fixed literal, never user input, so formatting it into the SQL
            // keeps the query parameterized.
            this.BaseWhereSqlStatement = String.Format(@"(templateType=1 OR templateType=2 {0}) AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1", includeKbSql);
            this.DefaultOrderBySqlStatement = "ref";
            this.DisplayColumnName = "REF";
            this.ValueColumnName = "REF";
        }

        // Regression 9/19/13 - For loading default desk, do not want to get deep down the rabbit hole of making two GetDesks work.
        //  - In the future we may want to consider a general way, but for now just a little hack (also made for defaults only)
        public GetDesks(decimal partitionID, decimal sessionID, decimal scopeId, bool Top1)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@SessionId", sessionID);
            this.baseCommand.Parameters.AddWithValue("@scopeId", scopeId);
            this.BaseSqlStatement = @"select TOP 1 d.* FROM kasadmin.vbo_OrgServDeskDefns_List d";
            this.BaseWhereSqlStatement = @"(templateType=1 OR templateType=2) AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1";
            this.DefaultOrderBySqlStatement = "ref";
            this.DisplayColumnName = "REF";
            this.ValueColumnName = "REF";
        }

        // Internal call used by partner app button bar api for tickets and K2 authorization by root org (partner org, etc.)
        public GetDesks()
        {
            this.BaseSqlStatement = @"select * FROM kasadmin.orgServDeskDefn";
            this.DefaultOrderBySqlStatement = "partitionid desc";
            this.DisplayColumnName = "ref";
            this.ValueColumnName = "id";
        }
    }
}
