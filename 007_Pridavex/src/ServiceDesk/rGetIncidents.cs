using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Hermes;
using Pridavex.Application;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Field = Pridavex.Model.ViewDefinition.Field;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.ServiceDesk;
using System.IO;
using System.Xml.Serialization;

namespace Pridavex.ServiceDesk
{
  /// <summary>
  /// Gets a list of incidents based on the provided filters
  /// </summary>
  public class rGetIncidents : GenericPluginBase
  {
    /// <summary>
    /// Shared with the wrapper members at the bottom of the class, which forward to it, so it must
    /// be set in DeserializeRequest before any of them are called.
    /// </summary>
    FilterParameterHost parameterHost;
    /// <summary>
    /// Built once per request in DeserializeRequest and turned into the FilterInstance used for
    /// both the first query and the context snapshot, so both see the same filters.
    /// </summary>
    List<FieldInstance> filterFields;
    /// <summary>
    /// This filter will be used if we are dealing with a FindRequest request
    /// </summary>
    IncidentListFilter basicFilter;
    /// <summary>
    /// This filter will be used if we are dealing with a FindAdvancedRequest request
    /// </summary>
    IncidentListFilter2 advancedFilter;
    /// <summary>
    /// Every query, context lookup and context clear here uses the view "sbo_SDIncidents_List"; the
    /// name must stay the same in each call or paging reads contexts from another view.
    /// </summary>
    ViewDocument doc;
    DataRequest dataRequest;

    /// <summary>
    /// Adds a filter parameter to the list that contains all the filtering options that will be passed to the stored procedure received from procedure.  only filter parameters with values are added to the list
    /// </summary>
    /// <param name="filterFields">The list with all the filter parameters</param>
    /// <param name="parameterName">The name of the filter field</param>
    /// <param name="value">The value of the filter field</param>
    /// <param name="choice">The operator that is used to compare value with parameter value</param>
    private void AddFilterParameter(List<FieldInstance> filterFields, String parameterName, String value, Operator choice)
    {
      if (!String.IsNullOrEmpty(value))
      {
        FieldInstance fieldInstance = new FieldInstance ();
        fieldInstance.name = parameterName;
        fieldInstance.choice = choice;
        fieldInstance.choiceSpecified = true;
        fieldInstance.Value = new string[] { value };
        filterFields.Add(fieldInstance);
      }
    }

    /// <summary>
    /// Array overload: a null or empty array adds nothing, so a field with no values never becomes
    /// a filter.
    /// </summary>
    private void AddFilterParameter(List<FieldInstance> filterFields, String parameterName, string []values, Operator choice)
    {
      if (values != null && values.Length > 0)
      {
        FieldInstance fieldInstance = new FieldInstance ();
        fieldInstance.name = parameterName;
        fieldInstance.choice = choice;
        fieldInstance.choiceSpecified = true;
        fieldInstance.Value = values;
        filterFields.Add(fieldInstance);
      }
    }

    /// <summary>
    /// Adds a filter parameter to the list that contains all the filtering options that will be passed to the stored procedure received from procedure.  only filter parameters with values are added to the list
    /// </summary>
    /// <param name="filterFields">The list with all the filter parameters</param>
    /// <param name="request">The current filter field</param>
    private void AddFilterParameter(List<FieldInstance> filterFields, IncidentListFilterField request)
    {
      // A null field is skipped. An unspecified operator defaults to Contains, and an operator
      // outside the mapped set throws, which fails the whole deserialization.
      if (request != null)
      {
        Operator choice;
        if (!request.operatorSpecified) {		
				    choice = Operator.Contains;
        } else {
          switch (request.@operator)
          {
          case IncidentListFilterOperator.Contains: choice = Operator.Contains; break;
          case IncidentListFilterOperator.Equals: choice = Operator.Equals; break;
          case IncidentListFilterOperator.StringEquals: choice = Operator.StringEquals; break;
          case IncidentListFilterOperator.GreaterThan: choice = Operator.GreaterThan; break;
          case IncidentListFilterOperator.GreaterThanOrEqual: choice = Operator.GreaterThanOrEqual; break;
          case IncidentListFilterOperator.LessThan: choice = Operator.LessThan; break;
          case IncidentListFilterOperator.LessThanOrEqual: choice = Operator.LessThanOrEqual; break;
          case IncidentListFilterOperator.DateBefore: choice = Operator.DateBefore; break;
          case IncidentListFilterOperator.DateAfter: choice = Operator.DateAfter; break;
          case IncidentListFilterOperator.NotEquals: choice = Operator.NotEquals; break;
          default: throw new NotImplementedException(string.Format("Field '{0}' uses an operator '{1}' that is not supported", request.fieldName, request.@operator));
          }
        }
        AddFilterParameter(filterFields, request.fieldName, request.Value, choice);
      }
    }

