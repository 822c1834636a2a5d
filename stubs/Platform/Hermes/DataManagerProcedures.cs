// Stand-in for the platform's Hermes.DataManager (continued): stored procedures called with their
// parameters given as SqlParameters, and the output values of the last call.
using System.Data;
using System.Data.SqlClient;

namespace Hermes
{
    public partial class DataManager
    {
        /// <summary>Runs a stored procedure with these parameters (after the cached ones are cleared); output values are read once the reader is closed.</summary>
        public SqlDataReader ExecuteDataReader(string procedureName, params SqlParameter[] parameters)
        {
            return ExecuteDataReader(procedureName, CommandType.StoredProcedure, parameters);
        }

        public SqlDataReader ExecuteDataReader(string commandText, CommandType commandType, params SqlParameter[] parameters)
        {
            command.Parameters.Clear();
            command.Parameters.AddRange(parameters);
            return Prepare(commandText, commandType).ExecuteReader();
        }

        /// <summary>The value of a parameter of the last command (an output parameter after the call).</summary>
        public object GetParameterValue(string commandText, string parameterName)
        {
            return command.Parameters.Contains(parameterName) ? command.Parameters[parameterName].Value : null;
        }
    }
}
