/*
 * Adds no behaviour of its own; the base class runs the form defined in rDelResolution.xml.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rDelResolution : WindowlessBase
    {
        public rDelResolution()
            : base(@"rDelResolution.xml")
        {
        }
    }
}
