using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.ContextFilters.DataAccess.Desks.Commands;
using ServiceDesk.ContextFilters.enums;
using System.Xml;

namespace ServiceDesk.ContextFilters.DataAccess.Desks
{
    /// <summary>
    /// Data access methods for the Desks table
    /// </summary>
    public class DesksDataProvider
    {
        private const string APPLICATION_NAME = "ServiceDesk.ContextFilters";

        /// <summary>
        /// Get the last Filter Bar(or Wizard form) values
        /// </summary>
        /// <param name="adminID">The admin Id</param>
        /// <param name="agentGuid">Then Agent Guid</param>
        /// <param name="partitionID">The partition Id</param>
        /// <param name="pageTypeId">The page type that values are stored for</param>
        /// <param name="deskRef">The selected desk reference</param>
        /// <param name="viewID">The selected view Id</param>
        /// <param name="searchText">The natve search text</param>
        /// <param name="includeOpenTickets">Whether to include closed/solved tickets</param>
        /// <returns>An filter bar xml if one is available</returns>
        public static string GetLastFilterBarValues(decimal adminID, decimal agentGuid, decimal partitionID, PageTypes pageTypeId,
                                                    out string deskRef, out string viewID, out string searchText, out string includeOpenTickets)
        {
            // Every out value is set before the lookup, so callers get these defaults when there
            // is no record or no saved XML.
            string values = "";
            deskRef = "";
            viewID = "";
            searchText = "";
            includeOpenTickets = "Y";

            DataRecord data =
                DataHelper.ExecuteDataRecord(
                    new GetDeskChosenFromFilter(adminID, agentGuid, partitionID, pageTypeId), APPLICATION_NAME);

            if (data != null)
            {
                values = data.FindValue<string>("LastValues", "");
                if (!string.IsNullOrEmpty(values))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(values);

                    XmlNodeList nodes = xmlDoc.GetElementsByTagName("Field");
                    foreach(XmlNode node in nodes)
                    {
                        // Each Field element needs a name attribute. The match ignores case, and
                        // only the first matching Field's first child supplies deskRef.
                        if(node.Attributes["name"].Value.ToLower() == "servicedeskname")
                        {
                            XmlNode childNode = node.FirstChild;
                            if (childNode != null)
                            {
                                deskRef = childNode.InnerText;
                            }
                            break;
                        }
                    }

                    // Only the first CurrentFilterName and the first Search element are read. If
                    // either is absent, its value stays empty.
                    nodes = xmlDoc.GetElementsByTagName("CurrentFilterName");
                    if(nodes != null && nodes.Count > 0)
                    {
                        viewID = nodes[0].InnerText;
                    }

                    nodes = xmlDoc.GetElementsByTagName("Search");
                    if(nodes != null && nodes.Count > 0)
                    {
                        searchText = nodes[0].InnerText;
                    }
                }
            }

            // Returns the stored XML unchanged, or an empty string when nothing was stored.
            return values;
        }

        /// <summary>
        /// Looks up the desk by partition and reference name. The caller reads its "id" column.
        /// </summary>
        public static DataRecord GetDesks(decimal partitionID, string refName)
        {
            return DataHelper.ExecuteDataRecord(new GetDesks(partitionID, refName), APPLICATION_NAME);
        }
    }
}
