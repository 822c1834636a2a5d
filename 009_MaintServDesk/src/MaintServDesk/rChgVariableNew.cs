/*
 * Dialog that changes a variable, always storing "N" as its internal flag whatever value was
 * submitted.
 */
using System;
using System.Web;
using Hermes;
using Pridavex.Model.ServiceDesk;
using System.Data.SqlClient;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rChgVariableNew : PoliciesBase
    {
        public rChgVariableNew()
            : base("rChgVariable.xml")
        {

        }

        protected override Object TranslateFieldValue(string fieldName, bool fromControl, Object value)
        {
            if (fieldName.Equals("internal_flag"))
                return "N";
            else
                return base.TranslateFieldValue(fieldName, fromControl, value);
        }
    }
}
