/*
 * Builds the custom-field parts of a service desk layout and merges them into a copy of an XML
 * template. The constructor reads the custom field records for one partition and desk. For each
 * record it always builds a DataField carrying the default value. For known formats it also builds
 * a view element and a meta field definition. View elements are kept in a normal section and a big
 * section, the big one for multi-line and rich text. UpdateXmlFile must run after construction: it
 * loads the base template, places the view elements into the template's column sections and its
 * secFields section, rebuilds the statAgent status list, adds DataFields and meta fields only for
 * fields it judges displayed, and saves the result to the output path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using HtmlAgilityPack;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.CustomFields;

namespace ServiceDesk.Common
{
  /// <summary>
  /// Holds the per-field elements built in the constructor until UpdateXmlFile merges them into a
  /// template document.
  /// </summary>
  internal class CustomFieldXml
  {
    /// <summary>
    /// Every element this class creates or looks up is qualified with this namespace, so a template
    /// using any other namespace matches none of the lookups and gains no fields.
    /// </summary>
    public XNamespace ns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";

    /// <summary>
    /// View elements for single-line fields, later spread across the colFields1 and colFields2
    /// sections; the Section wrapper itself is never written out.
    /// </summary>
    private XElement normalFields;
    /// <summary>
    /// View elements for MultiLineString and RichText fields, later added to the first secFields
    /// section.
    /// </summary>
    private XElement bigFields;
    /// <summary>
    /// One DataField per custom field record, whatever its format, each holding a FieldValue with
    /// the default value.
    /// </summary>
    private XElement rootDataObject;
    /// <summary>
    /// Meta definitions (StringField, NumberField and so on) matched to the view elements by the
    /// shared "cf" name.
    /// </summary>
    private XElement metaObject;

    /// <summary>
    /// Builds all four element sets in one pass over the provider's records; the records come back
    /// in the provider's order, and that order decides column placement later.
    /// </summary>
    public CustomFieldXml(Decimal PartitionId, Decimal DeskId)
    {
      normalFields = new XElement(ns + "Section");
      bigFields = new XElement(ns + "Section");
      rootDataObject = new XElement(ns + "RootDataObject");
      metaObject = new XElement(ns + "MetaObject");
      // The desk id is passed to the provider as a string, while the partition id stays decimal.
      DataObject partitionFields = CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(PartitionId, DeskId.ToString());
      foreach (DataRecord partitionField in partitionFields.DataRecord)
      {
        // Initialize vars
        XElement metaField = null;
        XElement vField = null;
        Boolean bigArea = false;
        // A missing or unrecognised format matches no case below, so that record gets only its
        // DataField and no view or meta element.
        string fieldFormat = partitionField.FindValue("fieldFormat", string.Empty);
        string strField = partitionField.FindValue("fieldNameRef", string.Empty);
        // Defaults to -1 when the record has no id; the id is used only to fetch list values for
        // List fields.
        Decimal fieldId = partitionField.FindValue("id", -1m);
        string strValue = partitionField.FindValue("defaultValue", string.Empty);
        string strCaption = partitionField.FindValue("caption", string.Empty);

        // Prefixes the reference name, e.g. "Priority2" becomes "cfPriority2"; this one name ties
        // together the DataField name, the view fieldName and the meta name, which UpdateXmlFile
        // matches on.
        strField = strField.Insert(0,"cf");
        
        // Always add element to RootDataObject
        var customField = new XElement(ns + "DataField");
        customField.SetAttributeValue("name", strField);

        var rootValue = new XElement(ns + "FieldValue");
        rootValue.SetAttributeValue("value", strValue);
        rootValue.SetAttributeValue("enabled", "true");
        customField.Add(rootValue);
        rootDataObject.Add(customField);

        // The match is case-sensitive, so "string" or "date" fall through with no case taken.
        switch (fieldFormat)
        {
          case "String":
            vField = new XElement(ns + "String");
            vField.SetAttributeValue("fieldName", strField);

            metaField = new XElement(ns + "StringField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            break;

          case "MultiLineString":
            vField = new XElement(ns + "MultilineString");
            vField.SetAttributeValue("fieldName", strField);
            vField.SetAttributeValue("widthUnit", "PCT");
            vField.SetAttributeValue("width", "95");
            vField.SetAttributeValue("height", "200");
            vField.SetAttributeValue("heightUnit", "PX");

            metaField = new XElement(ns + "StringField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            // Flags the element for the big section instead of the two-column area.
            bigArea = true;
            break;

          case "RichText":
            vField = new XElement(ns + "RichText");
            vField.SetAttributeValue("fieldName", strField);
            vField.SetAttributeValue("widthUnit", "PCT");
            vField.SetAttributeValue("width", "95");
            vField.SetAttributeValue("height", "200");
            vField.SetAttributeValue("heightUnit", "PX");

            metaField = new XElement(ns + "StringField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            bigArea = true;
            break;

          case "Amt":
            vField = new XElement(ns + "Amount");
            vField.SetAttributeValue("fieldName", strField);

            metaField = new XElement(ns + "NumberField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            // Amounts get precision 14 with scale 2; Integer below sets precision only, and
            // Quantity and Rate use scale 5.
            metaField.SetAttributeValue("precision", "14");
            metaField.SetAttributeValue("scale", "2");
            break;

          case "Integer":
            vField = new XElement(ns + "Integer");
            vField.SetAttributeValue("fieldName", strField);

            metaField = new XElement(ns + "NumberField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            metaField.SetAttributeValue("precision", "14");
            break;

          case "Quantity":
          case "Rate":
            // Both labels share one case; only the view element name differs between them, and the
            // meta definition is the same.
            if (fieldFormat == "Quantity")
            {
              vField = new XElement(ns + "Quantity");
              vField.SetAttributeValue("fieldName", strField);
            }
            else
            {
              vField = new XElement(ns + "Rate");
              vField.SetAttributeValue("fieldName", strField);
            }

            metaField = new XElement(ns + "NumberField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            metaField.SetAttributeValue("precision", "14");
            metaField.SetAttributeValue("scale", "5");
            break;

          // Convert all Date* formats
          case "Date":
            vField = new XElement(ns + "DateTime");
            vField.SetAttributeValue("fieldName", strField);

            metaField = new XElement(ns + "DateTimeField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            // Date and Datetime use the same DateTime view element and differ only in this
            // precision value.
            metaField.SetAttributeValue("precision", "DATE");
            metaField.SetAttributeValue("useCustomSiteSetting", "true");
            break;

          case "Datetime":
            vField = new XElement(ns + "DateTime");
            vField.SetAttributeValue("fieldName", strField);

            metaField = new XElement(ns + "DateTimeField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            metaField.SetAttributeValue("precision", "DATETIME");
            metaField.SetAttributeValue("useCustomSiteSetting", "true");
            break;

          case "Boolean":
            vField = new XElement(ns + "Checkbox");
            vField.SetAttributeValue("fieldName", strField);

            metaField = new XElement(ns + "BooleanField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);
            metaField.SetAttributeValue("trueValue", "true");
            metaField.SetAttributeValue("falseValue", "false");

            // rootValue was already added to rootDataObject, but it is the same element object, so
            // this change still lands in the stored DataField: an empty default becomes "false".
            if (strValue.IsNullOrEmpty())
              rootValue.SetAttributeValue("value", "false");
            break;

          case "List":
            vField = new XElement(ns + "Combobox");
            vField.SetAttributeValue("fieldName", strField);

            metaField = new XElement(ns + "ConstrainedStringField");
            metaField.SetAttributeValue("name", strField);
            metaField.SetAttributeValue("caption", strCaption);

            // Get List Values 
            DataObject CustomFieldListValues = CustomFieldsDataProvider.GetCustomFieldListValues(PartitionId, fieldId);

            // Get generic list appended to the list 
            DataObject genericList = CommonDataProvider.GetDomainItems(PartitionId, "ServDesk_CustomFieldList", 1);
            if (genericList != null)
            {
              foreach (DataRecord value in genericList.DataRecord)
              {
                string validValue = value.FindValue("value", string.Empty);
                string refValue = value.FindValue("ref", string.Empty);
                var validValueElement = new XElement(ns + "FieldValidValue");
                validValueElement.SetAttributeValue("value", validValue);
                // Generic entries take their display name from the record's ref value.
                validValueElement.SetAttributeValue("name", refValue);
                metaField.Add(validValueElement);
              }
            }

            // Iterate through missing lists values
            if (CustomFieldListValues != null)
            {
              foreach (DataRecord value in CustomFieldListValues.DataRecord)
              {
                var listValue = value.FindValue("listValue", string.Empty);
                var refValue = value.FindValue("ref", string.Empty);
                var validValueElement = new XElement(ns + "FieldValidValue");
                validValueElement.SetAttributeValue("value", listValue);
                // Field-specific entries use the list value as both value and name.
                validValueElement.SetAttributeValue("name", listValue); // Force the name to not be blank 
                metaField.Add(validValueElement);
              }
            }

            break;

        }
        // Both stay null for unmatched formats, so nothing is added in that case.
        if (metaField != null)
        {
          metaObject.Add(metaField);
        }
        if (vField != null)
        {
          if (bigArea)
          {
            bigFields.Add(vField);
          }
          else
          {
            normalFields.Add(vField);
          }
        }

      }  // End DataRecords
    }


    /// <summary>
    /// Writes fileName as baseFileName plus this object's fields, replacing any earlier output;
    /// PartitionId is used only for logging.
    /// </summary>
    public void UpdateXmlFile(Decimal PartitionId, string directoryName, string fileName, string baseFileName)
    {
      if (!Directory.Exists(directoryName))
      {
        Directory.CreateDirectory(directoryName);
      }
      // An earlier output file is removed first, so the saved result never mixes with it.
      if (File.Exists(fileName))
      {
        File.Delete(fileName);
      }
      XDocument _doc = XDocument.Load(baseFileName);
      Boolean hasNormal = false;
      Boolean hasBig = false;
      // SingleOrDefault throws if two Sections carry containerName colFields1; this lookup is
      // outside the try below, so the exception reaches the caller.
      XElement _colFields1 = _doc.Descendants(ns + "Section").Select(element => new { element, pAttribute = element.Attribute("containerName") })
        .Where(a => (a.pAttribute != null && a.pAttribute.Value == "colFields1"))
        .Select(a => a.element).SingleOrDefault();
      XElement _colFields2 = _doc.Descendants(ns + "Section").Select(element => new { element, pAttribute = element.Attribute("containerName") })
        .Where(a => (a.pAttribute != null && a.pAttribute.Value == "colFields2"))
        .Select(a => a.element).SingleOrDefault();
      // Counts only the fields placed while both columns exist, to alternate between them.
      int i = 0;
      if (_colFields1 != null || _colFields2 != null)
      {
        // Set whenever a column exists, even if there are no normal fields to place.
        hasNormal = true;
        // Each element still has normalFields as its parent, so LINQ to XML adds a copy;
        // normalFields keeps its content for the display checks further down.
        foreach (XElement normalElement in normalFields.Elements())
        {
          if (_colFields1 != null && _colFields2 != null)
          {
            // With both columns, fields alternate: with five normal fields, numbers one, three and
            // five go to colFields1 and two and four go to colFields2.
            if ((i % 2) == 0)
            {
              _colFields1.Add(normalElement);
            }
            else
            {
              _colFields2.Add(normalElement);
            }
            i++;
          }
          else if (_colFields1 != null)
          {
            _colFields1.Add(normalElement);
          }
          else
          {
            _colFields2.Add(normalElement);
          }
        }
      }
      try
      {
        // ToList rather than SingleOrDefault, so duplicate secFields sections are tolerated with a
        // warning instead of throwing.
        List<XElement> secFields = _doc.Descendants(ns + "Section").Select(element => new { element, pAttribute = element.Attribute("containerName") })
          .Where(a => (a.pAttribute != null && a.pAttribute.Value == "secFields"))
          .Select(a => a.element).ToList();
        if (secFields != null && secFields.Count > 0)
        {
          if (secFields.Count > 1)
          {
            CommonFunctions.LogWarn(1, "HandleTemplateFiles: '{0}' found mulitple sections with containerName=secFields, using First one", new object[] { fileName });
          }
          // Set as soon as one secFields section exists, even if there are no big fields.
          hasBig = true;
          foreach (XElement bigAreaElement in bigFields.Elements())
          {
            secFields[0].Add(bigAreaElement);
          }
        }
      }
      catch (Exception eParent)
      {
          CommonFunctions.LogException(PartitionId, eParent, "Error locating Section in template updates. File: {0}",new object[] { fileName});
      }

      // The unnamed Form is the layout searched for fields the template already places; it throws
      // if more than one such Form exists.
      XElement _dataLayoutArea = _doc.Descendants(ns + "MetaForm").Elements(ns + "Form").Select(element => new { element, pAttribute = element.Attribute("objectName") })
        .Where(a => (a.pAttribute != null && a.pAttribute.Value == "unnamed"))
        .Select(a => a.element).SingleOrDefault();

      XElement _metaObject = _doc.Descendants(ns + "MetaForm").Elements(ns + "MetaObject").Select(element => new { element, pAttribute = element.Attribute("name") })
        .Where(a => (a.pAttribute != null && a.pAttribute.Value == "unnamed"))
        .Select(a => a.element).SingleOrDefault();

      // Targets the single DataRecord inside the unnamed RootDataObject; when it is absent, the
      // whole DataField stage and the status rebuild are skipped.
      XElement _rootDataObject = _doc.Descendants(ns + "MetaForm").Elements(ns + "RootDataObject").Select(element => new { element, pAttribute = element.Attribute("name") })
                          .Where(a => (a.pAttribute != null && a.pAttribute.Value == "unnamed"))
                          .Select(a => a.element).Elements(ns + "DataRecord").SingleOrDefault();
      if (_rootDataObject != null)
      {
        if (_metaObject != null)
        {
          // The statAgent definition within the template's unnamed meta object.
          XElement rootStatDataRecordElement = _metaObject.Elements().Select(element => new { element, pAttribute = element.Attribute("name") })
          .Where(a => (a.pAttribute != null && a.pAttribute.Value == "statAgent"))
          .Select(a => a.element).SingleOrDefault();

          if (rootStatDataRecordElement != null)
          {
            // The status list is rebuilt only when the template has a child with value "-1" under
            // statAgent.
            XElement statDataRecordElement = rootStatDataRecordElement.Elements().Select(element => new { element, pAttribute = element.Attribute("value") })
              .Where(a => (a.pAttribute != null && a.pAttribute.Value == "-1"))
              .Select(a => a.element).SingleOrDefault();
            if (statDataRecordElement != null)
            {
              // Remove any existing status types
              XElement clickconfigRowData = rootStatDataRecordElement.Elements(ns + "ClickConfiguration").SingleOrDefault();
              rootStatDataRecordElement.RemoveNodes();

              // Replaces the removed entries with a fixed list of StatusType entries; only this
              // first one disables events.
              XElement statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "blank.gif");
              statTypeField.SetAttributeValue("value", "-999");
              statTypeField.SetAttributeValue("enableEvents", "false");
              rootStatDataRecordElement.Add(statTypeField);

              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "stop_offline.gif");
              statTypeField.SetAttributeValue("value", "0");
              rootStatDataRecordElement.Add(statTypeField);
              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "go_login.gif");
              statTypeField.SetAttributeValue("value", "1");
              rootStatDataRecordElement.Add(statTypeField);
              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "go_login_idle.gif");
              statTypeField.SetAttributeValue("value", "2");
              rootStatDataRecordElement.Add(statTypeField);

              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "go_login.gif");
              statTypeField.SetAttributeValue("value", "11");
              rootStatDataRecordElement.Add(statTypeField);
              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "go.gif");
              statTypeField.SetAttributeValue("value", "12");
              rootStatDataRecordElement.Add(statTypeField);
              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "go_login_idle.gif");
              statTypeField.SetAttributeValue("value", "21");
              rootStatDataRecordElement.Add(statTypeField);
              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "go.gif");
              statTypeField.SetAttributeValue("value", "22");
              rootStatDataRecordElement.Add(statTypeField);
              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "SymbolStop2.png");
              statTypeField.SetAttributeValue("value", "198");
              rootStatDataRecordElement.Add(statTypeField);
              statTypeField = new XElement(ns + "StatusType");
              statTypeField.SetAttributeValue("image", "stop_checkin.gif");
              statTypeField.SetAttributeValue("value", "199");
              rootStatDataRecordElement.Add(statTypeField);

              // DE15740 - added back the click configuration if present in the original layout
              if (clickconfigRowData != null)
              {
                // Added last, so it follows all the status types.
                rootStatDataRecordElement.Add(clickconfigRowData);
              }

            } // statDataRecordElement
            // The agentGuid and _badgeId_ DataFields are added only when missing, and only for
            // templates with a statAgent definition.
            XElement agentGuidElement = _rootDataObject.Elements().Select(element => new { element, pAttribute = element.Attribute("name") })
              .Where(a => (a.pAttribute != null && a.pAttribute.Value == "agentGuid"))
              .Select(a => a.element).SingleOrDefault();
            if (agentGuidElement == null)
            {
              XElement agentGuidDataField = new XElement(ns + "DataField");
              agentGuidDataField.SetAttributeValue("name", "agentGuid");
              _rootDataObject.Add(agentGuidDataField);
            }
            XElement badgeIdElement = _rootDataObject.Elements().Select(element => new { element, pAttribute = element.Attribute("name") })
              .Where(a => (a.pAttribute != null && a.pAttribute.Value == "_badgeId_"))
              .Select(a => a.element).SingleOrDefault();
            if (badgeIdElement == null)
            {
              XElement badgeIdDataField = new XElement(ns + "DataField");
              badgeIdDataField.SetAttributeValue("name", "_badgeId_");
              _rootDataObject.Add(badgeIdDataField);
            }

          } // rootStatDataRecordElement
        }
        // Decides for each built DataField whether it belongs in the saved record; fields judged
        // not displayed are left out.
        foreach (XElement dataField in rootDataObject.Elements())
        {
          bool displayed = false;
          string CustomFieldName = dataField.Attribute("name").Value;
          // When both a column section and a secFields section exist, every field had somewhere to
          // go, so all count as displayed.
          if (hasNormal == true && hasBig != false)
          {
            displayed = true;

          }
          else
          if (hasNormal == true)
          {
            // see if it exists
            var el = normalFields.Elements().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
             .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
             .Select(a => a.element)
             .SingleOrDefault();
            if (el != null)
            {
              displayed = true;
            }
            else
            {
              // Searches every Form under MetaForm, not just the unnamed one, and throws if the
              // name appears more than once.
              el = _doc.Descendants(ns + "MetaForm").Elements(ns + "Form").Descendants().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
               .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
               .Select(a => a.element)
               .SingleOrDefault();
              if (el != null)
              {
                displayed = true;
              }
            }
          }
          else if (hasBig)
          {
            // With only a big section, normal fields had nowhere to go. A field counts only if it
            // is a big field or the unnamed Form already shows it.
            var el = bigFields.Elements().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
             .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
             .Select(a => a.element)
             .SingleOrDefault();
            if (el != null)
            {
              displayed = true; ;
            }
            else if (_dataLayoutArea != null)
            {
              var el2 = _dataLayoutArea.Descendants().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
               .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
               .Select(a => a.element)
               .SingleOrDefault();
              if (el2 != null)
              {
                displayed = true;
              }
            }
          }
          else if (_dataLayoutArea != null)
          {
            try
            {
              var el = _dataLayoutArea.Descendants().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
               .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
               .Select(a => a.element)
               .SingleOrDefault();
              if (el != null)
              {
                displayed = true;
              }
            }
            catch (Exception CFConfiguredTwice)
            {
              CommonFunctions.LogException(PartitionId, CFConfiguredTwice, "{0}: Custom Field Configured more than once", new object[] { CustomFieldName });
              throw;
            }
          }
          if (displayed)
          {
            // Write the Data record
            {
              // Check to see if values already exist
              XElement existingField = _rootDataObject.Elements().Select(element => new { element, pAttribute = element.Attribute("name") })
              .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
              .Select(a => a.element)
              .SingleOrDefault();
              if (existingField == null)
              {
                // Adds a copy, since dataField still belongs to rootDataObject.
                _rootDataObject.Add(dataField);
              }
            }
          }
        }
      }
      // Merges meta definitions with the same display rules as the DataField loop above; the two
      // blocks must be changed together.
      if (_metaObject != null)
      {
        foreach (XElement customField in metaObject.Elements())
        {
          string CustomFieldName = customField.Attribute("name").Value;
          // Remove any existing fields
          {
            // Matches on element kind plus name, e.g. a StringField named cfNotes, anywhere under
            // the meta object.
            XElement existingField = _metaObject.Descendants(ns + customField.Name.LocalName).Select(element => new { element, pAttribute = element.Attribute("name") })
              .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
              .Select(a => a.element)
              .SingleOrDefault();
            if (existingField != null)
            {
              // Removal happens before the display check, so a field judged not displayed loses
              // any definition the template had for it.
              existingField.Remove();
            }
          }
          bool displayed = false;
          if (hasNormal == true && hasBig != false)
          {
            displayed = true;
          }
          else
          if (hasNormal == true)
          {
            // see if it exists
            var el = normalFields.Elements().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
             .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
             .Select(a => a.element)
             .SingleOrDefault();
            if (el != null)
            {
              displayed = true;
            }
            else
            {
              el = _doc.Descendants(ns + "MetaForm").Elements(ns + "Form").Descendants().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
               .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
               .Select(a => a.element)
               .SingleOrDefault();
              if (el != null)
              {
                displayed = true;
              }
            }
          }
          else if (hasBig)
          {
            var el = bigFields.Elements().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
             .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
             .Select(a => a.element)
             .SingleOrDefault();
            if (el != null)
            {
              displayed = true;
            }
            else if (_dataLayoutArea != null)
            {
              var el2 = _dataLayoutArea.Descendants().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
               .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
               .Select(a => a.element)
               .SingleOrDefault();
              if (el2 != null)
              {
                displayed = true;
              }
            }
          }
          else if (_dataLayoutArea != null)
          {
            var el = _dataLayoutArea.Descendants().Select(element => new { element, pAttribute = element.Attribute("fieldName") })
             .Where(a => (a.pAttribute != null && a.pAttribute.Value == CustomFieldName))
             .Select(a => a.element)
             .SingleOrDefault();
            if (el != null)
            {
              displayed = true;
            }
          }
          // The built definition is added as a copy, because it still belongs to metaObject.
          if (displayed)
          {
            _metaObject.Add(customField);
          }
        }
      }
      // Saved to the output path; the base template file itself is never written.
      _doc.Save(fileName);
    }


  }

}
