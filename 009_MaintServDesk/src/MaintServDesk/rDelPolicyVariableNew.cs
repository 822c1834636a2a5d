/*
 * Windowless dialog that deletes a policy variable, driven entirely by the definition in its
 * dialog file.
 */
using System.Web;
using Hermes;
using Pridavex.Model.ServiceDesk;
using System.Data.SqlClient;

namespace MaintServDesk
{
    public class rDelPolicyVariableNew : Pridavex.Application.WindowlessBase
    {
        public rDelPolicyVariableNew()
            : base("rDelPolicyVariable.xml")
        {

        }
    }
}
