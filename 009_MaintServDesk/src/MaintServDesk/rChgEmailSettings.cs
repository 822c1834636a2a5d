using System;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Hermes;
using System.Xml;
using System.Data;
using System.Data.SqlClient;

// additional namespaces from omega.xml; do not remove

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

namespace MaintServDesk
{
    /// <summary>
    /// Summary description for rChgEmailSettings.
    /// </summary>
    /// 
    public class rChgEmailSettings : EmailDefnBase	// Email Defn Base
	{
		private bool isStart;

		protected override void OnStart()
		{
			isStart = true;
			base.OnStart ();
		}
	
		

		// Read record to be edited.
		public override DataRow GetDataRow( Hermes.hermes myHermes, string sContextId,
                                            string sViewName, string sDocName )
		{
			// Each call adds its parameters to the shared parameter cache, so they must be cleared
			// after the query or the next command on the data manager would carry them too.
			ADODataManager.AddParameter("@PArtitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
			DataSet ds = ADODataManager.ExecuteDataSet("SELECT * FROM " + QuoteIdentifier(sViewName) + " WHERE PartitionID=@PartitionID", CommandType.Text);
			ADODataManager.ClearParameterCache();
			// An empty or missing result gives null rather than throwing, so callers must handle a
			// partition with no settings row.
			if (ds == null || ds.Tables == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return null;

			return ds.Tables[0].Rows[0];
		}

		// Quote each part of a (possibly schema-qualified) object name for use in SQL.
		private static string QuoteIdentifier(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}

			// Each dotted part is bracketed on its own, so "dbo.MyView" becomes "[dbo].[MyView]"
			// rather than one bracketed name containing a dot.
			string[] parts = name.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				// Brackets already around a part are stripped first so they are not doubled, and
				// any "]" inside is written as "]]" as SQL Server expects.
				parts[i] = "[" + parts[i].Trim('[', ']').Replace("]", "]]") + "]";
			}

			return string.Join(".", parts);
		}

		protected override void ModifyControls()
		{
			// Only role 2 keeps the poll interval field; every other role has it hidden, and
			// visibleSpecified must be set or the hidden flag is not sent.
			if (CurrentRoleID != 2)	// SD Admin
			{
				Field field = FindMetaField ("pollInterval");
				field.visible = false;
				field.visibleSpecified = true;
			}
		}

		protected override LIST ReadDataList (string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, bool usePartitionId, ref string currentValue)
		{
			LIST list;

			if (fieldName.Equals("cboalarmMapping", StringComparison.InvariantCultureIgnoreCase))
			{
				list = ReadDataLists.ReadDataListReceiptMap(hermes, PartitionID.ToString());
			}
			else if (fieldName.Equals("cboalarmdup", StringComparison.InvariantCultureIgnoreCase))
			{
				list = ReadDataLists.ReadDataListReceiptDup(hermes, PartitionID.ToString());
			}
			else
			{
				list = base.ReadDataList (fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, usePartitionId, ref currentValue);
			}

			return list;
		}

		protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
		{
			// An empty REF value falls back to "Std".
			if (fieldName.Equals("REF"))
			{
				string v = value as string;
				if (string.IsNullOrEmpty(v))
				{
					return "Std";
				}
				else
				{
					return v;
				}
			}

			else if (fieldName.Equals("pollInterval"))
			{
				string v = value as string;
				if (string.IsNullOrEmpty(v))
				{
					// An empty poll interval falls back to 10, which is the value later parsed
					// into the scheduler's interval increment.
					return "10";
				}
				else
				{
					return v;
				}
			}
	
			else if (fieldName.Equals("ignoreSubject"))
			{
				// isStart is set in OnStart and never cleared here, so while it is true the
				// ignore-subject value comes from the stored record rather than from the control.
				if (isStart)
				{
					DataRecord rec = ServiceDesk.Common.DataAccess.IgnoreSubject.IgnoreSubjectDataProvider.GetIgnoreSubject(PartitionID);
					if (rec != null)
					{
						return rec.FindValue ("value", "");
					}
					else
					{
						return "";
					}
				}
				else
				{
					return base.TranslateFieldValue (fieldName, fromControl, value);
				}
			}

			return base.TranslateFieldValue (fieldName, fromControl, value);
		}

		protected override int ExecuteTransaction(XmlElement transactionElement)
		{
			int status = base.ExecuteTransaction (transactionElement);
			// The scheduler event is rebuilt only when the base transaction succeeded; the
			// ignore-subject save below runs whatever the status.
			if (status == 0)
			{
				// Look for existing event scheduler; this record doesn't include a PartitionID
				DataRecord eventRecord = ServiceDesk.Common.DataAccess.Common.CommonDataProvider.GetHermesEvent((decimal)1, ServiceDesk.Common.CommonStrings.EmailReaderDescription);
				// If we get an event record, it exists and we'll delete before re-creating it
				if (eventRecord != null)
				{
					// Confirmed this is the existing email event
					int eventId = eventRecord.FindValue("EventID", 0);
					// Delete the existing record so we can re-create it based on the field values
					if(eventId != 0)
					{
						DeleteEvent de = new DeleteEvent();
						de.EventId = eventId;
						SendMessage(de, "EventScheduler", "EventScheduler", "DeleteEventAndInstances");
					}
				}
				
				// Send a message to update the POP3 email event
				// First, determine if we should use the new email parser
				bool useNewParser = ServiceDesk.Common.CommonFunctions.UseNewEmailParser((decimal)1);
				
				// The event is keyed by its description, so it must match the one looked up above
				// for the delete and for the disable screen.
				Event ev = new Event();
				ev.EventDesc = ServiceDesk.Common.CommonStrings.EmailReaderDescription;
				ev.Active = 1;
				ev.EventEndpoint = useNewParser ? "ServiceDeskProcessEmail.ServiceDesk.ProcessEmail.ProcessEmail" : "Monitoring.ProcessEmail.ProcessEmail";
				ev.EventIntervalTypeID = 20;
				ev.EffectiveDate = DateTime.Now.ToString ();
				// Int32.Parse throws on a blank or non-numeric poll interval, so the field must
				// hold a whole number by the time of saving.
				ev.IntervalIncrement = Int32.Parse (GetValueFromUpdatedFieldCollection ("pollInterval"));
				ev.SuspenseIntervalTypeID = 2;
				ev.SuspenseIntervalIncrement = 5;
				ev.OwnerUserName = "*System*";
				ev.OwnerCoveredPassword = "password";

				// Kick off the Windows Service
				SendMessage (ev, "EventScheduler", "EventScheduler", "AddUpdateEvent");
			}


			// The ignore-subject value is saved for this partition even when the main transaction
			// failed.
			string ignoreSubject = GetValueFromUpdatedFieldCollection ("ignoreSubject");
			
			ServiceDesk.Common.DataAccess.IgnoreSubject.IgnoreSubjectDataProvider.SaveIgnoreSubject(PartitionID, ignoreSubject);

			return status;
		}
	}
}
