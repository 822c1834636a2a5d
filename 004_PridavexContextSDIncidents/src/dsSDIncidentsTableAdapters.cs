/*
 * Two components load and save one table each through a KTableAdapter created for that table's
 * name. Connection, Fill and Update all pass straight through to that inner adapter, and Fill
 * always supplies null, null and 0 as its remaining arguments.
 */
using System.Data.SqlClient;
using Pridavex.Context;

namespace Pridavex.Context.SDIncidents.dsSDIncidentsTableAdapters
{
    /// <summary>Loads and saves dsSDIncidents.SDIncident (kasadmin.SDIncident) on its connection.</summary>
    public class SDIncidentTableAdapter : System.ComponentModel.Component
    {
        /// <summary>
        /// Built when the component is constructed and never replaced, so any connection set
        /// earlier or later lands on this same adapter.
        /// </summary>
        private readonly KTableAdapter adapter = new KTableAdapter("kasadmin.SDIncident");

        public SqlConnection Connection { get { return adapter.Connection; } set { adapter.Connection = value; } }

        public int Fill(dsSDIncidents.SDIncidentDataTable table) { return adapter.Fill(table, null, null, 0); }

        public int Update(dsSDIncidents.SDIncidentDataTable table) { return adapter.Update(table); }
    }

    /// <summary>Loads and saves dsSDIncidents.SDIncidentRead (kasadmin.SDIncidentRead) on its connection.</summary>
    public class SDIncidentReadTableAdapter : System.ComponentModel.Component
    {
        /// <summary>
        /// Same pattern as above, bound to kasadmin.SDIncidentRead instead.
        /// </summary>
        private readonly KTableAdapter adapter = new KTableAdapter("kasadmin.SDIncidentRead");

        public SqlConnection Connection { get { return adapter.Connection; } set { adapter.Connection = value; } }

        public int Fill(dsSDIncidents.SDIncidentReadDataTable table) { return adapter.Fill(table, null, null, 0); }

        public int Update(dsSDIncidents.SDIncidentReadDataTable table) { return adapter.Update(table); }
    }
}
