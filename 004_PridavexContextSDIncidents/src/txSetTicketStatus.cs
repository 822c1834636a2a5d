/*
 * Sets a ticket's status from a transaction table that carries the ticket's REF and a TicketStatus
 * name. It locates the incident row, then looks up the PartnerUser row of the current admin. It
 * then applies a lock rule for the chosen status. Closed only marks the ticket read. Open claims
 * the lock and marks the ticket read. Any other status clears the lock. The SDIncident and
 * SDIncidentRead tables are then written through table adapters on the HDM connection, and the
 * updated row is recorded against the transaction.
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
	public class txSetTicketStatus : txIncidentBase
	{
		#region Constructor

		public txSetTicketStatus() : base() { }

        public txSetTicketStatus( decimal idEffective, decimal idPartition, decimal idTransaction )
            : base( idEffective, idPartition, idTransaction )
		{ 
		}

		/// <summary>
		/// Requires an HDM connection, a DataManager and dsTarget being a dsSDIncidents. It throws
		/// ArgumentException when REF or TicketStatus is missing or invalid, when the current user
		/// has no PartnerUser row, or when another user holds the lock and Open is requested. It
		/// returns the SDIncident row count written by the adapter, or 0 when no ticket matches.
		/// </summary>
		protected override int ParseInput( TransactionTable xTable, DataSet dsTarget )
		{
			if ((ConnType != KContext.ConnectionTypes.HDM)) 
            {
                throw new ArgumentException("Only ConnectionTypes.HDM supported!", ConnType.ToString());
            }

            if (DataManager == null || ConnAsHdm == null)
            {
                throw new ArgumentException("Missing Hermes DataManager and/or Connection!");
            }
            SysLog.Assert( ServiceDeskLogs.messages, !xTable.name.Equals("SDIncident" ), "The table must be SDIncident" );
            SysLog.Assert( ServiceDeskLogs.messages, xTable.Items == null || xTable.Items.Length < 2, "The child transaction does not contain enough elements" );

			DataManager dmTarget = DataManager;

			dsSDIncidents dsIncidents = (dsSDIncidents)dsTarget;
            DataTable dtTarget = dsIncidents.SDIncident;
			// Is 'Reference' passed from command line?  Should be set by someone else
            Pridavex.Model.Interaction.TransactionColumn txSequence = (Pridavex.Model.Interaction.TransactionColumn)KTransactionEngine.FindItem(xTable, "REF");
            Pridavex.Model.Interaction.TransactionColumn txStatus = (Pridavex.Model.Interaction.TransactionColumn)KTransactionEngine.FindItem(xTable, "TicketStatus");
		    if ( txSequence == null )
				throw new ArgumentException( "The REF column is missing from the transaction") ;
		    string sFetchRef = KTransactionEngine.GetColumnText( txSequence);
			if ( string.IsNullOrEmpty( sFetchRef ) )
				throw new ArgumentException( "The REF column does not specify a ticket number") ;
			if ( txStatus == null )
				throw new ArgumentException( "The TicketStatus column is missing from the transaction") ;
		    string sTicketStatus = KTransactionEngine.GetColumnText( txStatus );
			// Enum.IsDefined with a string checks names case-sensitively, so "Open" passes but
			// "open" or a numeric string such as "1" is rejected before Enum.Parse runs.
			if ( !Enum.IsDefined( typeof( TicketStatus), sTicketStatus ) )
				throw new ArgumentException( "The TicketStatus column contains an invalid value.  It must be " + string.Join( ", ", Enum.GetNames( typeof(TicketStatus) ) ) );
			TicketStatus txtsNew = (TicketStatus)Enum.Parse( typeof(TicketStatus ), sTicketStatus );

            dsSDIncidents.SDIncidentRow drCurrent = (dsSDIncidents.SDIncidentRow)LocateFirst(dtTarget, "REF", txSequence.Text[0], PartitionId);
			// An unknown ticket is not an error: nothing is saved and no row is recorded.
			if ( drCurrent == null )
				return 0;
			CommonFunctions.LogDebug(PartitionId, "txSplitIncident.Execute(txCustom, cxTarget) Rows: {0}", dtTarget.Rows.Count);
			
		    // Take the new status and apply it to the current incident
			DataRow drAdmin = LocateFirst( dsIncidents.partnerUser, "adminId", HermesHeader.AdminID.ToString(), PartitionId );
			if ( drAdmin == null )
				throw new ArgumentException( "Unable to locate the PartnerUser record for the current user.") ;
			decimal AdminId = (decimal)drAdmin[ "ID" ];

			// Business rules for SDIncident updates
			if ( txtsNew == TicketStatus.Closed )
			{
				UpdateReadFlag( Context, drCurrent, true, AdminId );
			}
			else
			{
				// The Original version holds the lock as loaded, before any edit in this call.
				// AcceptChanges below keeps that version in step with what has been saved.
				object previousLock = drCurrent[ "lockPartnerUserFK", DataRowVersion.Original];
				object saveLockTime = drCurrent[ "lockTime" ];

				// Only a request to open the ticket checks the existing lock. A lock held by the
				// same admin is allowed, so reopening one's own ticket succeeds.
				if ( previousLock != null && previousLock != DBNull.Value && txtsNew == TicketStatus.Open )
				{
					DataRow drOtherUser = LocateFirst( dsIncidents.partnerUser, "ID", previousLock.ToString(), PartitionId );					
					if ( drOtherUser != null && KContextUtility.HermesHeader.AdminID != (int)drOtherUser[ "adminID" ] )
						throw new ArgumentException( Util.GetMessage( "AlreadyLocked", drOtherUser[ "REF" ].ToString(), saveLockTime.ToString() ) );
				}

				drCurrent.BeginEdit();
				// Opening stamps the lock with the current time and the caller's PartnerUser ID,
				// then marks the ticket read for that user. Any non-Closed, non-Open status
				// releases the lock and sets notificationFlag to "N".
				if ( txtsNew == TicketStatus.Open )
				{
					drCurrent.lockTime = DateTime.Now;
					drCurrent.lockPartnerUserFK = AdminId;
					UpdateReadFlag( Context, drCurrent, true, drCurrent.lockPartnerUserFK );

				}
				else
				{
					drCurrent.SetlockTimeNull();
					drCurrent.SetlockPartnerUserFKNull();
					drCurrent.notificationFlag = "N";
				}
				drCurrent.EndEdit();
			}
            // Only the SDIncident update count becomes the return value. The SDIncidentRead update
            // result is not counted.
            var sdIncidentTableAdapter  = new Pridavex.Context.SDIncidents.dsSDIncidentsTableAdapters.SDIncidentTableAdapter(); sdIncidentTableAdapter.Connection=this.ConnAsHdm; int nRows = sdIncidentTableAdapter.Update( dsIncidents.SDIncident );
            var sdIncidentReadTableAdapter  = new Pridavex.Context.SDIncidents.dsSDIncidentsTableAdapters.SDIncidentReadTableAdapter(); sdIncidentReadTableAdapter.Connection=this.ConnAsHdm; sdIncidentReadTableAdapter.Update( dsIncidents.SDIncidentRead );
            // Runs after both adapter updates, so the saved rows become unchanged and their
            // Original values match the new lock state.
            dsIncidents.AcceptChanges();

			// Falls back to 0 when the ID cannot be parsed.
			decimal idCurrent = KContextUtility.SafeParse( drCurrent[ "ID" ], 0m );
			string sTableName = drCurrent.Table.TableName;
			RecordCurrentRow( idCurrent, sTableName, TransactionModel.Update );
			return nRows;
		}
		#endregion

    }
}
