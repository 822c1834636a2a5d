/*
 * Lists the export files that can be imported. For each of three export types it reads that type's
 * export directory and returns a DataObject named after the type, holding one record per file.
 * Each record has a single FileName field holding the file name without its extension. All three
 * objects go under the first record of the response, which GetResponse logs and returns.
 */
using System;
using System.IO;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace Pridavex.ServiceDesk
{
    public class ImportData : GetData
    {
        private DataObject response;

        protected override object GetResponse()
        {
            LogRequestResponse(Request, response);

            return response;
        }

        /// <summary>
        /// Builds the list for one export type; the object's name is the same string ImportView
        /// uses for that type's meta object.
        /// </summary>
        private DataObject GetFiles(ExportType exportType)
        {
            var dataObject = new DataObject
            {
                name = exportType.ToString()
            };
            // Fetching the directory creates it if it is missing, so an export type with no files
            // gives an empty list rather than failing.
            var dirInfo = ExportHelper.GetExportDirectory(exportType);
            // Lists only the top level of the directory and includes every file, whatever its
            // extension.
            var fileInfos = dirInfo.GetFiles();

            if (fileInfos != null)
            {
                foreach (var fileInfo in fileInfos)
                {
                    var dataRecord = new DataRecord();
                    var dataField = new DataField
                    {
                        name = "FileName"
                    };
                    dataField.FieldValue.Add(new FieldValue
                    {
                        value = Path.GetFileNameWithoutExtension(fileInfo.Name)
                    });
                    dataRecord.Items.Add(dataField);

                    dataObject.DataRecord.Add(dataRecord);
                }
            }

            return dataObject;
        }

        public override bool Process()
        {
            response = new DataObject();
            // The single record is created up front so the three lists can be added to its Items.
            response.DataRecord.Add(new DataRecord());
            var sortSpecification = new SortSpecification
            {
                sortField = "FileName",
                sortOrder = KS_GLOBAL_SORT_ORDER.ASCENDING
            };

            try
            {
                // The lists are added in the order service desks, procedures, tickets.
                response.DataRecord[0].Items.Add(GetFiles(ExportType.ServiceDesks));
                response.DataRecord[0].Items.Add(GetFiles(ExportType.Procedures));
                response.DataRecord[0].Items.Add(GetFiles(ExportType.Tickets));
            }
            catch (Exception ex)
            {
                var request = (ViewRequest)Request;
                // The full exception is logged with the view name and then rethrown.
                AddSystemError(string.Format("Error retrieving data for view name '{0}' : {1}",
                    request.viewName, ex), "ImportData.Process");
                throw;
            }

            return true;
        }
    }
}
