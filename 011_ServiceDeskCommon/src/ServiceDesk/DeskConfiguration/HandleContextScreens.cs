using System;
using System.Linq;
using Hermes;
using Pridavex.AppFoundation;
using Pridavex.Model.Interaction;
using ServiceDesk.DeskConfiguration;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common
{
    /// <summary>
    /// Task that builds the context screen files
    /// </summary>
    public class HandleContextScreens : TransactionGenericBase
    {
        #region Private Members

        /// <summary>
        /// Set when the request asks for every partition rather than one partition, desk and role.
        /// </summary>
        bool bAll = false;  // Is the request all desks?
        decimal PartitionId;
        decimal DeskId;
        decimal RoleId;

        #endregion

        /// <summary>
        /// Initialize the task
        /// </summary>
        /// <returns>Boolean success of the function</returns>
        public override bool Initialize()
        {
            // Check if Data is 'All'
            if (hermes.MTTransaction.Request.Data.Equals("All"))
            {
                bAll = true;
                // PartitionId and RoleId are not set in this branch; Process reads partitions from
                // the data store instead.
                DeskId = -1;
            }
            else
            {
                bAll = false;

                // This is in the format of 'partitionid|deskid|roleid'
                // Breakout the partition id
                var ca = hermes.MTTransaction.Request.Data.Split('|');
                PartitionId = decimal.Parse(ca[0]);
                DeskId = decimal.Parse(ca[1]);
                if (ca.Count() > 2)
                {
                    RoleId = decimal.Parse(ca[2]);
                }
                else
                {
                    RoleId = -1;
                }
            }

            return base.Initialize();
        }

        /// <summary>
        /// Builds the context screens for the requested desks and roles
        /// </summary>
        /// <returns>Boolean Success of the function</returns>
        public override bool Process()
        {
            try
            {
                if (bAll)
                {
                    // Get all Partitions with desks
                    DataObject dtAll = ServiceDesk.Common.DataAccess.Desks.DesksDataProvider.GetPartitionsWithDesks();

                    if (dtAll != null)
                    {
                        // Get the desks for each Partition
                        foreach (DataRecord par in dtAll.DataRecord)
                        {
                            var parId = par.FindValue<decimal>("partitionId", -1);

                            // Create a context screen for each desk for each role
                            ContextScreenXml cxml = new ContextScreenXml(parId, -1, -1);
                        }
                    }
                }
                else
                {
                    // Create a context screen for each desk for each role
                    ContextScreenXml cxml = new ContextScreenXml(PartitionId, DeskId, RoleId);
                }
            }
            catch (Exception e)
            {
                // In the "All" case PartitionId is still its default, so the log entry does not
                // name the failing partition.
                CommonFunctions.LogException(PartitionId, e, "Error HandleContextScreen");
                // Failures are logged, and the task still reports success.
                return true;
            }

            return true;
        }
    }
}
