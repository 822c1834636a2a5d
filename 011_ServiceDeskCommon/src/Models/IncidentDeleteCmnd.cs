/*
 * Plain data carrier grouping incident numbers, note IDs, session, user, partition and an XML
 * command string.
 */
namespace ServiceDesk.Common.Models
{
    public class IncidentDeleteCmnd 
    {
        public string[] Incidents;
        public decimal[] Notes;
        public string sessionId;
        public string userId;
        public decimal partitionId;
        public string XmlCommand;
    }
}
