/*
 * Loads a partition's resource types from the database as read-only objects. GetResourceTypes
 * first resolves an organization reference to a numeric id. With a non-zero id, each type carries
 * the billing-rate override for that organization's customer; otherwise the override column is
 * always null. Rows are ordered by ref.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using Hermes;

namespace Pridavex.ServiceDesk
{
	public class ResourceType
	{
		private decimal id;
		private string name;
		private string description;
		private decimal unitCost;
		private decimal billRate;
		private decimal? overrideRate;
		private bool isDefault;


		public static ResourceType[] GetResourceTypes(DataManager dm, decimal partitionID, string OrganizationRef)
		{
			var resourceTypes = new List<ResourceType>();

			// Zero means no organization. It stays zero when the reference is empty, when no org
			// row matches, or when the scalar does not parse as a decimal.
			var organizationid = new decimal(0);
			if (!string.IsNullOrEmpty(OrganizationRef))
			{
				// Cleared before each query so parameters left from an earlier command are not
				// sent with this one.
				dm.ClearParameterCache();
				dm.AddParameter("@orgRef", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 256, OrganizationRef);
				object orgID = dm.ExecuteScalar("SELECT id FROM kasadmin.org WHERE ref=@orgRef", System.Data.CommandType.Text);
				if(orgID != null)
				{
					decimal.TryParse(orgID.ToString(), out organizationid);
				}
			}

			if (organizationid != new decimal(0))
			{
				dm.ClearParameterCache();
				dm.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, partitionID);
				dm.AddParameter("@orgID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, organizationid);
				// The subquery keeps only override rows whose customer belongs to the
				// organization, so the left join leaves BillingRateOverride null for types without
				// one.
				using (SqlDataReader reader = dm.ExecuteDataReader(@"SELECT rt.id, rt.ref, rt.rowDesc, rt.unitCost, rt.billRate, rt.isdefault, rto.BillingRateOverride FROM kasadmin.ResourceType rt " +
					/* Left join the override view, the bit at the end is due to the partition trigger removing partition ID*/
					"LEFT JOIN " +
					"(SELECT rto.BillingRateOverride, rto.ResourceTypeID from ksb.ResourceTypesOverride rto " +
					"JOIN PSA.Customer c on rto.AffiliateID=c.CustomerId and c.OrgId=@orgID) rto ON rto.resourceTypeID=rt.ID " +
					"WHERE rt.rowType=1 AND rt.partitionID=@partitionID" +
					"  ORDER BY ref", System.Data.CommandType.Text)) /* Filteroff the override based on the organisation */
				{
					while (reader.Read())
						resourceTypes.Add(new ResourceType(reader));
					reader.Close();
				}
			}
			else
			{
				dm.ClearParameterCache();
				dm.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, partitionID);
				// The always-false 1=0 condition keeps the same seven-column shape as the
				// organization query but never matches an override row.
				using (SqlDataReader reader = dm.ExecuteDataReader(@"SELECT rt.id, rt.ref, rt.rowDesc, rt.unitCost, rt.billRate, rt.isdefault, rto.BillingRateOverride FROM kasadmin.ResourceType rt " +
					/* Without an organization no override applies, so no override row is joined */
					"LEFT JOIN ksb.ResourceTypesOverride rto " +
					"ON rto.resourceTypeID=rt.ID AND 1=0 " +
					"WHERE rt.rowType=1 AND rt.partitionID=@partitionID" +
					" ORDER BY ref", System.Data.CommandType.Text))
				{
					while (reader.Read())
						resourceTypes.Add(new ResourceType(reader));
					reader.Close();
				}
			}

			return resourceTypes.ToArray();
		}
		/// <summary>
		/// Columns are read by position, so both queries must keep this column order. Columns 0 and
		/// 1 are read without a null check; the others keep their field default (null, 0 or false)
		/// when the value is null.
		/// </summary>
		private ResourceType(SqlDataReader reader)
		{
			id = reader.GetDecimal(0);
			name = reader.GetString(1);
			if (!reader.IsDBNull(2))
				description = reader.GetString(2);
			if (!reader.IsDBNull(3))
				unitCost = reader.GetDecimal(3);
			if (!reader.IsDBNull(4))
				billRate = reader.GetDecimal(4);
			if (!reader.IsDBNull(5))
				isDefault = reader.GetBoolean(5);
			if (!reader.IsDBNull(6))
				overrideRate = reader.GetDecimal(6);
		}
		public decimal ID
		{
			get
			{
				return id;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
		}
		public string Description
		{
			get
			{
				return description;
			}
		}
		public decimal UnitCost
		{
			get
			{
				return unitCost;
			}
		}
		public decimal BillRate
		{
			get
			{
				return billRate;
			}
		}
		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
		}
		/// <summary>
		/// Null when no override applies; BillRate is read unchanged either way.
		/// </summary>
		public decimal? OverrideRate
		{
			get
			{
				return overrideRate;
			}
		}
	}
}
