/*
 * Reads one desk's shownotespaneflag, matched by ref within a partition;
 * DesksDataProvider.ShowNotesPane treats only "Y" as on.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class ShowNotesPane : SelectCommand
    {
        public ShowNotesPane(string deskRef, decimal partitionID)
        {
            this.baseCommand.Parameters.AddWithValue("@deskRef", deskRef);
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.BaseSqlStatement = @"select shownotespaneflag from kasadmin.orgServDeskDefn";
            this.BaseWhereSqlStatement = @"partitionID = @partitionID and ref = @deskRef";
        }
    }
}
