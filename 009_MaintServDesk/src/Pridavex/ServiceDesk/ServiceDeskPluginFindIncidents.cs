/*
 * Defines the filter classes for the service desk incident list. IncidentFilterBar and
 * IncidentFilterDialog are both built for the "sbo_SDIncidents_List" definition.
 * IncidentDimesnison uses the base constructor with no list name. The two ViewFilter subclasses
 * supply their class name and take the conduit and plugin from the current hermes transaction.
 */
using System.Data.SqlClient;

using Hermes;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model.ViewDefinition;

namespace Pridavex.ServiceDesk
{
    #region Filter Configuration
    /*
     * Custom Class added for Code Re-Factoring  - IncidentDimensionFrimeworkhandler
     * 
     * */

    public class IncidentDimesnison : ViewFilter
    {
        public IncidentDimesnison()
        {
        }

        protected override string ClassName
        {
            get { return "IncidentDimension"; }
        }

        protected override string Conduit
        {
            // Conduit and plugin are read from the current transaction each time they are
            // requested, not stored.
            get { return hermes.MTTransaction.Conduit; }
        }

        protected override string Plugin
        {
            get { return hermes.MTTransaction.Plugin; }
        }
    }
    /*
     *  Custom Class added for Code Re-Factoring - $IncidentFilterBar
     * */
    public class IncidentFilterBar : ViewFilter
    {
        public IncidentFilterBar():base("sbo_SDIncidents_List")
        {
        }

        protected override string ClassName
        {
            get { return "IncidentFilterDialog"; }
        }

        protected override string Conduit
        {
            get { return hermes.MTTransaction.Conduit; }
        }

        protected override string Plugin
        {
            get { return hermes.MTTransaction.Plugin; }
        }
    }
    /*
    *  Custom Class added for Code Re-Factoring - IncidentFilterDialog
    * */
    public class IncidentFilterDialog : EditFilter
    {
        public IncidentFilterDialog()
            : base("sbo_SDIncidents_List")
        {
        }
    }
   
    #endregion
}
