/*
 * Sets the current incident's escalation time from a text amount and a TimeInterval unit. An empty
 * amount or the NA unit is rejected with ArgumentException before the incident is touched.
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

    public class SetEscalationTime : Pridavex.Scripting.Actions.Action
    {
        public String TimeValue;
        public TimeInterval TimeInterval;

        public override void Execute()
        {
            if (string.IsNullOrEmpty(this.TimeValue))
                throw new ArgumentException(Util.GetMessage("TimeValue0"), "TimeValue");
            if (this.TimeInterval.Equals(TimeInterval.NA))
                throw new ArgumentException(Util.GetMessage("TimeValueInvalid"), "TimeInterval");
            Incident currentIncident = (Incident)Context.Current.Instance;
            // A value that is not an integer makes int.Parse throw; zero or a negative value is
            // only logged and sets nothing.
            int timeValue = int.Parse(this.TimeValue);

            if (timeValue > 0)
            {
                currentIncident.SetEscalationTime(timeValue, this.TimeInterval);
            }
            else
            {
                CommonFunctions.LogDebug(decimal.Parse(Context.HermesHeader.PartitionId), "Escalation time not set because the time was 0.");
            }
        }
    }
}