    /// <summary>
    /// From a SafeDataReader it gets all the information and fills the specified IncidentSummary object with that information
    /// </summary>
    /// <param name="reader">The SafeDataReader that contains all the attributes</param>
    /// <param name="summary">The summary object that needs to be populated</param>
    private void GetIncidentSummary(SafeDataReader reader, IncidentSummary summary)
    {
      // Nullable columns set their matching Specified flag, so an absent date or org ID is left
      // out of the response instead of showing as a default value.
      summary.Category = reader.GetString("category");
      DateTime? utcDate;
      utcDate = reader.GetDateTime("closeddatetime");
      summary.CloseDateTimeSpecified = utcDate != null;
      if (utcDate != null)
        summary.CloseDateTime = utcDate.Value;

      utcDate = reader.GetDateTime("creationdatetime");
      summary.CreateDateTimeSpecified = utcDate != null;
      if (utcDate != null)
        summary.CreateDateTime = utcDate.Value;
			
      summary.IncidentNumber = reader.GetString("IncidentRef");

      // Only the exact values "Y" and "N" set IsUnread; null or any other value leaves
      // IsUnreadSpecified false.
      String markUnread = reader.GetString("org_serv_desk_notifysent");
      if (markUnread != null)
      {
        if (markUnread == "Y")
        {
          summary.IsUnread = true;
          summary.IsUnreadSpecified = true;
        }
        else if (markUnread == "N")
        {
          summary.IsUnread = false;
          summary.IsUnreadSpecified = true;
        }
      }
      utcDate = reader.GetDateTime("IncidentEditDateTime");
      summary.LastEditDateTimeSpecified = utcDate != null;
      if (utcDate != null)
        summary.LastEditDateTime = utcDate.Value;

      summary.Machine = reader.GetString("machineName");
      summary.MachineGroup = reader.GetString("machineGroupName");
      decimal? orgID = reader.GetDecimalOrNull("OrganizationFK");
      summary.OrgIDSpecified = orgID != null;
      if (orgID != null)
        summary.OrgID = orgID.Value;
      summary.OrganizationName = reader.GetString("OrganizationName");
      summary.OrganizationStaffName = reader.GetString("StaffName");
      summary.Priority = reader.GetString("priority");
      summary.Resolution = reader.GetString("SolutionType");
      summary.ServiceDeskName = reader.GetString("ServiceDeskName");
      summary.Severity = reader.GetString("severity");
      summary.Stage = reader.GetString("stage");
      summary.Status = reader.GetString("status");
      summary.SubCategory = reader.GetString("subcategory");
      summary.Submitter = reader.GetString("submitterName");
      summary.SubmitterEmail = reader.GetString("submitterEmailAddr");
      summary.SubmitterPhone = reader.GetString("submitterPhone");
      summary.Summary = reader.GetString("SDSummary");
    }

    private SortSpecification GetSort (IncidentFilterSort request, String startingIncident)
    {
      SortSpecification sort;
      if (request != null)
      {
        sort = new SortSpecification ();
        sort.sortField = request.Value;
        // An ascending flag that is absent or true gives ASC, and only an explicit false gives
        // DESC.
        sort.sortOrder = !request.ascendingSpecified || request.ascending ? KS_GLOBAL_SORT_ORDER.ASC : KS_GLOBAL_SORT_ORDER.DESC;
      }
      else if (startingIncident == null)
      {
        sort = new SortSpecification ();
        sort.sortField = "IncidentRef";
        sort.sortOrder = KS_GLOBAL_SORT_ORDER.ASC;
      }
      else
      {
        sort = null;
      }
      return sort;
    }

