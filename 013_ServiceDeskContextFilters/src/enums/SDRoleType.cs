namespace ServiceDesk.ContextFilters.enums
{
    public enum SDRoleType
    {
        /// <summary>
        /// The numbers are explicit, so reordering or inserting members leaves the existing values
        /// unchanged.
        /// </summary>
        None = 0,
        SDAdmin = 100,
        SDTechnician = 101
    }
}
