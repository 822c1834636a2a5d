/*
 * Maps form control names to FieldMap entries, storing each key lower-cased so that lookups ignore
 * case. As a data source, it resolves a field by name and has its FieldMap read a value or a list
 * of choices from the DataBindingContext passed in. Names with no mapping resolve to null.
 */
using System;
using System.Collections.Generic;

using Pridavex.Application;
using Pridavex.Model;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model.Interaction;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// This is a class that 
    ///		- Implements Pridavex.Application.IDataSource
    ///		- Provides a collection to maintain mapping between Service Desk Ticket Fields and Pridavex Control Fields
    /// </summary>
    public class ControlCollection : Dictionary<string, FieldMap>, IDataSource
    {
        /// <summary>
        /// The name is lower-cased on both get and set; getting an unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public FieldMap this[string name]
        {
            get { return (base[name.ToLower()]); }
            set { base[name.ToLower()] = value; }
        }

        public bool TryGetValue(string name, out FieldMap item)
        {
            // Lower-cases the name before the base lookup, so "Status" and "status" find the same
            // entry.
            return (base.TryGetValue(name.ToLower(), out item));
        }

        public void AddRange(FieldMap[] items)
        {
            // Adds under the lower-cased ControlFieldName, so two maps whose names differ only by
            // case throw ArgumentException.
            foreach (FieldMap map in items)
                this.Add(map.ControlFieldName.ToLower(), map);
        }

        #region IDataSource Members

        public object GetFieldValue(object dataInstance, string fieldName)
        {
            object fieldValue;
            FieldMap map;
            if (TryGetValue(fieldName.ToLower(), out map))
            {
                // The dataInstance must be a DataBindingContext, or this cast throws
                // InvalidCastException.
                DataBindingContext context = (DataBindingContext)dataInstance;
                fieldValue = map.GetIncidentField(context);
                if (fieldValue is DateTime)
                {
                    DateTime tempDate = (DateTime)fieldValue;
                    // An unset default(DateTime) value is returned as an empty string, so the
                    // field shows blank rather than the minimum date.
                    if (new DateTime() == tempDate)
                        fieldValue = string.Empty;
                        
                }
            }
            else
                fieldValue = null;
            return fieldValue;
        }

        public Item[] GetItemList(object dataInstance, string fieldName, ref object currentValue)
        {
            Item[] items;
            FieldMap map;
            if (TryGetValue(fieldName.ToLower(), out map))
            {
                DataBindingContext context = (DataBindingContext)dataInstance;
                RefItem[] refitems = map.GetItems(context);
                // Each RefItem's Value becomes the item's Name and its ref becomes the item's
                // Value. For example, ref "3" with Value "High" gives Name "High", Value "3". A
                // null list from the map yields null.
                if (null != refitems)
                {
                    items = new Item[refitems.Length];
                    for (int n = 0; n < refitems.Length; n++)
                    {
                        items[n] = new Item();
                        items[n].Name = refitems[n].Value;
                        items[n].Value = refitems[n].@ref;
                    }
                }
                else
                    items = null;
            }
            else
                items = null;
            return items;
        }

        public DataObject GetDataObject(object dataInstance, string name)
        {
            // No nested data objects are supplied; the result is always null.
            return null;
        }

        #endregion
    }
}
