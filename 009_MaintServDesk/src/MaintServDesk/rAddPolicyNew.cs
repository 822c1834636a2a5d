namespace MaintServDesk
{
    using Pridavex.Model.Interaction;

    /// <summary>
    /// rAddPolicy - add a Policy to a service desk.
    /// </summary>
    public class rAddPolicyNew : PoliciesBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public rAddPolicyNew()
            : base("rAddPolicy.xml")
        {
        }
    }
}
