/*
 * Dialog for choosing an organization, either directly or as part of a staff lookup. When the XML
 * screen loads, the LookupByOrg flag picks the mode. Org mode adds a starts-with filter on orgName
 * to the grid definition. Staff mode stores marked objects for the search kind, the staff filter
 * and an org filter, which the partition default may swap for the root org or clear. The grid
 * handler reads those marks back to choose its query, and Save returns the chosen org's contact,
 * address and region details as a SelectedContact.
 */
using System;
using System.Linq;
using System.Web;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Orgs;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.Models;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.enums;

namespace ServiceDesk.Common.Dialogs
{
    public class OrgLookup : DialogPage
    {
        public OrgLookup()
        {
            DialogFileName = @"ServiceDesk\Common\Dialogs\xml\OrgLookupDialogScreen.xml";
        }

        protected override void XmlFile_Loaded()
        {
            try
            {
                bool orgLookup = false;
                var metaObj = (MetaObjectType)this.MetaObjects.Find("OrgGrid");
                // Only the exact string "true" selects org mode; a missing or any other value
                // leads to staff mode.
                orgLookup = InteractiveObjects.FindValue<string>("LookupByOrg") == "true";
                string orgFilter = InteractiveObjects.FindValue<string>("LookupOrgFilter");
                if (orgLookup)
                {
                    // A null, empty or whitespace-only filter adds nothing to the grid definition.
                    if (orgFilter != null && !string.IsNullOrEmpty(orgFilter.Trim()))
                    {
                        var fvFilter = new FilterSpecification();
                        fvFilter.comparison = KS_FILTER_COMPARISON.startsWith;
                        fvFilter.fieldName = "orgName";
                        fvFilter.Value.Add(orgFilter);
                        metaObj.FilterSpecification.Add(fvFilter);
                    }
                }
                else
                {
                    string staffFilter = InteractiveObjects.FindValue<string>("LookupStaffFilter");
                    // With the root-org default on, a given org reference is replaced by its root
                    // org's reference. With it off, a non-empty staff filter clears the org
                    // filter.
                    bool useRootOrg = DefaultsDataProvider.GetDefaultUseRootOrgForStaff(this.PartitionId);
                    if (useRootOrg == true)
                    {
                        if (!string.IsNullOrEmpty(orgFilter))
                        {
                            orgFilter = OrgsDataProvider.SelectRootOrgRefByOrgRef(orgFilter, this.PartitionId);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(staffFilter))
                        {
                            orgFilter = "";
                        }
                    }
                    // This mark is what OrgDataHandler checks to take the staff path; org mode
                    // never adds it.
                    var markedObj = new MarkedObject();
                    markedObj.ID.Add("Staff");
                    markedObj.objectName = "OrgLookupSearchingFor";
                    MarkedObjects.Add(markedObj);

                    var markedObj3 = new MarkedObject();
                    // The staffFilter mark is added only for a non-empty staff filter.
                    if (!string.IsNullOrEmpty(staffFilter))
                    {
                        markedObj3.ID.Add(staffFilter);
                        markedObj3.objectName = "staffFilter";
                        MarkedObjects.Add(markedObj3);
                    }
                    // An org filter that is empty, or was cleared above, leaves no orgFilter mark.
                    if (!string.IsNullOrEmpty(orgFilter))
                    {
                        var markedObj2 = new MarkedObject();
                        markedObj2.ID.Add(orgFilter);
                        markedObj2.objectName = "orgFilter";
                        MarkedObjects.Add(markedObj2);
                    }

                }
                // Called after the grid filter and marks are set.
                base.XmlFile_Loaded();
            }
            catch (Exception ex) { AddSystemError(ex); }
        }

