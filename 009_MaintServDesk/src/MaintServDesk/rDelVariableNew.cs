/*
 * Windowless dialog that deletes a variable, driven entirely by the definition in its dialog file.
 */
using System.Web;
using Hermes;
using Pridavex.Model.ServiceDesk;
using System.Data.SqlClient;

namespace MaintServDesk
{
    public class rDelVariableNew : Pridavex.Application.WindowlessBase
    {
        public rDelVariableNew()
            : base("rDelVariable.xml")
        {

        }
    }
}
