/*
 * Assignment action whose list of selectable properties, for any property name and procedure type,
 * is built from the ReceiptContext type's properties.
 */
using Pridavex.Model.Interaction;
using Pridavex.Scripting;
using Pridavex.Scripting.Actions;

namespace ServiceDesk.ProcessEmail
{
  public class AssignIncidentProperty : AssignProperty
  {
    public override FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems ( string propertyName, ProcedureType procType )
    {
      return base.GetProperties ( typeof ( ReceiptContext ), true );
    }

  }
}
