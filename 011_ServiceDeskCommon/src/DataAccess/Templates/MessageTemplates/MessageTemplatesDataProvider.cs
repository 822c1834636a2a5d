/*
 * Exposes the message-template commands as static calls. Each method builds one command from its
 * arguments and hands it to DataHelper together with CommonStrings.ApplicationName. Reads return a
 * DataObject or a DataRecord, and writes return nothing. The class holds no state, so the methods
 * can be called in any order.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Templates.MessageTemplates.Commands;

namespace ServiceDesk.Common.DataAccess.Templates.MessageTemplates
{
    public class MessageTemplatesDataProvider
    {
        public static DataObject GetMessageTemplatesPaged(DataRequest request, decimal partitionID)
        {
            // The result comes back as a DataObject named "Messages", the same name that the
            // partition-wide GetMessageTemplate uses.
            return DataHelper.ExecuteDataObject(new GetMessageTemplatesPaged(request, partitionID), "Messages", CommonStrings.ApplicationName);
        }

		/// <summary>
		/// Looks up one template by ref and returns it as a single DataRecord. The partition
		/// overload below returns all templates of the partition as a DataObject instead.
		/// </summary>
		public static DataRecord GetMessageTemplate(string REF, decimal partitionID)
		{
			return DataHelper.ExecuteDataRecord(new GetMessageTemplate(REF, partitionID), CommonStrings.ApplicationName);
		}

		public static DataObject GetMessageTemplate(decimal partitionID)
		{
			return DataHelper.ExecuteDataObject(new GetMessageTemplate(partitionID),  "Messages", CommonStrings.ApplicationName);
		}

        public static void InsertMessageTemplate(decimal id, string REF, decimal partitionid, decimal tranId, decimal effId, int status, char hasUserData, string rowDesc, string sdTo, string sdFrom, string sdSubj, string sdBody)
        {
            DataHelper.ExecuteNonQuery(new InsertMessageTemplate(id, REF, partitionid, tranId, effId, status, hasUserData, rowDesc, sdTo, sdFrom, sdSubj, sdBody), CommonStrings.ApplicationName);
        }

        public static void UpdateMessageTemplate(decimal id, string REF, decimal partitionid, decimal tranId, decimal effId, int status, char hasUserData, string rowDesc, string sdTo, string sdFrom, string sdSubj, string sdBody)
        {
            DataHelper.ExecuteNonQuery(new UpdateMessageTemplate(id, REF, partitionid, tranId, effId, status, hasUserData, rowDesc, sdTo, sdFrom, sdSubj, sdBody), CommonStrings.ApplicationName);
        }

		/// <summary>
		/// Changes only ref, matched by id, through the two-argument UpdateMessageTemplate command.
		/// </summary>
		public static void UpdateMessageTemplate(decimal id, string REF)
		{
            DataHelper.ExecuteNonQuery(new UpdateMessageTemplate(id, REF), CommonStrings.ApplicationName);
		}
        
		public static void DeleteMessageTemplate(string REF, decimal partitionID)
		{
            DataHelper.ExecuteNonQuery(new DeleteMessageTemplate(REF, partitionID), CommonStrings.ApplicationName);
		}
    }
}
