// Stand-in for the platform's value-list readers (Hermes.ReadDataLists) and domain lists (Hermes.DomainData):
// the lists 009's desk maintenance dialogs read (procedures by type, desks, roles, users, pool members, the
// editing templates of a desk, the field access types).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using Pridavex.Model.Interaction;

namespace Hermes
{
    public static partial class ReadDataLists
    {
        // Procedure types (the procedure tree's folder of a kasadmin.KProc row: treePresFK).
        private const int EscalationProcedures = 12, GoalProcedures = 13, StageProcedures = 14, TicketChangeProcedures = 15;

        private static LIST Procedures(hermes message, string partitionId, int type)
        {
            return Read(message, "SELECT ref, ref FROM kasadmin.KProc WHERE partitionId = @PartitionID AND treePresFK = @type ORDER BY ref",
                m => { Partition(m, partitionId); m.AddParameter("@type", SqlDbType.Int, ParameterDirection.Input, 4, type); });
        }

        /// <summary>The notification procedures (ticket change procedures) of the partition: (ref, ref).</summary>
        public static LIST ReadDataListNotification(hermes message, string partitionId) { return Procedures(message, partitionId, TicketChangeProcedures); }

        /// <summary>The goal procedures of the partition: (ref, ref).</summary>
        public static LIST ReadDataListGoalKProc(hermes message, string partitionId) { return Procedures(message, partitionId, GoalProcedures); }

        /// <summary>The escalation procedures of the partition: (ref, ref).</summary>
        public static LIST ReadDataListEscalationProcedures(hermes message, string partitionId) { return Procedures(message, partitionId, EscalationProcedures); }

        /// <summary>The stage entry and exit procedures of the partition: (ref, ref).</summary>
        public static LIST ReadDataListStageProcedures(hermes message, string partitionId) { return Procedures(message, partitionId, StageProcedures); }

