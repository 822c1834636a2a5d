using Pridavex.Model.Interaction;

using Hermes;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Imports a Procedure file.
    /// </summary>
    public class rImportProcedures : ImportBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public rImportProcedures() : base(ExportType.Procedures)
        {
        }
        #endregion

    }
}
