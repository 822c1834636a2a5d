/*
 * Works out which incidents an action applies to. It first looks for a "chosenFromGroupUpdate"
 * data object sent with the request and takes the IncidentRef of each of its records. Only when
 * that input is absent does it fall back to the marked rows of the active view. The fallback
 * builds a FilterParameterHost once and caches it in m_ParameterHost, so later calls reuse the
 * same host and its context. GetActionArgument finds a named interactive input and deserializes
 * its XML into the requested type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ServiceDesk.Common;
using Hermes;
using Pridavex.Model.Interaction;
using Pridavex.Application;
using System.Xml.Serialization;
using System.Xml;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.ViewDefinition;
using Pridavex.ServiceDesk;

namespace MaintServDesk
{
	public class IncidentPluginBase : ApplicationBase
	{
		#region Member Variables
		/// <summary>
		/// Created on the first view-based lookup and kept for the life of the instance; while it
		/// is non-null, the view renaming and SetContext below are skipped.
		/// </summary>
		protected FilterParameterHost m_ParameterHost;
		#endregion // Member Variables

		public IncidentPluginBase( string sPlugin )
			: base( sPlugin )
		{
		}

		protected string[] GetMarkedIncidents()
		{
			string sViewName = base.InteractionDialogRequest.activeObjectName;

			// use Dataobject returned from the form as is it more explicit which tickets are updated
			object chosenReadonlyObject = GetActionArgument( "chosenFromGroupUpdate", typeof( DataObject ) );
			// Null when the request has no input with that name, or no inputs at all, and then the
			// marked rows of the view are used instead.
			if( chosenReadonlyObject != null )
			{
				DataObject chosenFormOperateObjects = (DataObject)chosenReadonlyObject;
				// now the number of tickets selected are the number of RECORDS inserted by the form
				string[] formChosen = new string[chosenFormOperateObjects.DataRecord.Count];
				int internalCounter = 0;
				foreach( DataRecord dr in chosenFormOperateObjects.DataRecord )
				{
					string selected = dr.GetStringField( "IncidentRef" );
					formChosen[internalCounter] = selected;
					internalCounter++;
				}
				return formChosen;
			}
			return GetMarkedIncidents( sViewName );
		}

		public object GetActionArgument( string name, Type t )
		{
			object ret = null;
			if( base.InteractionDialogRequest.InteractiveInput != null )
			{
				InteractiveObject interactiveObject = null;
				IEnumerator enumerator = base.InteractionDialogRequest.InteractiveInput.GetEnumerator();
				// Stops at the first input whose name matches, ignoring case, so any later inputs
				// with the same name are never read.
				while( interactiveObject == null && enumerator.MoveNext() )
				{
					InteractiveObject iObject = (InteractiveObject)enumerator.Current;
					if( iObject.name.Equals( name, StringComparison.InvariantCultureIgnoreCase ) )
						interactiveObject = iObject;
				}

				if( interactiveObject != null )
				{
					// Deserializes the matched input's Any XML node as type t; the caller casts
					// the result.
					XmlSerializer ser = t.GetXmlSerializer();
					XmlReader xmlReader = new XmlNodeReader( interactiveObject.Any );
					ret = ser.Deserialize( xmlReader );
				}
			}
			return ret;
		}

		protected string[] GetMarkedIncidents( string sViewName )
        {
            if( m_ParameterHost == null )
            {
                Pridavex.ServiceDesk.GetIncidentList gil = new Pridavex.ServiceDesk.GetIncidentList( this );
                m_ParameterHost = new FilterParameterHost( gil );

                // On the first call only, marked objects for "sbo_SDIncidents_List1" are renamed
                // to "sbo_SDIncidents_List" in both the host and the request. sViewName is changed
                // to match, so the view document and GetMarkedItems use the base view name.
                if( sViewName == "sbo_SDIncidents_List1" )
                {
                    foreach( MarkedObject mo in m_ParameterHost.MarkedObjects )
                    {
                        if( mo.objectName == "sbo_SDIncidents_List1" )
                        {
                            mo.objectName = "sbo_SDIncidents_List";

                            // Adding this logic since this plugin relies on the view but doesn't know what it is
                            sViewName = "sbo_SDIncidents_List";
                            foreach( MarkedObject mo2 in base.InteractionDialogRequest.MarkedObjects )
                            {
                                if( mo2.objectName == "sbo_SDIncidents_List1" )
                                {
                                    mo2.objectName = "sbo_SDIncidents_List";
                                }
                            }
                        }
                    }
                }
                // Binds the incident list to a view document built for the view name, which may
                // have been renamed above.
                gil.SetContext( this, ViewDocument.Create( sViewName, m_ParameterHost, null ), m_ParameterHost );
            }

            return GetMarkedItems( sViewName, m_ParameterHost );
        }
	}
}
