/*
 * Fills the transaction table for unarchiving: one row per marked item in the
 * "vbo_SDIncidents_ListArch" view, each with Archive set to "N". It uses the same
 * rIncidentArchive.xml definition as the archive action and does not override ExecuteTransaction.
 */
using System.Data;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Common;

using Hermes;

namespace MaintServDesk
{
    public class rIncidentUnArchive : IncidentWindowlessBase
    {
        #region Activation Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public rIncidentUnArchive()
            : base( "rIncidentArchive.xml" )
        {
        }

        /// <summary>
        /// Based on the Templatename create data and return DataTable
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="action"></param>
        protected override DataTable FillTemplateDataTable( string templateName, TemplateAction action )
        {
            DataTable dt = new DataTable( templateName );
            dt.Columns.Add( "IncidentNumber", typeof( string ) );
            dt.Columns.Add( "Archive", typeof( string ) );

            // Takes the marked items of the archive view directly instead of SelectedIncidents, so
            // the exclusion handling of non-list selection modes does not apply here.
            foreach( string selected in base.GetMarkedItems( "vbo_SDIncidents_ListArch" ) )
            {
                dt.Rows.Add( selected, "N" );
            }
            return dt;
        }
        #endregion
    }
}