    /// <summary>
    /// Returns a SafeDataReader that contains the next requested page
    /// </summary>
    private SafeDataReader FindNextPage(ViewDocument doc, string startingIncident, int maxRows, SortSpecification sort, out Int32 totalRows, out string nextStartingIncident)
    {
      SafeDataReader result;
      // Paging reads the stored context rows, not the live data, so the total and page limits are
      // taken from the snapshot made after the first query.
      ContextRow[] contexts = doc.GetContextList(parameterHost, "sbo_SDIncidents_List");
      nextStartingIncident = null;
      if (contexts != null)
      {
        totalRows = contexts.Length;
        List<String> caseIds = new List<String>();
        foreach (ContextRow context in contexts)
        {
          // Keys are skipped until startingIncident is found. If it is never found, caseIds stays
          // empty and the query runs with no keys.
          if (caseIds.Count == 0)
          {
            if (context.Key.Equals(startingIncident))
              caseIds.Add(context.Key);
          }
          else if (caseIds.Count < maxRows)
          {
            caseIds.Add(context.Key);
          }
          else if (caseIds.Count == maxRows && nextStartingIncident == null)
          {
            nextStartingIncident = context.Key;
          }
        }
        // The filter is not applied again; the page is selected only by the collected keys and the
        // sort.
        result = new SafeDataReader(doc.ExecuteQuery(parameterHost, 0, 0, caseIds.ToArray(), sort));
      }
      else
      {
        totalRows = 0;
        result = null;
      }
      return result;
    }

    /// <summary>
    /// Default method of this plugin that is called when this is a FindRequest request
    /// </summary>
    /// <param name="maxRows">The number of incidents we are requesting back</param>
    /// <param name="startingIncident">When paging the id of the starting incident for the requested page</param>
    private void GetIncidentList(Int32 maxRows, string startingIncident)
    {
      IncidentList response = new IncidentList();
      
      try
      {
        // create the filter
        FilterInstance filter = new FilterInstance();

        // add the filter field
        filter.Field = filterFields.ToArray();
        // execute the query
        SafeDataReader cDataReader = null;
        int totalIncidents;
        string nextStartingIncident;
        if (startingIncident != null)
        {
          cDataReader = FindNextPage(doc, startingIncident, maxRows, dataRequest.SortSpecification,
                                     out totalIncidents, out nextStartingIncident);
          response.nextStartingIncident = nextStartingIncident;
          response.totalIncidents = totalIncidents;
          response.totalIncidentsSpecified = true;
        }
        else
        {
          // The contexts are cleared after the first-page query, so a stale snapshot from an
          // earlier search cannot feed FindNextPage.
          cDataReader = new SafeDataReader(doc.ExecuteQuery(parameterHost, filter, maxRows, dataRequest.SortSpecification));
          // Make sure to clear contexts to remove every context from the previous search since contexts are built every time
          // the user does a new query in search mode
          doc.ClearContexts(parameterHost, "sbo_SDIncidents_List");
        }
        List<IncidentSummary> list = new List<IncidentSummary>();
        if (cDataReader != null)
        {
          // A maxRows of 0 means no limit (-1). Otherwise the post-decrement in the loop reads
          // exactly maxRows rows.
          if (maxRows == 0) maxRows = -1;
          while ((maxRows == -1 || maxRows-- > 0) && cDataReader.Read())
          {
            IncidentSummary summary = new IncidentSummary();
            GetIncidentSummary(cDataReader, summary);
            list.Add(summary);
          }
          // One extra Read checks for more rows. Its IncidentRef becomes the cursor, and only then
          // is a context snapshot built for paging and the total. The reader is closed first.
          if (cDataReader.Read()) {
            response.nextStartingIncident = cDataReader.GetString("IncidentRef");
            cDataReader.Close ();
            ContextRow[] contexts = doc.CreateContextSnapshot(parameterHost, filter, dataRequest.SortSpecification);
            response.totalIncidents = contexts.Length;
            response.totalIncidentsSpecified = true;
          } else {
            cDataReader.Close();
          }
        }
        response.Incident = list.ToArray();
        SetResponseData(response);
      }
      catch (Exception e)
      {
        // All failures become a system error, and no response data is set.
        AddSystemError("Error getting incident list : " + e, GetType().FullName);
      }
    }

