/*
 * Selects all columns of the response-template rows that belong to one partition, with ref set as
 * the default ordering.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.NoteTemplates.Templates.Commands
{
	public class GetNoteTemplates : SelectCommand
	{
		public GetNoteTemplates(decimal partitionID)
		{
			baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

			BaseSqlStatement = "select * FROM kasadmin.SDResponseTemplate";
			BaseWhereSqlStatement = "partitionID = @partitionID";
			DefaultOrderBySqlStatement = "ref";
		}
	}
}
