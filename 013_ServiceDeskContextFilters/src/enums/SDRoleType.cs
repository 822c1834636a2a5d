namespace ServiceDesk.ContextFilters.enums
{
    public enum SDRoleType
    {
        /// <summary>
        /// The numbers are explicit, so reordering or inserting members leaves the existing values
        /// unchanged.
        /// </summary>
        None = 0,
        /// <summary>
        /// A partner user whose role is neither desk admin nor technician: the role-type lookup
        /// gives 0 for it, as for None.
        /// </summary>
        Partner = 0,
        SDAdmin = 100,
        SDTechnician = 101
    }
}
