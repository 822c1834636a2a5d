/*
 * Builds a select of the REF column from the given table, where the given column equals the bound
 * @value, with an optional desk filter added as text.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetRefDynamic : SelectCommand
    {
        public GetRefDynamic(string table, string column, string value, decimal orgServiceDesk)
        {
            baseCommand.Parameters.AddWithValue("@value", value);
            BaseSqlStatement = string.Format("SELECT REF FROM {0} WITH(NOLOCK) WHERE {1}=@value", table, column);

            // A desk value of 0 adds no desk filter. Any other value is appended as text, so 7
            // gives " AND ORGSERVDESKDEFNFK=7".
            if (orgServiceDesk != 0)
            {
                BaseSqlStatement += " AND ORGSERVDESKDEFNFK=" + orgServiceDesk.ToString();
            }
        }
    }
}
