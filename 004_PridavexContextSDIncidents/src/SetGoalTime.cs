/*
 * Sets the current incident's goal time from a whole-number amount and a TimeInterval unit when
 * the amount is positive; zero or less is only logged.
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

    public class SetGoalTime : Pridavex.Scripting.Actions.Action
    {
        public Int32 TimeValue;
        public TimeInterval TimeInterval;

        public override void Execute()
        {
            if (this.TimeValue > 0)
            {
                // The unit is checked only for a positive amount, so NA with an amount of 0 logs
                // instead of throwing.
                if (this.TimeInterval.Equals(TimeInterval.NA))
                    throw new ArgumentException(Util.GetMessage("TimeValueInvalid"), "TimeInterval");

                Incident currentIncident = (Incident)Context.Current.Instance;

                currentIncident.SetGoalTime(this.TimeValue, this.TimeInterval);
            }
            else
            {
                CommonFunctions.LogDebug(decimal.Parse(Context.HermesHeader.PartitionId), "Goal time not set because the time was 0.");
            }
        }
    }
}
