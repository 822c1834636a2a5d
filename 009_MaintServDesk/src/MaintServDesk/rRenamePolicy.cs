namespace MaintServDesk
{
    using Hermes;
    using Pridavex.AppFoundation.DocumentEngine;
    using ServiceDesk.Common;

    /////<summary>
    /////rRenamePolicy - rename a policy managed by a service desk.
    /////</summary>
    public class rRenamePolicy : PoliciesBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public rRenamePolicy()
            : base("rRenamePolicy.xml")
        {
        }        
    }
}
