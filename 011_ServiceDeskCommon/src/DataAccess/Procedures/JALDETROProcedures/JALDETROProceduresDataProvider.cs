using System;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Procedures.JALDETROProcedures
{
    /// <summary>
    /// Thin wrappers that build one command each and run it against the "JALDETRO" connection name.
    /// </summary>
    public class JALDETROProceduresDataProvider
    {
        /// <summary>
        /// Add new proc with general fields and body
        /// </summary>
        /// <param name="id"></param>
        /// <param name="partitionID"></param>
        /// <param name="procedureText"></param>
        public static void AddProcedure(decimal id, decimal partitionID, string procedureText)
        {
            // The insert carries the id from the caller, so the caller must supply an id that is
            // not already in use.
            var command = new Commands.AddProcedure(id, partitionID, procedureText);

            DataHelper.ExecuteNonQuery(command, "JALDETRO");
        }

        /// <summary>
        /// Edit proc body
        /// </summary>
        /// <param name="id"></param>
        /// <param name="partitionID"></param>
        /// <param name="procedureText"></param>
        /// <param name="lastUpdatedDateTime"></param>
        public static void EditProcedure(decimal id, decimal partitionID, string procedureText, DateTime lastUpdatedDateTime)
        {
            // Both id and partition are passed, so the edit applies only within the given
            // partition. The caller passes the last-updated time explicitly.
            var command = new Commands.EditProcedure(id, partitionID, procedureText, lastUpdatedDateTime);

            DataHelper.ExecuteNonQuery(command, "JALDETRO");
        }

        /// <summary>
        /// Remove proc
        /// </summary>
        /// <param name="id"></param>
        /// <param name="partitionID"></param>
        public static void DeleteProcedure(decimal id, decimal partitionID)
        {
            // Both id and partition are passed, so the delete applies only within the given
            // partition.
            var command = new Commands.DeleteProcedure(id, partitionID);

            DataHelper.ExecuteNonQuery(command, "JALDETRO");
        }

        /// <summary>
        /// Get general information of the proc and proc body
        /// </summary>
        /// <param name="id"></param>
        /// <param name="partitionID"></param>
        /// <returns></returns>
        public static DataRecord GetProcedure(decimal id, decimal partitionID)
        {
            // The command filters on id and partition, so an id from the wrong partition yields no
            // row.
            var command = new Commands.GetProcedure(id, partitionID);

            // Returns a single record. The command text selects every column of the matched row.
            return DataHelper.ExecuteDataRecord(command, "JALDETRO");
        }
    }
}
