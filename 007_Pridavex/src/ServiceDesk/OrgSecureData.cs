/*
 * Builds organization record fields and turns the stored "orgCred" credential into readable text.
 * The "id" field of a record sets orgId, which the credential step uses. So "id" must be handled
 * before "orgCred" for the right organization to be used.
 */
using System;
using System.Data.SqlClient;
using ServiceDesk.Common.DataAccess.Orgs;
using Hermes.shared;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Field = Pridavex.Model.ViewDefinition.Field;
using Pridavex.Application;
using ServiceDesk.Common;
using System.Security.Cryptography;

namespace Pridavex.ServiceDesk
{
    /// <summary>Data record host class used when querying organization records to handle decoding credentials</summary>
    public class OrgSecureData : DataRecordHost
    {
        private object crypto; // Encryption helper class, loaded by reflection
        private static Type cryptoType;
        private string orgId;

        static OrgSecureData() {
            // Resolved once per process. If the type can't be loaded, cryptoType stays null and
            // instances get no crypto object.
            cryptoType = Type.GetType("Pridavex.AppFoundation.Common.SimpleAESCrypto,Pridavex.AppFoundation.Tools, Version=1.0.0.0");
        }

        /// <summary>Constructor</summary>
        public OrgSecureData() {
            if (cryptoType != null) {
                crypto = Activator.CreateInstance(cryptoType);
            }
        }

        public override DataField CreateDataField(Field field, object value) {
            if (value != null) {
                if (field.name.Equals("orgCred", StringComparison.InvariantCultureIgnoreCase)) {
                    // When the column value isn't a string (DBNull, for example), the credential
                    // is fetched again by organization ID. An orgId that doesn't parse leaves that
                    // ID at 0.
                    string valueStr = value as string;
                    if (valueStr == null) {
                        decimal orgID = 0;
                        decimal.TryParse(orgId, out orgID);
                        Pridavex.Model.Interaction.DataObject preOrgCredData = global::ServiceDesk.Common.DataAccess.Orgs.OrgsDataProvider.SelectSecureData(orgID);
                        if (preOrgCredData.DataRecord.Count > 0) {
                            valueStr = (string)preOrgCredData.DataRecord[0]["orgCred"];
                        }
                    }

                    if (!string.IsNullOrEmpty(valueStr)) {
                        // Values prefixed "CoveredData" are unmasked with the organization ID, and
                        // any other non-empty value is decrypted. Null or empty values pass
                        // through as they are.
                        if (valueStr.StartsWith("CoveredData")) {
                            valueStr = MaskData.HashAndUnmaskDataStringForDb(valueStr, orgId);
                        } else {
                            valueStr = CommonFunctions.decrypt(valueStr);
                        }
                    }
                    value = valueStr;
                } else if (field.name.Equals("id", StringComparison.InvariantCultureIgnoreCase)) {
                    // orgId keeps its value across records on this instance until the next "id"
                    // field replaces it.
                    orgId = value.ToString();
                }
            }

            DataField result = base.CreateDataField(field, value);
            return result;
        }
    }
}
