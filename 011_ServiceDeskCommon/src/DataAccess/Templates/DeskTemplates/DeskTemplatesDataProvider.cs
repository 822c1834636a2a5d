/*
 * Runs IsTemplateCreated and returns the resulting record directly, leaving the caller to decide
 * from it whether the template desk exists in the partition.
 */
using ServiceDesk.Common.DataAccess.Templates.DeskTemplates.Commands;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Templates.DeskTemplates
{
    public class DeskTemplatesDataProvider
    {
        public static DataRecord IsTemplateCreated(decimal partitionID)
        {
            return DataHelper.ExecuteDataRecord(new IsTemplateCreated( partitionID), CommonStrings.ApplicationName);
        }
    }
}
