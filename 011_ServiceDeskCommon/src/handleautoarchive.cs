/*
 * Computes a cutoff date some number of days in the past, hands it to the ticket archive call for
 * one desk and partition, and then refreshes category in-use data for that partition. Initialize
 * must run before Process, because it fills the three fields that Process reads. Process runs the
 * two steps in separate try blocks, so a failure in the first is logged and the second still runs,
 * and it returns true either way.
 */
using System;
using Hermes;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.DataAccess.Tickets;

namespace ServiceDesk.Common
{
    public class HandleAutoArchive : TransactionGenericBase
    {
        private decimal PartitionId;
        private decimal DeskId;
        private int archiveDays;

        public override bool Initialize()
        {
            // Expects "partition|desk|days"; fewer than three fields throws an index exception,
            // and a non-numeric field throws a FormatException before base.Initialize is reached.
            string[] PartDeskActionArchive = hermes.MTTransaction.Request.Data.Split('|');

            PartitionId = decimal.Parse(PartDeskActionArchive[0]);
            DeskId = decimal.Parse(PartDeskActionArchive[1]);
            archiveDays = int.Parse(PartDeskActionArchive[2]);
            return base.Initialize();
        }

        public override bool Process()
        {
            // Stays at the current time when archiving is skipped or fails early, and the
            // exception log reports whatever value it holds.
            DateTime date = DateTime.Now;
            try
            {
                // Zero or negative days skips archiving, but the category update below still runs.
                if (archiveDays > 0)
                {
                    TimeSpan ts = TimeSpan.FromDays(archiveDays);
                    // Example: archiveDays 30 at 14:00 gives a cutoff of 14:00 thirty days
                    // earlier; the time of day is kept.
                    date = date.Subtract(ts);
                    CommonFunctions.LogDebug(1, "Archiving tickets for {0}DeskId='{1}' {0}PartitionId='{2}' {0}Date='{3}' {0}ArchiveDays='{4}'",
                                            Environment.NewLine,
                                            DeskId,
                                            PartitionId,
                                            date,
                                            archiveDays);

                    int rc = TicketsDataProvider.AutoArchiveTickets(DeskId, PartitionId, date);
                    // A count of zero or less is not logged at info level.
                    if (rc > 0)
                        CommonFunctions.LogInfo(1,
                            "Archived Ticket Count '{5}' for {0}DeskId='{1}' {0}PartitionId='{2}' {0}Date='{3}' {0}ArchiveDays='{4}'",
                                            Environment.NewLine,
                                            DeskId,
                                            PartitionId,
                                            date,
                                            archiveDays,
                                            rc);
                }
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(1, e, "Error processing DeskId='{0}' PartitionId='{1}' Date='{2}'", DeskId, PartitionId, date);
            }

            try
            {
                CommonFunctions.LogDebug(1, "Updating Category InUse for {0}PartitionId='{1}'", Environment.NewLine, PartitionId);
                DataAccess.Categories.CategoriesDataProvider.UpdateCategoryInUse(PartitionId);
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(1, e, "Error Updating CategoryInUse PartitionId {0}", PartitionId);
            }

            return true;
        }
    }
}
