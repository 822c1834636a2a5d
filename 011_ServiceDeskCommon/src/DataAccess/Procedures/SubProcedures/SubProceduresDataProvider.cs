using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Procedures.SubProcedures
{
    /// <summary>
    /// Lookups limited to tree presentation 16 in kasadmin.KProc.
    /// </summary>
    public class SubProceduresDataProvider
    {
        /// <summary>
        /// Get the procedures under subprocedure library
        /// </summary>
        /// <param name="partitionID"></param>
        /// <returns></returns>
        public static DataObject GetSubProcedures(decimal partitionID)
        {
            var command = new Commands.GetSubProcedures(partitionID);

            // The result is named "Sub" and holds only the distinct ref values.
            return DataHelper.ExecuteDataObject(command, "Sub", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Get subprocedure under the given name
        /// </summary>
        /// <param name="refName"></param>
        /// <param name="partitionID"></param>
        /// <returns></returns>
        public static DataRecord GetSubProcedures(string refName, decimal partitionID)
        {
            var command = new Commands.GetSubProcedures(refName, partitionID);

            // Returns one record, even though several rows may share the name.
            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }
    }
}
