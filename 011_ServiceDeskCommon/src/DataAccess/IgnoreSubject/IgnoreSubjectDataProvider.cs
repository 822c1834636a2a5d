/*
 * Static entry points for a partition's IgnoreSubject setting. The read returns the raw record,
 * and the save runs the upsert command, so callers need not check first whether a row exists.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.IgnoreSubject.Commands;

namespace ServiceDesk.Common.DataAccess.IgnoreSubject
{
    public class IgnoreSubjectDataProvider
    {
        public static DataRecord GetIgnoreSubject(decimal partitionID)
        {
            return DataHelper.ExecuteDataRecord(new Commands.GetIgnoreSubject(partitionID), CommonStrings.ApplicationName);
        }

        public static void SaveIgnoreSubject(decimal partitionId, string value)
        {
            DataHelper.ExecuteNonQuery(new SaveIgnoreSubject(partitionId, value), CommonStrings.ApplicationName);
        }
    }
}
