using Pridavex.Model.Interaction;
using Pridavex.Application;

using Hermes;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Imports a Service Desk Template file.
    /// </summary>
    public class rImportServiceDesk : ImportBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public rImportServiceDesk() : base(ExportType.ServiceDesks)
        {
        }
        #endregion
    }
}
