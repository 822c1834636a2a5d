/*
 * Fetches localized, formatted message text from the SDIncidentErrors.xml dialog file. The
 * language comes from the current Hermes header, and the message is looked up by key.
 */
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace Pridavex.Context.SDIncidents
{
	public static class Util 
	{
        /// <summary>
        /// The language id is taken from KContextUtility's header, or else from the scripting
        /// context's header, or else defaults to 1. Keys are matched exactly, and the first match
        /// wins. A missing key throws. The found text is then used as a String.Format pattern with
        /// args.
        /// </summary>
        public static string GetMessage( string key, params object[] args )
        {
            Hermes.hermesHeader hh = KContextUtility.HermesHeader;
            if ( hh == null )
                hh = Scripting.Context.HermesHeader;
            int langId = hh != null ? hh.langId : 1;
            InteractionDialog errFile = XmlFileManager.GetFile<InteractionDialog>( XmlFileType.DynVal, langId, "SDIncidentErrors.xml" );
            String strKey = null;
            IEnumerator xCol = errFile.Messages.GetEnumerator();
            // Stops at the first match, so a duplicate key later in the file is ignored.
            while ( strKey == null && xCol.MoveNext() )
            {
                MessageText ds = ( MessageText ) xCol.Current;
                if ( ds.key == key )
                    strKey = ds.Value;
            }
            if ( strKey == null )
                throw new ApplicationException( String.Format( "The key '{0}' is not in the message file SDIncidentErrors.xml", key ) );
            return String.Format( strKey, args );
		}
	}
}
