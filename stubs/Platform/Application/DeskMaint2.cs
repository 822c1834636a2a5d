// Stand-in for the platform (continued), as the module setup and desk maintenance plug-ins of 009 call it:
// the response a windowless plug-in starts from (GenerateResponse), the role's access to a screen of the
// platform's menu (GetFuncAccess: a master admin reaches every screen, another role those of
// dbo.roleFuncAccess), the screen a response sends the user to (redirectFuncListID), a message map loaded
// from a file the plug-in read itself (LoadMessageMap), and the procedure lists of the desk dialogs.
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace Pridavex.Model.Interaction
{
    public partial class Response
    {
        /// <summary>The menu screen (function list id) the platform opens instead of this one.</summary>
        [XmlAttribute]
        public string redirectFuncListID { get; set; }
    }

    public partial class InteractionRequest
    {
        /// <summary>The argument of the controller pressed (a windowless plug-in's file name, ...).</summary>
        [XmlAttribute]
        public string argument { get; set; }
    }
}

namespace Pridavex.Application
{
    public partial class GenericPluginBase
    {
        /// <summary>A message with that object (serialised) as its data.</summary>
        public Hermes.hermes SendMessage(object data, string application, string plugin, string className)
        {
            return base.SendMessage(Hermes.Util.SerializeObject(data), application, plugin, className);
        }

        /// <summary>A message with that text as its data (as the bus sends it; beside the object overload).</summary>
        public new Hermes.hermes SendMessage(string data, string application, string plugin, string className)
        {
            return base.SendMessage(data, application, plugin, className);
        }

        /// <summary>The header a transaction runs under: the message's, in the partition the plug-in was given.</summary>
        private Hermes.hermesHeader TransactionHeader()
        {
            Hermes.hermesHeader header = hermes.HermesHeader;
            string partition = PartitionID.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (header.PartitionId == partition)
                return header;
            var copy = (Hermes.hermesHeader)Hermes.Util.DeSerializeObject(Hermes.Util.SerializeObject(header), typeof(Hermes.hermesHeader));
            copy.PartitionId = partition;
            return copy;
        }

        /// <summary>The plug-in's messages are those of that dialog file.</summary>
        protected void LoadMessageMap(InteractionDialog dialog, string fileName)
        {
            messages = new MessageMap(dialog);
        }
    }

    public partial class CommonPluginBase
    {
        /// <summary>The plug-in's response for that request, with an interactive interface of its own.</summary>
        public Response GenerateResponse(Request request)
        {
            Response response = InteractionDialogResponse;
            response.InteractiveInterface = new InteractiveInterface();
            response.activeAction = request == null ? null : request.activeController;
            return response;
        }
    }

    /// <summary>The platform's masking of stored passwords (Hermes.shared.MaskData).</summary>
    public static class Security
    {
        public static string HashAndMaskDataString(string data, string coverKey)
        {
            return Hermes.shared.MaskData.HashAndMaskDataString(data, coverKey);
        }

        /// <summary>A password stored as "CoveredPwd::" and its masked text, unmasked.</summary>
        public static string UncoverPasswordFromDb(string stored, string coverKey)
        {
            return Hermes.shared.MaskData.HashAndUnmaskDataString1(stored.Substring("CoveredPwd::".Length), coverKey);
        }
    }

    /// <summary>An entry of the platform's log (logging.SysLog).</summary>
    public class LogRecord
    {
        public System.DateTime Timestamp { get; set; }
        public string Text { get; set; }
    }

    public static partial class Log
    {
        /// <summary>The entries of that log and source written in the time range, oldest first.</summary>
        public static LogRecord[] FindLogRecords(System.DateTime start, System.DateTime end, string logName, string source)
        {
            var records = new System.Collections.Generic.List<LogRecord>();
            var manager = new Hermes.DataManager(Hermes.PlatformSettings.ConnectionString);
            manager.AddParameter("@start", SqlDbType.DateTime, ParameterDirection.Input, 8, start);
            manager.AddParameter("@end", SqlDbType.DateTime, ParameterDirection.Input, 8, end);
            manager.AddParameter("@logName", SqlDbType.NVarChar, ParameterDirection.Input, 100, logName);
            manager.AddParameter("@source", SqlDbType.NVarChar, ParameterDirection.Input, 256, source);
            using (System.Data.SqlClient.SqlDataReader reader = manager.ExecuteDataReader("SELECT dateCreated, message FROM logging.SysLog WHERE logName = @logName AND source = @source " +
                                                                                          "AND dateCreated >= @start AND dateCreated <= @end ORDER BY dateCreated, id", CommandType.Text))
                while (reader.Read())
                    records.Add(new LogRecord { Timestamp = reader.GetDateTime(0), Text = reader.IsDBNull(1) ? null : reader.GetString(1) });
            manager.CloseConnection();
            return records.ToArray();
        }
    }

