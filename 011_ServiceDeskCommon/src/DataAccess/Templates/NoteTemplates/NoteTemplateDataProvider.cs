/*
 * Runs GetNoteTemplates for a partition through DataHelper and returns the response-template rows
 * as a DataObject named "NoteTemplates".
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.NoteTemplates.Templates.Commands;

namespace ServiceDesk.Common.DataAccess.Templates.NoteTemplates
{
	public class NoteTemplateDataProvider
	{
		public static DataObject GetNoteTemplates(decimal partitionID)
		{
			return DataHelper.ExecuteDataObject(new GetNoteTemplates(partitionID), "NoteTemplates", CommonStrings.ApplicationName);
		}
	}
}
