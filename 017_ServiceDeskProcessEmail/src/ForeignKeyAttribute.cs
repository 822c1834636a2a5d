using System;

namespace ServiceDesk.ProcessEmail
{
  /// <summary>
  /// Marks a property or field as referencing a code table. The defaults are schema kasadmin, column CodeRef
  /// and UseServiceDesk true.
  /// </summary>
  [ AttributeUsage ( AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = true ) ]
  internal class ForeignKeyAttribute : Attribute
  {
    private string incidentFieldName;

    public string Schema;
    public string Table;
    public string Column;
    public bool UseServiceDesk;

    public ForeignKeyAttribute ()
    {
      Schema = "kasadmin";
      Column = "CodeRef";
      UseServiceDesk = true;
    }

    /// <summary>
    /// Unless set, the incident field is Table plus "FK", e.g. "Priority" gives "PriorityFK". The
    /// name is cached on first read, so a later change to Table does not alter it.
    /// </summary>
    public string IncidentField
    {
      get
      {
        if ( incidentFieldName == null )
        {
          incidentFieldName = Table + "FK";
        }
        return incidentFieldName;
      }
      set
      {
        incidentFieldName = value;
      }
    }
  }
}
