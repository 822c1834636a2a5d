using System.Data;
using System.Xml;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Common;

using Hermes;


namespace MaintServDesk
{
    /// <summary>
    /// Tickets chosen on the form get "Y" for StopNotification. When no form records exist, the
    /// view selection gets "N".
    /// </summary>
    public class rIncidentStopNotification : IncidentWindowlessBase
    {
        #region Activation Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public rIncidentStopNotification()
            : base( "rIncidentStopNotification.xml" )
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
            dt.Columns.Add( "StopNotification", typeof( string ) );
            object chosenReadonlyObject = base.GetActionArgument( "chosenFromStop", typeof( DataObject ) );
            if( chosenReadonlyObject != null )
            {
                DataObject chosenFormOperateObjects = (DataObject)chosenReadonlyObject;
                foreach(DataRecord dr in chosenFormOperateObjects.DataRecord)
                {
                    string selected = dr.GetStringField("IncidentRef");
                    dt.Rows.Add( selected, "Y" );
                }
            }
            else
            {
                foreach( string selected in base.SelectedIncidents )
                {
                    dt.Rows.Add( selected, "N" );
                }
            }
            return dt;
        }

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
