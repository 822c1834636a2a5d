/*
 * Adjusts the email status view before it is returned. For partitions other than 1 it collapses
 * the "logSection" on the context screen's second tab. The response is pointed at this conduit and
 * plugin with class GetEmailData, so that class handles the view's data requests. The log list is
 * filtered to entries from the start of today. The status object disables the enable or disable
 * controller, based on whether the email reader event is present.
 */
using System;
using System.Xml;
using System.Data.SqlClient;

using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;

namespace MaintServDesk
{
    /// <summary>
    ///   Override to provide GetEmailView functionality
    /// </summary>
    public class GetEmailView : GetView
    {
        #region Protected Overrides

        /// <summary>
        ///   Collapse the log section of the context screen
        /// </summary>
        /// <param name = "host"></param>
        /// <param name = "viewDoc"></param>
        /// <returns></returns>
        protected override ViewComponent GetContextScreen(ViewDocument viewDoc, IFilterParameterHost host)
        {
            ViewComponent screen = base.GetContextScreen(viewDoc, host);
            // The section is reached through the first item of the second tab, so the screen
            // definition must keep "logSection" there.
            if (PartitionID != 1 && screen != null)
            {
                ViewContextScreen viewContextScreen = screen as ViewContextScreen;
                ((ViewComponent)viewContextScreen.Selection.Tabstrip.Tabs[1].Items[0]).Find<ViewSectionContainer>("logSection").collapsed = true;
                ((ViewComponent)viewContextScreen.Selection.Tabstrip.Tabs[1].Items[0]).Find<ViewSectionContainer>("logSection").collapsedSpecified = true;
                ((ViewComponent)viewContextScreen.Selection.Tabstrip.Tabs[1].Items[0]).Find<ViewSectionContainer>("logSection").border = false;
                ((ViewComponent)viewContextScreen.Selection.Tabstrip.Tabs[1].Items[0]).Find<ViewSectionContainer>("logSection").borderSpecified = true;
                ((ViewComponent)viewContextScreen.Selection.Tabstrip.Tabs[1].Items[0]).Find<ViewSectionContainer>("logSection").title = "";

                screen = viewContextScreen; 
            }
            

            return screen;
        }

        /// <summary>
        ///   Insert our conduit/plugin (MTM) and adjust the Log filter to today
        /// </summary>
        /// <param name = "response"></param>
        /// <returns></returns>
        protected override ViewResponse OnGetResponse(ViewResponse response)
        {
            // With className "GetEmailData", the data requests for this view are handled by the
            // GetEmailData class in this conduit and plugin.
            response.conduit = this.hermes.MTTransaction.Conduit;
            response.plugin = this.hermes.MTTransaction.Plugin;
            response.className = "GetEmailData";

            foreach (AbstractMetaObject item in response.Items)
            {
                MetaObjectType type = item as MetaObjectType;
                if (type != null)
                {

                    if (type.name.Equals("vbo_SDMailLog_List"))
                    {
                        FilterSpecification filterSpecification = new FilterSpecification();
                        filterSpecification.fieldName = "timestamp";
                        filterSpecification.comparison = KS_FILTER_COMPARISON.GREATER_THAN_OR_EQUAL_TO;
                        // DateTime.Now.Date is local midnight, so a request made at 14:30 filters
                        // from 00:00 of the same day, written with the local offset.
                        filterSpecification.Value.Add(XmlConvert.ToString(DateTime.Now.Date, XmlDateTimeSerializationMode.Local));
                        type.FilterSpecification.Add(filterSpecification);
                    }
                    else if (type.name.Equals("vbo_SDMailStatus_General"))
                    {
                        int eventId = 0;
                        // The event is looked up in partition 1 by the description that
                        // rAddEmailDefnNew gives it. A nonzero EventID disables "rEnableEmail"; a
                        // missing event disables "rDisableEmail". Only the first controller with
                        // that name is changed.
                        DataRecord dataRecord = CommonDataProvider.GetHermesEvent(1, CommonStrings.EmailReaderDescription);
                        if(dataRecord != null)
                        {
                            eventId = dataRecord.FindValue("EventID", 0);
                        }
                        string controllerName = eventId != 0 ? "rEnableEmail" : "rDisableEmail"; 
                        foreach (Controller controller in type.Items1)
                        {
                            InteractionController interactionController = (InteractionController)controller;
                            if (interactionController.name.Equals(controllerName))
                            {
                                interactionController.enabled = false; 
                                break; 
                                
                            }
                        }
                    }
                }
            }
            return response;
        }
        #endregion
    }
}
