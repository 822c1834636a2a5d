namespace ServiceDesk.CommonConfiguration.Holidays {
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common.DataAccess.Holidays;

    /// <summary>
    /// Perform operations in Holidays
    /// </summary>
    public class HolidaysManager {
        private ServiceDesk.Common.Models.Holidays _holidaysModel;
        private HolidaysDataProvider _holidaysDP;

        public HolidaysManager(ServiceDesk.Common.Models.Holidays holidaysModel) {
            _holidaysModel = holidaysModel;
            _holidaysDP = new HolidaysDataProvider();
        }

        /// <summary>
        /// Lets a caller supply its own data provider, for instance to share one across operations.
        /// </summary>
        public HolidaysManager(ServiceDesk.Common.Models.Holidays holidaysModel, HolidaysDataProvider holidaysDP) {
            _holidaysModel = holidaysModel;
            _holidaysDP = holidaysDP;
        }

        /// <summary>
        /// Validate holidays add
        /// </summary>        
        public bool HandleValidationAdd() {
            // Returns true when a holiday with this name and date already exists in the partition,
            // meaning the add is refused.
            bool validationError = _holidaysDP.IsDuplicateHolidayAdd(_holidaysModel.chosenDescription, _holidaysModel.chosenHolidayDate, _holidaysModel.partitionID);

            return validationError;
        }

        /// <summary>
        /// Validate holidays edit
        /// </summary>
        /// <returns></returns>
        public bool HandleValidationEdit() {
            bool validationError = _holidaysDP.IsDuplicateHolidayEdit(_holidaysModel.chosenRef, _holidaysModel.partitionID,  
                _holidaysModel.chosenDescription, _holidaysModel.chosenHolidayDate);
            return validationError;
        }

        /// <summary>
        /// Save Holiday Add
        /// </summary>
        public void HandleSaveAdd() {
            // The ref is the year followed by the description, e.g. 2024 and "New Year" give
            // "2024New Year", made unique by GetHolidayRef.
            string holidayRef = GetHolidayRef(_holidaysModel.chosenHolidayDate.Year.ToString() + _holidaysModel.chosenDescription);
            _holidaysDP.AddHoliday(_holidaysModel.id, holidayRef, _holidaysModel.partitionID, 
                _holidaysModel.chosenDescription, _holidaysModel.chosenHolidayDate, 
                _holidaysModel.tranID, _holidaysModel.effID);
        }

        /// <summary>
        /// Save Holiday Edit.
        /// </summary>
        public void HandleSaveEdit() {
            // Only the date is updated; the ref and description stay as they were.
            _holidaysDP.EditHoliday(_holidaysModel.chosenRef, _holidaysModel.partitionID, _holidaysModel.chosenHolidayDate);
        }

        /// <summary>
        /// Handle Delete
        /// </summary>
        public void HandleDelete() {
            _holidaysDP.DeleteHoliday(_holidaysModel.chosenRef, _holidaysModel.partitionID);
        }

        /// <summary>
        /// Selects all holidays.
        /// </summary>
        public DataObject HandleSelectHolidays() {
            DataObject dataObject = _holidaysDP.SelectHoliday(_holidaysModel.partitionID);
            dataObject.name = "holidays";
            return dataObject;
        }

        /// <summary>
        /// Gets the ref of a holiday with a given name, this will recurse until a ref with the given name does not exist
        /// </summary>
        /// <param name="holidayRef">Ref to be tested</param>
        public string GetHolidayRef(string holidayRef) {
            // Appends "1" each time the ref is taken, e.g. "2024New Year" then "2024New Year1",
            // then "2024New Year11", one recursion per existing clash.
            if (_holidaysDP.IsDuplicateHolidayRef(holidayRef, _holidaysModel.partitionID))
                return GetHolidayRef(holidayRef + "1");
            else
                return holidayRef;
        }
    }
}
