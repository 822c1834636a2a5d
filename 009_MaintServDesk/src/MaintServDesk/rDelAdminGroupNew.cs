using System;
using Pridavex.Application;

namespace MaintServDesk
{
    /// <summary>
    /// This performs all of the logic for the Remove Admin Group New form.
    /// </summary>
    public class rDelAdminGroupNew : WindowlessBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public rDelAdminGroupNew()
            : base("rDelAdminGroup.xml")
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Translate field values.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The value.</param>
        /// <returns>The converted field value.</returns>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals("serv_desk_ref"))
            {
                // Only the first marked desk is used; an empty selection yields an empty name.
                string[] servDeskName = GetMarkedItems("vbo_OrgServDeskDefns_List");
                string sServDeskName = servDeskName.Length > 0 ? servDeskName[0] : string.Empty;
                return sServDeskName;
            }
            else if (fieldName.Equals("permission_ref"))
            {
                // The marked admin group name is passed directly as the permission ref.
                string[] AdminGroupName = GetMarkedItems("vbo_OrgServDeskDefns_AssocAdminGroups");
                string sAdminGroupName = AdminGroupName.Length > 0 ? AdminGroupName[0] : string.Empty;
                return sAdminGroupName;
            }
            else
            {
                return base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }
        #endregion
    }
}
