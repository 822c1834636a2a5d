// Stand-in for the platform (continued), as the module setup and desk maintenance plug-ins of 009 call it:
// the response a windowless plug-in starts from (GenerateResponse), the role's access to a screen of the
// platform's menu (GetFuncAccess: a master admin reaches every screen, another role those of
// dbo.roleFuncAccess), the screen a response sends the user to (redirectFuncListID), a message map loaded
// from a file the plug-in read itself (LoadMessageMap), and the procedure lists of the desk dialogs.
using System.Data;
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
        /// <summary>The plug-in's response for that request, with an interactive interface of its own.</summary>
        public Response GenerateResponse(Request request)
        {
            return GenerateResponseCommon(request);
        }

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
        /// <summary>The partition's procedures a desk may notify with: (name, id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListNotification(hermes message, string partitionId)
        {
            return Read(message, "SELECT ref, id FROM kasadmin.KProc WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The partition's procedures a goal may run: (name, id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListGoalKProc(hermes message, string partitionId)
        {
            return Read(message, "SELECT ref, id FROM kasadmin.KProc WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }
    }
}
