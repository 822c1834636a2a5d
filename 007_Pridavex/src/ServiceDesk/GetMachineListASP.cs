/*
 * Supplies view-document plugin data for an organization grid. Record and field creation are
 * passed straight to a DataRecordHost. The only SQL parameter it answers is OrgNameLookup, whose
 * value is taken from a marked segment of the private session string. The constructors differ in
 * how much context they give the base: none; a caller with a new FilterParameterHost; or a caller,
 * a view document and a supplied filter host.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Field = Pridavex.Model.ViewDefinition.Field;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common;
using Hermes.shared;


namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// ViewDocument plugin to supply data values specific to the organization grid on the Create/Modify
    /// Incident screen for the Service Desk.
    /// </summary>
    public class GetMachineListASP : ViewDocumentPlugin, IDataRecordHost, IViewDocumentParameterHost
    {
        private DataRecordHost recordHost;
        private IFilterParameterHost filterHost;

        public GetMachineListASP()
        {
            this.recordHost = new DataRecordHost();
        }

        public GetMachineListASP(TransactionPluginBase caller)
        {
            this.recordHost = new DataRecordHost();
            this.filterHost = new FilterParameterHost(caller);
            base.SetContext(caller, null, filterHost);
        }

        public GetMachineListASP(TransactionPluginBase caller, ViewDocument viewDoc, FilterParameterHost filterHost)
        {
            this.recordHost = new DataRecordHost();
            this.filterHost = filterHost;
            base.SetContext(caller, viewDoc, filterHost);
        }

        #region IDataRecordHost Members

        public DataField CreateDataField(Field field, object value)
        {
            return recordHost.CreateDataField(field, value);
        }

        public DataRecord CreateDataRecord(SqlDataReader reader, int[] fieldIndexMap, Field[] fields, out string key)
        {
            DataRecord newDR = recordHost.CreateDataRecord(reader, fieldIndexMap, fields, out key);
            return newDR;
        }

        #endregion

        #region IViewDocumentParameterHost Members

        /// <summary>
        /// The name is lowered before matching, so any casing of "orgnamelookup" works, and any
        /// other name yields null. When the private session string holds "$$SDB" and a later
        /// "$$SDE", the text between them becomes the value and the whole marked segment is cut
        /// from the session string, so it is used only once. For "ab$$SDBfoo$$SDEcd", startVal 2
        /// and endVal 10 give Substring(7, 3) = "foo", and Remove(2, 13) leaves "abcd".
        /// </summary>
        public SqlParameter GetParameter(string name)
        {
            SqlParameter result = null;
            string localParam = name.ToLower();
            if (localParam.Equals("orgnamelookup")) {
                bool hasRealValue = false;
                // Possible injected coded constant
                int startVal = HermesHeader.PrivateSession.IndexOf("$$SDB");
                if (startVal >= 0) {
                    int endVal = HermesHeader.PrivateSession.IndexOf("$$SDE");
                    if (endVal > 0) {
                        string searchLookup = HermesHeader.PrivateSession.Substring(startVal + 5, endVal - startVal - 5);
                        HermesHeader.PrivateSession = HermesHeader.PrivateSession.Remove(startVal, endVal - startVal + 5);
                        result = new SqlParameter("@OrgNameLookup", searchLookup);
                        hasRealValue = true;
                    }
                }

                // Without a marked segment, the parameter falls back to the wildcard pattern "%%".
                if (!hasRealValue) {
                    result = new SqlParameter("@OrgNameLookup", "%%");
                }
            }
            return result;
        }

        public string GetWhereForFieldInstance(FieldInstance fieldInstance)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
