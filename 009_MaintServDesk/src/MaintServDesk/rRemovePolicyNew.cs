namespace MaintServDesk
{
    using Hermes;
    using Pridavex;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.Application;
    using Pridavex.Model.Interaction;
    using Pridavex.ServiceDesk;
    using ServiceDesk.Common;

    /// <summary>
    /// rRemovePolicy - remove Policies.
    /// </summary>
    public class rRemovePolicyNew : WindowlessBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public rRemovePolicyNew()
            : base("rRemovePolicy.xml")
        {
        }
    }
}
