/*
 * Base for windowless incident actions. SelectedIncidents turns the active marked object into a
 * list of distinct incident keys. GetActionArgument reads a named interactive input from the
 * request as an object. In list-item mode the marked IDs are the selection itself. In the other
 * mode the marked IDs are exclusions: the key column of the whole view, under its admin filter, is
 * read from the database and every row not marked is returned.
 */
using System;
using System.Collections;
using System.Xml;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using System.Collections.Generic;
using Pridavex.AppFoundation.Common;
using System.Xml.Serialization;
using Hermes;
using System.Data;
using ServiceDesk.Common;
using Pridavex.Model.ServiceDesk;
using Pridavex.ServiceDesk;
using Pridavex.Model.ViewDefinition;
using Field = Pridavex.Model.ViewDefinition.Field;
using KeyField = Pridavex.Model.ViewDefinition.KeyField;
using System.Text;


namespace MaintServDesk
{
    public class IncidentWindowlessBase : WindowlessBase
    {
        protected IncidentWindowlessBase( string filename )
            : base( filename ) { }

        /// <summary>
        /// Recomputed on each read, which includes a database query in the non-list mode. When
        /// nothing is marked it logs a warning and returns an empty array.
        /// </summary>
        protected string[] SelectedIncidents
        {
            get
            {
                List<string> ret = new List<string>();
                MarkedObject selected = base.GetActiveMarkedObject();

                if( selected == null )
                {
                    CommonFunctions.LogWarn( PartitionID, "Attempt to get selected tickets when there are no marked objects" );
                    return ret.ToArray();
                }

                // Marked IDs {A, A, B} give [A, B].
                if( selected.selectionMode == KS_SELECTION_MODES.SELECT_ITEMS_IN_LIST )
                {
                    foreach( string indexer in selected.ID )
                        if( !ret.Contains( indexer ) )
                            ret.Add( indexer );
                }
                else
                {
                    // IDs to exclude. Example: the view query returns A, B, C, D and the marked
                    // IDs are B and D, so the result is [A, C].
                    List<string> easy = new List<string>();
                    foreach( string indexer in selected.ID )
                        if( !easy.Contains( indexer ) )
                            easy.Add( indexer );

                    Pridavex.ServiceDesk.GetIncidentList gil = new Pridavex.ServiceDesk.GetIncidentList( this );
                    FilterParameterHost host1 = new FilterParameterHost( gil );
                    ViewDocument doc = ViewDocument.Create( selected.objectName, host1, null );

                    // If the view defines several key fields, the last one in the field list is
                    // used.
                    string field = null;
                    foreach( Field f in doc.Fields )
                        if( f is KeyField )
                            field = ((KeyField)f).name;

                    FilterInstance filter = ViewDocument.GetAdminFilter( host1, doc.ViewName );
                    System.Data.SqlClient.SqlDataReader reader = doc.ExecuteQuery( host1, filter, 0, null );
                    try
                    {
                        // The key column must hold non-null strings, because each value is read
                        // with GetString.
                        int ordinal = reader.GetOrdinal( field );
                        while( reader.Read() )
                        {
                            string val = reader.GetString( ordinal );
                            if( !ret.Contains( val ) && !easy.Contains( val ) )
                                ret.Add( val );
                        }
                        reader.Close();
                    }
                    finally
                    {
                        // Disposes the reader even when reading throws; the Close above covers
                        // only the normal path.
                        if( reader != null )
                            reader.Dispose();
                    }
                }
                return ret.ToArray();
            }
        }

        /// <summary>
        /// Takes the first input whose name matches, ignoring case, and deserializes its XML node
        /// as type t. Returns null when the request has no such input.
        /// </summary>
        protected object GetActionArgument( string name, Type t )
        {
            object ret = null;
            if( base.InteractionDialogRequest.InteractiveInput != null )
            {
                InteractiveObject interactiveObject = null;
                IEnumerator enumerator = base.InteractionDialogRequest.InteractiveInput.GetEnumerator();
                while( interactiveObject == null && enumerator.MoveNext() )
                {
                    InteractiveObject iObject = (InteractiveObject)enumerator.Current;
                    if( iObject.name.Equals( name, StringComparison.InvariantCultureIgnoreCase ) )
                        interactiveObject = iObject;
                }

                if( interactiveObject != null )
                {
                    XmlSerializer ser = t.GetXmlSerializer();
                    XmlReader xmlReader = new XmlNodeReader( interactiveObject.Any );
                    ret = ser.Deserialize( xmlReader );
                }
            }
            return ret;
        }
    }
}
