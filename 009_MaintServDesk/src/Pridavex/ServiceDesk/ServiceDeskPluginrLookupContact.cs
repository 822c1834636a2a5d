/*
 * Provides a contact lookup dialog. OnStart reads an optional LookupFilter from the response input
 * and turns its first non-empty criterion into a single-field admin filter on "ContactList". The
 * priority order is org ref, organization name, contact name, then phone. With no criterion, any
 * existing admin filter is deleted. Validate requires exactly one marked contact. SaveData then
 * reads that contact's row from the contact list view, writes it out as a SelectedContact and
 * completes the dialog.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;

using Hermes;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model.ViewDefinition;
using ServiceDesk.Common;

namespace Pridavex.ServiceDesk
{
    using FilterChoice = Pridavex.Model.Interaction.FilterChoice;
    using StringField = Pridavex.Model.Interaction.StringField;

    /// <summary>
    /// Carries the lookup criteria as optional strings; empty and null are treated alike.
    /// </summary>
    [Serializable]
    public class LookupFilter
    {
        public string OrgRef;

        public string OrganizationName;

        public string ContactName;

        public string PhoneNumber;
    }

    public class rLookupContact : ApplicationBase
    {
        public rLookupContact() : base("rLookupContact.xml") { }

        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn,
            string dataSourceValueColumn, ref string currentValue)
        {
            // Data lists are always returned empty, whatever the field or data source.
            LIST list = new LIST();

            return list;
        }

        protected override void OnStart()
        {
            base.OnStart();

            LookupFilter filter = DeserializeResponseInput<LookupFilter>(typeof(LookupFilter).Name);

            FilterParameterHost parameterHost = new FilterParameterHost(this);

            FilterInstance instance;

            if (filter != null)
            {
                instance = new FilterInstance();
                instance.Field = new FieldInstance[] { new FieldInstance() };
                instance.Field[0].choiceSpecified = true;
                instance.Field[0].dynamicSpecified = true;
                instance.Field[0].filterableSpecified = true;

                // An org ref filters by exact match and is not dynamic, so the list is pinned to
                // one organization. A set org ref takes precedence even when the other criteria
                // are also filled.
                if (!String.IsNullOrEmpty(filter.OrgRef))
                {
                    instance.Field[0].filterable = FilterChoice.both;
                    instance.Field[0].dynamic = false;
                    instance.Field[0].choice = Operator.Equal;
                    instance.Field[0].name = "orgRef";
                    instance.Field[0].Value = new string[] { filter.OrgRef };

                    // Disable organization filtering
                    StringField filterOrganization = (StringField)Form.FindMetaField("ContactList", "orgName");

                    if (filterOrganization != null)
                    {
                        // The orgName column's filterable flag is set to the enum's default value
                        // and marked specified, so the serialized definition carries that value
                        // explicitly.
                        filterOrganization.filterable = default(Pridavex.Model.Interaction.FilterChoice);
                        filterOrganization.filterableSpecified = true;
                    }
                }
                else if (!String.IsNullOrEmpty(filter.OrganizationName))
                {
                    // The remaining criteria each use a dynamic Contains filter on one column;
                    // only the first non-empty one is applied.
                    instance.Field[0].filterable = FilterChoice.filterOnly;
                    instance.Field[0].dynamic = true;
                    instance.Field[0].choice = Operator.Contains;
                    instance.Field[0].name = "orgName";
                    instance.Field[0].Value = new string[] { filter.OrganizationName };
                }
                else if (!String.IsNullOrEmpty(filter.ContactName))
                {
                    instance.Field[0].filterable = FilterChoice.filterOnly;
                    instance.Field[0].dynamic = true;
                    instance.Field[0].choice = Operator.Contains;
                    instance.Field[0].name = "staffFullName";
                    instance.Field[0].Value = new string[] { filter.ContactName };
                }
                else if (!String.IsNullOrEmpty(filter.PhoneNumber))
                {
                    instance.Field[0].filterable = FilterChoice.filterOnly;
                    instance.Field[0].dynamic = true;
                    instance.Field[0].choice = Operator.Contains;
                    instance.Field[0].name = "phoneNumber";
                    instance.Field[0].Value = new string[] { filter.PhoneNumber };
                }
                else
                {
                    instance = null;
                }
            }
            else
            {
                instance = null;
            }

            // Deleting the filter when there are no criteria stops a filter left from an earlier
            // lookup from narrowing the list.
            if (instance != null)
                ViewDocument.UpdateAdminFilter(parameterHost, "ContactList", instance);
            else
                ViewDocument.DeleteAdminFilter(parameterHost, "ContactList");
        }

        protected override bool Validate()
        {
            string[] markedItems = GetMarkedItems("ContactList");

            // Zero or several marked rows both fail with the NoRecords message.
            bool passed = (markedItems != null) && (markedItems.Length == 1);

            if (!passed)
            {
                AddValidationError(null, GetMessage("NoRecords"));
            }

            return passed;
        }

       protected override int SaveData()
        {
            MarkedObject mo = GetMarkedObject("ContactList");
            // Only the first ID of the marked object is used as the key for the contact view.
            string key = mo.ID[0];

            string query = "SELECT * FROM kasadmin.vbo_Contact_List where KeyField=@key";

            SelectedContact response = new SelectedContact();

            ADODataManager.AddParameter("@key", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, key);
            
            using (SqlDataReader reader = ADODataManager.ExecuteDataReader(query, System.Data.CommandType.Text))
            {
                // With no matching row, an empty SelectedContact is still written out and the
                // dialog completes.
                if (reader.Read())
                {
                    int ordinal;
                    
                    response.ContactName = new RefItem();
                    response.OrgAddress = new OrgAddress();
                    ordinal = reader.GetOrdinal("OrgStaffID");
                    // The contact name is only filled when the row has a staff id. For an
                    // organization-only row, ContactName is an empty RefItem rather than null.
                    if (!reader.IsDBNull(ordinal))
                    {
                        response.ContactName.Value = reader["StaffFullName"].ToString();
                        response.ContactName.@ref = reader["REF"].ToString();
                        response.ContactName.id = reader.GetDecimal(ordinal);
                    }

                    response.Organization = new RefItem();
                    response.Organization.Value = reader["OrgName"].ToString();
                    response.Organization.@ref = reader["OrgRef"].ToString();
                    // OrganizationID is cast directly, so a NULL there would throw, unlike the
                    // columns tested with IsDBNull.
                    response.Organization.id = (decimal)reader["OrganizationID"];

                    ordinal = reader.GetOrdinal("PhoneNumber");
                    if (!reader.IsDBNull(ordinal))
                    {
                        response.PhoneNumber = reader.GetString(ordinal);
                    }

                    ordinal = reader.GetOrdinal("EmailAddress");
                    if (!reader.IsDBNull(ordinal))
                    {
                        response.EmailAddress = reader.GetString(ordinal);
                    }

                    // Address columns use ToString, which turns a database NULL into an empty
                    // string instead of null.
                    response.OrgAddress.Address = new string[] { reader["streetLine"].ToString() };
                    response.OrgAddress.City = reader["city"].ToString();
                    response.OrgAddress.State = reader["usState"].ToString();
                    response.OrgAddress.Zip = reader["zipCode"].ToString();
                    response.OrgAddress.Country = reader["country"].ToString();

                    // Customer Region
                    ordinal = reader.GetOrdinal("customerRegion");
                    if (!reader.IsDBNull(ordinal))
                    {
                        response.CustomerRegion = reader.GetString(ordinal);
                    }
                }
                reader.Close();
            }

            // The result is written under the type name "SelectedContact" for the calling screen
            // to read back.
            SerializeResponseOutput(typeof(SelectedContact).Name, response);

            SetComplete();
            return 0;
        }
    }
}
