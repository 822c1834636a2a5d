
namespace ServiceDesk.Common.DataAccess.Preferences.Commands
{
    /// <summary>
    /// Reads the stored column preference string from SDIncidentAdmin, either by ref or by admin
    /// group.
    /// </summary>
    public class GetColumnConstrainedStringField : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Add ability to sort a report by particular column.  String ref is "{reportRef}.{sortCol}"
        /// </summary>
        /// <param name="Ref">SortCol</param>
        public GetColumnConstrainedStringField(string Ref)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@ref", Ref);

            // complete the SQL Statement
            BaseSqlStatement = "select columnConstrainedStringField from kasadmin.SDIncidentAdmin";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "ref = @ref";
        }


        /// <summary>
        /// Looks up the same field keyed by admin group instead of ref.
        /// </summary>
        public GetColumnConstrainedStringField(decimal adminGroupID)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@adminGroupID", adminGroupID);

            // complete the SQL Statement
            BaseSqlStatement = "select columnConstrainedStringField from kasadmin.SDIncidentAdmin";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "adminGroupID = @adminGroupID";
        }

    }
}
