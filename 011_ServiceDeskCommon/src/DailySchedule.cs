/*
 * Runs a daily scheduled job that asks the service desk handlers to delete attachments and to
 * auto-archive tickets desk by desk, then records how the run went. Initialize parses the
 * scheduled item id from the request data and the partition id from the header. Process then sends
 * one-way messages in two separate try blocks, so a failure while sending the attachment message
 * does not stop the archive messages. Either failure sets the run status to Fail. A history record
 * with the start time, end time and a translated result message is then written through the
 * schedule provider.
 */
using System;
using Hermes;
using ServiceDesk.Common.DataAccess.Scheduler.Commands;
using ServiceDesk.Common.DataAccess;
using ServiceDesk.Common.DataAccess.Scheduler;
using ServiceDesk.Common.enums;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Desks;

namespace ServiceDesk.Common
{
    public class DailySchedule : TransactionGenericBase
    {
        private decimal _partitionId;
        private decimal _schedItemId;

        public override bool Initialize()
        {
            // TryParse leaves a field at 0 when its text is missing or not a number, so a bad
            // value gives scheduled item or partition 0 instead of an exception.
            decimal.TryParse(MTTransaction.Request.Data, out _schedItemId);
            decimal.TryParse(HermesHeader.PartitionId, out _partitionId);
            return base.Initialize();
        }

        public override bool Process()
        {
            eScheduleStatus status = eScheduleStatus.Success;
            // Taken before any work, so the history record covers both message steps.
            DateTime startTime = DateTime.Now;
            try
            {
                var data = this._partitionId.ToString();
                // The only payload is the partition id as text, and this try block covers only the
                // send.
                this.SendMessageOneWay(data, "ServiceDesk", "ServiceDesk.Common", "HandleDeleteAttachments");
            }
            catch (Exception exception)
            {
                status = eScheduleStatus.Fail;
                string errorMessage = "DailySchedule (HandleDeleteAttachments: " + exception.Message;
                CommonFunctions.LogException(1, exception, "Error on Handle Delete Attachments");
            }
            
            #region archive tickets
            try
            {
                DataObject desks = DesksDataProvider.GetDesks();

                if (desks != null)
                {
                    foreach (DataRecord desk in desks.DataRecord)
                    {
                        // A missing id or partition id falls back to -1, and a desk whose id is -1
                        // is skipped. A missing autoArchiveTime means 90 days.
                        decimal deskId = desk.FindValue<decimal>("id", -1);
                        decimal partitionId = desk.FindValue<decimal>("partitionid", -1);
                        int autoArchiveDays = desk.FindValue<int>("autoArchiveTime", 90);
                        if (deskId != -1)
                        {
                            // The payload is pipe-separated in the order partition, desk, days,
                            // and uses the desk's own partition rather than _partitionId. For
                            // example, partition 3, desk 12 and no archive setting give "3|12|90".
                            var archiveDeskData = $"{partitionId}|{deskId}|{autoArchiveDays}";
                            this.SendMessageOneWay(archiveDeskData, "ServiceDesk", "ServiceDesk.Common", "HandleAutoArchive");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                status = eScheduleStatus.Fail;
                string errorMessage = "DailySchedule: " + exception.Message;
                CommonFunctions.LogException(1, exception, "Error on DailyArchiver");
            }
            #endregion

            // The status is Fail if either try block caught an exception, otherwise Success, and
            // it picks which translated message is stored.
            var schedItemHistory = new Models.ScheduledItemHistory
            {
                Id = 0,
                PartitionId = this._partitionId,
                ScheduledItemId = this._schedItemId,
                StartDate = startTime,
                EndDate = DateTime.Now,
                Message = status == eScheduleStatus.Fail ? Translate("Completed Unsuccessfully") : Translate("Completed Successfully"),
                DiagnosticInfo = string.Empty,
                Status = status
            };

            // Process returns true after this even when the status is Fail, so a failed run shows
            // only in this history row.
            ScheduleProvider.SetScheduleInfoAfterScheduleRun(schedItemHistory, HermesHeader.AdminID);
            return true;
        }
    }

}
