using System;
using System.Collections.Generic;

using System.IO;

using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model.ViewDefinition;

using Hermes;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Export the Tickets from this view (provided they are all from the same Service Desk)
    /// </summary>
    public class rExportTickets : ApplicationBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public rExportTickets()
            : base("rExportTree.xml")
        {
        }

        #endregion

        #region Overridden Protected Methods

        /// <summary>
        /// Checks that the marked tickets come from one Service Desk and exports them.
        /// </summary>
        protected override void OnStart()
        {
            // The base start-up runs first so that the request and the marked objects are
            // available.
            base.OnStart();

            #region Check View all one ServiceDesk
            // The constructor could determine whether we should do this based on the 
            // View called (subscription could work on any view) 
            // but that would be better managed by the calling XML LAYOUT
            if (this.InteractionDialogRequest.MarkedObjects.Count != 0)
            {
                // Only the first marked object's view is checked, and it is taken to be the ticket
                // list being exported.
                string activeView = this.InteractionDialogRequest.MarkedObjects[0].objectName;

                FilterParameterHost filterHost = new FilterParameterHost(this);
                FilterInstance filter = ViewDocument.GetAdminFilter(filterHost, activeView);
                // If the view has no admin filter, there is no way to prove the tickets all belong
                // to one Service Desk, so the export is refused with the same message.
                if (filter == null)
                {
                    base.SetComplete();
                    this.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.RESPONSE_MESSAGE;
                    this.InteractionDialogResponse.responseMessage = base.GetMessage("HomogeneousExport");
                    return;
                }

                foreach (FieldInstance field in filter.Field)
                {
                    if (field.name.Equals("ServiceDeskName", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The export is allowed only when the ServiceDeskName filter holds exactly
                        // one value; zero or several values are rejected.
                        if (field.Value.Length != 1)
                        {
                            base.SetComplete();
                            this.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.RESPONSE_MESSAGE;
                            this.InteractionDialogResponse.responseMessage = base.GetMessage("HomogeneousExport");
                            return;
                        }
                    }
                }
            }
            #endregion
            #region Check total ticket count

            // MarkedObjects[0] is read only when there is a marked object; an empty marked list
            // is treated the same as no marked tickets.
            string[] keiTicketRefs = this.InteractionDialogRequest.MarkedObjects.Count != 0
                ? base.GetMarkedItems(this.InteractionDialogRequest.MarkedObjects[0].objectName)
                : null;
            if (keiTicketRefs != null && keiTicketRefs.Length > 0)
            {
                //check for existence of $MANAGED_FILES/UserName
                DirectoryInfo managedDir = new DirectoryInfo(Path.Combine(Hermes.Util.GetPathWebManagedFiles(), this.UserName));
                if (!managedDir.Exists)
                {
                    managedDir.Create();
                }

                // if more than 5 tickets, send to a message queue transaction
                FileInfo ticketExportFile = new FileInfo(Path.Combine(managedDir.FullName, string.Format("TicketExport-{0}.xml", DateTime.Now.ToString("yyyyMMdd-HHmmss"))));

                // More than five tickets are exported in the background. Five or fewer are written
                // synchronously, and the file is offered for download straight away.
                if (keiTicketRefs.Length > 5)
                {
                    ExportDetail submitRequest = new ExportDetail();
                    // NOT ANY of the following complies with results of normal Pridavex URI to retrieve the files 
                    submitRequest.Url = string.Format("{0}/{1}", this.UserName, ticketExportFile.Name);
                    // From KEIWS_MSMQ.exe this is resolved using Util.GetPathWebManagedFiles() 
                    // so just need the file name
                    submitRequest.FileName = ticketExportFile.FullName;
                    // The per-user folder is created first so that the background writer has a
                    // destination under the managed files root.
                    submitRequest.TicketIDs = keiTicketRefs;

                    // Message Queue Transactions can be simulated on the main thread using the construct.  However style is normally one way and should be one way.
                    // keiws\server\MATrans.cs 
                    base.SendMessageOneWay(submitRequest, hermes.MTTransaction.Conduit, "Pridavex.ServiceDesk.Core", "rImportIncidents");

                    // The user only gets a message here; the file appears later under the name set
                    // in ticketExportFile.
                    base.SetComplete();
                    base.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.RESPONSE_MESSAGE;
                    base.InteractionDialogResponse.responseMessage = base.GetMessage("BackgroundExport");
                    return;
                }

                // Synchronous export logic is rImportPlugin which implements rImportTickets
                rImportIncidents import = new rImportIncidents(this);
                import.ExportTickets(ticketExportFile.FullName, keiTicketRefs);

                base.SetComplete();
                // The download path must match the managed folder and file name the export was
                // written to.
                base.InteractionDialogResponse.downloadFilePath = string.Format("/ManagedFiles/{0}/{1}", this.UserName, ticketExportFile.Name);
                base.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.RESPONSE_SUCCESS;
            }
            #endregion
        }
        #endregion
    }
}
