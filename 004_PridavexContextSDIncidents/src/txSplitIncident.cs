/*
 * Splits an incident by inserting a new ticket through the base transaction and then filling it
 * from the incident it came from. After the insert, the first SDIncident row in the context is
 * treated as the source and the last row as the new ticket. The new row gets a reformatted change
 * mask, a fresh sequence reference and the current time as its creation and edit times. Its
 * resolution and closed dates are cleared, and every other null column is copied from the source.
 * The source's activities are loaded, those at or after the new row's last-activity time are moved
 * to the new ticket, and split notes are added. Everything is then saved with ContextSave.
 */
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Scripting;
using ServiceDesk.Common;
using System;
using Hermes;
using System.Data;
using System.Data.SqlClient;

namespace Pridavex.Context.SDIncidents
{
    public class txSplitIncident : txIncidentBase
    { 
        #region Constructor

        public txSplitIncident() : base() { }

        public txSplitIncident( decimal idEffective, decimal idPartition, decimal idTransaction )
			: base( idEffective, idPartition, idTransaction ) {}

        #endregion
        #region Business Logic

		/// <summary>
		/// Requires an HDM connection and a DataManager, and uses the first input element of
		/// txCustom as the SDIncident input table. The return value is the row count from
		/// base.Execute. The extra rows touched here are tallied in nRowsAffected but not returned.
		/// </summary>
		public override int Execute( KTransactionBase txCustom, KContextDetailSet cxTarget ) 
		{
            // Will not execute Undo/Redo transactions
            SysLog.Assert( ServiceDeskLogs.messages, !txCustom.IsTxCustom || !txCustom.IsTxInsert, "Expecting a custom 'split' transaction!" );
            // txCustom should have a single Input element and be based on dsSDIncidents
            if ( ( ConnType != KContext.ConnectionTypes.HDM ) ) 
            {
                throw new ArgumentException("Only ConnectionTypes.HDM supported!", ConnType.ToString());
            }

            if ( DataManager == null || ConnAsHdm == null )
            {
                throw new ArgumentException("Missing Hermes DataManager and/or Connection!");
            }

        	// REF is read from the input here, before the insert, and passed to GetSequence later
        	// to build the new ticket's reference.
        	Pridavex.Model.Interaction.TransactionTable txInput = (Pridavex.Model.Interaction.TransactionTable)txCustom.InputElementNodes[ 0 ];
        	// Is 'Reference' passed from command line?  Should be set by someone else
            Pridavex.Model.Interaction.TransactionColumn txSequence = (Pridavex.Model.Interaction.TransactionColumn)KTransactionEngine.FindItem(txInput, "REF");
            // No web ASSIGNEE
            VerifySingleNode( txInput, "AssigneeType", "NONE" );
            VerifySingleNode( txInput, "SubmitterType", "UNKNOWN" );
            VerifySingleNode( txInput, "SystemGenFlag", "N" );

			// Run transaction INSERT
			int nRows = base.Execute( txCustom, cxTarget );

            // reference is set at this point
			// Customize the inserted row
			DataManager dmTarget = DataManager;

			dsSDIncidents dsTarget = (dsSDIncidents)cxTarget.ContextContents;
        	DataTable dtTarget = dsTarget.SDIncident;

            CommonFunctions.LogDebug(PartitionId, "txSplitIncident.Execute(txCustom, cxTarget) Rows: {0}", dtTarget.Rows.Count);
            int nRowsAffected = 0;
            if ( dtTarget.Rows.Count > 0 ) 
			{
                DateTime dt = DateTime.Now;
            	// Rows[0] is the source and the last row is the new ticket. When the table holds a
            	// single row, both variables refer to the same row.
            	dsSDIncidents.SDIncidentRow drIncidentOld = (dsSDIncidents.SDIncidentRow)dtTarget.Rows[ 0 ];
                if ( SysLog.IsDebugEnabled( ServiceDeskLogs.messages, PartitionId ) )
                {
                    CommonFunctions.LogDebug( PartitionId, " Customizing Incident: {0}", KContextDataHelper.DumpDataRow( drIncidentOld ) );
                }
                dsSDIncidents.SDIncidentRow drIncidentNew = (dsSDIncidents.SDIncidentRow)dtTarget.Rows[ dtTarget.Rows.Count - 1 ];
                // event triggers PRIOR to insert are invoked automaticaly.
                // they have changed the context we will get in cxTarget.
                // the cxTarget->InsertParams is also parametarized accordingly for impacted tables. It shall be used as a reference.
                if ( SysLog.IsDebugEnabled( ServiceDeskLogs.messages, PartitionId ) )
                {
                    CommonFunctions.LogDebug( PartitionId, " Customizing Incident: {0}", KContextDataHelper.DumpDataRow( drIncidentNew ) );
                }

                SysLog.Assert( ServiceDeskLogs.messages, drIncidentNew._ref.Equals( drIncidentNew.id.ToString() ) == false, "Split into wrong Incident" ); // last inserted ticket

                dsSDIncidents.OrgServDeskDefnRow drOrgDefinition = GetServDeskDefnRow( cxTarget.ContextContent( "OrgServDeskDefn" ), drIncidentOld[ "OrgServDeskDefnFK" ], PartitionId );
                // We need to set 'reference' - copy from within ticket
                nRowsAffected++;                
				drIncidentNew.BeginEdit();
				try 
				{
                    // A source without a change mask is treated as 40 zero characters before
                    // ReformatChangeMask adapts it for the new ticket.
                    string changeMask;
                    if ( drIncidentOld.IschangeMaskNull() )
                        changeMask = new string( '0', 40 );
                    else
                        changeMask = drIncidentOld.changeMask;

					drIncidentNew.changeMask = ReformatChangeMask( changeMask );
					// Keeps a submitter name that was already set on the inserted row and falls
					// back to the current user name only when it is null.
					if ( drIncidentNew.IssubmitterNameNull() )
						drIncidentNew.submitterName = UserName;
					drIncidentNew._ref = GetSequence( drOrgDefinition, txSequence );
					drIncidentNew.creationDateTime = dt;
					drIncidentNew.incidentEditDateTime = dt;
					drIncidentNew.SetactualResolutionDateNull();
					drIncidentNew.SetclosedDateTimeNull();

                    // Fills only columns that are still DBNull on the new row, so values set by
                    // the insert or above are kept. Columns are excluded by matching the bracketed
                    // name case-insensitively against the list. For example, "Status" becomes
                    // "[Status]", is found and is skipped, while "priority" is not found and is
                    // copied when null. This copy runs before the activity lookup, so
                    // sdIncidentActivityFK may now come from the source.
                    foreach ( DataColumn dc in drIncidentOld.Table.Columns )
                    {
                        String colName = dc.ColumnName;
                        bool isOk = "[],[ID],[REF],[PARTITIONID],[TRANID],[EFFID],[STATUS],[HASUSERDATA]".IndexOf( '[' + colName + ']', StringComparison.InvariantCultureIgnoreCase ) == -1;
                        if ( isOk && drIncidentNew[ colName ].Equals( System.DBNull.Value ) )
                            drIncidentNew[ colName ] = drIncidentOld[ colName ];
                    }

					// Copy activities
					dsSDIncidents.SDIncidentActivityDataTable dtActivityTarget = (dsSDIncidents.SDIncidentActivityDataTable)cxTarget.ContextContent( "SDIncidentActivity" );

					// All descendants child of main before transaction
                    FillRelatedTable( dtActivityTarget, "SDINCIDENTFK", drIncidentOld.id.ToString(), drIncidentOld.partitionid, false  );

					// When no last-activity FK is set, dtLast stays at MinValue and every loaded
					// activity is moved to the new ticket.
					DateTime dtLast = DateTime.MinValue;
					if ( !drIncidentNew.IssdIncidentActivityFKNull() )
					{
						dsSDIncidents.SDIncidentActivityRow drLastActivity = (dsSDIncidents.SDIncidentActivityRow)LocateFirst( dtActivityTarget, "ID", drIncidentNew.sdIncidentActivityFK.ToString(), PartitionId );
						dtLast = drLastActivity.incidentEditDateTime;
					}

                    // Copy cxSDIncidents.AddNote()
                    dsSDIncidents.SDIncidentActivityRow actRowNew = NewActivityRow( dtActivityTarget, drIncidentOld, dt, String.Concat( Util.GetMessage( "AutoNote" ), CRLF, Util.GetMessage( "SplitFrom", drIncidentOld._ref ) ), false, true );
					if ( actRowNew != null )
						dtActivityTarget.Rows.Add( actRowNew );
					nRowsAffected++;
					// Update incident activity for notes after LastActivity
					int nActivitiesMoved = 0;

					// The comparison is inclusive. With dtLast at 10:00, an activity edited at
					// 09:59 stays with the source and one edited at 10:00 moves. All rows in the
					// activity table are checked, not only those just loaded.
					foreach( DataRow drActivity in dtActivityTarget.Rows )
					{
                        actRowNew = (dsSDIncidents.SDIncidentActivityRow)drActivity;
                        if ( actRowNew.incidentEditDateTime >= dtLast )
 						{
							actRowNew.BeginEdit();
							actRowNew.sdIncidentFK = drIncidentNew.id;
							++nActivitiesMoved;
							actRowNew.EndEdit();
						}
					}
					nRowsAffected += nActivitiesMoved;

					// Copy cxSDIncidents.AddNote()
					actRowNew = NewActivityRow( dtActivityTarget, drIncidentOld, dt, String.Concat( Util.GetMessage("AutoNote"), CRLF, Util.GetMessage( "SplitInto", drIncidentNew._ref  ) ), false, false );
					if ( actRowNew != null )
						dtActivityTarget.Rows.Add( actRowNew );
					nRowsAffected++;
					
					// Custom fields are serialized while the new row is still in edit mode, before
					// EndEdit.
					CustomFieldsHandler cfhandler = new CustomFieldsHandler( drIncidentNew );
					cfhandler.SerializeIncidentCustomFields( drIncidentNew, true );
				}
				finally 
				{
                    if ( SysLog.IsDebugEnabled( ServiceDeskLogs.messages, PartitionId ) )
                    {
                        CommonFunctions.LogDebug(PartitionId, " Update Incident: {0}", KContextDataHelper.DumpDataRow(drIncidentNew));
                    }
                    drIncidentNew.EndEdit();
                }
			}
            // Runs even when the table is empty after the insert, persisting whatever the base
            // insert left in the context.
            cxTarget.ContextSave();
			return nRows;
		}
		#endregion
    }
}
