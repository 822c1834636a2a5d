/*
 * Script condition that reports whether the current receipt duplicates a recent ticket in the same
 * partition. Evaluate builds a parameterized SELECT against the receipt, ticket-request or
 * queued-request table, chosen by IsTicketRequestVal, joined to the incident table. It adds one
 * equality filter through AddFilter for each enabled Match flag, plus a creation-time window of
 * TimeUnits measured in TimeInterval. It takes the highest matching incident reference, loads that
 * incident through the incident service and attaches it to the receipt context. Validate requires
 * at least one match flag, a positive TimeUnits and one of four interval names; Evaluate relies on
 * this, since any unknown interval falls through to days.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Pridavex.Application;
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;
using Pridavex.Scripting.Actions;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common;


namespace ServiceDesk.ProcessEmail
{
    public class IsDuplicate : Expression
    {
        public bool MatchSubmitterName;
        public bool MatchSubmitterEmail;
        public bool MatchSubject;
        public bool MatchSourceType;
        public bool MatchSourceRef1;
        public bool MatchSourceRef2;
        public bool MatchMachine;
        public bool MatchMachineGroup;
        public int TimeUnits;
        public string TimeInterval;
        public bool IncludeClosedTickets;

        private void AddFilter ( SqlCommand cmd, StringBuilder sql,
          string columnName, string value, SqlDbType dbType = SqlDbType.VarChar )
        {
          if ( value != null )
          {
            string paramName;
            int p;


            paramName = columnName;
            p = paramName.IndexOf ( '.' );
            // The name is stripped only when the dot comes after the first character; a leading
            // dot leaves the name unchanged.
            if ( p > 0 ) paramName = paramName.Substring ( p + 1 );

            SqlParameter sp;


            sp = new SqlParameter ( "@" + paramName, dbType );
            sp.Value = value;
            cmd.Parameters.Add ( sp );
            sql.Append ( " AND " );
            sql.Append ( columnName );
            sql.Append ( "=@" );
            sql.Append ( paramName );
          }
        }

        /// <summary>
        /// Looks up localized messages from MailReaderErrors.xml in the caller's language, building
        /// the map anew on each call.
        /// </summary>
        private string GetMessage ( string key )
        {
          MessageMap _map;


          _map = new MessageMap ( "MailReaderErrors.xml", Context.HermesHeader.langId );
          return _map.GetMessage ( key );
        }

        public override void Validate ()
        {
          // With every match flag off, only the partition, archive, closed and time filters would
          // remain, so any recent ticket would count as a duplicate.
          if ( !MatchMachine && !MatchMachineGroup && !MatchSourceRef1 &&
              !MatchSourceRef2 && !MatchSourceType && !MatchSubject &&
              !MatchSubmitterEmail && !MatchSubmitterName )
          {
            AddValidationMessage ( null, GetMessage ( "NoMatchConditions" ) );
          }
          if ( TimeUnits <= 0 )
          {
            AddValidationMessage ( "TimeUnits", GetMessage ( "NegativeTime" ) );
          }
          // These are exact, case-sensitive comparisons against the same four names that
          // Evaluate's if/else chain handles.
          if ( !TimeInterval.Equals ( "Seconds" ) && !TimeInterval.Equals ( "Minutes" ) && !TimeInterval.Equals ( "Hours" ) &&
              !TimeInterval.Equals ( "Days" ) )
          {
            AddValidationMessage ( "TimeInterval", GetMessage ( "InvalidTimeInterval" ) );
          }
        }

        public override bool Evaluate ()
        {
          // The partition id is parsed here only for routing log calls; the SQL parameter is bound
          // from the raw header value.
          decimal partnerUserId = Decimal.Parse(Context.HermesHeader.PartitionId);
          ReceiptContext ctxt = (ReceiptContext)Context.Current.Instance;
          SqlCommand cmd = new SqlCommand();
          StringBuilder sql = new StringBuilder();


          // TOP (1), together with the GROUP BY and the descending ORDER BY appended at the end,
          // yields a single row: the largest matching sdIncidentRef.
          sql.Append("SELECT TOP (1) sdIncidentRef, sdIncidentFK FROM ");
          // A value of 0 reads SDReceipt, 1 reads ticRequest, and any other value reads
          // QueuedTicketRequest. Each table is aliased r, so the shared filters apply to all of
          // them.
          sql.Append(ctxt.IsTicketRequestVal == 0 ? "[kasadmin].[SDReceipt]" : ctxt.IsTicketRequestVal == 1 ? "ticRequest" : "[jaldetro].[QueuedTicketRequest]");
          // The joined incident must not be archived. NOLOCK lets the read proceed without waiting
          // on locks, so uncommitted rows may be seen.
          sql.Append(" r WITH (NOLOCK) INNER JOIN kasadmin.sdIncident i WITH (NOLOCK) ON r.sdIncidentFK=i.id WHERE r.PartitionID=@PartitionID AND i.sdArchieveFlag='N'");

          //if - Filtering by SD only works when the receipt item is typical queued submission
          if ((ctxt.IsTicketRequestVal == 2) && (!String.IsNullOrEmpty(ctxt.ServiceDesk))) {
            this.AddFilter(cmd, sql, "serviceDeskName", ctxt.ServiceDesk, SqlDbType.VarChar);
          }
          if ( !IncludeClosedTickets )
          {
            // isnull treats a missing closed flag as open, so incidents without a flag stay in the
            // search.
            sql.Append ( " and isnull(i.incidentClosedFlag, 'N') = 'N'" );
          }

          if ( MatchSubmitterName )
          {
            this.AddFilter ( cmd, sql, "r.SubmitterName", ctxt.SubmitterName, SqlDbType.VarChar );
          }
          if ( MatchSubmitterEmail )
          {
            this.AddFilter ( cmd, sql, "r.SubmitterEmailAddr", ctxt.SubmitterEmail, SqlDbType.VarChar );
          }
          if ( MatchSubject )
          {
            // The ticket-request and queued tables (value above 0) use subj, sourceType,
            // sourceValue1 and sourceValue2, while the receipt table uses the SD-prefixed column
            // names.
            this.AddFilter(cmd, sql, ctxt.IsTicketRequestVal > 0 ? "subj" : "SDSubj", ctxt.Subject, SqlDbType.VarChar);
          }
          if ( MatchSourceType )
          {
            this.AddFilter ( cmd, sql, ctxt.IsTicketRequestVal > 0 ? "r.sourceType" : "sdSourceType", ctxt.SourceType, SqlDbType.VarChar );
          }
          if ( MatchSourceRef1 )
          {
            this.AddFilter ( cmd, sql, ctxt.IsTicketRequestVal > 0 ? "sourceValue1" : "sdSourceRef1", ctxt.SourceValue1, SqlDbType.VarChar );
          }
          if ( MatchSourceRef2 )
          {
            this.AddFilter ( cmd, sql, ctxt.IsTicketRequestVal > 0 ? "sourceValue2" : "sdSourceRef2", ctxt.SourceValue2, SqlDbType.VarChar );
          }
          if ( MatchMachine )
          {
            this.AddFilter ( cmd, sql, "assocMachineId", ctxt.Machine, SqlDbType.VarChar );
          }
          if ( MatchMachineGroup )
          {
            this.AddFilter ( cmd, sql, "assocMachineGroupID", ctxt.MachineGroup, SqlDbType.VarChar );
          }

          // The window starts at now minus TimeUnits of TimeInterval. For example, TimeUnits 3
          // with "Hours" at 14:00 gives 11:00, so only incidents created at or after 11:00 count.
          sql.Append ( " AND i.creationDateTime >= @CompareTime" );

          {
            DateTime compareTime;

            compareTime = DateTime.Now;
            // Uses local time from DateTime.Now. Any interval other than Seconds, Minutes or Hours
            // is taken as days.
            if ( TimeInterval.Equals ( "Seconds" ) )
            {
              compareTime = compareTime.Subtract ( TimeSpan.FromSeconds ( TimeUnits ) );
            }
            else if ( TimeInterval.Equals ( "Minutes" ) )
            {
              compareTime = compareTime.Subtract ( TimeSpan.FromMinutes ( TimeUnits ) );
            }
            else if ( TimeInterval.Equals ( "Hours" ) )
            {
              compareTime = compareTime.Subtract ( TimeSpan.FromHours ( TimeUnits ) );
            }
            else
            {
              compareTime = compareTime.Subtract ( TimeSpan.FromDays ( TimeUnits ) );
            }
            cmd.Parameters.Add ( "@CompareTime", SqlDbType.DateTime ).Value = compareTime;
            // The partition is bound here, after all filters have been added, for the partition
            // placeholder in the base WHERE clause.
            cmd.Parameters.Add ( "@PartitionId", SqlDbType.Decimal, 26 ).Value = Context.HermesHeader.PartitionId;
          }
          // Grouping collapses several receipts that belong to the same incident into one row.
          sql.Append ( " GROUP BY sdIncidentRef, SDIncidentFK" );
          sql.Append ( " ORDER BY sdIncidentRef Desc" );
          cmd.CommandText = sql.ToString();

          CommonFunctions.LogDebug(ServiceDeskLogs.ProcessEmail, partnerUserId, "SQL to query for duplicates: {0}", sql.ToString()); 

          foreach (SqlParameter param in cmd.Parameters)
          {
            CommonFunctions.LogDebug(ServiceDeskLogs.ProcessEmail, partnerUserId, "Parameter {0}: {1}", param.ParameterName, param.Value.ToString());
          }

          cmd.CommandType = CommandType.Text;
          {
            Hermes.DataManager data;
            bool result;

            data = new Hermes.DataManager ();
            using ( SqlConnection conn = new SqlConnection ( data.ADOConnectionString ) )
            {
              string parameters;

              parameters = "";
              // The DECLARE listing is built only when debug logging is enabled for the General
              // log.
              if ( SysLog.IsDebugEnabled ( ServiceDeskLogs.General, partnerUserId ) )
              {
                parameters = getParametersWithValues ( cmd.Parameters );
              }
              CommonFunctions.LogDebug ( partnerUserId, "Procedures.Evaluate SQL: {0}{1}{0}{2}", Environment.NewLine, parameters, cmd.CommandText );
              conn.Open ();
              cmd.Connection = conn;
              using ( SqlDataReader dr = cmd.ExecuteReader () )
              {
                if ( dr.Read () )
                {
                  // A NULL reference means the top row has no ticket number, and the receipt is
                  // not treated as a duplicate.
                  if ( !dr.IsDBNull ( 0 ) )
                  {
                    string recent;

                    recent = dr.GetString ( 0 );
                    CommonFunctions.LogDebug ( ServiceDeskLogs.ProcessEmail, partnerUserId, "First matching incident is {0}", recent );

                    {
                      Pridavex.ServiceDesk.rGetIncident service;

                      // Loads the full incident for the matched reference with a fresh service and
                      // data manager bound to the current header. The result is true once a
                      // reference is found, even if GetIncident returns null and leaves the
                      // receipt's incident null.
                      service = new Pridavex.ServiceDesk.rGetIncident ();
                      service.ADODataManager = new Hermes.DataManager ();
                      service.hermes = new Hermes.hermes ();
                      service.hermes.HermesHeader = Context.HermesHeader;
                      ctxt.Incident = service.GetIncident ( recent, true );
                      if ( ctxt.Incident != null )
                      {
                        // Copies the incident's service desk definition to the receipt and marks
                        // the receipt as a duplicate request.
                        ctxt.ServiceDeskDef = ctxt.Incident.ServiceDeskDefinition;
                        ctxt.DuplicateTicketRequest = true;
                      }
                      result = true;
                      service.ADODataManager.CloseConnection ();
                    }
                  }
                  else
                  {
                    CommonFunctions.LogDebug ( ServiceDeskLogs.ProcessEmail, partnerUserId, "Found matching requests, but no ticket number" );
                    result = false;
                  }
                }
                else
                {
                  result = false;
                }
                dr.Close ();
              }
              conn.Close ();
            }
            return result;
          }

        }

        /// <summary>
        /// Used for logging SQL queries with values
        /// </summary>
        /// <param name="sqlParameterCollection"></param>
        /// <returns></returns>
        private string getParametersWithValues(SqlParameterCollection sqlParameterCollection)
        {
            string sqlWithValues = "";
            
            foreach(SqlParameter p in sqlParameterCollection)
            {
                // Each parameter becomes a line such as DECLARE @CompareTime VARCHAR(200) =
                // '<value>', so the logged block can precede the logged SQL. Every parameter is
                // declared VARCHAR(200), whatever its SqlDbType.
                sqlWithValues += String.Format("DECLARE {0} VARCHAR(200) = '{1}'{2}",
                    p.ParameterName,
                     p.SqlValue, Environment.NewLine);
            }

            return sqlWithValues;
        }

    }
}
