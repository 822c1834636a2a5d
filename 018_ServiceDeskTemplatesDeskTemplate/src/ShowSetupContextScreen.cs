/*
 * Sets up the desk setup context page for the current partition. After the page XML loads, it
 * reads the partition's setup record and disables each create button whose template is already
 * marked as added. The same record is also returned as the ServDeskSetup data object. Both paths
 * look up the record through DeskTemplatesDataProvider using the page's PartitionId.
 */
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Templates.DeskTemplates;

namespace ServiceDesk.Templates.DeskTemplates.ContextScreens
{
    public class ShowSetupContextScreen : ContextPage
	{
	    protected override void XmlFile_Loaded()
	    {
	        base.XmlFile_Loaded();
	        DataRecord setupredord = DeskTemplatesDataProvider.IsTemplateCreated(PartitionId);
	        // When no record is returned, the button states set by the page XML stay as they are.
	        if (setupredord != null)
	        {
	            // Only the exact value "Y" counts as added. A missing field falls back to the
	            // empty default, which leaves that template's button enabled.
	            bool IsCustomerServiceBasicAdded = setupredord.FindValue("statCustomerServiceBasic", "") == "Y";
	            bool IsCustomerServiceAutomationAdded = setupredord.FindValue("statCustomerServiceAutomation", "") == "Y";
	            bool IsIncidentAdded = setupredord.FindValue("statIncident", "") == "Y";
	            bool IsProblemAdded = setupredord.FindValue("statProblem", "") == "Y";
	            bool IsChangeRequestAdded = setupredord.FindValue("statChangeRequest", "") == "Y";
	            bool IsKnowledgeBaseAdded = setupredord.FindValue("statKnowledgeBase", "") == "Y";

	            MetaObjectType setup = MetaObjects.Find<MetaObjectType>("ServDeskSetup");
	            // Controls are matched by name, and any control not named in the switch keeps its
	            // current enabled state.
	            foreach (Controller control in setup.Items1)
	            {
	                switch (control.name)
	                {
	                    // Each button's enabled flag is the inverse of its status flag. For
	                    // example, statCustomerServiceBasic equal to "Y" disables
	                    // btnCreateCSBasic, and any other value enables it.
	                    case "btnCreateCSBasic": if (!IsCustomerServiceBasicAdded) { control.enabled = true; } else { control.enabled = false; } break;
	                    case "btnCreateCSAuto": if (!IsCustomerServiceAutomationAdded) { control.enabled = true; } else { control.enabled = false; } break;
	                    case "btnCreateTicketing": if (!IsIncidentAdded) { control.enabled = true; } else { control.enabled = false; } break;
	                    case "btnCreateProblem": if (!IsProblemAdded) { control.enabled = true; } else { control.enabled = false; } break;
	                    case "btnCreateChangeRequest": if (!IsChangeRequestAdded) { control.enabled = true; } else { control.enabled = false; } break;
	                    case "btnCreateKB": if (!IsKnowledgeBaseAdded) { control.enabled = true; } else { control.enabled = false; } break;
	                }
	            }
	        }
	    }

        /// <summary>
        /// Answers LoadData requests for ServDeskSetup with a data object that holds the one record
        /// returned for this partition.
        /// </summary>
        [DataRequestHandler("ServDeskSetup", DataRequestType.LoadData)]
        private DataObject ServDeskSetupLoadDataHandler(DataRequest value)
        {
            var result = new DataObject { name = "ServDeskSetup" };
            var dataRecord = DeskTemplatesDataProvider.IsTemplateCreated(PartitionId);
            result.DataRecord.Add(dataRecord);
            return result;
        }
	}
}
