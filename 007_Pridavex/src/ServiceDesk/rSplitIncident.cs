/*
 * Splits an incident and then unlocks the original. SplitIncident runs the tSplitIncident
 * transaction with the request, then stores the request's IncidentNumber in ticketToUnlock. It
 * then runs tSetTicketStatus without a data object. FillTemplateDataTable turns that field into
 * one row of IncidentNumber and TicketStatus "Unlock".
 */
using System.Data;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk
{
    public class rSplitIncident : GenericPluginBase
    {
        /// <summary>
        /// Set by SplitIncident before the status transaction and read by FillTemplateDataTable; it
        /// is null until a split has run.
        /// </summary>
        private string ticketToUnlock;

        public rSplitIncident(TransactionPluginBase caller) : base(caller)
        {
        }

        public override bool Process()
        {
            var request = Deserialize<SplitIncidentRequest>();
            SplitIncident(request);
            return true;
        }

        public void SplitIncident(SplitIncidentRequest request)
        {
            CreateTransaction(@"ServiceDesk\tSplitIncident.xml", request);

            //manage the unlock of the old ticket if needed
            ticketToUnlock = request.IncidentNumber;
            CreateTransaction(@"ServiceDesk\tSetTicketStatus.xml");
        }

        /// <summary>
        /// The table is named after templateName, but otherwise every call returns the same one-row
        /// unlock table, whatever the data instance or action.
        /// </summary>
        public override DataTable FillTemplateDataTable(object dataInstance, string templateName, TemplateAction action)
        {
            var table = new DataTable(templateName)
            {
                Columns = 
                {
                    {"IncidentNumber", typeof(string)},
                    {"TicketStatus", typeof(string)}
                },
                Rows = 
                {
                    { ticketToUnlock, "Unlock" }
                }
            };

            return table;
        }
    }
}
