/*
 * Builds the data for an export view. Process loads the requested view document, then fills one
 * DataObject per child view. The first child fills the response itself, and each later child gets
 * a new object nested under the response's first record. Failures are logged with the view and
 * child names and then rethrown. GetResponse logs the request and returns the object that Process
 * built.
 */
using System;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace Pridavex.ServiceDesk
{
    public class ExportData : GetData
    {
        /// <summary>
        /// Set by Process, so GetResponse only has something to return after Process has run.
        /// </summary>
        private DataObject response;

        protected override object GetResponse()
        {
            LogRequestResponse(Request, response);

            return response;
        }

        public override bool Process()
        {
            var request = (DataRequest)Request;
            int startRow;
            int pageNumber;
            bool refresh;
            SortSpecification sortSpecification;

            //setup the viewdoc
            ViewDocument viewDocument;
            FilterParameterHost filterParameterHost;
            try
            {
                filterParameterHost = new FilterParameterHost(this);
                response = new DataObject();
                // The view is created for the current role, with filters resolved through this
                // instance.
                viewDocument = ViewDocument.Create(request.viewName, filterParameterHost, CurrentRoleName);
                startRow = 0;
                pageNumber = request.pageNumberSpecified ? request.pageNumber : 1;
                refresh = request.refreshSpecified && request.refresh;
                // The request's sort is used when it has one, and the view's default sort
                // otherwise.
                sortSpecification = request.SortSpecification ?? viewDocument.DefaultSort;
            }
            catch (Exception ex)
            {
                AddSystemError("Error loading view document : " + ex.Message, "ExportData.Process");
                throw;
            }

            // Declared outside the loop so the catch can name the child view that failed.
            ViewDocument childView = null;
            try
            {
                bool firstTime = true;
                var dataObject = response;

                foreach (ViewDocument cView in viewDocument.ChildViews)
                {
                    childView = cView;

                    // With children A, B and C, A fills the response directly, while B and C each
                    // get a new DataObject added to the response's first record, so that record
                    // must exist by then.
                    if (firstTime)
                        firstTime = false;
                    else
                    {
                        dataObject = new DataObject();
                        response.DataRecord[0].Items.Add(dataObject);
                    }
                    dataObject.name = cView.ViewName;

                    // Every child is read from row 0 with the same sort.
                    BuildNewDataObject(dataObject, cView, startRow, 1, sortSpecification, false);
                }
            }
            catch (Exception ex)
            {
                var message = childView != null ?
                    string.Format("Error retrieving data for view name '{0}', child view '{1}'", request.viewName, childView.ViewName) :
                    string.Format("Error retrieving data for view name '{0}'", request.viewName);
                // The whole exception, including its stack trace, goes into the log rather than
                // just its message.
                AddSystemError(message + " : " + ex, "ExportData.Process");
                throw;
            }

            return true;
        }
    }
}
