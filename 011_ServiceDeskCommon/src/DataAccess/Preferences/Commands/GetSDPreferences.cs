using System;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common.DataAccess.Preferences.Commands
{
    /// <summary>
    /// Class deterimines the preferences of a ServiceDeskAdmin in ticketView
    /// </summary>
    public class GetSDPreferences : SelectCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetSDPreferences"/> class.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="adminID">The admin ID.</param>
        /// <param name="adminGroup">The admin group.</param>
      public GetSDPreferences(decimal partitionID, decimal? adminID, string adminGroup, decimal langId)
      {
         baseCommand.Parameters.AddWithValue("@PartitionId", partitionID);
         // A null admin id is sent as DBNull so the function gets SQL NULL, not an unset
         // parameter.
         if (adminID.IsNull())
         {
            baseCommand.Parameters.AddWithValue("@AdminId", DBNull.Value);
         }
         else
         {
            baseCommand.Parameters.AddWithValue("@AdminId", adminID);
         }
         baseCommand.Parameters.AddWithValue("@AdminGroup", adminGroup);
         baseCommand.Parameters.AddWithValue("@LanguageId", langId);


         // The label falls back from the translated text to the default domain item text and then
         // to the raw PreferenceType code, so XPreferenceType is never null when PreferenceType is
         // not null.
         BaseSqlStatement = @"SELECT kasadmin.fn_SDPreferences.*, IsNull(dbo.DomainItemLangs.Value, IsNull(dbo.DomainItems.Value, kasadmin.fn_SDPreferences.PreferenceType)) as XPreferenceType
				FROM kasadmin.fn_SDPreferences(@PartitionId, @AdminId, @AdminGroup)
				LEFT OUTER JOIN dbo.DomainItems on dbo.DomainItems.Ref=kasadmin.fn_SDPreferences.PreferenceType AND dbo.DomainItems.DomainRef='PreferenceTypes'
				LEFT OUTER JOIN dbo.DomainItemLangs on dbo.DomainItemLangs.ItemFK=dbo.DomainItems.ID AND dbo.DomainItemLangs.LangId=@LanguageID";


      }

       
    }
}
