/*
 * Lists the service desks in the current partition that the session's scope may access, optionally
 * narrowed to one desk type. Each desk becomes a ref item, and the first desk flagged as default
 * names the default. DeserializeRequest stores the request, Process builds and runs the query and
 * fills the response, and GetResponse returns it, so GetResponse yields null until Process has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess;
using ServiceDesk.Common.Models;
using System.Linq;
using System.Data.SqlClient;


namespace Pridavex.ServiceDesk
{
  public class rGetServiceDesks : GenericPluginBase
  {
    ServiceDesksRequest request;
    ServiceDesksResponse serviceDesks;

    protected override object DeserializeRequest()
    {
      this.request = Deserialize<ServiceDesksRequest>();
      return request;
    }

    protected override object GetResponse()
    {
      return this.serviceDesks;
    }

    public override bool Process()
    {
      Hermes.DataManager dataManager = ADODataManager;
      int? theType = null;
      
      dataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal,
          System.Data.ParameterDirection.Input, 26, PartitionID);
      dataManager.AddParameter("@SessionId", System.Data.SqlDbType.Decimal,
          System.Data.ParameterDirection.Input, 26, SessionID);
      dataManager.AddParameter("@ScopeId", System.Data.SqlDbType.Decimal,
          System.Data.ParameterDirection.Input, 26, CurrentScopeID);

      if (request != null)
      {
        // helpDesk, problemManagement and changeManagement map to template types 1, 2 and 3. Any
        // other type, or a null request, leaves theType null, so no type condition is added and
        // desks of every type are returned.
        if (request.ServiceDeskType == ServiceDeskType.helpDesk)
          theType = 1;
        else if (request.ServiceDeskType == ServiceDeskType.problemManagement)
          theType = 2;
        else if (request.ServiceDeskType == ServiceDeskType.changeManagement)
          theType = 3;
      }
      serviceDesks = new ServiceDesksResponse();
      string query = "SELECT id,ref,org_serv_desk_desc, org_serv_desk_default FROM kasadmin.vbo_OrgServDeskDefns_List " +
        "WHERE PartitionId=@PartitionId AND 1=dbo.fn_ScopeCanAccessSD(@SessionId, @ScopeId, REF, PartitionId)";
      if (theType != null)
      {
        query += " AND templateType=@TemplateType";
        dataManager.AddParameter("@TemplateType", System.Data.SqlDbType.Int,
                  System.Data.ParameterDirection.Input, 0, theType);
      }
      List<RefItem> items = new List<RefItem>();
      using (SqlDataReader reader = dataManager.ExecuteDataReader(query, CommandType.Text))
      {
        while (reader.Read())
        {
          RefItem item = new RefItem();
          // Column indexes follow the SELECT order: 0 is id, 1 is ref, 2 is the description, 3 is
          // the default flag. The ref serves as both ref and Value.
          item.@ref = reader.GetString(1);
          item.Value = item.@ref;
          item.id = reader.GetDecimal (0);
          if (!reader.IsDBNull(2))
          {
            item.description = reader.GetString(2);
          }
          // Only the first row flagged 'Y' sets the default, and later flagged rows are ignored.
          // If no row is flagged, the default stays unset.
          if (String.IsNullOrEmpty(serviceDesks.@default) && !reader.IsDBNull(3) && reader.GetString(3) == "Y")
          {
            serviceDesks.@default = item.Value;
          }
          items.Add(item);
        }
        reader.Close();

      }
      dataManager.CloseConnection();
      serviceDesks.ServiceDesk = items.ToArray();
      return true;
    }
  }

  
}
