/*
 * Builds one context screen XML file for each desk and role pair of a partition. The constructor
 * reads each desk's custom fields and skips those hidden for the role, unless the role name is
 * "Master". It turns each remaining field into a typed field element and collects them in the
 * shared metaObject. UpdateXmlFile then loads a base template, removes the role's hidden fields,
 * may turn assignee and category into plain string fields, inserts the collected elements and
 * reorders columns from the ColumnSelect preference before saving. The constructor must fill
 * metaObject before each UpdateXmlFile call and replace it afterwards, so one role's fields never
 * reach the next file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using System.Xml.Linq;
using System.IO;
using Pridavex.AppFoundation;
using ServiceDesk.Common;

namespace ServiceDesk.DeskConfiguration
{
    /// <summary>
    /// Builds the context screen files for desks and roles
    /// </summary>
    class ContextScreenXml
    {
        /// <summary>
        /// Every element created or searched for by name is qualified with this namespace, so a
        /// template whose elements use another namespace will not match the MetaObject or
        /// InteractionController lookups.
        /// </summary>
        public XNamespace ns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";
        /// <summary>
        /// Accumulates the custom field elements for the desk and role being processed;
        /// UpdateXmlFile reads it, and the constructor replaces it after every file.
        /// </summary>
        XElement metaObject;

        /// <summary>
        /// Creates the context screen files for the given desk and role (-1 for all)
        /// </summary>
        /// <param name="PartitionId">Partition of the desks</param>
        /// <param name="DeskId">Desk id, -1 for all desks</param>
        /// <param name="RoleId">Role id, -1 for all roles</param>
        public ContextScreenXml(decimal PartitionId, decimal DeskId, decimal RoleId)
        {
            // The output folder is per partition: the partition id is formatted into the
            // configured directory name and combined with the XML root path below.
            var contexScreenDir = string.Format(CommonStrings.TicketsContextScreenDir, PartitionId);
            var dir = new DirectoryInfo(Path.Combine(Hermes.Util.GetPathXML(), contexScreenDir));
            // Starts empty for the first desk and role pair; later pairs get a fresh instance
            // after each file is written.
            metaObject = new XElement(ns + "MetaObject");

            DataObject DesksData;
            // -1 is the "all desks" marker, matching what HandleContextScreens passes for a full
            // rebuild.
            if (DeskId == -1)
            {
                // Get all desks for this partition and create a context screen for each desk for each role
                DesksData = ServiceDesk.Common.DataAccess.Desks.DesksDataProvider.GetDesks(PartitionId);
            }
            else
            {
                // A single desk is wrapped in its own DataObject so the same loop below handles
                // one desk or all desks; if the desk is not found, the collection stays empty and
                // no file is written.
                DesksData = new DataObject();
                DesksData.DataRecord = new DataRecordCollection();
                var desk = ServiceDesk.Common.DataAccess.Desks.DesksDataProvider.GetDesk(PartitionId, DeskId);
                if (desk != null)
                    DesksData.DataRecord.Add(desk);
            }

            DataObject dataRoles;
            // If Role == -1
            if (RoleId == -1)
            {
                // Get all roles for this partition
                dataRoles = ServiceDesk.Common.DataAccess.Roles.GetRoleDataProvider.GetRoles(PartitionId);
            }
            else
            {
                // With a specific role id, the role set holds at most that role, so only that
                // role's file is regenerated for each desk.
                dataRoles = ServiceDesk.Common.DataAccess.Roles.GetRoleDataProvider.GetRoleAsDataObject(PartitionId, RoleId);
            }

            // Produces one file per desk for every role, so three desks and four roles give twelve
            // files.
            foreach (var deskRec in DesksData.DataRecord)
            {
                // The id is used to load custom fields and hidden fields, while the ref only forms
                // the output file name.
                var deskid = deskRec.FindValue<decimal>("id", -1);
                var deskRef = deskRec.FindValue<string>("ref", string.Empty);
                // When this lookup returns null, the desk gets no context screen file for any
                // role, even though the template alone could have been written.
                var cfData = ServiceDesk.Common.DataAccess.CustomFields.CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(PartitionId, deskid.ToString());
                if(cfData != null)
                {
                    foreach (var recRole in dataRoles.DataRecord)
                    {
                        // The numeric id drives the hidden-field and filter lookups and the file
                        // name; the name drives the preference lookup and the "Master" exemption.
                        var roleID = recRole.FindValue<decimal>("admingroupid", -1);
                        var roleName = recRole.FindValue<string>("admingroupname", string.Empty);

                        // Get ColumnSelect from preferences
                        // Get the hidden columns from the adminrolepermission and build element
                        var columnSelect = string.Empty;
                       // Preferences are looked up by role name; when none exist, ColumnSelect
                       // stays empty and UpdateXmlFile does no column reordering.
                       var pref = ServiceDesk.Common.DataAccess.Preferences.PreferencesDataProvider.GetSDPreferences(PartitionId, null, roleName, 1);
                        if (pref != null)
                        {
                            // ColumnSelect is a comma-separated list of column captions that
                            // UpdateXmlFile uses to order columns after the summary column.
                            columnSelect = pref.FindValue<string>("ColumnSelect", string.Empty);
                        }

                        // The same hidden set does two jobs: it filters the desk's custom fields
                        // here and removes matching template fields in UpdateXmlFile.
                        var dHidden = ServiceDesk.Common.DataAccess.RolePermissions.RolePermissionsDataProvider.GetHiddenFields(roleID, deskid, PartitionId);

                        // Check the filters
                        bool assigneeHasConstrainedFilter = false;;
                        bool categoryHasConstrainedFilter = false;
                        // These flags only decide whether UpdateXmlFile may convert assignee and
                        // category to plain string fields; a constrained filter keeps the template
                        // definition.
                        ServiceDesk.Common.DataAccess.Preferences.PreferencesDataProvider.GetColumnConstrainedStringField(roleID, out assigneeHasConstrainedFilter, out categoryHasConstrainedFilter);

                        // Get the custom fields for this desk
                        foreach (var cfRec in cfData.DataRecord)
                        {
                            // The field format selects the element kind in the switch below, and
                            // fieldNameRef becomes the element's name, which is also the key
                            // compared against hidden coderef values.
                            var fieldType = cfRec.FindValue<string>("fieldFormat", string.Empty);
                            var fieldName = cfRec.FindValue<string>("fieldNameRef", string.Empty);
                            var id = cfRec.FindValue<decimal>("id", -1);
                            var defaultValue = cfRec.FindValue<string>("defaultValue", string.Empty);
                            var caption = cfRec.FindValue<string>("caption", string.Empty);


                            // Cannot have hidden fields in the admingroup
                            var isHiddenExist = dHidden.FindDataRecord("coderef", fieldName);

                            // If the role is Master or there is no hidden field for this custom field
                            if (roleName.Equals("Master") || isHiddenExist == null)
                            {

                                // Reached only for a role named exactly "Master" (case-sensitive)
                                // or a field with no hidden record for its name.
                                XElement el = null;
                                // Every element built here gets hidden="true", so custom fields
                                // enter the screen as hidden columns. Formats that share a case
                                // get identical attributes, for example "Amt" and "Rate" both
                                // become NumberField.
                                switch (fieldType)
                                {
                                    // Text formats, including rich text, share one StringField
                                    // definition with HTML sanitizing turned on.
                                    case "String":
                                    case "MultiLineString":
                                    case "RichText":
                                        el = new XElement(ns + "StringField");
                                        el.SetAttributeValue("name", fieldName);
                                        el.SetAttributeValue("caption", caption);
                                        el.SetAttributeValue("sortable", "true");
                                        el.SetAttributeValue("filterable", "true");
                                        el.SetAttributeValue("sanitizeHtml", "true");
                                        el.SetAttributeValue("hidden", "true");
                                        break;

                                    case "Amt":
                                    case "Integer":
                                    case "Quantity":
                                    case "Rate":
                                        el = new XElement(ns + "NumberField");
                                        el.SetAttributeValue("name", fieldName);
                                        el.SetAttributeValue("caption", caption);
                                        el.SetAttributeValue("sortable", "true");
                                        el.SetAttributeValue("filterable", "true");
                                        el.SetAttributeValue("sanitizeHtml", "true");
                                        el.SetAttributeValue("useCustomSiteSetting", "false");
                                        el.SetAttributeValue("hidden", "true");
                                        break;

                                    // Date-only and date-time formats both map to DateTimeField
                                    // with custom site settings off.
                                    case "Date":
                                    case "Datetime":
                                        el = new XElement(ns + "DateTimeField");
                                        el.SetAttributeValue("name", fieldName);
                                        el.SetAttributeValue("caption", caption);
                                        el.SetAttributeValue("sortable", "true");
                                        el.SetAttributeValue("filterable", "true");
                                        el.SetAttributeValue("sanitizeHtml", "true");
                                        el.SetAttributeValue("useCustomSiteSetting", "false");
                                        el.SetAttributeValue("hidden", "true");
                                        break;

                                    // Boolean values are stored as "1" and "0", which trueValue
                                    // and falseValue map back to true and false.
                                    case "Boolean":
                                        el = new XElement(ns + "BooleanField");
                                        el.SetAttributeValue("name", fieldName);
                                        el.SetAttributeValue("caption", caption);
                                        el.SetAttributeValue("sortable", "true");
                                        el.SetAttributeValue("filterable", "true");
                                        el.SetAttributeValue("sanitizeHtml", "true");
                                        el.SetAttributeValue("hidden", "true");
                                        el.SetAttributeValue("trueValue", "1");
                                        el.SetAttributeValue("falseValue", "0");
                                        break;

                                    // List fields become constrained string fields with a fixed
                                    // column width of 150, unlike the other kinds, which set no
                                    // width.
                                    case "List":
                                        el = new XElement(ns + "ConstrainedStringField");
                                        el.SetAttributeValue("name", fieldName);
                                        el.SetAttributeValue("caption", caption);
                                        el.SetAttributeValue("sortable", "true");
                                        el.SetAttributeValue("filterable", "true");
                                        el.SetAttributeValue("sanitizeHtml", "true");
                                        el.SetAttributeValue("columnWidth", "150");
                                        el.SetAttributeValue("hidden", "true");
                                        break;

                                    // Any other format leaves el null, so the field is silently
                                    // left out of the screen.
                                    default:

                                        break;
                                }

                                // Elements are added in custom field record order, and that order
                                // is kept when they are inserted into the template.
                                if (el != null)
                                    metaObject.Add(el);
                            }
                        }

                        // Update the xml
                        var xmlFilename = string.Format("ContextScreen_{0}_{1}.xml", deskRef, roleID);
                        // For example, desk ref "HD" and role id 5 give ContextScreen_HD_5.xml in
                        // the partition folder, built from the shared base template file.
                        UpdateXmlFile(dHidden, columnSelect, dir.FullName, xmlFilename, Path.Combine(Hermes.Util.GetPathXML(), CommonStrings.TicketsContextScreenKey), assigneeHasConstrainedFilter, categoryHasConstrainedFilter);

                        // Reset the XML
                        metaObject = null;
                        // Replacing the container keeps this role's custom fields out of the next
                        // role's or desk's file.
                        metaObject = new XElement(ns + "MetaObject");
                    }
                }
            }
        }

        /// <summary>
        ///        Removed all the Hidden columns from the admin group
        /// </summary>
        /// <param name="doHidden">Hidden fields from the admin group</param>
        /// <param name="directoryName">Directory of the xml</param>
        /// <param name="fileName">XML file to which to update</param>
        public void UpdateXmlFile(
            DataObject doHidden,
            string sColumnSelect,
            string directoryName,
            string fileName,
            string baseFileName,
            bool assigneeFilterIsConstrained,
            bool categoryFilterIsConstrained)
        {
            // Creates the partition folder on first use, so the save at the end does not fail on a
            // missing directory.
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            // The path is joined with a backslash separator rather than Path.Combine.
            fileName = directoryName + "\\" + fileName;
            if (File.Exists(fileName))
            {
                // Any earlier file for this desk and role is deleted, so the result is always
                // rebuilt from the template.
                File.Delete(fileName);
            }

            // The template is reloaded on every call, so each output starts from the unmodified
            // base and not from another role's edits.
            XDocument ctxDoc = XDocument.Load(baseFileName);

            // Locate the root element
            XElement el = ctxDoc.Descendants(ns + "MetaObject")
                                        .Select(element => new
                                        {
                                            element,
                                            nAttribute = element.Attribute("name")
                                        })
                                        .Where(a => a.nAttribute != null && a.nAttribute.Value == "sbo_SDIncidents_List")
                                        .Select(a => a.element)
                                        .SingleOrDefault();

            // Only a MetaObject named "sbo_SDIncidents_List" is edited. If none exists, the
            // template is saved unchanged without custom fields, and SingleOrDefault throws if
            // several share that name.
            if (el != null)
            {
                // Remove the hidden fields
                bool bIsAssignee = false;
                bool bIsCategory = false;

                // Each hidden coderef removes the template element whose name attribute matches it
                // case-insensitively; records with an empty coderef are ignored.
                foreach (var record in doHidden.DataRecord)
                {
                    var fieldName = record.FindValue<string>("coderef", string.Empty);
                    if (!string.IsNullOrEmpty(fieldName))
                    {
                        // Remembering that assignee or category is hidden stops the later
                        // conversion from looking for an element that has just been removed.
                        if (fieldName == "assignee")
                        {
                            bIsAssignee = true;
                        }
                        if (fieldName == "category")
                        {
                            bIsCategory = true;
                        }

                        // A hidden machineid removes three related columns by name instead of a
                        // column called machineid.
                        if (fieldName.Equals("machineid", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Remove machine, dispayname, online
                            var elmm = el.Descendants()
                                .Select(element => new
                                {
                                    element,
                                    nAttribute = element.Attribute("name")
                                })
                                .Where(a => a.nAttribute != null && (string.Compare(a.nAttribute.Value, "machine", true) == 0 || 
                                                                    string.Compare(a.nAttribute.Value, "displayname", true) == 0 || 
                                                                    string.Compare(a.nAttribute.Value, "online", true) == 0))
                                .Select(a => a.element)
                                .ToList();

                            // ToList never returns null; Remove on the list detaches each matched
                            // element from its parent.
                            if(elmm != null)
                                elmm.Remove();
                        }
                        else
                        {
                            // Locate the custom field in the xml and remove
                            var ss = el.Descendants()
                                .Select(element => new
                                {
                                    element,
                                    nAttribute = element.Attribute("name")
                                });

                            // Only template elements can match here, because the custom field
                            // elements are inserted later. SingleOrDefault throws if two template
                            // elements share the name case-insensitively.
                            var item = ss.Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, fieldName, true) == 0)
                                .Select(a => a.element)
                                .SingleOrDefault();


                            // A hidden field with no element in the template is skipped without
                            // error.
                            if (item != null)
                            {
                                item.Remove();
                            }
                        }
                    }
                }

                // Make assignee a plain string field when it is neither hidden nor constrained
                // Locate the Assignee record
                if (!bIsAssignee && !assigneeFilterIsConstrained)
                {
                    // Assignee is downgraded only when it is neither hidden for the role nor
                    // filtered by a constrained filter; otherwise the template definition stays.
                    var ss = el.Descendants()
                                .Select(element => new
                                {
                                    element,
                                    nAttribute = element.Attribute("name")
                                });

                    var itemAssignee = ss.Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "assignee", true) == 0)
                        .Select(a => a.element)
                        .SingleOrDefault();

                    // Caption, columnWidth, sortable and filterable must exist on the template
                    // element, because each is read with .Value before any check.
                    if (itemAssignee != null)
                    {
                        // Backup the attributes I need to retain
                        var caption = itemAssignee.Attribute("caption").Value;
                        // The values are copied first because RemoveAttributes below discards
                        // them.
                        var columnWidth = itemAssignee.Attribute("columnWidth").Value;
                        var sortable = itemAssignee.Attribute("sortable").Value;
                        var filterable = itemAssignee.Attribute("filterable").Value;

                        // Make into StringField
                        itemAssignee.Name = ns + "StringField";
                        // Every other attribute, including constraint settings, is dropped; only
                        // the name and the four saved values are written back.
                        itemAssignee.RemoveAttributes();
                        itemAssignee.SetAttributeValue("name", "assignee");
                        itemAssignee.SetAttributeValue("caption", caption);
                        itemAssignee.SetAttributeValue("columnWidth", columnWidth);
                        itemAssignee.SetAttributeValue("sortable", sortable);
                        itemAssignee.SetAttributeValue("filterable", filterable);
                    }
                }

                // Category follows the same rule as assignee, using its own hidden flag and
                // constrained filter flag.
                if (!bIsCategory && !categoryFilterIsConstrained)
                {
                    var ss = el.Descendants()
                                .Select(element => new
                                {
                                    element,
                                    nAttribute = element.Attribute("name")
                                });

                    // Locate the category record
                    var itemCategory = ss.Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "category", true) == 0)
                        .Select(a => a.element)
                        .SingleOrDefault();

                    // A template without a category element leaves nothing to convert.
                    if (itemCategory != null)
                    {
                        // Backup the attributes I need to retain
                        var caption = itemCategory.Attribute("caption").Value;
                        var columnWidth = itemCategory.Attribute("columnWidth").Value;
                        var sortable = itemCategory.Attribute("sortable").Value;
                        var filterable = itemCategory.Attribute("filterable").Value;

                        // Make into StringField
                        itemCategory.Name = ns + "StringField";
                        itemCategory.RemoveAttributes();
                        itemCategory.SetAttributeValue("name", "category");
                        itemCategory.SetAttributeValue("name", "category");
                        itemCategory.SetAttributeValue("caption", caption);
                        itemCategory.SetAttributeValue("sortable", sortable);
                        itemCategory.SetAttributeValue("filterable", filterable);
                    }
                }

                // The custom field elements are inserted just before this child, so they come
                // after the template's own fields.
                var interactionControllerEl = el.Element(ns + "InteractionController");

                // Add in Meta Model
                foreach (var element in metaObject.Descendants())
                {
                    // Each element is inserted directly before the controller, so the custom
                    // fields keep their order. The fields built in the constructor have no child
                    // elements, so Descendants yields just the field elements.
                    interactionControllerEl.AddBeforeSelf(element);
                }

                // Now verify the position of custom fields in column sortable
                string[] sortableArr = sColumnSelect.Split(',');

                // Get the sdsummary element
                var SDSummaryEl = el.Descendants()
                                .Select(element => new
                                {
                                    element,
                                    nAttribute = element.Attribute("name")
                                })
                                .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "sdsummary", true) == 0)
                                .Select(a => a.element)
                                .SingleOrDefault();

                // Items are matched against captions, not names, case-insensitively, and only the
                // first match for each item is moved.
                foreach (string s in sortableArr)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        var caption = el.Descendants()
                                 .Select(element => new
                                 {
                                     element,
                                     cAttribute = element.Attribute("caption")
                                 });

                        // The search covers the whole MetaObject, so a template column or an
                        // inserted custom field can match.
                        var listEl = caption.Where(a => a.cAttribute != null && string.Compare(a.cAttribute.Value, s, true) == 0)
                                .Select(a => a.element)
                                .ToList();

                        // The summary element itself is never moved, so a ColumnSelect entry
                        // matching its caption leaves the anchor in place.
                        if (listEl != null && listEl.Count > 0 && listEl[0] != SDSummaryEl)
                        {
                            // The element is detached before being placed after the anchor, so it
                            // moves rather than appearing twice.
                            listEl[0].Remove();
                            SDSummaryEl.AddAfterSelf(listEl[0]);

                            // Update the SDSummaryEl to this node so the next sortable gets after this node
                            SDSummaryEl = listEl[0];
                        }
                    }
                }
            }

            // The file is saved even when no matching MetaObject was found, so every pair still
            // gets an output file.
            ctxDoc.Save(fileName);
        }
    }
}
