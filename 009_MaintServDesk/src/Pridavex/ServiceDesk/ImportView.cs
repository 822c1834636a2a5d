/*
 * Builds the import screen's view response. It names ImportData as the data class, loads the
 * screen layout from Import.xml under the VSA root, and declares one meta object per export type,
 * each with a FileName key field. The type names and the field match the data objects that
 * ImportData returns. Any failure is logged and rethrown.
 */
using System;
using System.IO;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace Pridavex.ServiceDesk
{
    public class ImportView : GetView
    {
        /// <summary>
        /// Set by Process and then logged and returned by GetResponse.
        /// </summary>
        private ViewResponse response;

        protected override object GetResponse()
        {
            LogRequestResponse(Request, response);

            return response;
        }

        /// <summary>
        /// The meta object's name and its FileName key must match the names ImportData gives its
        /// data objects and fields.
        /// </summary>
        private void AddMetaObject(AbstractMetaObjectCollection metaObjects, ExportType exportType)
        {
            MetaObjectType metaObjectType;
            metaObjectType = new MetaObjectType
            {
                name = exportType.ToString()
            };
            metaObjectType.Items.Add(new KeyField
            {
                name = "FileName",
                caption = "File Name"
            });
            metaObjects.Add(metaObjectType);
        }

        public override bool Process()
        {
            try
            {
                response = new ViewResponse
               {
                   conduit = this.hermes.MTTransaction.Conduit,
                   plugin = this.hermes.MTTransaction.Plugin,
                   className = "ImportData"
               };
                // The screen layout is read from a fixed path under the VSA root, and the response
                // uses it as its control structure.
                var viewContextScreen = ApplicationBase.Deserialize<ViewContextScreen>(Path.Combine(Util.GetPathVSARoot(), @"XML\Form\ServDesk\Import.xml"));
                response.ViewControlStructure.Item = viewContextScreen;

                // Same three types, in the same order, as ImportData.Process.
                AddMetaObject(response.Items, ExportType.ServiceDesks);
                AddMetaObject(response.Items, ExportType.Procedures);
                AddMetaObject(response.Items, ExportType.Tickets);

                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged before the exception is rethrown.
                AddSystemError("Failed to return import view: " + ex.Message, "ImportView.Process");
                throw;
            }
        }
    }
}
