/*
 * Renames a service desk selected in the desk list. The old name is the first marked list item,
 * and the new name is the sanitized `ref` field. `Validate` rejects a new name that, ignoring
 * case, matches another existing desk. `SaveData` runs the base save and then moves the desk's
 * stage diagram image to the new name. It then updates dashboard admin data and logs the rename.
 */
using System;
using System.IO;
using System.Data;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess;
using ServiceDesk.Common.DataAccess.OrgServDesk;
using Pridavex.AppFoundation;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.CoreModels;
using Hermes;
namespace MaintServDesk {
	public class rRenameServDeskDefn : ServiceDeskDefnBase {
		public rRenameServDeskDefn() : base( "rRenameServDeskDefn.xml" ) {}

		protected override int SaveData() {
			// The base save runs first; the diagram move, dashboard update and log entry follow
			// whatever it returns.
			int retVal = base.SaveData();
			string sNewServDeskName = TranslateFieldValue("new_serv_desk_name", true, null).ToString();
			string newStageDiagram = StageDiagramPath( PartitionID, sNewServDeskName );
			string sOldServDeskName = TranslateFieldValue("old_serv_desk_name", true, null).ToString();
			string oldStageDiagram = StageDiagramPath( PartitionID, sOldServDeskName );
			// The file is copied with overwrite and the old one deleted only when the two paths
			// differ ignoring case. Any exception from either step is swallowed, so the rename
			// result does not depend on the diagram file.
			if (!newStageDiagram.Equals( oldStageDiagram, StringComparison.CurrentCultureIgnoreCase ) ) {
				try {
					System.IO.File.Copy( oldStageDiagram, newStageDiagram, true );
					System.IO.File.Delete( oldStageDiagram );
				} catch {
				}
			}

			OrgServDeskDataProvider.UpdateSDDashAdmin( PartitionID, sOldServDeskName, sNewServDeskName );
            LogAdminAction(GetMessage("RenameSD", sOldServDeskName, sNewServDeskName));
			return retVal;
		}
		/// <summary>
		/// Partition 1 keeps diagrams directly under the managed files folder, while other
		/// partitions use a Tenant subfolder. For example, partition 5 and desk "IT" give
		/// `Tenant\5\ITStages.gif`.
		/// </summary>
		public static string StageDiagramPath( decimal dPartitionId, string sServDeskName) {
			string sFileName = Path.Combine(Util.GetPathWebManagedFiles(),
				( dPartitionId ==  1 ) ? String.Format( "{0}{1}", sServDeskName, "Stages.gif" ) : String.Format( @"Tenant\{0}\{1}{2}", dPartitionId, sServDeskName, "Stages.gif" )
				);
			return sFileName;
		}

		protected override object TranslateFieldValue( string fieldName, bool fromControl, object value ) {
			if ( fieldName.Equals( "partitionid" ) ) {
				return hermes.HermesHeader.PartitionId;
			} else if (fieldName.Equals("serv_desk_id")) {
				// Only the first marked row is used; with nothing marked, an empty name is
				// queried.
				var markedDeskNames = GetMarkedItems("vbo_OrgServDeskDefns_List");
				var sName = String.Empty;
				foreach (var eachName in markedDeskNames) {
					sName = eachName;
					break;
				}
				ADODataManager.AddParameter("@ServDeskName", SqlDbType.NVarChar, ParameterDirection.Input, 100, sName);
				ADODataManager.AddParameter( "@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID );
				// Looks up the desk id by its ref within the current partition.
				decimal deskId = (decimal) ADODataManager.ExecuteScalar( "SELECT id FROM kasadmin.orgServDeskDefn WHERE ref=@ServDeskName AND PartitionID=@PartitionID", CommandType.Text );
				return deskId;
			} else if (fieldName.Equals("old_serv_desk_name")) {
				var markedDeskNames = GetMarkedItems("vbo_OrgServDeskDefns_List");
				var sItem = String.Empty;
				foreach (var eachName in markedDeskNames) {
					sItem = eachName;
					break;
				}
				return sItem;
			} else if (fieldName.Equals("new_serv_desk_name")) {
				var sValue = GetValueFromUpdatedFieldCollection("ref");
				return ApplicationBase.SanitizeName(sValue);
			} else {
				return base.TranslateFieldValue( fieldName, fromControl, value );
			}
		}
		protected override bool Validate() {
			bool bValidated = base.Validate();
			/* Check for unique name */
			string sNewServDeskName = TranslateFieldValue("new_serv_desk_name", true, null).ToString();
			string sOldServDeskName = TranslateFieldValue("old_serv_desk_name", true, null).ToString();
			// The uniqueness check is skipped when only the case of the name changes.
			if ( !sOldServDeskName.Equals( sNewServDeskName, StringComparison.CurrentCultureIgnoreCase ) ) {
				LIST servDesks = ReadDataLists.ReadDataListServDeskDefn( hermes, hermes.HermesHeader.PartitionId );
				foreach ( Item item in servDesks ) {
					if ( sNewServDeskName.Equals( item.Name, StringComparison.CurrentCultureIgnoreCase ) ) {
						AddValidationError( "ref", GetMessage( "uniqueName" ) );
						bValidated = false;
						break;
					}
				}
			}
			return bValidated;
		}
	}
}
