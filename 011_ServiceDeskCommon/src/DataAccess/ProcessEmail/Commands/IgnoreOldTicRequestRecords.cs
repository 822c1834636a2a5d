/*
 * Sets sdIncidentFK to -150 on ticRequest rows that still have no ticket and were last modified
 * more than 14 days ago, so they no longer match a null check on that column.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class IgnoreOldTicRequestRecords : NonQueryCommand
    {
        public IgnoreOldTicRequestRecords()
        {
            BaseSqlStatement = @"UPDATE ticRequest SET sdIncidentFK = -150 WHERE sdIncidentFK IS NULL AND dateModified < (GETDATE() - 14)";
        }
    }
}
