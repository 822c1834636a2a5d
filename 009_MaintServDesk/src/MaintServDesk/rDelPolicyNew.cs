namespace MaintServDesk
{
    using Pridavex;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.Application;
    using Pridavex.Model.Interaction;
    using Pridavex.Model.ServiceDesk;
    using Pridavex.ServiceDesk;
    using ServiceDesk.Common;

    /// <summary>
    /// rDelPolicy - delete Policies.
    /// </summary>
    public class rDelPolicyNew : WindowlessBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public rDelPolicyNew()
            : base("rDelPolicy.xml")
        {
        }       
    }
}
