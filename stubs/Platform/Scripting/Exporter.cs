// Stand-in for the platform's procedure exporter (Pridavex.Scripting.Exporter), the counterpart of Importer: an
// owner's procedure folders (a desk's: the folders named after it at the top of the procedure tree the importer
// fills) with their folders and procedures, each procedure's body read from kasadmin.KProc, as a ScriptExport.
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Hermes;
using Pridavex.Model.Interaction;

namespace Pridavex.Scripting
{
    public class Exporter
    {
        /// <summary>The folder the owners' folders are under, as the importer puts them.</summary>
        private const int TopFolder = 3;

        private readonly TransactionPluginBase caller;

        public Exporter(TransactionPluginBase caller)
        {
            this.caller = caller;
        }

        /// <summary>
        /// The folders named after the owner at the top of its owner type's procedure tree (16: the service desks', where
        /// Importer puts them), with what they hold; keyType names the library kind (10: procedures). Null when there is none.
        /// </summary>
        public ScriptExport ExportRootFolders(string ownerRef, int keyType, int ownerType)
        {
            DataManager dm = caller.ADODataManager;
            dm.ClearParameterCache();
            dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, caller.Partition);
            dm.AddParameter("@parent", SqlDbType.Decimal, ParameterDirection.Input, 26, TopFolder);
            dm.AddParameter("@ref", SqlDbType.NVarChar, ParameterDirection.Input, 256, ownerRef);
            dm.AddParameter("@tree", SqlDbType.Decimal, ParameterDirection.Input, 26, ownerType);
            List<ExportItem> folders = Read(dm, "SELECT n.id, n.ref, n.treeNodeIcon, k.procBody FROM dbo.treePresNode n LEFT JOIN kasadmin.KProc k ON k.id = n.id " +
                "WHERE n.partitionId = @partitionId AND n.ref = @ref AND n.treePresFK = @tree AND n.treeNodeIcon = 'FOLDER' AND " +
                "(n.parentNodeFK = @parent OR (n.parentNodeFK IS NULL AND NOT EXISTS (SELECT 1 FROM dbo.treePresNode p WHERE p.id = @parent)))");
            return folders.Count == 0 ? null : new ScriptExport { Items = folders.ToArray() };
        }

        /// <summary>The nodes the query selects (id, ref, icon, body), a folder with its children.</summary>
        private List<ExportItem> Read(DataManager dm, string sql)
        {
            var nodes = new List<KeyValuePair<decimal, ExportItem>>();
            using (SqlDataReader reader = dm.ExecuteDataReader(sql, CommandType.Text))
                while (reader.Read())
                {
                    string name = reader.GetString(1);
                    ExportItem item = reader.GetString(2) == "FOLDER" ? (ExportItem)new ExportFolder { name = name }
                        : new ExportProcedure { name = name, Body = reader.IsDBNull(3) ? null : Body(reader.GetString(3)) };
                    nodes.Add(new KeyValuePair<decimal, ExportItem>(reader.GetDecimal(0), item));
                }
            dm.ClearParameterCache();
            foreach (KeyValuePair<decimal, ExportItem> node in nodes)
            {
                var folder = node.Value as ExportFolder;
                if (folder == null)
                    continue;
                dm.AddParameter("@parent", SqlDbType.Decimal, ParameterDirection.Input, 26, node.Key);
                folder.Items = Read(dm, "SELECT n.id, n.ref, n.treeNodeIcon, k.procBody FROM dbo.treePresNode n LEFT JOIN kasadmin.KProc k ON k.id = n.id " +
                    "WHERE n.parentNodeFK = @parent ORDER BY n.ref").ToArray();
            }
            return nodes.Select(n => n.Value).ToList();
        }

        /// <summary>A stored body (a Block, with or without the scripting namespace) as the export model.</summary>
        private static ExportBlock Body(string xml)
        {
            XElement block = XElement.Parse(xml);
            XNamespace ns = ScriptExport.Namespace;
            foreach (XElement element in block.DescendantsAndSelf().Where(e => e.Name.Namespace == XNamespace.None))
                element.Name = ns + element.Name.LocalName;
            using (var reader = block.CreateReader())
                return (ExportBlock)new XmlSerializer(typeof(ExportBlock)).Deserialize(reader);
        }
    }
}