    public partial class FormManager
    {

        /// <summary>The meta-field of that name of that meta-object, or null.</summary>
        public Pridavex.Model.Interaction.Field FindMetaField(string objectName, string fieldName)
        {
            MetaObjectType metaObject = metaObjects.Find(objectName);
            return metaObject == null ? null : metaObject.Items.FirstOrDefault(f => string.Equals(f.name, fieldName, System.StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class ApplicationBase
    {

        /// <summary>Whether the signed-in role may open that screen of the menu.</summary>
        protected bool GetFuncAccess(int funcListId)
        {
            if (hermes.HermesHeader.IsMasterAdmin)
                return true;
            var manager = new Hermes.DataManager(hermes.HermesHeader.ConnString);
            manager.AddParameter("@roleId", SqlDbType.Int, ParameterDirection.Input, 4, hermes.HermesHeader.RoleID);
            manager.AddParameter("@funcListId", SqlDbType.Int, ParameterDirection.Input, 4, funcListId);
            object count = manager.ExecuteScalar("SELECT COUNT(*) FROM dbo.roleFuncAccess WHERE roleId = @roleId AND funcListId = @funcListId", CommandType.Text);
            manager.CloseConnection();
            return System.Convert.ToInt32(count) > 0;
        }
    }
}

namespace Hermes
{
    public static partial class ReadDataLists
    {

        /// <summary>The partition's procedures an email reader may map a received mail with: (name, id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListReceiptMap(hermes message, string partitionId)
        {
            return ReadDataListRefID(message, partitionId, "kasadmin.KProc");
        }

        /// <summary>The partition's procedures an email reader may check a received mail for a duplicate with: (name, id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListReceiptDup(hermes message, string partitionId)
        {
            return ReadDataListRefID(message, partitionId, "kasadmin.KProc");
        }


        /// <summary>The procedure variables a policy sets (a policy-variable table): (ref, variable id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListKVarAssoc(hermes message, string table, decimal policyId, decimal partitionId)
        {
            return Read(message, "SELECT ref, kProcVarFK FROM " + table + " WHERE partitionId = @PartitionID AND sdPolicyFK = @policy ORDER BY ref", m =>
            {
                m.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, partitionId);
                m.AddParameter("@policy", SqlDbType.Decimal, ParameterDirection.Input, 26, policyId);
            });
        }

        /// <summary>The partition's machine groups: (name, guid).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListMachineGroups(hermes message, string partitionId)
        {
            return Read(message, "SELECT groupName, machGroupGuid FROM dbo.machGroup WHERE partitionId = @PartitionID ORDER BY groupName", m => Partition(m, partitionId));
        }

        /// <summary>The machine groups a desk's policies are assigned to: (machine group guid, OS type).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListAssignedPoliciesByServDesk(hermes message, string partitionId, string deskId)
        {
            return Read(message, "SELECT sdMachineGroupFK, osType FROM kasadmin.SDPolicyAssoc WHERE partitionId = @PartitionID AND orgServDeskDefnFK = @desk AND sdMachineGroupFK IS NOT NULL",
                m => { Partition(m, partitionId); m.AddParameter("@desk", SqlDbType.Decimal, ParameterDirection.Input, 26, decimal.Parse(deskId, CultureInfo.InvariantCulture)); });
        }

        /// <summary>The organizations and organization types a desk's policies are assigned to: (organization id, organization type id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListAssignedPoliciesByServDesk2(hermes message, string partitionId, string deskId)
        {
            return Read(message, "SELECT organizationFK, orgType FROM kasadmin.SDPolicyAssoc WHERE partitionId = @PartitionID AND orgServDeskDefnFK = @desk",
                m => { Partition(m, partitionId); m.AddParameter("@desk", SqlDbType.Decimal, ParameterDirection.Input, 26, decimal.Parse(deskId, CultureInfo.InvariantCulture)); });
        }

        /// <summary>The holidays of the partition's covered hours: (ref, date as the plug-in's culture writes it).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListHolidayDateList(hermes message, string partitionId)
        {
            var list = new Pridavex.Model.Interaction.LIST();
            var manager = new DataManager(message.HermesHeader.ConnString);
            Partition(manager, partitionId);
            using (System.Data.SqlClient.SqlDataReader reader = manager.ExecuteDataReader("SELECT ref, holidayDate FROM kasadmin.SDHoursHoliday WHERE partitionId = @PartitionID AND holidayDate IS NOT NULL", CommandType.Text))
                while (reader.Read())
                    list.AddItem(reader.GetString(0), reader.GetDateTime(1).ToString());
            manager.CloseConnection();
            return list;
        }

    }
}
