// Stand-in for the platform's procedure importer (Pridavex.Scripting.Importer): puts an exported procedure
// tree (ScriptExport) into the procedure tree of the caller's partition: each folder a folder node
// (dbo.treePresNode, found by name under its parent, else added), each procedure a node under its folder and
// its body in kasadmin.KProc (a procedure whose name is taken already is skipped with a warning). The body
// keeps the id of its node, so a procedure named in a desk (by its node) runs by that id.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Hermes;
using Pridavex.Model.Interaction;

namespace Pridavex.Scripting
{
    public class Importer
    {
        /// <summary>The procedure tree the imported procedures go in (shared service desk procedures).</summary>
        public const int ProcedureTree = 16;

        private readonly TransactionPluginBase caller;
        private readonly List<string> warnings = new List<string>();

        public Importer(TransactionPluginBase caller)
        {
            this.caller = caller;
        }

        /// <summary>What was skipped; null when nothing was.</summary>
        public string[] Warnings { get { return warnings.Count == 0 ? null : warnings.ToArray(); } }

        /// <summary>Imports the export's folders and procedures under the parent node, shared with the admin.</summary>
        public void Import(ScriptExport export, string rootName, decimal parentNode, int adminId)
        {
            if (export != null && export.Items != null)
                foreach (ExportItem item in export.Items)
                    Import(item, parentNode, adminId);
        }

        private void Import(ExportItem item, decimal parentNode, int adminId)
        {
            DataManager dm = caller.ADODataManager;
            decimal partition = caller.Partition;
            var folder = item as ExportFolder;
            dm.ClearParameterCache();
            dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, partition);
            dm.AddParameter("@parent", SqlDbType.Decimal, ParameterDirection.Input, 26, parentNode);
            dm.AddParameter("@ref", SqlDbType.NVarChar, ParameterDirection.Input, 256, item.name);
            dm.AddParameter("@folder", SqlDbType.NVarChar, ParameterDirection.Input, 50, folder != null ? "FOLDER" : "PROCEDURE");
            object found = dm.ExecuteScalar("SELECT id FROM dbo.treePresNode WHERE partitionId = @partitionId AND ref = @ref AND treeNodeIcon = @folder AND " +
                "(parentNodeFK = @parent OR (parentNodeFK IS NULL AND NOT EXISTS (SELECT 1 FROM dbo.treePresNode p WHERE p.id = @parent)))", CommandType.Text);
            if (found != null && !(found is System.DBNull) && folder == null)
            {
                warnings.Add(string.Format("The procedure {0} exists and was not imported.", item.name));
                return;
            }
            decimal node = found == null || found is System.DBNull ? AddNode(dm, partition, parentNode, item.name, folder != null ? "FOLDER" : "PROCEDURE", adminId) : (decimal)found;
            if (folder != null)
            {
                if (folder.Items != null)
                    foreach (ExportItem child in folder.Items)
                        Import(child, node, adminId);
                return;
            }
            var body = new StringWriter();
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", ScriptExport.Namespace);
            using (XmlWriter writer = XmlWriter.Create(body, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                new XmlSerializer(typeof(ExportBlock)).Serialize(writer, ((ExportProcedure)item).Body ?? new ExportBlock(), namespaces);
            dm.ClearParameterCache();
            dm.AddParameter("@id", SqlDbType.Decimal, ParameterDirection.Input, 26, node);
            dm.AddParameter("@ref", SqlDbType.NVarChar, ParameterDirection.Input, 256, item.name);
            dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, partition);
            dm.AddParameter("@tree", SqlDbType.Decimal, ParameterDirection.Input, 26, ProcedureTree);
            dm.AddParameter("@body", SqlDbType.NVarChar, ParameterDirection.Input, -1, body.ToString());
            dm.ExecuteNonQuery("INSERT INTO kasadmin.KProc (id, ref, partitionId, treePresFK, treePresNodeFK, procBody) VALUES (@id, @ref, @partitionId, @tree, @id, @body)", CommandType.Text);
            dm.ClearParameterCache();
        }

        private static decimal AddNode(DataManager dm, decimal partition, decimal parentNode, string name, string icon, int adminId)
        {
            dm.ClearParameterCache();
            dm.AddParameter("@PARTITIONID", SqlDbType.Decimal, ParameterDirection.Input, 26, partition);
            dm.AddParameter("@PARENTNODE", SqlDbType.Decimal, ParameterDirection.Input, 26, parentNode);
            dm.AddParameter("@REF", SqlDbType.NVarChar, ParameterDirection.Input, 256, name);
            dm.AddParameter("@SHAREFK", SqlDbType.Decimal, ParameterDirection.Input, 26, adminId);
            dm.AddParameter("@TREEPRESFK", SqlDbType.Decimal, ParameterDirection.Input, 26, ProcedureTree);
            dm.AddParameter("@TREENODETYPEFK", SqlDbType.Decimal, ParameterDirection.Input, 26, 101);
            dm.AddParameter("@TREENODEICON", SqlDbType.NVarChar, ParameterDirection.Input, 50, icon);
            dm.AddParameter("@GENID", SqlDbType.Decimal, ParameterDirection.Output, 26, null);
            dm.ExecuteNonQuery("dbo.sp_AddTreeNode", CommandType.StoredProcedure);
            return System.Convert.ToDecimal(dm.GetParameterValue("dbo.sp_AddTreeNode", "@GENID"));
        }
    }
}
