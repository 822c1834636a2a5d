using System;
using Hermes;
using System.Data;
using Pridavex.Model.Interaction;
using Pridavex.Application;

namespace MaintServDesk
{
    /// <summary>
    /// The base class for the manipulation of pools.
    /// </summary>
    public class PoolBase : ApplicationBase
    {
        #region Constructors

        /// <summary>
        /// Constructs the class.
        /// </summary>
        /// <param name="dialogFileName">Name of the diag file.</param>
        protected PoolBase(string dialogFileName)
            : base(dialogFileName)
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Use this method to attach logic to be run whenever an action
        /// command is triggered.
        /// </summary>
        /// <param name="actionCommand">action command being triggered</param>
        /// <returns>true to continue request processing, false to halt</returns>
        protected override bool OnActionCommand(string actionCommand)
        {
            // The admin_group action reloads data values so the pool user selector can be rebuilt
            // from the chosen groups.
            if (actionCommand == "admin_group")
            {
                this.ReadDataValues();
                return true;
            }
            else
            {
                return base.OnActionCommand(actionCommand);
            }
        }
        /// <summary>
        /// Determines whether the string value that is passed in can be found in the table.
        /// </summary>
        /// <param name="myHermes">An instance of hermes.</param>
        /// <param name="tableColumn">The value of the column in a Stored Procedure to pick and return a value to compare.</param>
        /// <param name="tableName">Name of the table in the database containing the table to search.</param>
        /// <param name="tableColumnValue">The value in the table column to match to.</param>
        /// <param name="orgID">orgServDeskDefnFK value.</param>
        /// <returns><c>true</c> if the value exists in the specified table/column; otherwise, <c>false</c>.</returns>
        /// <remarks>This method dynamically creates a SELECT statement and returns COUNT of all rows containing the row from the database.</remarks>
        public static bool StringValueExists(hermes myHermes, string tableColumn, string tableName, string tableColumnValue, decimal orgID)
        {
            DataManager myDataManager = new DataManager(myHermes.HermesHeader.ConnString);
            myDataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, myHermes.HermesHeader.PartitionId);
            myDataManager.AddParameter("@orgServDeskDefnFK", SqlDbType.Decimal, ParameterDirection.Input, 26, orgID);
            myDataManager.AddParameter("@tableColumnValue", SqlDbType.NVarChar, ParameterDirection.Input, 100, tableColumnValue);
            // Table and column names cannot be SQL parameters, so they are wrapped in brackets;
            // the value itself stays a parameter.
            string commandText = string.Format("SELECT COUNT({0}) FROM kasadmin.{1} WHERE partitionid = @partitionID AND orgServDeskDefnFK = @orgServDeskDefnFK AND {0} = @tableColumnValue", QuoteIdentifier(tableColumn), QuoteIdentifier(tableName));
            int hasValue = (int)myDataManager.ExecuteScalar(commandText, CommandType.Text);

            if (hasValue > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps a table or column name in brackets so it cannot alter the statement.
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            // Each closing bracket is doubled, so a name such as a]b becomes [a]]b] and stays one
            // identifier.
            return "[" + (identifier ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// This recursively calls itself with incremented values until a unique
        /// code ref is identified.
        /// </summary>
        public static string GetUniqueCompoundRef(hermes myHermes, string refPrefix, string codeRefDesired, string tableColumn, string tableName, decimal orgID)
        {
            string sanitizedCodeRef = SanitizeRef(codeRefDesired);
            string codeRefCandidate = CompoundRef(refPrefix, sanitizedCodeRef);
            if (StringValueExists(myHermes, tableColumn, tableName, codeRefCandidate, orgID))
            {
                // Each clash appends another "1". For example, with PRE as the prefix, if PRE-X is
                // taken the next try is X1, then X11, until the compound ref is free.
                string newCodeRef = sanitizedCodeRef + "1";
                return GetUniqueCompoundRef(myHermes, refPrefix, newCodeRef, tableColumn, tableName, orgID);
            }
            else
            {
                return codeRefCandidate;
            }
        }
        #endregion
    }
}
