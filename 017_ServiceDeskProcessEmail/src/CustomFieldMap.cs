/*
 * Dictionary of custom fields keyed by the lowercased field name, so lookups, adds and indexer
 * writes here ignore letter case; the indexer exposes each field's Value as a string.
 */
using System.Collections.Generic;
using Pridavex.Model.ServiceDesk;

namespace ServiceDesk.ProcessEmail
{
    /// <summary>
    /// These members hide the base ones rather than override them, so code that holds the map as a
    /// plain Dictionary gets the base, case-sensitive behaviour.
    /// </summary>
    class CustomFieldMap : Dictionary<string, CustomField> // string is fieldName.ToLower()
    {
        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(key.ToLower());
        }

        /// <summary>
        /// Throws when the key matches an existing one in any letter case, as Dictionary.Add does.
        /// </summary>
        public void Add(string key, string value)
        {
            var c = new CustomField 
            {
                fieldName = key.ToLower(),
                Value = value
            };

            base.Add(c.fieldName, c);
        }

        public new string this[string key]
        {
            get
            {
                // Reading a missing key throws KeyNotFoundException.
                var cf = base[key.ToLower()];
                return cf.Value;
            }
            // Writing updates the stored field object in place or adds a new one, so "Priority"
            // and "PRIORITY" write to the same entry.
            set
            {
                key = key.ToLower();

                CustomField cf;
                if (ContainsKey(key))
                {
                    cf = base[key];
                }
                else
                {
                    cf = new CustomField { fieldName = key };
                    base.Add(key, cf);
                }

                cf.Value = value;
            }
        }

        public CustomField[] CustomFields
        {
            get
            {
                // Copies the fields into a new array in the dictionary's enumeration order.
                var Fields = new CustomField[Count];
                int i = 0;
                foreach (var @field in this.Values)
                {
                    Fields[i++] = @field;
                }
                return Fields;
            }
        }
    }
}
