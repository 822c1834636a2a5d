/*
 * Adds no behaviour of its own; the base class runs the form defined in rDelSeverity.xml.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rDelSeverityNew : WindowlessBase
    {
        public rDelSeverityNew()
            : base(@"rDelSeverity.xml")
        {
        }
    }
}