    /// <summary>
    /// Method of this plugin that is called when this is an advanced filter request
    /// </summary>
    /// <param name="maxRows">The number of incidents we are requesting back</param>
    /// <param name="startingIncident">When paging the id of the starting incident for the requested page</param>
    private void GetIncidentList2(Int32 maxRows, string startingIncident)
    {
      IncidentList2 response = new IncidentList2();

      try
      {
        // create the filter
        FilterInstance filter = new FilterInstance();

        // add the filter field
        filter.Field = filterFields.ToArray();
        // execute the query
        SafeDataReader cDataReader = null;
        int totalIncidents;
        string nextStartingIncident;
        if (startingIncident != null)
        {
          cDataReader = FindNextPage(doc, startingIncident, maxRows, dataRequest.SortSpecification,
                                     out totalIncidents, out nextStartingIncident);
          response.nextStartingIncident = nextStartingIncident;
          response.totalIncidents = totalIncidents;
          response.totalIncidentsSpecified = true;
        }
        else
        {
          cDataReader = new SafeDataReader(doc.ExecuteQuery(parameterHost, filter, maxRows, dataRequest.SortSpecification));
          // Make sure to clear contexts to remove every context from the previous search since contexts are built every time
          // the user does a new query in search mode
          doc.ClearContexts (parameterHost, "sbo_SDIncidents_List");
        }
        List<IncidentSummary2> list = new List<IncidentSummary2>();
        if (cDataReader != null)
        {
          // One serializer is reused for every row. Rows with an empty customFields column keep
          // CustomFields unset.
          XmlSerializer serializer = typeof (CustomFieldValueCollection).GetXmlSerializer ();
          if (maxRows == 0) maxRows = -1;
          while ((maxRows == -1 || maxRows-- > 0) && cDataReader.Read())
          {
            IncidentSummary2 summary = new IncidentSummary2();
            GetIncidentSummary(cDataReader, summary);
            string customFields = cDataReader.GetString("customFields");
            if (!String.IsNullOrEmpty(customFields))
            {
              StringReader stringReader = new StringReader(customFields);
              CustomFieldValueCollection collection = (CustomFieldValueCollection)serializer.Deserialize(stringReader);
              if (collection != null)
              {
                summary.CustomFields = collection.Field;
              }
            }
            list.Add(summary);
          }
          // Same look-ahead as in GetIncidentList: a row beyond the page gives the cursor and
          // triggers the snapshot.
          if (cDataReader.Read())
          {
            response.nextStartingIncident = cDataReader.GetString("IncidentRef");
            cDataReader.Close();
            ContextRow[] contexts = doc.CreateContextSnapshot(parameterHost, filter, dataRequest.SortSpecification);
            response.totalIncidents = contexts.Length;
            response.totalIncidentsSpecified = true;
          }
          else
          {
            cDataReader.Close();
          }
        }
        response.Incident = list.ToArray();
        SetResponseData(response);
      }
      catch (Exception e)
      {
        AddSystemError("Error getting incident list : " + e, GetType().FullName);
      }
    }

    
    protected override object DeserializeRequest()
    {
      // The parameter host and view document are created here because Process depends on them and
      // on dataRequest.
      GetIncidentList plugin = new GetIncidentList (this);
      parameterHost = new FilterParameterHost(plugin);
      dataRequest = new DataRequest ();
      doc = ViewDocument.Create("sbo_SDIncidents_List", parameterHost, null);
      filterFields = new List<FieldInstance>();
      List<FilterSpecification> filterSpecifications = new List<FilterSpecification>();
      if (IsRequestType ("FindIncidentRequest"))
      {
        basicFilter = Deserialize<IncidentListFilter>();
        AddFilterParameter(filterFields, "Assignee", basicFilter.Assignee, Operator.Contains);
        AddFilterParameter(filterFields, "ServiceDeskName", basicFilter.ServiceDeskName, Operator.Contains);
        AddFilterParameter(filterFields, "Status", basicFilter.Status, Operator.Contains);
        AddFilterParameter(filterFields, "Stage", basicFilter.Stage, Operator.Contains);
        AddFilterParameter(filterFields, "Priority", basicFilter.Priority, Operator.Contains);
        AddFilterParameter(filterFields, "OrgID", basicFilter.Organization, Operator.Equals);
        AddFilterParameter(filterFields, "MachineId", basicFilter.Machine, Operator.Equals);
        AddFilterParameter(filterFields, "StaffId", basicFilter.OrganizationStaff, Operator.Equals);
        // Summary text is matched with Equals, unlike the Contains used for the name fields.
        AddFilterParameter(filterFields, "Summary", basicFilter.SummarySearch, Operator.Equals);
        dataRequest.maxRows = basicFilter.IncidentCount;
        dataRequest.maxRowsSpecified = basicFilter.IncidentCountSpecified;
        dataRequest.SortSpecification = GetSort(basicFilter.SortField, basicFilter.StartingIncident);
        dataRequest.searchElement = basicFilter.SummarySearch;
      }
      else
      {
        advancedFilter = Deserialize<IncidentListFilter2>();
        // Keys are lowercased so a request field name is matched to a view field without regard to
        // case. Two view fields differing only in case would make Add throw.
        Dictionary<string, Field> fileds = new Dictionary<string, Field> ();
        Field[] docFields = doc.Fields;
        if (docFields != null)
          foreach (Field field in docFields)
            fileds.Add (field.name.ToLower (), field);           
        if (advancedFilter.Field != null)
        foreach (IncidentListFilterField field in advancedFilter.Field)
        {
          FilterSpecification specification = new FilterSpecification();
          // A name that is not a view field is treated as a custom field: it gets the "cf" prefix
          // and uses CustomFieldLike, whatever operator the request gave.
          if (!fileds.ContainsKey(field.fieldName.ToLower ()))
          {
            specification.fieldName = "cf" + field.fieldName;
            AddFilterParameter(filterFields, specification.fieldName, field.Value, Operator.CustomFieldLike);              
          }
          else
          {
            specification.fieldName = field.fieldName;
            AddFilterParameter(filterFields, field);
          }
          if (field.Value != null)
          {
            foreach (String item in field.Value)
            {
              specification.Value.Add(item);
            }
          }
          // comparison is set only when no operator is given; a specified operator leaves the
          // default comparison.
          if (!field.operatorSpecified)
          {
            specification.comparison = KS_FILTER_COMPARISON.EQUALS;
          }
          filterSpecifications.Add(specification);
        }
        dataRequest.searchElement = advancedFilter.SearchText;
        dataRequest.maxRows = advancedFilter.IncidentCount;
        dataRequest.maxRowsSpecified = advancedFilter.IncidentCountSpecified;
        dataRequest.SortSpecification = GetSort(advancedFilter.SortField, advancedFilter.StartingIncident);
      }
      dataRequest._FilterSpecification = filterSpecifications.ToArray();
      dataRequest.viewName = "sbo_SDIncidents_List";
      return dataRequest;
    }

