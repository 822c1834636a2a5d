/*
 * Loads the service-desk preferences for a partition, an administrator and an admin group as a
 * DataTable. The first overload takes the data manager and Hermes header from the plugin host and
 * calls the second overload, which binds the parameters and runs the query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Hermes;
using Pridavex.Model.Interaction;
using Pridavex.Application;

namespace Pridavex.ServiceDesk {
    public static class IncidentPreferences {
        public static DataTable GetIncidentPreferences(ApplicationBase pluginHost, int? iAdminFK, string sAdminGroup) {
            return GetIncidentPreferences(pluginHost.ADODataManager, pluginHost.hermes.HermesHeader, iAdminFK, sAdminGroup);
        }

        public static DataTable GetIncidentPreferences(DataManager myHDM, Hermes.hermesHeader myHHH, int? iAdminFK, string sAdminGroup) {
            // The cache and the parameter collection are both cleared so that only the four
            // parameters below are bound.
            myHDM.ClearParameterCache();
            myHDM.GetParameterCollection.Clear();
            myHDM.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, myHHH.PartitionId);
            myHDM.AddParameter("@AdminId", SqlDbType.Int, ParameterDirection.Input, 13, iAdminFK);
            myHDM.AddParameter("@AdminGroup", SqlDbType.NVarChar, ParameterDirection.Input, 100, sAdminGroup);
            myHDM.AddParameter("@LanguageID", SqlDbType.Int, ParameterDirection.Input, 13, myHHH.langId);
            // Rows come from the fn_SDPreferences table function. XPreferenceType is the display
            // label: the language-specific DomainItemLangs value, else the PreferenceTypes domain
            // item value, else the raw PreferenceType.
            const string myQuery =
                "SELECT kasadmin.fn_SDPreferences.*, IsNull(dbo.DomainItemLangs.Value, IsNull(dbo.DomainItems.Value, kasadmin.fn_SDPreferences.PreferenceType)) as XPreferenceType " +
                "FROM kasadmin.fn_SDPreferences(@PartitionId, @AdminId, @AdminGroup) " +
                "LEFT OUTER JOIN dbo.DomainItems on dbo.DomainItems.Ref=kasadmin.fn_SDPreferences.PreferenceType AND dbo.DomainItems.DomainRef='PreferenceTypes' " +
                "LEFT OUTER JOIN dbo.DomainItemLangs on dbo.DomainItemLangs.ItemFK=dbo.DomainItems.ID AND dbo.DomainItemLangs.LangId=@LanguageID ";
            // Only the first table of the result is returned.
            DataTable table = myHDM.ExecuteDataSet(myQuery, System.Data.CommandType.Text).Tables[0];
            return table;
        }
    }
}
