using System;
using Hermes;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Pridavex.Application;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.Models;
using System.Xml;
using DataManager = Hermes.DataManager;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common;
using System.Xml.Serialization;

namespace Pridavex.ServiceDesk
{
  /// <summary>
  /// Get a ServiceDesk from a serviceDeskId number
  /// </summary>
  public class rGetServiceDeskDefinition : IncidentServiceBase
  {
    public rGetServiceDeskDefinition ()
    {
    }

    public rGetServiceDeskDefinition (TransactionPluginBase caller)
    {
      ADODataManager = new DataManager (CommonStrings.ApplicationName, false);
      hermes = caller.hermes;
    }

    /// <summary>
    /// This method retrieves a ServiceDesk from a serviceDeskID
    /// </summary>
    /// <param name="serviceDeskID">Service desk ID to get</param>
    /// <returns></returns>
    public ServiceDeskDefinition GetServiceDeskDefinition(decimal serviceDeskID)
    {
      return GetServiceDeskDefinition (serviceDeskID, null, false);
    }

    /// <summary>
    /// This method retrieves a ServiceDesk from a service desk name in the partition
    /// </summary>
    /// <param name="serviceDeskName">Service desk name to get</param>
    /// <returns></returns>
    public ServiceDeskDefinition GetServiceDeskDefinition(string serviceDeskName)
    {
      return GetServiceDeskDefinition(null, serviceDeskName, false);
    }

    public AccessRights GetDefaultAccessRights (decimal serviceDeskID)
    {
      return GetDefaultRights(serviceDeskID, null);
    }

    public AccessRights GetDefaultAccessRights(string serviceDeskName)
    {
      return GetDefaultRights(null, serviceDeskName);
    }

    /// <summary>
    /// The export reads the definition with its extended flag set to true, unlike the plain
    /// lookups.
    /// </summary>
    public ServiceDeskDefinition ExportServiceDeskDefinition(string serviceDeskName, bool makeTemplate)
    {
      // get the service desk definition
      ServiceDeskDefinition export = GetServiceDeskDefinition(null, serviceDeskName, true);

      // lets adjust the categories from the destination category names to full path name
      Pridavex.Model.Interaction.DataObject dataObject = CategoriesDataProvider.GetCategoryFullPathWithPipes(serviceDeskName, PartitionID);
      // CategoryFullPath.BuildCategoryFullPathList will stitch together the categories into the full regular path
      List<CategoryFullPath> fullNames = CategoryFullPath.BuildCategoryFullPathList(dataObject);

      // Category values become full pipe-joined paths where a matching id is found; categories
      // with no match keep their original value.
      foreach (CategoryItem cat in export.Categories ?? new CategoryItem[0])
      {
        // set the full category name back into the value
        CategoryFullPath cfp = fullNames.Find(cE => (cE.Id == cat.Item.id));
        if (cfp != null)
        {
          cat.Item.Value = cfp.CategoryPath;
        }
      }

      // Only pool participants are exported. When there are none, the array becomes null rather
      // than empty.
      if (export.Participants != null)
      {
        List<Participant> notifyPartsWithSuppPool = new List<Participant>();
        foreach (Participant participant in export.Participants)
        {
          if (participant.isPool)
          {
            notifyPartsWithSuppPool.Add(participant);
          }
        }

        if (notifyPartsWithSuppPool.Count > 0)
        {
          export.Participants = notifyPartsWithSuppPool.ToArray();
        }
        else
        {
          export.Participants = null;
        }
      }

      // The template is made by an XML round-trip: any ref starting with "<desk name>||" is
      // rewritten to start with "[$ID$]||", then the XML is deserialized again and the name is
      // replaced.
      if (makeTemplate)
      {
        // convert the serviceDeskDefinition to a template
        XmlDocument template = new XmlDocument();
        XmlNodeWriter writer = new XmlNodeWriter(template, false);
        XmlSerializer xmlSerializer = typeof(ServiceDeskDefinition).GetXmlSerializer();
        xmlSerializer.Serialize(writer, export);
        // fixup <xxx ref="[$ID$]||xxxx" 
        string templateRef = export.Name + "||";
        XmlNodeList nodeList = template.DocumentElement.SelectNodes("//*[@ref]");
        if (nodeList != null)
        {
          foreach (XmlElement element in nodeList)
          {
            XmlAttribute attribute = element.GetAttributeNode("ref");
            // only fixup the [ref] fields
            if (attribute.InnerText.StartsWith(templateRef))
            {
              attribute.InnerText = "[$ID$]||" + attribute.InnerText.Substring(templateRef.Length);
            }
          }
        }
        XmlNodeReader reader = new XmlNodeReader(template.DocumentElement);
        export = (ServiceDeskDefinition) xmlSerializer.Deserialize(reader);
        export.Name = "[$ID$]";
      }
      return export;
    }

    public override bool Process()
    {
      ServiceDeskDefinitionRequest request = Deserialize<ServiceDeskDefinitionRequest>();
      decimal? id = null;
      if (request.ServiceDeskIDSpecified)
      {
        id = request.ServiceDeskID;
      }
      // When both an ID and a name are sent, both are passed on and the base method decides how to
      // resolve them.
      SetResponseData(GetServiceDeskDefinition(id, request.ServiceDeskName));
      return true;
    }
  }
}
