namespace MaintServDesk
{
    using Pridavex;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.Application;
    using Pridavex.Model.Interaction;
    using Pridavex.ServiceDesk;

    /// <summary>
    /// rChgPolicy - change a policy in a service desk.
    /// </summary>
    public class rChgPolicyNew : PoliciesBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public rChgPolicyNew()
            : base("rChgPolicy.xml")
        {
        }
    }
}
