/*
 * Backs a wizard screen whose dialog comes from Testing\ServDeskWizard.xml. Six lookup fields are
 * each read from a fixed kasadmin table through ReadDataListRefID for the current partition,
 * admin_group_name comes from the admin group list, and every other field falls back to
 * WizardBase. Because the class derives from WizardBase rather than ServiceDeskDefnBase, these
 * lists are not filtered by service desk.
 */
using System;
using System.Linq;


using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Application;

using ServiceDesk.Common;

namespace MaintServDesk
{
    public class rServDeskWizard : WizardBase
    {
        /// <summary>
        /// The dialog path is fixed; no constructor accepts another file.
        /// </summary>
        public rServDeskWizard()
            : base(@"Testing\ServDeskWizard.xml")
        {
        }
        /// <summary>
        /// Reads a list of data from the data source. 
        /// </summary>
        /// <param name="fieldName">Name of field being read</param>
        /// <param name="sDataSourceName">Name of the data source</param>
        /// <param name="dataSourceNameColumn">Name column of the data source</param>
        /// <param name="dataSourceValueColumn">Value column of the data source</param>
        /// <param name="currentValue">Currently selected value</param>
        /// <returns>The list of items for the field</returns>

        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, 
            string dataSourceValueColumn, ref string currentValue)
        {
            string template = this.GetValueFromUpdatedFieldCollection("template");
            LIST theDataList;
            // Field names match case-sensitively, and these branches leave currentValue untouched,
            // so no name-to-value swap happens here.
            if(fieldName.Equals("status"))
            {
                theDataList = new LIST();
                theDataList = Hermes.ReadDataLists.ReadDataListRefID(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDStatus");
                return theDataList;
            }
            else if (fieldName.Equals("priority"))
            {
                theDataList = new LIST();
                theDataList = Hermes.ReadDataLists.ReadDataListRefID(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDPriority");
                return theDataList;
            }
            else if (fieldName.Equals("severity"))
                {
                    theDataList = new LIST();
                    theDataList = Hermes.ReadDataLists.ReadDataListRefID(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDSeverity");
                    return theDataList;
                }
            else if (fieldName.Equals("category"))
            {
                theDataList = new LIST();
                theDataList = Hermes.ReadDataLists.ReadDataListRefID(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDCategory");
                return theDataList;
            }
            else if (fieldName.Equals("stage"))
            {
                theDataList = new LIST();
                theDataList = Hermes.ReadDataLists.ReadDataListRefID(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDStage");
                return theDataList;
            }
            else if (fieldName.Equals("resolution"))
            {
                theDataList = new LIST();
                theDataList = Hermes.ReadDataLists.ReadDataListRefID(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDSolutionType");
                return theDataList;
            }

            else if (fieldName == "admin_group_name")
            {
                theDataList = new LIST();
                theDataList = Hermes.ReadDataLists.ReadDataListAdminGroupNameID(hermes);
                return theDataList;
            }

            // Unmatched fields go to WizardBase together with the data-source and column names,
            // which the branches above ignore.
            return base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
        }

    } // rServDeskWizard
} // namespace MaintServDesk
