/*
 * Follows the same rules as SetGoalTime but calls the incident's SetTicketGoalTime. A positive
 * amount with a unit other than NA sets the ticket goal time, and zero or less is only logged.
 */
using System;
using Hermes;
using Pridavex.Model.Interaction;
using Pridavex.Model;
using ServiceDesk.Common;
using System.Web.UI.WebControls;

using Pridavex.Scripting.Actions;

namespace Pridavex.Context.SDIncidents
{
    using Pridavex.Scripting;

    public class SetTicketGoalTime : Pridavex.Scripting.Actions.Action
    {
        public Int32 TimeValue;
        public TimeInterval TimeInterval;

        public override void Execute()
        {
            if (this.TimeValue > 0)
            {
                // An NA unit throws ArgumentException only when an amount above zero would
                // otherwise be applied.
                if (this.TimeInterval.Equals(TimeInterval.NA))
                    throw new ArgumentException(Util.GetMessage("TimeValueInvalid"), "TimeInterval");

                Incident currentIncident = (Incident)Context.Current.Instance;

                currentIncident.SetTicketGoalTime(this.TimeValue, this.TimeInterval);
            }
            else
            {
                CommonFunctions.LogDebug(decimal.Parse(Context.HermesHeader.PartitionId), "Ticket goal time not set because the time was 0.");
            }
        }
    }
}
