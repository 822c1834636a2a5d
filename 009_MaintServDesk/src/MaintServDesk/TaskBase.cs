using System;
using System.Data;
using Pridavex.Application;
using Pridavex.Model.ServiceDesk;
using Pridavex.ServiceDesk;
using ServiceDesk.Common;

namespace MaintServDesk
{
    /// <summary>
    /// Base of the task note dialogs: the desk the marked task or ticket belongs to (ServiceDeskID, given by
    /// the dialog), its definition, the ticket the note goes to, and the role's rights on the hours worked and
    /// the note time of that desk.
    /// </summary>
    public abstract class TaskBase : ApplicationBase
    {
        private ServiceDeskDefinition serviceDesk;

        /// <summary>The number of the ticket the note is added to.</summary>
        protected string sCurrentIncidentNo;

        protected TaskBase(string dialogFileName)
            : base(dialogFileName)
        {
        }

        /// <summary>The id of the desk the task belongs to.</summary>
        protected abstract decimal ServiceDeskID { get; }

        /// <summary>The definition of the task's desk, read once.</summary>
        protected ServiceDeskDefinition ServiceDesk
        {
            get
            {
                if (serviceDesk == null)
                    serviceDesk = new rGetServiceDeskDefinition(this).GetServiceDeskDefinition(ServiceDeskID);
                return serviceDesk;
            }
        }

        /// <summary>The web folder of the ticket's attachments (the rich text note's images go there).</summary>
        protected string AttachmentDirectory
        {
            get
            {
                var incidentDir = new IncidentDirectory(sCurrentIncidentNo, SessionID, PartitionID, UserID.ToString());
                System.IO.DirectoryInfo created = incidentDir.Directory;
                return incidentDir.Url;
            }
        }

        /// <summary>The role's right on the hours worked of a note (field permission NumHoursWorked).</summary>
        protected AccessType HoursWorkedRolePermissionInfo
        {
            get { return RolePermission("NumHoursWorked"); }
        }

        /// <summary>The role's right on the time of a note (field permission Note).</summary>
        protected AccessType NoteTimeRolePermissionInfo
        {
            get { return RolePermission("Note"); }
        }

        /// <summary>
        /// The role's code for the field on the desk, as the role screens set it ("2" the clock fills it, "3"
        /// it must be given, else it may be given); without a code for the role, the desk's own setting.
        /// </summary>
        private AccessType RolePermission(string field)
        {
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@desk", SqlDbType.Decimal, ParameterDirection.Input, 26, ServiceDeskID);
            ADODataManager.AddParameter("@role", SqlDbType.Int, ParameterDirection.Input, 0, CurrentRoleID);
            ADODataManager.AddParameter("@field", SqlDbType.NVarChar, ParameterDirection.Input, 100, field);
            object code = ADODataManager.ExecuteScalar(
                "SELECT fp.accessType FROM kasadmin.SDFieldPermission fp INNER JOIN kasadmin.SDRolePermission rp ON rp.id = fp.sdRolePermissionFK " +
                "WHERE rp.orgServDeskDefnFK = @desk AND rp.adminGroupId = @role AND fp.codeRef = @field", CommandType.Text);
            ADODataManager.ClearParameterCache();
            int access;
            if (code == null || code is DBNull)
                access = ServiceDesk == null ? 0 : ServiceDesk.AutoSaveClock ? 2 : ServiceDesk.RequireTime ? 3 : 0;
            else
                access = Convert.ToInt32(code);
            switch (access)
            {
                case 2: return AccessType.Hidden;
                case 3: return AccessType.MustCreate;
                default: return AccessType.Edit;
            }
        }
    }
}
