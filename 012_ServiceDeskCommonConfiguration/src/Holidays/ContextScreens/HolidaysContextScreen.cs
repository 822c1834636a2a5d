/*
 * Serves the "holidays" grid by handing the current partition to HolidaysManager, which returns
 * the partition's holiday rows.
 */
namespace ServiceDesk.CommonConfiguration.Holidays.ContextScreens {
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common.Models;

    /// <summary> Holidays Context Screen</summary>
    public class HolidaysContextScreen : ContextPage {

        /// <summary>Holidays</summary>
        /// <param name="value">The value.</param>
        /// <returns>DataObject.</returns>
        [DataRequestHandler("holidays", DataRequestType.LoadGrid)]
        private DataObject HolidaysDataHandler(DataRequest value) {
            Common.Models.Holidays holidaysModel = new Common.Models.Holidays();
            holidaysModel.partitionID = this.PartitionId;

            HolidaysManager holidaysManager = new HolidaysManager(holidaysModel);

            // The manager sets the returned object's name to "holidays", the same name as the
            // request.
            return holidaysManager.HandleSelectHolidays();
        }
    }
}
