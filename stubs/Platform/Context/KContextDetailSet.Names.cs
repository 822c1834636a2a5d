// Stand-in for the platform's data contexts (Pridavex.Context), continued: the name a context gives its
// primary table in exports (the table's own name unless the context says otherwise).
namespace Pridavex.Context
{
    public partial class KContextDetailSet
    {
        public virtual string PrimaryTableName
        {
            get { return PrimaryContent == null ? null : PrimaryContent.TableName; }
        }
    }
}
