/*
 * A condition that is true exactly when IsInCoverageSchedule returns true on the current incident.
 */
using Pridavex.Model;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using ServiceDesk.Common;

using Pridavex.Scripting.Conditions;

namespace Pridavex.Context.SDIncidents
{
    using Pridavex.Scripting;

    public class IsInCoverageSchedule : ConditionalExpression
    {
        public override bool Evaluate()
        {
            Incident incident = (Incident)Context.Current.Instance;

            return incident.IsInCoverageSchedule();
        }
    }
}
