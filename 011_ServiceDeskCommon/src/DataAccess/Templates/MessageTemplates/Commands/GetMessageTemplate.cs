/*
 * Reads message templates from the view kasadmin.vbo_SDTemplates_General. One overload reads a
 * single template by ref within a partition, and the other reads every template of a partition.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Templates.MessageTemplates.Commands
{
	public class GetMessageTemplate : SelectCommand
    {

        /// <summary>
        /// partitionId = ? and REF=?
        /// </summary>
		public GetMessageTemplate(string REF, decimal partitionID)
		{
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@REF", REF);

			BaseSqlStatement = "select * FROM kasadmin.vbo_SDTemplates_General";
			BaseWhereSqlStatement = "partitionID = @partitionID and REF = @REF";
		}

        /// <summary>
        /// partitionId = ?
        /// </summary>
        public GetMessageTemplate(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "select * FROM kasadmin.vbo_SDTemplates_General";
            BaseWhereSqlStatement = "partitionID = @partitionID";
            // Only the partition-wide overload sets a default order, by ref. The ref overload
            // leaves ordering unset.
            DefaultOrderBySqlStatement = "ref";
        }       
    }
}