        [DataRequestHandler("OrgGrid", DataRequestType.GetData)]
        DataObject OrgDataHandler(DataRequest value)
        {
            var returnOrgs = new DataObject();
            // "Staff" leads to the staff query with the org and staff marks and the root-org
            // default. Any other value leads to the org-only query with an empty second argument.
            var orgLookupSearchingFor = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("OrgLookupSearchingFor"));
            if (orgLookupSearchingFor == "Staff")
            {
                var selectedOrg = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("orgFilter"));
                var selectedStaff = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("staffFilter"));
                // The root-org default is read again here rather than carried over from
                // XmlFile_Loaded.
                var useRootOrg = DefaultsDataProvider.GetDefaultUseRootOrgForStaff(this.PartitionId);
                returnOrgs = OrgsDataProvider.SelectOrgs(value, selectedOrg, selectedStaff, this.PartitionId, hermes.HermesHeader.ScopeID, useRootOrg);
            }
            else
            {
                returnOrgs = OrgsDataProvider.SelectOrgs(value, "", this.PartitionId, hermes.HermesHeader.ScopeID);
            }

            returnOrgs.name = "OrgGrid";
            return returnOrgs;
        }

        [InteractionControllerHandler("Save")]
        void HandleSave()
        {
            try
            {
                var orgRef = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("OrgGrid"));

                // With no row marked, the user gets a translated prompt instead of a selection.
                if (string.IsNullOrEmpty(orgRef))
                {
                    SetInteractionResponse(KS_RESPONSE_CODES.displaymessage, false, false,
                        this.TranslateValue("You must select an organization from the list below or choose Cancel."));
                }
                else
                {
                    var org = OrgsDataProvider.SelectOrgByID(orgRef, this.PartitionId);
                    var sc = new SelectedContact();
                    // If the org is not found, an empty SelectedContact is still returned to the
                    // caller.
                    if (org != null)
                    {
                        sc.ContactName = new RefItem();
                        sc.OrgAddress = new OrgAddress();
                        // The contact name is filled only when the row has an OrgStaffID;
                        // otherwise ContactName stays an empty RefItem.
                        if (!string.IsNullOrEmpty(org.FindValue<string>("OrgStaffID", "")))
                        {
                            sc.ContactName.Value = org.FindValue<string>("StaffFullName", "");
                            sc.ContactName.@ref = org.FindValue<string>("REF", "");
                            sc.ContactName.id = org.FindValue<decimal>("OrgStaffID", 0);
                        }

                        sc.Organization = new RefItem();
                        sc.Organization.Value = org.FindValue<string>("OrgName", "");
                        sc.Organization.@ref = org.FindValue<string>("OrgRef", "");
                        sc.Organization.id = org.FindValue<decimal>("OrganizationID", 0);

                        // Phone, email and region are set only when non-empty, so blank values
                        // leave those properties unset.
                        if (!string.IsNullOrEmpty(org.FindValue<string>("PhoneNumber", "")))
                        {
                            sc.PhoneNumber = org.FindValue<string>("PhoneNumber", "");
                        }

                        if (!string.IsNullOrEmpty(org.FindValue<string>("EmailAddress", "")))
                        {
                            sc.EmailAddress = org.FindValue<string>("EmailAddress", "");
                        }

                        // The street becomes a one-element address array; city, state, zip and
                        // country are copied even when empty.
                        sc.OrgAddress.Address = new string[] { org.FindValue<string>("streetLine", "") };
                        sc.OrgAddress.City = org.FindValue<string>("city", "");
                        sc.OrgAddress.State = org.FindValue<string>("usState", "");
                        sc.OrgAddress.Zip = org.FindValue<string>("zipCode", "");
                        sc.OrgAddress.Country = org.FindValue<string>("country", "");

                        if (!string.IsNullOrEmpty(org.FindValue<string>("customerRegion", "")))
                        {
                            sc.CustomerRegion = org.FindValue<string>("customerRegion", "");
                        }
                    }

                    InteractiveObjects.Add("SelectedContact", sc);
                    SetInteractionResponse(KS_RESPONSE_CODES.displaymessage, true, true);
                }
            }
            catch (Exception ex) { AddSystemError(ex); }
        }
    }
}
