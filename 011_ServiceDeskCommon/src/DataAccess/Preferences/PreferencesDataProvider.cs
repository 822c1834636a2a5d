using System;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Preferences.Commands;
using Pridavex.Model.Interaction;
namespace ServiceDesk.Common.DataAccess.Preferences
{
    /// <summary>
    /// Class deterimines the preferences of a ServiceDeskAdmin in ticketView
    /// </summary>
    public class PreferencesDataProvider
    {
      /// <summary>
      /// Gets the SD preferences.
      /// </summary>
      /// <param name="partitionID">The partition ID.</param>
      /// <param name="adminID">The admin ID.</param>
      /// <param name="adminGroup">The admin group.</param>
      /// <returns></returns>
      public static DataRecord GetSDPreferences(decimal partitionID, decimal? adminID, string adminGroup, decimal langId)
      {
         // Only the first preference row is returned.
         return DataHelper.ExecuteDataRecord(new GetSDPreferences(partitionID, adminID, adminGroup, langId),
            CommonStrings.ApplicationName);
      }

      /// <summary>
      /// Updates the column constrained field.
      /// </summary>
      /// <param name="adminGroupID">The admin group ID.</param>
      /// <param name="val">The val.</param>
      public static void UpdateColumnConstrainedField(decimal adminGroupID, string val)
      {
         DataHelper.ExecuteNonQuery(new UpdateColumnConstrainedField(adminGroupID, val), CommonStrings.ApplicationName);
      }

      /// <summary>
      /// Gets the column constrained string field.
      /// </summary>
      /// <param name="Ref">The JALDETRO admin group ref.</param>
      /// <returns></returns>
      public static void GetColumnConstrainedStringField(string Ref, out bool assigneeFilterIsConstrained, out bool categoryFilterIsConstrained)
    {
        // An empty ref counts as fully constrained: both filters are locked.
        if (String.IsNullOrEmpty(Ref))
        {
            assigneeFilterIsConstrained = true;
            categoryFilterIsConstrained = true;
            return;
        }

      assigneeFilterIsConstrained = false;
      categoryFilterIsConstrained = false;

      DataRecord dr = DataHelper.ExecuteDataRecord(new GetColumnConstrainedStringField(Ref), CommonStrings.ApplicationName);
      getConstrainedFilters(dr, out assigneeFilterIsConstrained, out categoryFilterIsConstrained);

    }
       /// <summary>
      /// Gets the column constrained string field.
      /// </summary>
      /// <param name="adminGroupID">The admin group ID.</param>
      /// <returns></returns>
      public static void GetColumnConstrainedStringField(decimal adminGroupID, out bool assigneeFilterIsConstrained, out bool categoryFilterIsConstrained)
      {
          // An admin group id of 0 counts as fully constrained, the same as an empty ref.
          if (adminGroupID == 0)
          {
              assigneeFilterIsConstrained = true;
              categoryFilterIsConstrained = true;
              return;
          }

          assigneeFilterIsConstrained = false;
          categoryFilterIsConstrained = false;

          DataRecord dr = DataHelper.ExecuteDataRecord(new GetColumnConstrainedStringField(adminGroupID), CommonStrings.ApplicationName);
          getConstrainedFilters(dr, out assigneeFilterIsConstrained, out categoryFilterIsConstrained);

      }

      /// <summary>
      /// No row means both filters are constrained; a row with an empty field means neither is.
      /// Matching is a case-insensitive substring, so "Assignee,Category" sets both.
      /// </summary>
      private static void getConstrainedFilters(DataRecord dr, out bool assigneeFilterIsConstrained, out bool categoryFilterIsConstrained)
      {
          assigneeFilterIsConstrained = false;
          categoryFilterIsConstrained = false;

          if (dr != null)
          {
              var val = dr.FindValue<string>("columnConstrainedStringField", "");

              if (!string.IsNullOrEmpty(val))
              {
                  if (val.ToLower().Contains("assignee")) assigneeFilterIsConstrained = true;
                  if (val.ToLower().Contains("category"))
                  {
                      categoryFilterIsConstrained = true;
                  }
              }
          }
          else
          {
              assigneeFilterIsConstrained = true;
              categoryFilterIsConstrained = true;
          }
      }
    }
}
