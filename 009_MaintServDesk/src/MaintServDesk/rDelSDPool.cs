/*
 * Binds WindowlessBase to the rDelSDPool.xml definition and adds no behaviour of its own.
 */
using System.IO.Ports;
using System.Data.SqlClient;
using Pridavex;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Pridavex.Application;
using Pridavex.AppFoundation.Common;

namespace MaintServDesk
{
    public class rDelSDPool : WindowlessBase
    {

        public rDelSDPool() : base("rDelSDPool.xml") { }


    }
}
