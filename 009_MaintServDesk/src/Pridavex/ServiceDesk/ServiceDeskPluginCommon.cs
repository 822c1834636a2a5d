/*
 * Holds data classes that are filled from database readers for service desk tickets. SubmitterInfo
 * reads a single submitter row and, when the row carries an organization, also builds a prefilled
 * SelectedContact. WorkOrderDetails.GetWorkOrderDetails runs two text queries: one for the work
 * order header and one for its items. Each item row becomes a WorkOrderActivity. The work order
 * type parsed from the header decides whether resource types or lines may be changed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using Hermes;

using Pridavex.Model.ServiceDesk;
using Pridavex.Model.Interaction;

using Pridavex.Application;
using Pridavex.Reporting.Common;
        
namespace Pridavex.ServiceDesk
{
    public class SubmitterInfo 
    {
        public readonly string SubmitterName;
        public readonly string SubmitterType;
        public readonly string SubmitterEmail;
        public readonly string SubmitterPhone;
        public SelectedContact Contact;

        /// <summary>
        /// Only the first row is read. With no row, or a null submitterName, every field stays
        /// null. The reader is closed in every case, so the caller must not use it afterwards.
        /// </summary>
        public SubmitterInfo(SafeDataReader reader)
        {
            if (reader.Read())
            {
                SubmitterName = reader.GetString("submitterName");
                if (SubmitterName != null)
                {
                    SubmitterType = reader.GetString("submitterType");

                    // Email and Phone.  There could be contact info, which outweighs
                    // anything we'd pick up from the submitter itself
                    SubmitterEmail = reader.GetString("submitterEmail");
                    SubmitterPhone = reader.GetString("phoneNumber");

                    decimal? orgID = reader.GetDecimalOrNull("organizationID");
                    // A non-null organizationID marks the submitter as a contact; otherwise
                    // Contact stays null.
                    if (orgID != null)
                    {
                        // Contact case.  Pre-populate a SelectedContact
                        Contact = new SelectedContact();

                        // ContactName
                        Contact.ContactName = new RefItem();
                        Contact.ContactName.Value = reader.GetString("staffName");
                        Contact.ContactName.id = reader.GetDecimal("staffID");
                        Contact.ContactName.@ref = reader.GetString("staffRef");
                        Contact.EmailAddress = reader.GetString("staffEmail");
                        // The contact's phone is the same value as SubmitterPhone. There is no
                        // separate staff phone column.
                        Contact.PhoneNumber = SubmitterPhone;

                        // Organization
                        Contact.Organization = new RefItem();
                        Contact.Organization.id = orgID.Value;
                        Contact.Organization.@ref = reader.GetString("orgRef");
                        Contact.Organization.Value = reader.GetString("organizationName");

                        // Customer Region
                        Contact.CustomerRegion = reader.GetString("customerRegion");
                    }
                }
            }

            reader.Close();
        }
    }

    [Serializable]
    public class WorkOrderActivity
    {
        private decimal id;
        private string summary;
        private string resourceTypeName;
        private decimal resourceTypeID;
        private string activityTypeName;
        private decimal? activityTypeID;
        private decimal defaultRate;

        public WorkOrderActivity()
        { 
        }

        /// <summary>
        /// Columns are read by position 0 to 6, so they must keep the order of the SELECT list in
        /// GetWorkOrderDetails.
        /// </summary>
        public WorkOrderActivity(SqlDataReader reader)
        {
            id = reader.GetDecimal(0);
            summary = reader.GetString(1);
            resourceTypeName = reader.GetString(2);
            resourceTypeID = reader.GetDecimal(3);

            if (!reader.IsDBNull(4))
            {
                activityTypeName = reader.GetString(4);
            }

            // An activity type id of 0 is treated like NULL. For example, column 5 holding 0
            // leaves ActivityTypeID as null.
            if (!reader.IsDBNull(5))
            {
                decimal temp = reader.GetDecimal(5);
                if (temp != 0)
                {
                    activityTypeID = temp;
                }
            }

            defaultRate = reader.GetDecimal(6);
        }

        public decimal ID
        {
            get { return id; }
        }

        public string Summary
        {
            get { return summary; }
        }

        public string ResourceTypeName
        {
            get { return resourceTypeName; }
        }

        public decimal ResourceTypeID
        {
            get { return resourceTypeID; }
        }

        public string ActivityTypeName
        {
            get { return activityTypeName; }
        }

        public decimal? ActivityTypeID
        {
            get { return activityTypeID; }
        }

        // Note, not every WOI row specifies a Resource Rate.  If it
        // doesn't, we use the default resource type rate.  
        public decimal DefaultResourceRate
        {
            get { return defaultRate; }
        }

    }

    [Serializable]
    public class WorkOrderDetails
    {
        private decimal id;
        private WorkOrderType workOrderType;
        private string name;
        private string workOrderNumber;
        private string description;
        private List<WorkOrderActivity> lines;

        /// <summary>
        /// Returns null when the header query yields no row, and then the item query is skipped.
        /// Items are only read for a found header.
        /// </summary>
        public static WorkOrderDetails GetWorkOrderDetails(DataManager dm, decimal sessionID, decimal workOrderID)
        {
            dm.AddParameter("@workOrderID", SqlDbType.Decimal, ParameterDirection.Input, 26, workOrderID);
            dm.AddParameter("@sessionID", SqlDbType.Decimal, ParameterDirection.Input, 26, sessionID);

            WorkOrderDetails resp;

            using (SqlDataReader reader = dm.ExecuteDataReader(
                "SELECT * FROM ksb.fn_GetWorkOrder(@workOrderID)", CommandType.Text))
            {
                if (reader.Read())
                {
                    resp = new WorkOrderDetails(reader);
                }
                else
                {
                    resp = null;
                }

                reader.Close();
            }

            // The item list is created lazily, so a work order with no item rows keeps lines as
            // null.
            if (resp != null)
            {
                using (SqlDataReader reader = dm.ExecuteDataReader(
                                "SELECT id,summary,ResourceTypeName,ResourceTypeID,ActivityTypeName,ActivityTypeID,DefaultResourceRate FROM ksb.fn_GetWorkOrderItems(@workOrderID)", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        if (resp.lines == null)
                        {
                            resp.lines = new List<WorkOrderActivity>();
                        }

                        resp.lines.Add(new WorkOrderActivity(reader));
                    }

                    reader.Close();
                }
            }


            return resp;
        }

        public WorkOrderDetails()
        { 
        }

        private WorkOrderDetails(SqlDataReader reader)
        {
            id = (decimal)reader["id"];
            name = (string)reader["workOrderName"];
            workOrderNumber = (string)reader["workOrderNumber"];
            description = (string)reader["description"];

            string typ = (string)reader["workOrderType"];
            // Enum.IsDefined and Enum.Parse are both case-sensitive here. A type string that
            // matches no member leaves workOrderType at the enum's default value rather than
            // throwing.
            if (Enum.IsDefined(typeof(WorkOrderType), typ))
                workOrderType = (WorkOrderType)Enum.Parse(typeof(WorkOrderType), typ);
        }

        public decimal ID
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Description
        {
            get { return description; }
        }

        public string Number
        {
            get { return workOrderNumber; }
        }

        public WorkOrderType WorkOrderType
        {
            get { return workOrderType; }
        }

        public WorkOrderActivity[] Lines
        {
            get 
            {
                // An empty item list is reported as null, the same as no list, so callers test
                // only for null.
                if (lines == null || lines.Count == 0)
                    return null;

                return lines.ToArray(); 
            }
        }

        public bool CanChangeResourceType
        {
            get {
                // Basic and Detail work orders allow a change of resource type; only Detail allows
                // changing lines.
                return (workOrderType == WorkOrderType.Basic
                    || workOrderType == WorkOrderType.Detail);
            }
        }

        public bool CanChangeLines        
        {
            get { return workOrderType == WorkOrderType.Detail; }        
        }
    }
}
