using System;

using System.Data;
using System.Xml;

using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;

using Hermes;


namespace MaintServDesk
{
    /// <summary>
    /// Archives tickets. Fewer than four tickets are sent with a waiting call so the view refreshes
    /// once the change is made; larger sets are queued.
    /// </summary>
    public class rIncidentArchive : IncidentWindowlessBase
    {
        private bool lessThan = false;
        #region Activation Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public rIncidentArchive()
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
            // Records chosen on the form take precedence over the view's marked selection.
            object chosenReadonlyObject = base.GetActionArgument( "chosenFromArchive", typeof( DataObject ) );
            if( chosenReadonlyObject != null )
            {
                DataObject chosenFormOperateObjects = (DataObject)chosenReadonlyObject;
                if( chosenFormOperateObjects.DataRecord.Count < 4 )
                    lessThan = true;
                foreach( DataRecord dr in chosenFormOperateObjects.DataRecord )
                {
                    string selected = dr.GetStringField( "IncidentRef" );
                    dt.Rows.Add( selected, "Y" );
                }
            }
            else
            {
                foreach( string selected in base.SelectedIncidents )
                    dt.Rows.Add( selected, "Y" );
                // SelectedIncidents is evaluated again here, which repeats the view query in
                // non-list mode.
                if( base.SelectedIncidents.Length < 4 )
                    this.lessThan = true;
            }
            return dt;
        }

        protected override int ExecuteTransaction( XmlElement transactionElement )
        {
            // lessThan is set by FillTemplateDataTable, so that method must run before this one.
            if( this.lessThan )
            // only preferred when the archive/unarchive transaction will be instant but view update needs to be closed loop
            // to prevent and non-refreshing view
                base.SendMessage( transactionElement.OuterXml, "BackendTransaction", "Common", "Write" );
            else
                // never execute transaction synchonously
                // exceptions only cause no notifications based on what is now written to the data in negative scenario
                base.SendMessageOneWay( transactionElement.OuterXml, "BackendTransaction", "Common", "Write" );
            // as this is a Married pair (GroupUpdate|Archive) mustnt get MARKED_ROWS because of GroupUpdate
            // otherwise will serialize an empty collection back, which will have no effect but invoke the refresh
            base.InteractionDialogRequest.MarkedObjects = null;
            // MarkedObjects is cleared after sending so the paired group update does not serialize
            // marked rows back.
            return 0;
        }

        #endregion

    }
}
