// Stand-in for the platform's time-tracking messages (Pridavex.Model.TimeEvent): a time event says who
// worked how long on what (a ticket, a ticket's note or task, a work order), from which sender. It
// travels as XML; a TimeEvent element carries its kind in xsi:type.
using System;
using System.Xml.Serialization;

namespace Pridavex.Model.TimeEvent
{
    public enum TimeSenderSource
    {
        Unknown = 0,
        ServiceDesk = 1, Service_Desk = 1,
        Ticketing = 2,
        Incident = 3,
        TimeEntrySession = 4,
        UI = 5,
        Hermes = 6,
    }

    public enum TimeEventType
    {
        Activity = 0,
        WorkLog = 1,
        Labor = 2,
        Incident = 3,
        UIEvent = 4,
    }

    [XmlInclude(typeof(IncidentTimeEvent))]
    [XmlInclude(typeof(WorkOrderTimeEvent))]
    [XmlRoot("TimeEvent")]
    public class TimeEvent
    {
        public TimeSenderSource source;
        public TimeEventType eventType;
        [XmlIgnore] public bool eventTypeSpecified;
        public DateTime startDate;
        public decimal durationInMinutes;
        public string Note;
        public bool billable;
        [XmlIgnore] public bool billableSpecified;
        public bool noteHidden;
        [XmlIgnore] public bool noteHiddenSpecified;
        public decimal incidentId;
        public string @ref;
        public decimal incidentActivityId;
        [XmlIgnore] public bool incidentActivityIdSpecified;
        public decimal incidentTaskId;
        [XmlIgnore] public bool incidentTaskIdSpecified;
        public decimal sessionTimerId;
        [XmlIgnore] public bool sessionTimerIdSpecified;
        public decimal workOrderId;
        [XmlIgnore] public bool workOrderIdSpecified;
        public decimal lineItemId;
        [XmlIgnore] public bool lineItemIdSpecified;
        public decimal resourceTypeId;
        [XmlIgnore] public bool resourceTypeIdSpecified;
        public decimal activityTypeId;
        [XmlIgnore] public bool activityTypeIdSpecified;
        public bool showNoteOnInvoice;
        [XmlIgnore] public bool showNoteOnInvoiceSpecified;
        public decimal overrideRate;
        [XmlIgnore] public bool overrideRateSpecified;
        public decimal orgCustomerFK;
        [XmlIgnore] public bool orgCustomerFKSpecified;
        public bool serviceBillingIntergration;
    }

    /// <summary>Time worked on a ticket (its note or task).</summary>
    public class IncidentTimeEvent : TimeEvent { }

    /// <summary>Time worked on a work order.</summary>
    public class WorkOrderTimeEvent : TimeEvent { }
}
