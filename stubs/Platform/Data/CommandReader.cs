// Stand-in for more of the platform's SelectCommand (Pridavex.AppFoundation.Data): a query run by its caller on
// a connection the caller holds (a plug-in's DataManager connection), returning the SqlDataReader.
using System.Data.SqlClient;

namespace Pridavex.AppFoundation.Data
{
    public partial class SelectCommand
    {
        public SqlConnection Connection { get; set; }

        /// <summary>Runs the command, as BuildCommand composes it, on Connection.</summary>
        public SqlDataReader ExecuteReader()
        {
            SqlCommand sql = BuildCommand();
            sql.Connection = Connection;
            return sql.ExecuteReader();
        }
    }
}
