using System.Data;
using System.Xml;

using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Model.Interaction;

using Hermes;

namespace MaintServDesk
{
    /// <summary>
    /// This uses the same layout as mark-as-read; the only difference is that "Y" is written to
    /// MarkUnread.
    /// </summary>
    public class rIncidentMarkUnRead : IncidentWindowlessBase
    {
        #region Activation Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public rIncidentMarkUnRead()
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

            foreach( string selected in base.SelectedIncidents )
                dt.Rows.Add( selected, "Y" );
            return dt;
        }

        protected override int ExecuteTransaction( XmlElement transactionElement )
        {
            // Must be one way so that view refreshes
            base.SendMessageOneWay( transactionElement.OuterXml, "BackendTransaction", "Common", "Write" );

            return 0;
        }
        #endregion
    }
}
