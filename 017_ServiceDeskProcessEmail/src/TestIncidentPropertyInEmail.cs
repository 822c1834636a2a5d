/*
 * Condition that compares a named property of the receipt's current incident against Value using
 * Condition. Evaluate requires PropertyName and Value, throws when there is no incident, and reads
 * the property through a Context built on the incident. It then picks a comparison by the value's
 * runtime type: a date is compared against a parsed time span offset from now or a parsed date, an
 * int is compared as a decimal, and anything else is compared as a string. The receipt context is
 * put back as the current instance afterward, whether the comparison succeeds or throws.
 */
using System;
using System.Xml.Serialization;
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common;

namespace ServiceDesk.ProcessEmail
{
  public class TestIncidentPropertyInEmail : TestInstanceProperty
  {

    /// <summary>
    /// The extra PropertyName argument is ignored; both overloads pass straight through to the base
    /// comparison.
    /// </summary>
    protected bool Compare ( DateTime actualValue, ConditionType condition, DateTime desiredValue, string PropertyName )
    {
      return base.Compare ( actualValue, condition, desiredValue );
    }
        
    protected bool Compare ( string actualValue, ConditionType condition, string desiredValue, string PropertyName )
    {
      return base.Compare ( actualValue, condition, desiredValue );
    }

    public override bool Evaluate ()
    {
      ReceiptContext r;
      bool result;
      DateTime dateValue;

      dateValue = DateTime.MinValue;
      base.CheckNonNull ( "PropertyName", PropertyName );
      base.CheckNonNull ( "Value", Value, Condition );
      r = (ReceiptContext) Context.Current.Instance;
      if ( r.Incident == null )
      {
        throw new ApplicationException ( "There is no current incident to assign the property." );
      }

      try
      {
        Context incidentContext;
        object actualValue;


        incidentContext = new Context ( r.Incident );
        actualValue = incidentContext.GetInstanceValue ( PropertyName );
        CommonFunctions.LogDebug ( Convert.ToDecimal ( Context.HermesHeader.PartitionId ), "Value of {0} ==> {1}", PropertyName, actualValue );
        if ( actualValue is DateTime )
        {
          DateTime toCompareValue;

          toCompareValue = (DateTime) actualValue;
          if ( !Condition.Equals ( ConditionType.IsEmpty ) &&
              !Condition.Equals ( ConditionType.IsNotEmpty ) &&
              !Condition.Equals ( ConditionType.IsNullOrEmpty ) )
          {
            TimeSpan timespan;


            // A time span takes precedence over a date: "2.04:00" means now plus 2 days and 4
            // hours. Emptiness conditions skip parsing and compare against DateTime.MinValue.
            if ( TimeSpan.TryParse ( Value, out timespan ) )
            {
              dateValue = DateTime.Now.Add ( timespan );
            }
            else if ( !DateTime.TryParse ( Value, out dateValue ) )
            {
              throw new ArgumentException ( string.Format ( "The value to compare ({0}) must be a time span in the form of [d.]HH:MM or an actual date", Value ) );
            }
          }
          result = Compare ( toCompareValue, Condition, dateValue, PropertyName );
        }
        else if ( actualValue is int )
        {
          // Emptiness on an int is decided without reading the int: IsNotEmpty is true and IsEmpty
          // is false. A Value that is not numeric makes every other condition false.
          if ( ( Condition == ConditionType.IsEmpty ) || ( Condition == ConditionType.IsNotEmpty ) )
          {
            result = ( Condition == ConditionType.IsNotEmpty );
          }
          else
          {
            decimal iconvert;


            if ( decimal.TryParse ( Value, out iconvert ) )
            {
              result = Compare ( Convert.ToDecimal ( actualValue ), Condition, iconvert );
            }
            else
            {
              result = false;
            }
          }
        }
        else
        {
          // A null property value is passed to the comparison as a null string.
          result = Compare ( actualValue != null ? actualValue.ToString () : null, Condition, Value, PropertyName );
        }
        CommonFunctions.LogDebug ( Convert.ToDecimal ( Context.HermesHeader.PartitionId ), "Evaluation of {0} {1} {2} ==> {3}", PropertyName, Condition, Value, result );
      }
      catch ( Exception e )
      {
        // The receipt is restored before rethrowing, just as on success, because other steps cast
        // the current instance to ReceiptContext.
        Context.Current.Instance = r;
        throw e;
      }
      Context.Current.Instance = r;
      return result;
    }


    public override void Validate ()
    {
      base.Validate ();
    }
  }
}
