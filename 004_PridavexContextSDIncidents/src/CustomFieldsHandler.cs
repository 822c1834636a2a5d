/*
 * Keeps one incident's custom fields as a map from lowercase field name to definition and current
 * value, and writes those values back out. The constructor loads the definitions for the
 * incident's partition and desk, then fills in values from the row's customFields XML, normalizing
 * dates and booleans. LoadValueMap turns a stored XML snapshot into a plain name-to-value map.
 * CustomFieldDifs compares such a map with the current values. SerializeIncidentCustomFields
 * writes the values to the value tables and back into the row as XML. All methods share
 * newCFValues, deskId and partitionId, which are set only by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.CustomFieldsValues;

namespace Pridavex.Context.SDIncidents
{
    /// <summary>
    /// Build instances only through the constructor. It fills newCFValues, and every other method
    /// reads that map without checking it for null.
    /// </summary>
    public class CustomFieldsHandler
    {


        #region PRIVATE VARIABLES

        /// <summary>
        /// Desk and partition of the incident the handler was built from. They are used as keys in
        /// the value-table calls and for logging.
        /// </summary>
        private decimal deskId;
        private decimal partitionId;

        /// <summary>
        /// Dictionary of custom fields for a incident, where the key is the field name
        /// </summary>
        private Dictionary<string, SD_CustomFields> newCFValues;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// The order of the two calls matters. DeserializeCurrentCustomFields keeps only names
        /// already present in newCFValues and reads their propertyType, so the definitions must be
        /// loaded first.
        /// </summary>
        public CustomFieldsHandler(dsSDIncidents.SDIncidentRow drIncident)
        {
            this.deskId = drIncident.orgServDeskDefnFK;
            this.partitionId = drIncident.partitionid;
            // The desk id goes to the provider as a string, while the deskId field keeps the
            // decimal form.
            LoadCustomFields(drIncident.partitionid, drIncident.orgServDeskDefnFK.ToString());
            DeserializeCurrentCustomFields(drIncident.customFields);
        }
        #endregion

        #region PRIVATE METHODS

        public void UpdateEntityIds(decimal originalId, decimal newId)
        {
            // Re-keys both the string-value rows and the blob-value rows for this partition and
            // desk from originalId to newId. If the first call throws, the blob rows are left
            // unchanged. newCFValues itself is not touched.
            CustomFieldsValuesDataProvider.ChangeEntityIdOnCustomFieldValues(partitionId,deskId,originalId,newId);
            CustomFieldsValuesDataProvider.ChangeEntityIdOnCustomFieldValuesBlob(partitionId, deskId, originalId, newId);
        }
        

        /// <summary>
        /// Load Custom field definition from DB and initialize value to null
        /// </summary>        
        private void LoadCustomFields(decimal PartitionId, string orgServDeskDefnFK)
        {

            // The map is only null before the first load, so a second call leaves the already
            // loaded definitions as they are.
            if (newCFValues == null)
            {
                newCFValues = new Dictionary<string, SD_CustomFields>();

                // A null result leaves the map empty. Every later lookup then misses, and all
                // stored fields are logged as not found.
                DataObject dbCustomFields = CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(PartitionId, orgServDeskDefnFK);
                if (dbCustomFields != null)
                {
                    foreach (DataRecord dr in dbCustomFields.DataRecord)
                    {
                        SD_CustomFields item = new SD_CustomFields();
                        string fieldType = dr.FindValue<string>("fieldFormat", string.Empty);
                        // Names are lowercased so that every later lookup ignores case; "Priority"
                        // and "PRIORITY" both become "priority".
                        string name = dr.FindValue<string>("fieldNameRef", string.Empty).ToLower();
                        item.cfvRef = dr.FindValue<string>("cfvRef", string.Empty);
                        // Falls back to -1 when the record has no id. The id is only used to fetch
                        // list values.
                        decimal cfId = (dr.FindValue<decimal>("id", -1));


                        // Definitions without a name are skipped entirely and never reach the map.
                        if (!string.IsNullOrEmpty(name))
                        {
                            item.fieldName = name;
                            // Values are always held as strings. propertyType only changes
                            // behaviour in this file when it is DateTime or bool, and formats the
                            // switch does not list keep string.
                            item.propertyType = typeof(string);
                            // Enum.IsDefined and Enum.Parse with a string match member names
                            // case-sensitively. A format spelled in a different case is therefore
                            // logged as unsupported and stays string.
                            if (!Enum.IsDefined(typeof(FieldFormat), fieldType))
                            {
                                CommonFunctions.LogDebug(PartitionId, "Incident procedure: custom field type " + fieldType + " is not supported");
                            }
                            else
                            {
                                switch ((FieldFormat)Enum.Parse(typeof(FieldFormat), fieldType))
                                {
                                    case FieldFormat.Checkbox:
                                        item.propertyType = typeof(Boolean);
                                        break;

                                    case FieldFormat.Date:
                                        item.propertyType = typeof(DateTime);
                                        break;

                                    case FieldFormat.DateTime:
                                        item.propertyType = typeof(DateTime);
                                        break;

                                    case FieldFormat.Decimal:
                                        item.propertyType = typeof(decimal);
                                        break;

                                    case FieldFormat.Number:
                                        item.propertyType = typeof(int);
                                        break;

                                    case FieldFormat.Currency:
                                        item.propertyType = typeof(double);
                                        break;

                                    case FieldFormat.Duration:
                                        item.propertyType = typeof(double);
                                        break;

                                    case FieldFormat.List:

                                        if (!string.IsNullOrEmpty(name))
                                        {
                                            // Looks up list values by the definition's id. Empty
                                            // entries are dropped and the rest keep the order the
                                            // provider returns.
                                            DataObject doCustomFieldListValues = CustomFieldsDataProvider.GetCustomFieldListValues(PartitionId, cfId);

                                            item.FieldListValues = new List<string>();
                                            foreach (DataRecord drListValues in doCustomFieldListValues.DataRecord)
                                            {
                                                string value = drListValues.FindValue<string>("listValue", string.Empty);
                                                if (!string.IsNullOrEmpty(value))
                                                {
                                                    item.FieldListValues.Add(value);
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            // Assigns through the indexer, so a later definition whose lowercase
                            // name matches an earlier one replaces it.
                            newCFValues[name] = item;
                        }
                    }
                }
            }
        }

        private void DeserializeCurrentCustomFields(string customFields)
        {
            if (!string.IsNullOrEmpty(customFields))
            {
                XmlSerializer ser = SerializationExtensions.GetXmlSerializer(typeof(CustomFieldValueCollection));
                // With XmlNodeType.Document the string is parsed as XML content, not as a path or
                // URL.
                XmlTextReader reader = new XmlTextReader(customFields, XmlNodeType.Document, null);
                // With no resolver set, external entities and DTD references in the stored XML are
                // not fetched.
                reader.XmlResolver = null;
                CustomFieldValueCollection currentCF = (CustomFieldValueCollection)ser.Deserialize(reader);

                if (currentCF.Field != null)
                {
                    foreach (CustomField field in currentCF.Field)
                    {
                        if (!string.IsNullOrEmpty(field.fieldName))
                        {
                            string fn = field.fieldName.ToLower();
                            if (newCFValues.ContainsKey(fn))
                            {
                                if (newCFValues[fn].propertyType == typeof(DateTime))
                                {
                                    if (!string.IsNullOrEmpty(field.Value))
                                    {
                                        // Parses with the current culture and without a fallback.
                                        // Unparseable text throws here and the exception leaves
                                        // the constructor.
                                        DateTime dt = DateTime.Parse(field.Value);
                                        // SpecifyKind only labels the value as UTC and does not
                                        // shift the clock. The output format keeps seconds but
                                        // drops fractions and any offset.
                                        dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                                        field.Value = dt.ToString("yyyy-MM-ddTHH:mm:ss");
                                    }
                                }
                                else if (newCFValues[fn].propertyType == typeof(bool))
                                {
                                    if (!string.IsNullOrEmpty(field.Value))
                                    {
                                        // For example, "True" becomes "true". An empty checkbox
                                        // becomes "false", so any boolean field present in the XML
                                        // ends up with a value.
                                        field.Value = field.Value.ToLower();
                                    }
                                    else
                                    {
                                        field.Value = "false";
                                    }
                                }

                                // Defined fields that do not appear in the XML keep a null value,
                                // which SerializeIncidentCustomFields later writes out as empty.
                                newCFValues[fn].value = field.Value;
                            }
                            else
                            {
                                // Only {0} is filled by string.Format. The desk's field names are
                                // appended afterwards, one per line, so the warning lists what was
                                // available.
                                string debugMsg = string.Format("DeserializeCurrentCustomFields. " +
                                    "Service Desk does not contain custom field stored with incident Custom Field Not found:{0}," + Environment.NewLine +
                                    "Service Desk Custom Fields: " + Environment.NewLine, fn);

                                foreach (KeyValuePair<string, SD_CustomFields> kvp in newCFValues)
                                {
                                    debugMsg += kvp.Key + Environment.NewLine;
                                }
                                CommonFunctions.LogWarn(this.partitionId, debugMsg);
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// LoadValueMap
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public Dictionary<string, string> LoadValueMap(string sValue)
        {
            // Returns an empty map for null or empty input. Keys are always lowercased, matching
            // the keys of newCFValues, so CustomFieldDifs can compare them directly.
            var map = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(sValue))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(sValue);
                // A namespaced root is read as a CustomFieldValueCollection. A root without a
                // namespace is read in the older layout, where each child element's name is the
                // field name and its text is the value.
                if (!string.IsNullOrEmpty(doc.DocumentElement.NamespaceURI))
                {
                    XmlSerializer ser = SerializationExtensions.GetXmlSerializer(typeof(CustomFieldValueCollection));
                    XmlTextReader reader = new XmlTextReader(new StringReader(sValue));
                    reader.XmlResolver = null;
                    var currentCF = (CustomFieldValueCollection)ser.Deserialize(reader);
                    if (currentCF.Field != null)
                    {
                        foreach (CustomField field in currentCF.Field)
                        {
                            if (!string.IsNullOrEmpty(field.fieldName))
                            {
                                string fn = field.fieldName.ToLower();
                                // Only fields defined on the desk are normalized. Undefined names
                                // are still added below with their raw value. Unlike the
                                // constructor, an empty boolean stays empty here.
                                if (newCFValues.ContainsKey(fn))
                                {
                                    if (newCFValues[fn].propertyType == typeof(bool))
                                    {
                                        if (!string.IsNullOrEmpty(field.Value))
                                        {
                                            field.Value = field.Value.ToLower();
                                        }
                                    }
                                    else if (newCFValues[fn].propertyType == typeof(DateTime))
                                    {
                                        if (!string.IsNullOrEmpty(field.Value))
                                        {
                                            DateTime dt = DateTime.MinValue;
                                            try
                                            {
                                                dt = DateTime.Parse(field.Value);
                                            }
                                            catch
                                            {
                                                try
                                                {
                                                    // If the current culture fails, parsing is retried
                                                    // as en-US. If that also fails, the error is logged
                                                    // and dt stays DateTime.MinValue, so the field gets
                                                    // the formatted MinValue text instead of being
                                                    // dropped.
                                                    dt = DateTime.Parse(field.Value, CultureInfo.GetCultureInfo("en-US"));
                                                }
                                                catch (Exception e)
                                                {
                                                    CommonFunctions.LogException(this.partitionId, e, "Could not convert Field {0}, with value {1} to datetime.", field.fieldName, field.Value);
                                                }
                                            }
                                            dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                                            field.Value = dt.ToString("yyyy-MM-ddTHH:mm:ss");
                                        }
                                    }
                                }

                                // When a name repeats, the first occurrence wins and later ones
                                // are ignored.
                                if (!map.ContainsKey(fn))
                                {
                                    map.Add(fn, field.Value);
                                }
                            }
                        }
                    }
                }
                else
                { //for backward compatibility
                    for (XmlNode node = doc.DocumentElement.FirstChild; node != null; node = node.NextSibling)
                    {
                        if (node.NodeType == XmlNodeType.Element)
                        {
                            // Values in the older layout are not normalized. Because Add is used,
                            // a repeated element name throws ArgumentException out of this method.
                            map.Add(node.LocalName.ToLower(), node.InnerText);
                        }
                    }
                }
            }

            return map;
        }
        #endregion


        #region PUBLIC METHODS
        public string CustomFieldDifs(Dictionary<string, string> oldValueMap)
        {
            // Collects the text produced for each field of the old map. An empty string comes back
            // when nothing is appended.
            StringBuilder sErrors = new StringBuilder();

            // Only names in the old map are visited. A field that exists now but is absent from
            // the old map is not reported.
            foreach (KeyValuePair<string, string> kvp in oldValueMap)
            {
                if (!newCFValues.ContainsKey(kvp.Key))
                {
                    // A name the desk no longer defines gets the "FieldDeleted" message instead of
                    // a value comparison.
                    sErrors.Append(Util.GetMessage("FieldDeleted", kvp.Key));
                }
                else
                {
                    SD_CustomFields customField;
                    if (newCFValues.TryGetValue(kvp.Key, out customField))
                    {
                        // Passes the old and current value to Common.UpdateNoteText, which writes
                        // into sErrors.
                        Common.UpdateNoteText(partitionId, deskId, sErrors, kvp.Key, kvp.Value, customField.value);
                    }
                }
            }
            return sErrors.ToString();
        }




        /// <summary>
        /// Writes every defined field both to the value tables, when bSaveJALDETROTables is true, and as
        /// XML back into currentIncident.customFields. Nothing happens if the row's customFields is
        /// null.
        /// </summary>
        public void SerializeIncidentCustomFields(dsSDIncidents.SDIncidentRow currentIncident, bool bSaveJALDETROTables = true)
        {
            // An empty customFields string still passes this check. Only null skips the whole
            // method.
            if (newCFValues != null && currentIncident.customFields != null)
            {
                // serialize Custom Fields XML here
                CustomFieldValueCollection cfvc = new CustomFieldValueCollection();
                // The array is sized to the map and filled once per entry, so every defined field
                // appears in the XML, including fields that never had a value.
                cfvc.Field = new CustomField[newCFValues.Count];
                int n = 0;
                List<KeyValuePair<string, string>> blobs = new List<KeyValuePair<string, string>>();
                List<KeyValuePair<string, string>> strings = new List<KeyValuePair<string, string>>();
                foreach (KeyValuePair<string, SD_CustomFields> kvp in newCFValues)
                {
                    CustomField cf = new CustomField();
                    cf.fieldName = kvp.Value.fieldName;
                    // Null and empty values are both written to the XML as an empty string.
                    cf.Value = string.IsNullOrEmpty(kvp.Value.value) ? string.Empty : kvp.Value.value;
                    cfvc.Field[n++] = cf;

                    if (kvp.Value.value != null)
                    {
                        // Fields whose cfvRef starts with "String" are cut to 200 characters for
                        // the tables only; a 250-character value is stored as its first 200, while
                        // the XML keeps all 250. "Blob" prefixes go to the blob list, and any
                        // other prefix, including empty, goes to the string list.
                        var sValue = kvp.Value.cfvRef.StartsWith("String") ?
                            kvp.Value.value.Substring(0, Math.Min(kvp.Value.value.Length, 200)) : kvp.Value.value;
                        if (kvp.Value.cfvRef.StartsWith("Blob"))
                        {
                            blobs.Add(new KeyValuePair<string, string>(kvp.Value.cfvRef, sValue));
                        }
                        else
                        {
                            strings.Add(new KeyValuePair<string, string>(kvp.Value.cfvRef, sValue));
                        }
                    }
                    else
                    {
                        // A null value still sends an empty string under its cfvRef, so every
                        // defined field is passed to the providers.
                        if (kvp.Value.cfvRef.StartsWith("Blob"))
                        {
                            blobs.Add(new KeyValuePair<string, string>(kvp.Value.cfvRef, ""));
                        }
                        else
                        {
                            strings.Add(new KeyValuePair<string, string>(kvp.Value.cfvRef, ""));
                        }
                    }
                }



                // When the flag is false, the tables are skipped but the XML in the row is still
                // rewritten.
                if (bSaveJALDETROTables)
                {
                    //Save to JALDETRO_CustomFieldValues 
                    try
                    {
                        if (strings.Count > 0)
                        {
                            // Each save has its own try block. A failure in the string save is
                            // logged and the blob save still runs, and neither failure stops the
                            // XML from being written back.
                            CustomFieldsValuesDataProvider.AddCustomFieldsValues(
                                currentIncident.id,
                                currentIncident.partitionid,
                                currentIncident.orgServDeskDefnFK.ToString(),
                                currentIncident.id,
                                strings);
                        }
                    }
                    catch (Exception e)
                    {
                        CommonFunctions.LogException(currentIncident.partitionid, e, "Error updating custom fields for ticketid {0} DeskId {1}", currentIncident.id, currentIncident.orgServDeskDefnFK);
                    }
                    //Save blob values (notes) to JALDETRO_BlobValues
                    try
                    {
                        if (blobs.Count > 0)
                        {
                            CustomFieldsValuesDataProvider.AddCustomFieldsValuesBlob(
                                currentIncident.id,
                                currentIncident.partitionid,
                                currentIncident.orgServDeskDefnFK.ToString(),
                                currentIncident.id,
                                blobs);
                        }
                    }
                    catch (Exception e)
                    {
                        CommonFunctions.LogException(currentIncident.partitionid, e, "Error updating blobs for ticketid {0} DeskId {1}", currentIncident.id, currentIncident.orgServDeskDefnFK);
                    }

                }

                {

                    StringBuilder builder = new StringBuilder();
                    {

                        XmlSerializer cfSer = SerializationExtensions.GetXmlSerializer(typeof(CustomFieldValueCollection));
                        {

                            XmlWriterSettings settings = new XmlWriterSettings();
                            // Leaves out the XML declaration, so the stored text starts directly
                            // with the root element, matching what LoadValueMap and the
                            // constructor read.
                            settings.OmitXmlDeclaration = true;
                            {

                                XmlWriter writer = XmlWriter.Create(builder, settings);
                                cfSer.Serialize(writer, cfvc);
                                // Closing flushes the writer into the builder. Reading the builder
                                // before this point could miss buffered output.
                                writer.Close();
                                currentIncident.customFields = builder.ToString();


                            }
                        }

                    }
                }

            }

        }


        #endregion
    }


}
