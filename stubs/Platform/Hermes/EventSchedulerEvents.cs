// Stand-in for the platform's EventScheduler plug-in (continued): the event messages the email reader settings
// send. EventScheduler/EventScheduler/AddUpdateEvent takes a Hermes.Event (serialised) and records it through
// hermes.AddUpdateEvent (the event with that description is changed, else one is added); DeleteEventAndInstances
// takes a Hermes.DeleteEvent and removes the event with its waiting runs. The scheduler's events are the
// system's: they are registered in partition 1.
using System.Data;
using System.Globalization;
using System.Linq;

namespace Hermes
{
    /// <summary>A recurring Hermes event as the scheduler takes it.</summary>
    public class Event
    {
        public int EventID { get; set; }
        public string EventDesc { get; set; }
        public string EventEndpoint { get; set; }
        public string Data { get; set; }
        public int EventIntervalTypeID { get; set; }
        public string EffectiveDate { get; set; }
        public string ExpirationDate { get; set; }
        public int IntervalIncrement { get; set; }
        public int SuspenseIntervalTypeID { get; set; }
        public int SuspenseIntervalIncrement { get; set; }
        public string OwnerUserName { get; set; }
        public string OwnerCoveredPassword { get; set; }
        public int Active { get; set; }
    }

    public class DeleteEvent
    {
        public int EventId { get; set; }
    }
}

namespace EventScheduler
{
    using Hermes;

    public class AddUpdateEvent : TransactionGenericBase
    {
        public override bool Process()
        {
            var ev = (Event)Util.DeSerializeObject(MTTransaction.Request.Data, typeof(Event));
            var manager = new DataManager(PlatformSettings.ConnectionString);
            manager.AddParameter("@desc", SqlDbType.NVarChar, ParameterDirection.Input, 256, ev.EventDesc);
            object existing = manager.ExecuteScalar("SELECT EventID FROM hermes.Event WHERE eventDesc = @desc", CommandType.Text);
            manager.ClearParameterCache();
            int id = ev.EventID != 0 ? ev.EventID : existing == null || existing is System.DBNull ? 0 : System.Convert.ToInt32(existing, CultureInfo.InvariantCulture);
            manager.AddParameter("@EventID", SqlDbType.Int, ParameterDirection.Input, 4, id);
            manager.AddParameter("@EventDesc", SqlDbType.NVarChar, ParameterDirection.Input, 256, ev.EventDesc);
            manager.AddParameter("@EventEndpoint", SqlDbType.NVarChar, ParameterDirection.Input, 256, ev.EventEndpoint);
            manager.AddParameter("@Data", SqlDbType.NVarChar, ParameterDirection.Input, -1, ev.Data);
            manager.AddParameter("@EventIntervalTypeId", SqlDbType.Int, ParameterDirection.Input, 4, ev.EventIntervalTypeID);
            manager.AddParameter("@EffectiveDate", SqlDbType.DateTime, ParameterDirection.Input, 8, System.DateTime.Parse(ev.EffectiveDate));
            manager.AddParameter("@ExpirationDate", SqlDbType.DateTime, ParameterDirection.Input, 8, ev.ExpirationDate == null ? (object)System.DBNull.Value : System.DateTime.Parse(ev.ExpirationDate));
            manager.AddParameter("@IntervalIncrement", SqlDbType.Int, ParameterDirection.Input, 4, ev.IntervalIncrement);
            manager.AddParameter("@OwnerUserName", SqlDbType.NVarChar, ParameterDirection.Input, 100, ev.OwnerUserName);
            manager.AddParameter("@OwnerCoveredPassword", SqlDbType.NVarChar, ParameterDirection.Input, 256, ev.OwnerCoveredPassword);
            manager.AddParameter("@SuspenseIntervalTypeID", SqlDbType.Int, ParameterDirection.Input, 4, ev.SuspenseIntervalTypeID);
            manager.AddParameter("@SuspenseIntervalIncrement", SqlDbType.Int, ParameterDirection.Input, 4, ev.SuspenseIntervalIncrement);
            manager.AddParameter("@Active", SqlDbType.Bit, ParameterDirection.Input, 1, ev.Active != 0);
            manager.ExecuteNonQuery("hermes.AddUpdateEvent", CommandType.StoredProcedure);
            manager.CloseConnection();
            return true;
        }
    }

    public class DeleteEventAndInstances : TransactionGenericBase
    {
        public override bool Process()
        {
            var request = (DeleteEvent)Util.DeSerializeObject(MTTransaction.Request.Data, typeof(DeleteEvent));
            var manager = new DataManager(PlatformSettings.ConnectionString);
            manager.AddParameter("@id", SqlDbType.Int, ParameterDirection.Input, 4, request.EventId);
            manager.ExecuteNonQuery("DELETE FROM hermes.EventInstance WHERE EventID = @id; DELETE FROM hermes.Event WHERE EventID = @id", CommandType.Text);
            manager.CloseConnection();
            return true;
        }
    }
}
