namespace MaintServDesk
{
    using Hermes;
    using Pridavex;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.Application;
    using Pridavex.Model.Interaction;
    using Pridavex.ServiceDesk;
    using Pridavex.ServiceDesk.entities;
    using ServiceDesk.Common;
    using ServiceDesk.Common.CommonViewCode;
    using ServiceDesk.Common.entities;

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
