using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands;
using ServiceDesk.Common.DataAccess.Procedures.SDProcedures;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures
{
    /// <summary>
    /// Static helpers that build the SDProcedures commands. Most run at once on the application
    /// connection; the xref helpers only return a command.
    /// </summary>
    public class SDProceduresDataProvider
    {
        /// <summary>
        /// Get general information of the proc with attached node info
        /// </summary>
        /// <param name="partitionID"></param>
        /// <param name="procID"></param>
        /// <param name="isTreeID"></param>
        /// <returns></returns>
        public static DataRecord GetProcedure(decimal partitionID, string procID, bool isTreeID)
        {
            // procID is a string because it may hold either a procedure id or a tree node id,
            // depending on isTreeID.
            var command = new Commands.GetProcedure(partitionID, procID, isTreeID);

            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }


        /// <summary>
        /// Add new procedure general info and body
        /// </summary>
        /// <param name="id"></param>
        /// <param name="refName"></param>
        /// <param name="treePresFK"></param>
        /// <param name="treePresNodeFK"></param>
        /// <param name="description"></param>
        /// <param name="procBody"></param>
        /// <param name="partitionID"></param>
        /// <param name="tranId"></param>
        /// <param name="effId"></param>
        /// <param name="status"></param>
        /// <param name="hasUserData"></param>
        public static void AddProcedure(decimal id, string refName, decimal treePresFK, decimal treePresNodeFK, string description, string procBody, decimal partitionID, decimal tranId, decimal effId, int status, string hasUserData)
        {
            // Inserts the KProc row only. The tree node must be created separately, for example
            // through InsertIntoOldTree.
            var command = new Commands.AddEditProcedure(id, refName, treePresFK, treePresNodeFK, description, procBody, partitionID, tranId, effId, status,hasUserData);

            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Update procedure general info and body
        /// </summary>
        /// <param name="id"></param>
        /// <param name="refName"></param>
        /// <param name="treePresFK"></param>
        /// <param name="treePresNodeFK"></param>
        /// <param name="description"></param>
        /// <param name="procBody"></param>
        public static void UpdateProcedure(decimal id, string refName, decimal treePresFK, decimal treePresNodeFK, string description, string procBody)
        {
            // The update is keyed on id alone, with no partition filter.
            var command = new Commands.AddEditProcedure(id, refName, treePresFK, treePresNodeFK, description, procBody);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Insert a record into oldtree and return node id
        /// </summary>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        public static decimal InsertIntoOldTree(OldTreeNode treeNode)
        {
            // The command has to run before its id is read, because @GENID is filled only by the
            // execution.
            var command = new Commands.InsertIntoOldTree(treeNode);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);

            // Returns 0 only when @GENID is missing. It fails if the procedure left the value
            // null.
            return command.id;
        }

        /// <summary>
        /// Get all procedures under the given tree presentation
        /// </summary>
        /// <param name="partitionID"></param>
        /// <param name="treePresFK"></param>
        /// <param name="appSessionID"></param>
        /// <param name="adminID"></param>
        /// <returns></returns>
        public static DataObject GetOldTreeData(decimal partitionID, int treePresFK, decimal appSessionID, decimal adminID)
        {
            // treePresFK must be 10–16, or the command has no procedure name to run.
            SelectCommand cmd = new Commands.GetOldTreeData(partitionID, treePresFK, appSessionID, adminID);

            // The rows are returned as a DataObject under the name "Tree".
            return DataHelper.ExecuteDataObject(cmd, "Tree", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Get the node for a proc
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataRecord GetOldTreeData(decimal id)
        {
            // Looks up by node id, with no partition check.
            var command = new Commands.GetOldTreeData(id);

            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Get node for a proc
        /// </summary>
        /// <param name="treeNodeObjectFK"></param>
        /// <param name="partitionID"></param>
        /// <returns></returns>
        public static DataRecord GetOldTreeData(decimal treeNodeObjectFK, decimal partitionID)
        {
            var command = new Commands.GetOldTreeData(treeNodeObjectFK, partitionID);

            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Delete proc from old tree table
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteFromOldTree(decimal id)
        {
            // Deletes only the tree node. The KProc row is left in place.
            var command = new Commands.DeleteFromOldTree(id);

            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Rename a proc node in oldtree
        /// </summary>
        /// <param name="treeNode"></param>
        public static void RenameOldTreeNode(OldTreeNode treeNode)
        {
            // shareFK of the node is sent as the admin id.
            var command = new Commands.RenameOldTreeNode(treeNode);

            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Add treePreesNodeXref
        /// </summary>
        /// <param name="id"></param>
        /// <param name="callerTreePresNodeFK"></param>
        /// <param name="calleeTreePresNodeFK"></param>
        /// <param name="partitionID"></param>
        /// <param name="calleeTreePresFK"></param>
        /// <returns></returns>
        public static NonQueryCommand AddTreePresNodeXref(decimal id, decimal callerTreePresNodeFK, decimal calleeTreePresNodeFK, decimal partitionID, int calleeTreePresFK)
        {
            // The command is returned without being run, so the caller controls execution, for
            // example batching it with DeleteTreePresNodeXref.
            NonQueryCommand command = new Commands.AddTreePresNodeXref(id, callerTreePresNodeFK, calleeTreePresNodeFK, partitionID, calleeTreePresFK);
            return command;
        }

        /// <summary>
        /// Delete all xref related to proc's children folders
        /// </summary>
        /// <param name="callerTreePresNodeFK"></param>
        /// <param name="partitionID"></param>
        /// <returns></returns>
        public static NonQueryCommand DeleteTreePresNodeXref(decimal callerTreePresNodeFK, decimal partitionID)
        {
            // Returned unexecuted. Running it before the adds allows the links to be rebuilt from
            // scratch.
            NonQueryCommand command = new Commands.DeleteTreePresNodeXref(callerTreePresNodeFK, partitionID);
            return command;
        }


        /// <summary>
        /// Get the procedures of the partition
        /// </summary>
        /// <param name="partitionID"></param>
        /// <returns></returns>
        public static DataObject GetProcedure(decimal partitionID)
        {
            SelectCommand cmd = new Commands.GetProcedure(partitionID);

            return DataHelper.ExecuteDataObject(cmd, "Proc", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// ProcedureType is used as treePresFK. The query has no partition filter.
        /// </summary>
        public static DataObject GetProceduresByType(int ProcedureType)
        {
            SelectCommand cmd = new Commands.GetProcedure(ProcedureType);

            return DataHelper.ExecuteDataObject(cmd, "Proc", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Update proc body
        /// </summary>
        /// <param name="id"></param>
        /// <param name="procBody"></param>
        public static void AddEditProcedure(decimal id, string procBody)
        {
            // Despite its name, this method only updates the body of an existing row.
            var command = new Commands.AddEditProcedure(id, procBody);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }
        public static DataObject GetExecuteExternalScript()
        {
            SelectCommand cmd = new Commands.GetExecuteExternalScript();

            return DataHelper.ExecuteDataObject(cmd, "Procs", CommonStrings.ApplicationName);
        }
    }
}
