using System.Xml;

using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Application;

using Hermes;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// A shared base for imports that loads one export file for each marked item and runs its root
    /// element as a transaction. The ExportType selects both the marked list name and the file
    /// location.
    /// </summary>
    public abstract class ImportBase : WindowlessBase
    {
        #region Static Members

        /// <summary>
        /// Specifies the string value for the action command 
        /// for the application to check a file
        /// </summary>
        public static string UPLOADER_CHECKFILE = "CheckFile";
        /// <summary>
        /// Specifies the name which the plugin uses to locate the uploader
        /// </summary>
        public static string UPLOADER_VIEWCNTRL = "uploader";
        /// <summary>
        /// Specifies the data field name the uploader control uses
        /// </summary>
        public static string UPLOADER_DATAFIELD = "uploaderLocation";

        #endregion

        #region Member Variables

        private ExportType exportType;

        #endregion

        #region Constructor

        internal ImportBase(ExportType exportType) : base(null) 
        {
            this.exportType = exportType;
        }
        #endregion

        #region Overriden Public Methods

        protected override int SaveData()
        {
            // The ExportType name is used as the marked-list name, so the view must be named after
            // the enum member.
            string[] items = GetMarkedItems(exportType.ToString());

            // No marked items means nothing is imported, yet the method still reports success.
            if (items != null)
            {
                // load export files
                foreach (string item in items)
                {
                    string fileName = ExportHelper.GetExportFileName(exportType, item);

                    XmlDocument doc = new XmlDocument();
                    // Files are imported one at a time in marked order, and a load or transaction
                    // failure stops the rest of the batch.
                    doc.Load(fileName);

                    ExecuteTransaction(doc.DocumentElement);
                }
            }
            return 1;
        }
        #endregion
    }
}
