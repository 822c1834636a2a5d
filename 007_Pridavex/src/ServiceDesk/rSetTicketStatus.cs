/*
 * Applies a new ticket state by running the tSetTicketStatus transaction with a
 * SetTicketStatusRequest. The request is either deserialized from the incoming call in Process or
 * passed in directly through SetTicketStatus.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Deserializes the SetTicketStatusRequest and applies the new ticket state
    /// </summary>
    public class rSetTicketStatus : GenericPluginBase
    {
        public rSetTicketStatus(TransactionPluginBase caller):base(caller)
        {
        }

        public override bool Process()
        {
            var request = Deserialize<SetTicketStatusRequest>();
            SetTicketStatus(request);
            return true;
        }

        public void SetTicketStatus(SetTicketStatusRequest request)
        {
            CreateTransaction(@"ServiceDesk\tSetTicketStatus.xml", request);
        }
    }
}
