/*
 * Property test condition whose list of selectable properties, for any name and procedure type,
 * comes from the ReceiptContext type's properties.
 */
using Pridavex.Model.Interaction;
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;

namespace ServiceDesk.ProcessEmail
{
  public class TestIncidentProperty : TestInstanceProperty
  {
    public override FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems ( string propertyName, ProcedureType procType )
    {
      return base.GetProperties ( typeof ( ReceiptContext ), false );
    }
  }
}
