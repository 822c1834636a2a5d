/*
 * Returns the items of one domain, ordered by sequenceNo then ref, with each value translated into
 * the requested language where a translation exists.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetDomainItems: SelectCommand
    {
        public GetDomainItems(decimal partitionId, string domainRef, int langID)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", 1);
            baseCommand.Parameters.AddWithValue("@domainRef", domainRef);
            baseCommand.Parameters.AddWithValue("@langID", langID);
        }

        protected override void Initialize()
        {
            // The language test sits in the join rather than the WHERE clause, so untranslated
            // items stay in the result and ISNULL falls back to di.value.
            BaseSqlStatement = @"SELECT isnull(dil.value, di.value) as value, di.ref
                FROM dbo.domainItems di
                left join dbo.domainItemLangs dil on di.id = dil.itemFK and dil.langId = @langID";
            BaseWhereSqlStatement = @"di.partitionId = @partitionId and di.domainRef = @domainRef";
            DefaultOrderBySqlStatement = @"sequenceNo, ref";

            base.Initialize();
        }
    }
}
