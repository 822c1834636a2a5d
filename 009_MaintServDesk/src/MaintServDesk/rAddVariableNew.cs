/*
 * Dialog that adds a variable, always storing "N" as its internal flag whatever value was
 * submitted.
 */
using System;
using System.Web;
using Hermes;
using Pridavex.Model.ServiceDesk;
using System.Data.SqlClient;

namespace MaintServDesk
{
    public class rAddVariableNew : PoliciesBase
    {
        public rAddVariableNew()
            : base("rAddVariable.xml")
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
