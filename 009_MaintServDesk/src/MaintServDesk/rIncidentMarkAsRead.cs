using System.Data;
using System.Xml;

using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Model.Interaction;

using Hermes;

namespace MaintServDesk
{
    /// <summary>
    /// Marks the selected tickets as read by writing "N" to MarkUnread.
    /// </summary>
    public class rIncidentMarkAsRead : IncidentWindowlessBase
    {
        #region Activation Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public rIncidentMarkAsRead()
            : base( "rIncidentMarkAsRead.xml" )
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
            dt.Columns.Add( "MarkUnread", typeof( string ) );
            // SelectedIncidents runs a view query on each access in non-list mode, so it is read
            // only once here.
            foreach( string selected in base.SelectedIncidents )
            {
                dt.Rows.Add( selected, "N" );
            }
            return dt;
        }

        /// <summary>
        /// The transaction is queued rather than executed, and 0 is returned whatever the outcome.
        /// </summary>
        protected override int ExecuteTransaction( XmlElement transactionElement )
        {
            // never execute transaction synchonously
            // exceptions only cause no notifications based on what is now written to the data in negative scenario
            base.SendMessageOneWay( transactionElement.OuterXml, "BackendTransaction", "Common", "Write" );

            return 0;
        }
        #endregion
    }
}
