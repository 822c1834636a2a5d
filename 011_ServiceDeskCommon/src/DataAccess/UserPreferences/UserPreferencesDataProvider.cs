using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.UserPreferences.Commands;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.UserPreferences
{
    /// <summary>
    /// Used to provide data access to the User Preferences
    /// </summary>
    public class UserPreferencesDataProvider
    {
        /// <summary>
        /// Gets the User Preferences of a Technician
        /// </summary>
        /// <param name="partitionID"> Business Group ID</param>
        /// <param name="adminID">User Requesting the Action</param>
        /// <param name="languageID">The Language ID used when retrieving strings</param>
        /// <param name="partnerUserFK">The Technician</param>        
        /// <returns>The User Preferences record of the Technician</returns>
        public static DataRecord  GetUserPreferences(decimal partitionID, int adminID,
                                                                        int languageID, decimal partnerUserFK)
        {
            // Returns a single record for the technician, built from the preference function
            // joined to the localized type labels.
            var objDataRecord =
                DataHelper.ExecuteDataRecord(new GetUserPreferences(partitionID, adminID, languageID,
                                                      partnerUserFK),
                                CommonStrings.ApplicationName);

            return objDataRecord;
        }

        /// <summary>
        /// Insert a new User Preferences record in the database
        /// </summary>
        /// <param name="objUserPreference">User Preference Model Object</param>
        public static void AddUserPreference(UserPreference objUserPreference)
        {
            
                // Inserts a row; calling it for a technician who already has one is not prevented
                // here.
                DataHelper.ExecuteNonQuery(new AddUserPreference(objUserPreference),CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Updates the existing User Preference record 
        /// </summary>
        /// <param name="objUserPreference">User Preference Model Object</param>        
        public static void UpdateUserPreference(UserPreference objUserPreference)
        {
                // Updates only the row whose partnerUserFK and partitionid match the model.
                DataHelper.ExecuteNonQuery(new UpdateUserPreference(objUserPreference), CommonStrings.ApplicationName);
        }
    }
}
