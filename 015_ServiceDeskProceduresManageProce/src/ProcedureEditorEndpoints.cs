/*
 * Two request handlers for the procedure editor. Each one deserializes a JSON request in
 * Initialize, resolves the presentation session from the web window id, and writes a JSON reply in
 * Process. One returns dropdown option lists for the requested list keys, loading each list from a
 * data provider scoped to the session's partition. The other loads one stored procedure by plain
 * id or by GUID and converts it through Transform into the editor's response. Process reads fields
 * that only Initialize sets, so Initialize must run first.
 */
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.WebFoundation.Session;
using Newtonsoft.Json;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.Pool;
using ServiceDesk.Common.DataAccess.ProcedureSql;
using ServiceDesk.Common.DataAccess.Procedures.AgentProcedures;
using ServiceDesk.Common.DataAccess.Procedures.SDProcedures;
using ServiceDesk.Common.DataAccess.Procedures.SubProcedures;
using ServiceDesk.Common.DataAccess.Templates.MessageTemplates;
using ServiceDesk.Common.DataAccess.Templates.NoteTemplates;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.DataAccess.Users;
using ServiceDesk.Procedures.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;


namespace ServiceDesk.Procedures.ManageProcedures
{
	/// <summary>
	/// Builds one option list per requested key for the editor's dropdowns.
	/// </summary>
	class GetDyanmicListsEndpoint : TransactionGenericBase
	{
		string _webWindowId;
		string[] _listKeysField;
		decimal _partitionId;
		decimal _sessionId;
		decimal _scopeId;
		GetListByKeyRequest _req;

		public override bool Initialize()
		{

			var data = hermes.MTTransaction.Request.Data;

			var req = JsonConvert.DeserializeObject<GetListByKeyRequest>(data);

			_req = req;

			_webWindowId = req.WebWindowId;
			_listKeysField = req.ListKeys;

			var session = PresentationSessionManager.Instance.GetPresentationSession(_webWindowId);

			// decimal.Parse throws on a non-numeric id. This runs in Initialize, outside the try
			// block in Process.
			_partitionId = decimal.Parse(session.HermesHeader.PartitionId);
			_sessionId = decimal.Parse(session.HermesHeader.AppSessionId);
			_scopeId = session.HermesHeader.ScopeID;


			return base.Initialize();
		}

