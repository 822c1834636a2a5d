using System;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Hermes;

namespace MaintServDesk
{
	/// <summary>
	/// Summary description for rShowEmailLog.
	/// </summary>
	public class rShowEmailLog : ApplicationBase
	{
		/// <summary>
		/// Default range start for the log screen: exactly 24 hours before now, in the current
		/// culture's date format.
		/// </summary>
		public string GetStartTime()
		{
			// Today
			DateTime start = DateTime.Now;

			// The same time yesterday
			return start.Subtract (TimeSpan.FromDays (1)).ToString ();
		}

		/// <summary>
		/// Default range end for the log screen: now.
		/// </summary>
		public string GetEndTime()
		{
			// Today
			return DateTime.Now.ToString ();
		}


		protected override bool OnActionCommand(string actionCommand)
		{
			// Field values are read first so the date pickers' current values are available below.
			ReadDataValues ();
			// Get values from the date pickers
			DateTime start;
			DateTime end;
			// An unparsable or empty start date falls back to 24 hours ago, matching GetStartTime.
			if (!DateTime.TryParse (GetValueFromUpdatedFieldCollection ("dtStart"), out start))
			{
				start = DateTime.Now.Subtract (TimeSpan.FromDays (1));
			}

			// An unparsable or empty end date falls back to now, matching GetEndTime.
			if (!DateTime.TryParse (GetValueFromUpdatedFieldCollection ("dtEnd"), out end))
			{
				end = DateTime.Now;
			}

			// Get the actual log records
			LogRecord[] records = Log.FindLogRecords (start, end, "Monitoring", "ProcessEmail");
			if (records != null)
			{
				// Populate the data object
				DataObject dataObject = (DataObject) Form.FindDataObject ("logContent");
				dataObject.totalRecords = records.Length;

				foreach (LogRecord rec in records)
				{
					DataRecord dataRec = new DataRecord ();

					// The line number is the record count before adding, so lines are numbered
					// from 0.
					Form.AssignFieldValue (dataRec, "lineNumber", dataObject.DataRecord.Count.ToString ());
					Form.AssignFieldValue (dataRec, "time", rec.Timestamp.ToString ());
					Form.AssignFieldValue (dataRec, "text", rec.Text);

					dataObject.DataRecord.Add (dataRec);
				}
			}

			SetContinue ();
			return true;	// we've handled the Viewlet Action
		}
	}
}
