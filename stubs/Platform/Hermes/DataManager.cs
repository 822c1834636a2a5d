// Stand-in for the platform's Hermes.DataManager: ADO.NET over the platform database with a parameter
// list kept between calls (AddParameter ... Execute ... ClearParameterCache). A data reader keeps the
// connection open until it is closed or CloseConnection is called.
using System.Data;
using System.Data.SqlClient;

namespace Hermes
{
    public partial class DataManager
    {
        private readonly SqlCommand command = new SqlCommand();
        private SqlConnection connection;

        public DataManager() : this(PlatformSettings.ConnectionString) { }

        /// <summary>A connection string, as the header carries it; an empty one means the platform's own.</summary>
        public DataManager(string connectionString)
        {
            ADOConnectionString = string.IsNullOrEmpty(connectionString) || !connectionString.Contains("=") ? PlatformSettings.ConnectionString : connectionString;
        }

        /// <summary>The database of an application (by name); every application shares the platform database here.</summary>
        public DataManager(string applicationName, bool isSystem) : this(PlatformSettings.ConnectionString) { }

        public string ADOConnectionString { get; private set; }

        public SqlConnection ADOConnection
        {
            get
            {
                if (connection == null)
                    connection = new SqlConnection(ADOConnectionString);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                return connection;
            }
        }

        public SqlParameterCollection GetParameterCollection { get { return command.Parameters; } }

        public SqlParameter AddParameter(string name, SqlDbType type, ParameterDirection direction, int size, object value)
        {
            var parameter = new SqlParameter(name, type, size) { Direction = direction, Value = value ?? System.DBNull.Value };
            if (type == SqlDbType.Decimal && size > 0)
                parameter.Precision = (byte)System.Math.Min(size, 38);
            command.Parameters.Add(parameter);
            return parameter;
        }

        public SqlParameter AddParameter(string name, SqlDbType type, ParameterDirection direction, int size, int scale, object value)
        {
            SqlParameter parameter = AddParameter(name, type, direction, size, value);
            parameter.Scale = (byte)scale;
            return parameter;
        }

        public void ClearParameterCache() { command.Parameters.Clear(); }

        private SqlCommand Prepare(string commandText, CommandType commandType)
        {
            command.Connection = ADOConnection;
            command.CommandText = commandText;
            command.CommandType = commandType;
            return command;
        }

        public SqlDataReader ExecuteDataReader(string commandText, CommandType commandType)
        {
            return Prepare(commandText, commandType).ExecuteReader();
        }

        public object ExecuteScalar(string commandText, CommandType commandType)
        {
            return Prepare(commandText, commandType).ExecuteScalar();
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType)
        {
            return Prepare(commandText, commandType).ExecuteNonQuery();
        }

        public DataSet ExecuteDataSet(string commandText, CommandType commandType)
        {
            var set = new DataSet();
            using (var adapter = new SqlDataAdapter(Prepare(commandText, commandType)))
                adapter.Fill(set);
            return set;
        }

        public DataView ExecuteDataView(string commandText, CommandType commandType)
        {
            DataSet set = ExecuteDataSet(commandText, commandType);
            return set.Tables.Count > 0 ? set.Tables[0].DefaultView : new DataTable().DefaultView;
        }

        public void CloseConnection()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }
    }
}