		public override bool Process()
		{
			try
			{
				GetListByKeyResponse res = new GetListByKeyResponse();

				List<ProcedureEditorStatementList> reskeys = new List<ProcedureEditorStatementList>();

				// The session is looked up again here to get its current culture. The LCID is
				// turned into a language id, which only the domain-item lists use.
				var _session = PresentationSessionManager.Instance.GetPresentationSession(_webWindowId);
				int CultureId = _session.CurrentCultureInfo.LCID;
				int langId = CommonFunctions.GetLangID(CultureId);

				// One result is built per requested key, in request order, so a repeated key
				// yields repeated entries. A null ListKeys throws here and is reported through the
				// catch below.
				foreach (var key in _listKeysField)
				{

					// These name the record columns that become each option's Key (val) and Prompt
					// (label). Every case overrides them.
					var val = "id";
					var label = "ref";

					ProcedureEditorStatementList reskey = new ProcedureEditorStatementList();

					reskey.ListId = key;

					DataObject dat = new DataObject();

					// ToUpper makes the match case-insensitive: "noteTemplates" matches
					// NOTETEMPLATES, while ListId keeps the caller's spelling. For an unknown key
					// no provider is called, and dat stays the DataObject created above.
					switch (key.ToUpper())
					{
						case "DEFAULTUSER":
							dat = UsersDataProvider.GetAssignees(_partitionId);
							label = "adminName";
							val = "adminName";
							break;
						case "NOTETEMPLATES":
							dat = NoteTemplateDataProvider.GetNoteTemplates(_partitionId);
							label = "ref";
							val = "ref";
							break;
						case "CUSTOMFIELDS":
							dat = CustomFieldsDataProvider.GetDistinctCustomFields(_partitionId, _sessionId, _scopeId);
							label = "fieldNameRef";
							val = "fieldNameRef";
							break;
						case "SERVICEDESKNAME":
							dat = DesksDataProvider.GetDesks(_partitionId);

							label = "ref";
							val = "ref";

							break;
						case "SUBPROCEDURES":
							dat = SubProceduresDataProvider.GetSubProcedures(_partitionId);
							val = "ref";
							label = "ref";
							break;
						case "INCIDENTPROPERTIES":
							dat = CommonDataProvider.GetDomainItems(_partitionId, "ServDesk_IncidentProperties", langId);
							val = "value";
							label = "ref";
							break;
						case "INCIDENTPROPERTIESTWO":
							dat = CommonDataProvider.GetDomainItems(_partitionId, "ServDesk_IncidentPropertiesTwo", langId);
							val = "value";
							label = "ref";
							break;
						case "INCIDENTPROPERTIESMAP":
							dat = CommonDataProvider.GetDomainItems(_partitionId, "ServDesk_IncidentPropertiesMap", langId);
							val = "value";
							label = "ref";
							break;
						case "VMACHINEPROPERTIES":
							dat = CommonDataProvider.GetDomainItems(_partitionId, "ServDesk_vMachineProperties", langId);
							val = "value";
							label = "ref";
							break;

						case "TICKETREF":
							dat = TicketsDataProvider.GetTicketRefs(_partitionId);
							val = "ref";
							label = "ref";
							break;

						case "PROCEDURES":
							// This is the only list whose provider receives the session's admin
							// id.
							dat = AgentProceduresDataProvider.GetAgentProcedures(_partitionId, (decimal)_session.HermesHeader.AdminID);
							label = "itemName";
							val = "id";
							break;

						case "MESSAGETEMPLATE":
							dat = MessageTemplatesDataProvider.GetMessageTemplate(_partitionId);
							val = "ref";
							label = "ref";
							break;

						case "USERPOOL":
							dat = PoolDataProvider.GetPools(_partitionId, _sessionId, _scopeId);
							label = "poolref";
							val = "poolRef";
							break;
						case "RECEIPTCONTEXT":
							dat = CommonDataProvider.GetDomainItems(_partitionId, "ServDesk_ReceiptContext", langId);
							val = "value";
							label = "ref";
							break;

						// The query and non-query cases differ only in the boolean passed to
						// GetProcedureSql. When nothing comes back, one record with an empty sql
						// value and an explanatory label is added, so the dropdown shows why
						// nothing can be chosen.
						case "EXECUTESQLQUERY":
							ProcedureSecurityDataProvider sql = new ProcedureSecurityDataProvider();
							dat = sql.GetProcedureSql(_partitionId, true, Util.GetPathXML());
							sql = null;
							if (dat.DataRecord.Count == 0)
							{
								var r = new DataRecord();
								r.AddField("sql", "");
								r.AddField("label", "*No Approved SQL*");
								dat.DataRecord.Add(r);
							}
							val = "sql";
							label = "label";
							break;

						case "EXECUTESQLNONQUERY":
							ProcedureSecurityDataProvider sqlnq = new ProcedureSecurityDataProvider();
							dat = sqlnq.GetProcedureSql(_partitionId, false, Util.GetPathXML());
							sqlnq = null;
							if (dat.DataRecord.Count == 0)
							{
								var r = new DataRecord();
								r.AddField("sql", "");
								r.AddField("label", "*No Approved SQL*");
								dat.DataRecord.Add(r);
							}
							val = "sql";
							label = "label";
							break;

						// Shell commands and external scripts follow the same pattern, but their
						// options are keyed by id.
						case "EXECUTESHELLCOMMAND":
							ProcedureSecurityDataProvider cmds = new ProcedureSecurityDataProvider();


							dat = cmds.GetProcedureShellCommands(_partitionId, Util.GetPathXML());
							cmds = null;
							if (dat.DataRecord.Count == 0)
							{
								var r = new DataRecord();
								r.AddField("id", "");
								r.AddField("label", "*No Approved Shell Commands*");
								dat.DataRecord.Add(r);
							}
							val = "id";
							label = "label";

							break;
						case "EXECUTEEXTERNALSCRIPT":
							ProcedureSecurityDataProvider scripts = new ProcedureSecurityDataProvider();


							dat = scripts.GetProcedureExternalScript(_partitionId, Util.GetPathXML());
							scripts = null;
							if (dat.DataRecord.Count == 0)
							{
								var r = new DataRecord();
								r.AddField("id", "");
								r.AddField("label", "*No Approved External Scripts*");
								dat.DataRecord.Add(r);
							}
							val = "id";
							label = "label";

							break;


					}


					// Every list begins with a placeholder whose Key is "" and whose Prompt is "--
					// Select --". A list for N records therefore has N+1 entries: three note
					// templates give four, and an empty approved-SQL list gives two, both with an
					// empty key.
					List<ProcedureEditorRestrictedValuesType> l = new List<ProcedureEditorRestrictedValuesType>();

					ProcedureEditorRestrictedValuesType e = new ProcedureEditorRestrictedValuesType();

					e.Key = "";
					e.Prompt = "-- Select --";

					l.Add(e);

					foreach (var o in dat.DataRecord)
					{
						e = new ProcedureEditorRestrictedValuesType();
						// FindValue falls back to "", so a missing column gives empty strings
						// rather than nulls.
						e.Key = o.FindValue<string>(val, "");
						e.Prompt = o.FindValue<string>(label, "");
						l.Add(e);
					}

					reskey.ListValues = l.ToArray();

					reskeys.Add(reskey);
				}

				res.StatementLists = reskeys.ToArray();

				this.hermes.MTTransaction.Response = new response();

				// NullValueHandling.Ignore leaves null properties out of the JSON reply.
				this.hermes.MTTransaction.Response.Data = JsonConvert.SerializeObject(res, Formatting.None, new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore

				});
				return true;
			}
			catch (Exception e)
			{
				// Any exception message is recorded along with this endpoint's type name, and
				// false is returned without a response being set here.
				AddSystemError(e.Message, GetType().Name);
				return false;

			}
		}
	}


	/// <summary>
	/// Loads one saved procedure and returns it in the editor's format.
	/// </summary>
	class GetProcedureEndpoint : TransactionGenericBase
	{
		string _webWindowId;
		/// <summary>
		/// The partition is kept as a string here and converted to decimal in Process.
		/// </summary>
		string _partitionId;

		GetProcedureRequest _req;
		GetProcedureEditorInitializationDataResponse _initData;
		ProcedureIdType _idType;
		string _ID;

		public override bool Initialize()
		{
			var data = hermes.MTTransaction.Request.Data;

			var req = JsonConvert.DeserializeObject<GetProcedureRequest>(data);

			_req = req;

			_webWindowId = req.WebWindowId;
			_idType = req.IdType;
			_ID = req.Id;

			// The editor's initialization data is loaded on every request and later handed to the
			// transform.
			_initData = GetProcedureInitializationDataEndpoint.LoadProcedureInitializationData();

			var session = PresentationSessionManager.Instance.GetPresentationSession(_webWindowId);

			_partitionId = session.HermesHeader.PartitionId;


			return base.Initialize();
		}

		public override bool Process()
		{
			bool guid = false;

			// Only the Guid id type looks the procedure up by GUID; any other id type treats Id as
			// a plain id.
			if (_idType == ProcedureIdType.Guid)
			{
				guid = true;
			}

			DataRecord procedure = SDProceduresDataProvider.GetProcedure(_partitionId.ToDecimal(), _ID, guid);

			if (procedure != null)
			{

				// Missing columns default to "" or 0, so the transform always receives non-null
				// strings.
				string procBody = procedure.FindValue<string>("procBody", "");

				string id = procedure.FindValue<string>("id", "");
				string reference = procedure.FindValue<string>("ref", "");
				string description = procedure.FindValue<string>("description", "");

				int treePresFK = procedure.FindValue<int>("treePresFK", 0);

				Transform xform = new Transform();
				// The stored body and its metadata are converted into the response, with this
				// endpoint, the initialization data and the base partition passed along.
				GetProcedureResponse res = xform.KProcToFlash(this, id, reference, description, treePresFK, procBody, _initData, base.Partition);

								this.hermes.MTTransaction.Response = new response();

				this.hermes.MTTransaction.Response.Data = JsonConvert.SerializeObject(res, Formatting.None, new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore

				});

				return true;
			}

			// When no procedure is found, false is returned with no response set and no error
			// recorded.
			return false;

		}



	}


}
