/*
 * A windowless response template delete action whose only code names its dialog file.
 */
using Pridavex.Application;
using ServiceDesk.Common;

namespace MaintServDesk
{
    public class rDelResponseTemplate : WindowlessBase
    {
        public rDelResponseTemplate() : base("rDelResponseTemplate.xml") { }
    }
}