    public override bool Process()
    {
      int maxRows;
      if (dataRequest.maxRowsSpecified)
        maxRows = dataRequest.maxRows;
      else
        maxRows = 0;
      // basicFilter is set only for FindIncidentRequest, so a non-null value selects the basic
      // path and otherwise advancedFilter is used.
      if (basicFilter != null)
        this.GetIncidentList(maxRows, basicFilter.StartingIncident);
      else
        GetIncidentList2(maxRows, advancedFilter.StartingIncident);
      return true;
    }

    #region IFilterParameterHost Members

    /// <summary>
    /// These members pass through to parameterHost or return fixed values: no dimensions, no time
    /// adjustment, and a new empty marked-object list on each call.
    /// </summary>
    public DataManager DataManager
    {
      get { return ADODataManager; }
    }

    public bool EnableDimensions
    {
      get { return false; }
    }

    public string GetContextID(string contextName, bool throwOnMissing)
    {
      return parameterHost.GetContextID(contextName, throwOnMissing);
    }

    public DataRowView[] GetDataDocumentRows(string filter)
    {
      return parameterHost.GetDataDocumentRows(filter);
    }

    public object GetParameter(ParameterType parameterType, string name)
    {
      return parameterHost.GetParameter(parameterType, name);
    }

    public object GetParameter(ParameterType parameterType)
    {
      return parameterHost.GetParameter(parameterType);
    }

    public int TimeFormat
    {
      get { return hermes.HermesHeader.TimeFormat; }
    }

    public int TimeAdjustmentMinutes
    {
      get { return 0; }
    }

    public List<MarkedObject> MarkedObjects
    {
      get { return new List<MarkedObject>(); }
    }

    public SqlParameter GetParameter(string name)
    {
      return parameterHost.GetParameter(name);
    }

    public string GetWhereForFieldInstance(FieldInstance fieldInstance)
    {
      return parameterHost.GetWhereForFieldInstance(fieldInstance);
    }
    #endregion
  }
}
