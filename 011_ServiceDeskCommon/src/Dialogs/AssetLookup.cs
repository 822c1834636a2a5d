/*
 * Dialog for picking an asset. On start it marks the organization passed in as chosenOrg, and the
 * grid handler later reads that mark to limit assets to that organization. It also either stores
 * the current primary contact or collapses the override section. Save hands the marked asset id
 * and the override choice back to the caller.
 */
using System;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Asset;

namespace ServiceDesk.Common.Dialogs {
    public class AssetLookup : DialogPage {
        public AssetLookup() {
            DialogFileName = @"ServiceDesk\Common\Dialogs\xml\AssetLookupDialogScreen.xml";
        }

        protected override void Dialog_Start() {
            try {
                var orgId = InteractiveObjects.FindValue<string>("chosenOrg");
                if (!string.IsNullOrEmpty(orgId)) {
                    var markedObj = new MarkedObject {objectName = "chosenOrg", selectionMode = KS_SELECTION_MODES.selected};
                    markedObj.ID.Add(orgId);
                    MarkedObjects.Add(markedObj);
                }
                // Only the exact string "Y" counts as having a primary contact; a missing or any
                // other value collapses the override section.
                var hasPrimaryContact = InteractiveObjects.FindValue<string>("hasPrimaryContact") == "Y";
                if (hasPrimaryContact)
                {
                    var currentPC = InteractiveObjects.FindValue<string>("currentPrimaryContact");
                    // The contact is stored only when non-empty, so the form field stays absent
                    // otherwise.
                    if (!string.IsNullOrEmpty(currentPC)) {
                        RootDataRecord.Add("currentPrimaryContact", currentPC);
                    }
                }
                else
                {
                    SectionVisibilty("overrideSection", false, "");
                }
                // Called last, after the marked org and root record values are in place.
                base.Dialog_Start();
            }
            catch (Exception ex) { AddSystemError(ex); }
        }

        [DataRequestHandler("AssetsGrid", DataRequestType.GetData)]
        DataObject AssetsDataHandler(DataRequest value) {
            // With no chosenOrg mark, whatever the helper returns for a missing mark is passed on
            // as the org filter.
            var selectedOrgStr = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("chosenOrg"));
            var obj = AssetDataProvider.GetAssets(value, PartitionId, hermes.HermesHeader.AppSessionId, selectedOrgStr);
            obj.name = "AssetsGrid";
            return obj;
        }

        /// <summary>
        /// A hidden section is collapsed and drawn without a border; a shown one is expanded with a
        /// border. The Specified flags are set so the collapsed and border values are emitted.
        /// </summary>
        void SectionVisibilty(string sectionName, bool isVisible, string title)
        {
            var sectionCon = Controls.Find<ViewSectionContainer>(sectionName);
            sectionCon.collapsedSpecified = true;
            sectionCon.borderSpecified = true;
            sectionCon.title = title;
            sectionCon.collapsed = !isVisible;
            sectionCon.border = isVisible;
        }

        [InteractionControllerHandler("Save")]
        void HandleSave() {
            try {
                var assetId = CommonFunctions.GetIdFromMarkedObject(MarkedObjects.Find("AssetsGrid"));
                // When the field is absent the override defaults to Y, so with the section
                // collapsed the current primary contact counts as overridden.
                var overridePC = RootDataRecord.FindValue<string>("overrideCurrentPrimaryContact", "Y") == "Y";
                InteractiveObjects.Add("chosenAsset", assetId);
                InteractiveObjects.Add("overrideCurrentPrimaryContact", overridePC);
                SetInteractionResponse(KS_RESPONSE_CODES.selected, false, true);
            }
            catch (Exception ex) { AddSystemError(ex); }
        }
    }
}