        /// <summary>The rows of a table of the partition: (ref, id).</summary>
        public static LIST ReadDataListRefID(hermes message, string partitionId, string table)
        {
            return Read(message, "SELECT ref, id FROM " + SafeQualified(table) + " WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The rows of a table of the partition: (ref, ref).</summary>
        public static LIST ReadDataList(hermes message, string partitionId, string table)
        {
            return Read(message, "SELECT ref, ref FROM " + SafeQualified(table) + " WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The desks of the partition with their default flag: (ref, Y/N).</summary>
        public static LIST ReadDataListServDeskDefnValidate(hermes message, string partitionId)
        {
            return Read(message, "SELECT ref, ISNULL(defaultServDeskDefnFlag, 'N') FROM kasadmin.orgServDeskDefn WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The partition's default desk, when it has one: (ref, id).</summary>
        public static LIST ReadDataListServDeskDefnDefaults(hermes message, string partitionId)
        {
            return Read(message, "SELECT ref, id FROM kasadmin.orgServDeskDefn WHERE partitionId = @PartitionID AND defaultServDeskDefnFlag = 'Y'", m => Partition(m, partitionId));
        }

        /// <summary>The partition's roles: (name, id).</summary>
        public static LIST ReadDataListAdminGroupNameID(hermes message)
        {
            return Read(message, "SELECT adminGroupName, adminGroupId FROM dbo.adminGroup WHERE partitionId = @PartitionID ORDER BY adminGroupName", m => Partition(m, message.HermesHeader.PartitionId));
        }

        /// <summary>The role permissions of the partition's desks: (ref, id).</summary>
        public static LIST ReadDataListRolePermissionServDesk(hermes message, string table, decimal partitionId)
        {
            return ReadDataListRefID(message, partitionId.ToString(CultureInfo.InvariantCulture), table);
        }

        /// <summary>The members of a pool (the condition names it, "AND SDPoolFK=id"): (ref, partner user id).</summary>
        public static LIST ReadDataListSDPoolUsers(hermes message, string partitionId, string table, string condition)
        {
            return Read(message, "SELECT ref, partnerUserFK FROM " + SafeQualified(table) + " WHERE partitionId = @PartitionID " + condition, m => Partition(m, partitionId));
        }

        /// <summary>The partition's users: ref to id.</summary>
        public static Dictionary<string, string> ReadDataListPartnerUsersDict(hermes message, string partitionId)
        {
            return ToDictionary(Read(message, "SELECT ref, id FROM dbo.partnerUser WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId)));
        }

        /// <summary>The users holding any of the roles named (comma separated): ref to id.</summary>
        public static Dictionary<string, string> ReadDataListPartnerUsersDict2(hermes message, string adminGroups)
        {
            string[] names = adminGroups.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();
            var parameters = names.Select((n, i) => "@g" + i.ToString(CultureInfo.InvariantCulture)).ToArray();
            return ToDictionary(Read(message, "SELECT DISTINCT u.ref, u.id FROM dbo.partnerUser u JOIN dbo.adminRoleMember r ON r.adminId = u.adminId " +
                "JOIN dbo.adminGroup g ON g.adminGroupId = r.adminGroupId WHERE u.partitionId = @PartitionID AND g.adminGroupName IN (" +
                (parameters.Length == 0 ? "NULL" : string.Join(", ", parameters)) + ") ORDER BY u.ref",
                m =>
                {
                    Partition(m, message.HermesHeader.PartitionId);
                    for (int i = 0; i < names.Length; i++)
                        m.AddParameter(parameters[i], SqlDbType.NVarChar, ParameterDirection.Input, 100, names[i]);
                }));
        }

        /// <summary>The editing templates of the desk with that id (see the overload by name).</summary>
        public static LIST ReadDataListEditingTemplates(Pridavex.Application.GenericPluginBase plugin, decimal serviceDeskId)
        {
            var manager = new DataManager(plugin.hermes.HermesHeader.ConnString);
            manager.AddParameter("@id", SqlDbType.Decimal, ParameterDirection.Input, 26, serviceDeskId);
            object desk = manager.ExecuteScalar("SELECT ref FROM kasadmin.orgServDeskDefn WHERE id = @id", CommandType.Text);
            manager.CloseConnection();
            return ReadDataListEditingTemplates(plugin, desk == null || desk is DBNull ? string.Empty : Convert.ToString(desk, CultureInfo.InvariantCulture));
        }

        /// <summary>The editing templates of the desk of that name (the files of its folder under the XML folder's Form\ServiceDesk\EditingTemplates\partition\desk), else the base ones: (name, file name).</summary>
        public static LIST ReadDataListEditingTemplates(Pridavex.Application.GenericPluginBase plugin, string serviceDeskName)
        {
            string folder = Path.Combine(Util.GetPathXML(), string.Format(@"Form\ServiceDesk\EditingTemplates\{0}\{1}", plugin.hermes.HermesHeader.PartitionId, serviceDeskName).Replace('\\', Path.DirectorySeparatorChar));
            return Directory.Exists(folder) && !string.IsNullOrEmpty(serviceDeskName) ? Templates(folder) : ReadDataListEditingTemplates(null, plugin.hermes.HermesHeader.langId, plugin.hermes.HermesHeader.PartitionId);
        }

        /// <summary>The base editing templates (Form\ServiceDesk\EditingTemplates\Base): (name, file name); for a desk
        /// definition (the ticket entry form's: an object with its Name), its own folder's when it has one.</summary>
        public static LIST ReadDataListEditingTemplates(object caller, int langId, string partitionId)
        {
            System.Reflection.PropertyInfo nameProperty = caller == null ? null : caller.GetType().GetProperty("Name");
            string desk = nameProperty == null ? null : nameProperty.GetValue(caller, null) as string;
            string folder = string.IsNullOrEmpty(desk) ? null : Path.Combine(Util.GetPathXML(), string.Format(@"Form\ServiceDesk\EditingTemplates\{0}\{1}", partitionId, desk).Replace('\\', Path.DirectorySeparatorChar));
            if (folder != null && Directory.Exists(folder))
                return Templates(folder);
            return Templates(Path.Combine(Util.GetPathXML(), @"Form\ServiceDesk\EditingTemplates\Base".Replace('\\', Path.DirectorySeparatorChar)));
        }

        private static LIST Templates(string folder)
        {
            var list = new LIST();
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                    list.AddItem(Path.GetFileNameWithoutExtension(file), Path.GetFileName(file));
            return list;
        }

        private static Dictionary<string, string> ToDictionary(LIST list)
        {
            var result = new Dictionary<string, string>();
            foreach (Item item in list)
                result[item.Name] = item.Value;
            return result;
        }

        /// <summary>A (schema-qualified) table name as it may be written into SQL.</summary>
        private static string SafeQualified(string table)
        {
            foreach (string part in table.Split('.'))
                SafeTable(part);
            return table;
        }
    }

    /// <summary>The platform's domain lists.</summary>
    public static partial class DomainData
    {
        /// <summary>The access types of a desk field for a role: (name, code), as kasadmin.SDFieldPermission.accessType holds them (the codes of the model's AccessType).</summary>
        public static LIST GetAccessTypesList(hermesHeader header)
        {
            var list = new LIST();
            string[] names = { "Edit", "ReadOnly", "Hidden", "Required" };
            for (int code = 0; code < names.Length; code++)
                list.AddItem(names[code], code.ToString(CultureInfo.InvariantCulture));
            return list;
        }
    }
}
