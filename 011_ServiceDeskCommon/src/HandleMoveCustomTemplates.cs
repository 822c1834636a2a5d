/*
 * Converts custom ticket-entry form templates during an upgrade. Process may first restore earlier
 * backups, then WalkDirectories finds the *.xml files under Form\ServDeskEntry below
 * Util.GetPathXML() and passes each one to UpdateXmlFile with a mirrored output path.
 * UpdateXmlFile skips a fixed list of stock template names and loads the rest with LINQ to XML. It
 * replaces the old category and subcategory controls with a five-level chained category set,
 * retargets several lookup controllers, normalizes control sizes, saves the result and renames the
 * source to .jaldetro. The CustomEditingRegenNeeded default links runs: a value of "1" triggers
 * the restore, and Process writes "0" at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Hermes;
using System.IO;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.enums;

namespace ServiceDesk.Common
{
  /// <summary>
  /// Upgrade step that rewrites each custom ticket-entry template under Form\ServDeskEntry into the
  /// editing area and keeps the source as a ".jaldetro" backup, so the step can be run again from the
  /// same input.
  /// </summary>
  public class HandleMoveCustomTemplates : TransactionGenericBase
  {

    /// <summary>
    /// Every element lookup and every element created below uses this namespace, so elements with
    /// the same local name in another namespace are neither matched nor produced.
    /// </summary>
    public XNamespace ns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";

    /// <summary>
    /// Adds nothing to the base initialization; the step's work happens in Process.
    /// </summary>
    public override bool Initialize()
    {
      return base.Initialize();
    }

    /// <summary>
    /// Maps each source template to an output path and converts it. A failure on one file is logged
    /// and the loop moves on to the next file.
    /// </summary>
    private void WalkDirectories()
    {
      // Relative folder of the sources. The same string is later searched for in each full
      // directory path and replaced, so it must match the path as it is spelled on disk, including
      // letter case.
      string searchDirectoryPath = "Form\\ServDeskEntry";

      // The search root is the XML folder from Util.GetPathXML() combined with the relative
      // folder, and all subfolders below it are searched as well.
      System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(System.IO.Path.Combine(Util.GetPathXML(), searchDirectoryPath));
      // Only files still named *.xml are picked up. Sources converted on an earlier run were
      // renamed to *.xml.jaldetro and are skipped unless Process has restored them first.
      System.IO.FileInfo[] fileNames = di.GetFiles(@"*.xml",
                                          System.IO.SearchOption.AllDirectories);
      if (fileNames != null)
      {
        // Key name that replaces the relative folder in each output path, which gives the
        // editing-area location for the converted file.
        string basepath = CommonStrings.BaseEditingTemplatesKey;

        foreach (System.IO.FileInfo fi in fileNames)
        {
          // Separators are normalized to backslashes first so that the backslash-spelled folder
          // can match. For example, a source in <xml>\Form\ServDeskEntry\Sales maps to
          // <xml>\<key>\Sales, where <key> is the value of BaseEditingTemplatesKey. Replace is
          // ordinal and case-sensitive and rewrites every occurrence of the folder in the path.
          string fileDirectory = fi.DirectoryName.Replace(Path.DirectorySeparatorChar, '\\').Replace(searchDirectoryPath, basepath);
          // The output keeps the source file name, so a source Sales\Ticket.xml is written as
          // Ticket.xml in the mapped directory.
          string filename = fileDirectory + "\\" + fi.Name;
          try
          {
            // Output directory, output file and full source path are passed separately because
            // UpdateXmlFile creates the directory, writes the output file and renames the source.
            UpdateXmlFile(fileDirectory, filename, fi.FullName);
          }
          catch (Exception ex)
          {
            // Any exception from the conversion ends up here, including the one SingleOrDefault
            // throws when a name matches twice. The source then keeps its .xml name and is picked
            // up again on the next run.
            CommonFunctions.LogException(1m, ex, "Error moving custom template: {0}", new object[1] { filename });
          }

        }

      }
    }

    /// <summary>
    /// Runs in three stages: an optional restore of backups controlled by the
    /// CustomEditingRegenNeeded default, the conversion walk, and writing that default back to "0".
    /// It returns true even when individual files fail, because per-file errors are only logged.
    /// </summary>
    public override bool Process()
    {
      // Starts true and is never cleared in this method, so the closing AddEditDefault call runs
      // on every pass.
      bool ModChainedInclude = true;

      //Use the return value if it is present
      var ddata = DefaultsDataProvider.GetDefault(1m, defaults.CustomEditingRegenNeeded);

      // With no stored default, the restore stage is skipped and only sources still named .xml are
      // converted.
      if (ddata != null)
      {
        // Only the exact string "1" triggers the restore. Any other stored value, such as the "0"
        // this method writes, leaves the backups in place.
        string tstring = ddata.FindValue<string>("value", "1");
        if (tstring.Equals("1"))
        {
          ModChainedInclude = true;

          // first rename all the backed up templates back to .xml
          string path = "Form\\ServDeskEntry";
          // Backups sit beside their sources, so the restore searches the same folder tree that
          // WalkDirectories scans afterwards.
          System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(System.IO.Path.Combine(Util.GetPathXML(), path));
          System.IO.FileInfo[] fileNames = di.GetFiles(@"*.xml.jaldetro",
                                              System.IO.SearchOption.AllDirectories);
          if (fileNames != null)
          {
            // Each backup is renamed back in place so that the following walk treats it as an
            // unconverted source and rewrites its output.
            foreach (System.IO.FileInfo fi in fileNames)
            {
              // Cuts the trailing ".jaldetro" (9 characters), for example "Ticket.xml.jaldetro" becomes
              // "Ticket.xml".
              string newFileName = fi.FullName.Remove(fi.FullName.Length - 9);
              // File.Move throws when the target name already exists, for example when a
              // Ticket.xml sits beside Ticket.xml.jaldetro. That exception is swallowed, the
              // backup stays as it is, and the walk converts the existing Ticket.xml instead.
              try
              {
                System.IO.File.Move(fi.FullName, newFileName);
              }
              catch
              {
              }
            }

          }
        }

      }

      // The restore must finish before the walk; otherwise the *.xml search in this pass would not
      // find the restored sources.
      CommonFunctions.LogInfo(1m, "HandleMoveCustomTemplates Called");
      // Converted sources are renamed to .jaldetro, so a second run without the flag finds only
      // templates added since the last run.
      WalkDirectories();

      // Clears the request so the next run skips the restore unless the stored value is set back
      // to "1".
      if (ModChainedInclude)
        DefaultsDataProvider.AddEditDefault(1m, "0", defaults.CustomEditingRegenNeeded, "Regenerate Custom Templates");
      return true;
    }

    /// <summary>
    /// Converts one template. directoryName is the output folder, fileName the output path and
    /// baseFileName the source path. Stock templates are left alone; other sources are loaded,
    /// edited in memory, saved to fileName and then renamed with a .jaldetro suffix. Exceptions are
    /// not caught here and pass to the caller.
    /// </summary>
    public void UpdateXmlFile(string directoryName, string fileName, string baseFileName)
    {
      // The mirrored output folder may not exist yet, for example on the first run or for a new
      // subfolder.
      if (!Directory.Exists(directoryName))
      {
        Directory.CreateDirectory(directoryName);
      }
      // these files we will not touch
      string[] files = {"Customer_Service_Fixed_Width_No_Tabs.xml",
                        "Customer_Service_Fixed_Width_Tabbed.xml",
                        "Customer Portal Ticket.xml",
                        "Default Ticket Entry.xml",
                        "Fixed_Width_No_Tabs.xml",
                        "Fixed_Width_Tabbed.xml",
                        "Knowledge Base Article.xml",
                        "Live_Connect.xml"
                        };
      FileInfo f2;
      // The skip check uses the output file name, which equals the source file name. A match ends
      // the method before anything is deleted, written or renamed, so stock templates stay .xml
      // and are checked again on every run.
      foreach (string template in files)
      {
        f2 = new FileInfo(fileName);

        // The comparison ignores case under the current culture, so "default ticket entry.xml" is
        // skipped as well.
        if (f2.Name.Equals(template, StringComparison.CurrentCultureIgnoreCase))
          return;
      }
      // Any earlier output is removed before the rewrite. If a later step in this method fails, no
      // output file exists for this template until the next successful run.
      if (File.Exists(fileName)) File.Delete(fileName);
      // Set when a cboAssignee combobox is inserted into the form; later used to hide the matching
      // ConstrainedStringField.
      bool mod_cboAssignee = false;
      // Local flag, separate from the one in Process. Set when a cboServiceDesk combobox is
      // inserted and later used to hide the matching ConstrainedStringField.
      bool ModChainedInclude = false;

      XDocument input;
      XElement found;
      XElement record;
      XElement finding;
      XElement elemModify;
      XElement elemAdd;

      XAttribute attrHeight;
      XAttribute attrHeightUnit;
      XAttribute xtag;
      XAttribute xtype;
      {
        // All edits act on this in-memory copy; the source file itself changes only through the
        // rename at the end.
        input = XDocument.Load(baseFileName);
        // Finds the DataRecord under the RootDataObject named "unnamed". SingleOrDefault returns
        // null when there is none and throws when more than one matches, which aborts this file.
        record = input.Descendants(ns + "MetaForm")
                      .Elements(ns + "RootDataObject")
                      .Select(
                        element =>
                        new
                        {
                          element,
                          nAttribute = element.Attribute("name")
                        })
                      .Where(a => a.nAttribute != null && a.nAttribute.Value == "unnamed")
                      .Select(a => a.element)
                      .Elements(ns + "DataRecord")
                      .SingleOrDefault();
        // The five category data fields are appended after the record's existing children in chain
        // order (cboCategory, then Category2 to Category5), without checking whether they already
        // exist.
        if (record != null)
        {
          elemAdd = new XElement(ns + "DataField");
          elemAdd.SetAttributeValue("name", "cboCategory");
          record.Add(elemAdd);

          elemAdd = new XElement(ns + "DataField");
          elemAdd.SetAttributeValue("name", "Category2");
          record.Add(elemAdd);
          elemAdd = new XElement(ns + "DataField");
          elemAdd.SetAttributeValue("name", "Category3");
          record.Add(elemAdd);
          elemAdd = new XElement(ns + "DataField");
          elemAdd.SetAttributeValue("name", "Category4");
          record.Add(elemAdd);
          elemAdd = new XElement(ns + "DataField");
          elemAdd.SetAttributeValue("name", "Category5");
          record.Add(elemAdd);

          // now remove the hidden field that we no longer need
          finding = record.Elements(ns + "DataObject")
                          .Select(
                            element =>
                            new
                            {
                              element,
                              nAttribute = element.Attribute("name")
                            })
                          .Where(a => a.nAttribute != null && a.nAttribute.Value == "cboSubCategory_value")
                          .Select(a => a.element)
                          .SingleOrDefault();
          // Drops the hidden subcategory value object from the record; other cboSubCategory_value
          // entries are removed further down.
          if (finding != null) finding.Remove();
        }

        // The root Form element, marked by objectName "unnamed", holds the visible controls edited
        // in this block. Every control insertion below depends on finding it.
        finding = input.Descendants(ns + "MetaForm")
                       .Elements(ns + "Form")
                       .Select(
                         element =>
                         new
                         {
                           element,
                           nAttribute = element.Attribute("objectName")
                         })
                       .Where(a => a.nAttribute != null && a.nAttribute.Value == "unnamed")
                       .Select(a => a.element)
                       .SingleOrDefault();

        if (finding != null)
        {
          // Removing width and widthUnit leaves the form size to its default.
          if (finding.HasAttributes)
          {
            if (finding.Attribute("width") != null)
              finding.Attribute("width").Remove();
            if (finding.Attribute("widthUnit") != null)
              finding.Attribute("widthUnit").Remove();
          }

          // this has to be removed as the height values for the combobox is NOT honored in the Interaction Center
          var heights = finding.Descendants(ns + "Combobox")
                               .Select(
                                 element =>
                                 new
                                 {
                                   element,
                                   nAttribute = element.Attribute("height")
                                 })
                               .Where(a => !(a.nAttribute == null))
                               .Select(a => a.element);
          // Only the height attribute is removed, not the element, so the element tree stays the
          // same while the lazy query is enumerated.
          if (heights != null)
          {
            foreach (XElement tracelement in heights)
              tracelement.Attribute("height").Remove();
          }

          // String controls lose their height attribute in the same way.
          heights = finding.Descendants(ns + "String")
                           .Select(
                             element =>
                             new
                             {
                               element,
                               nAttribute = element.Attribute("height")
                             })
                           .Where(a => !(a.nAttribute == null))
                           .Select(a => a.element);
          if (heights != null)
          {
            foreach (XElement tracelement in heights)
              tracelement.Attribute("height").Remove();
          }

          // now do the serviceboard mods
          found = finding.Descendants(ns + "Combobox")
                         .Select(
                           element =>
                           new
                           {
                             element,
                             nAttribute = element.Attribute("fieldName")
                           })
                         .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "cboServiceDesk", true) == 0)
                         .Select(a => a.element)
                         .SingleOrDefault();
          // A cboServiceDesk combobox is added only when the form has none; the name match ignores
          // case.
          if (found == null)
          {
            // The new control is 230 px wide, carries the name and an empty funcListID on the
            // combobox itself, and wraps an empty ControllerReference element.
            elemModify = new XElement(ns + "Combobox");
            elemModify.SetAttributeValue("fieldName", "cboServiceDesk");
            elemModify.SetAttributeValue("width", "230");
            elemModify.SetAttributeValue("widthUnit", "PX");
            elemAdd = new XElement(ns + "ControllerReference");
            elemModify.SetAttributeValue("name", "cboServiceDesk");
            elemModify.SetAttributeValue("funcListID", "");
            elemModify.Add(elemAdd);

            // AddFirst places it ahead of every existing child of the form.
            finding.AddFirst(elemModify);
            // Records the insertion so that the matching data field is hidden later.
            ModChainedInclude = true;
          }

          // An existing note-template combobox is widened to 300 px; nothing is added when it is
          // absent.
          found = finding.Descendants(ns + "Combobox")
                         .Select(
                           element =>
                           new
                           {
                             element,
                             nAttribute = element.Attribute("fieldName")
                           })
                         .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "ddlNoteTemplate", true) == 0)
                         .Select(a => a.element)
                         .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("width", "300");
            found.SetAttributeValue("widthUnit", "PX");
          }

          found = finding.Descendants(ns + "Combobox")
                         .Select(
                           element =>
                           new
                           {
                             element,
                             nAttribute = element.Attribute("fieldName")
                           })
                         .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "cboAssignee", true) == 0)
                         .Select(a => a.element)
                         .SingleOrDefault();
          // cboAssignee is added the same way. Because it is also inserted with AddFirst, after
          // cboServiceDesk, a form missing both ends up with cboAssignee first and cboServiceDesk
          // second.
          if (found == null)
          {
            elemModify = new XElement(ns + "Combobox");
            elemModify.SetAttributeValue("fieldName", "cboAssignee");
            elemModify.SetAttributeValue("width", "230");
            elemModify.SetAttributeValue("widthUnit", "PX");
            elemAdd = new XElement(ns + "ControllerReference");
            elemModify.SetAttributeValue("name", "cboAssignee");
            elemModify.SetAttributeValue("funcListID", "");
            elemModify.Add(elemAdd);
            finding.AddFirst(elemModify);
            mod_cboAssignee = true;
          }
        }

        // These two String lookups search the whole document, not only the form, and remove the
        // old free-text category controls. Each one throws if its name occurs twice.
        found = input.Descendants(ns + "String")
                     .Select(
                       element =>
                       new
                       {
                         element,
                         nAttribute = element.Attribute("fieldName")
                       })
                     .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "txtCategory", true) == 0)
                     .Select(a => a.element)
                     .SingleOrDefault();
        if (found != null) found.Remove();

        found = input.Descendants(ns + "String")
                     .Select(
                       element =>
                       new
                       {
                         element,
                         nAttribute = element.Attribute("fieldName")
                       })
                     .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "txtSubCategory", true) == 0)
                     .Select(a => a.element)
                     .SingleOrDefault();
        if (found != null) found.Remove();

        // The related-incident grid object gets its AddIncident controller pointed at the
        // IncidentLookup class in ServiceDesk.Common.
        finding = input.Descendants(ns + "MetaForm")
                       .Elements(ns + "MetaObject")
                       .Select(
                         element =>
                         new
                         {
                           element,
                           nAttribute = element.Attribute("name")
                         })
                       .Where(a => a.nAttribute != null && a.nAttribute.Value == "FieldRelatedIncidentGrid")
                       .Select(a => a.element)
                       .SingleOrDefault();

        if (finding != null)
        {
          found = finding.Descendants(ns + "InteractionController")
                         .Select(
                           element =>
                           new
                           {
                             element,
                             nAttribute = element.Attribute("name")
                           })
                         .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "AddIncident", true) == 0)
                         .Select(a => a.element)
                         .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("conduit", "ServiceDesk");
            found.SetAttributeValue("plugin", "ServiceDesk.Common");
            found.SetAttributeValue("className", "IncidentLookup");
          }
        }

        // In the main MetaObject named "unnamed", four lookup controllers are retargeted. Each is
        // changed only when present and is matched by name without regard to case.
        finding = input.Descendants(ns + "MetaForm")
                       .Elements(ns + "MetaObject")
                       .Select(
                         element =>
                         new
                         {
                           element,
                           nAttribute = element.Attribute("name")
                         })
                       .Where(a => a.nAttribute != null && a.nAttribute.Value == "unnamed")
                       .Select(a => a.element)
                       .SingleOrDefault();

        if (finding != null)
        {
          found = finding.Descendants(ns + "InteractionController")
                         .Select(
                           element =>
                           new
                           {
                             element,
                             nAttribute = element.Attribute("name")
                           })
                         .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "AddIncident", true) == 0)
                         .Select(a => a.element)
                         .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("conduit", "ServiceDesk");
            found.SetAttributeValue("plugin", "ServiceDesk.Common");
            found.SetAttributeValue("className", "IncidentLookup");
          }

          // Both contact lookups, by phone and by name, are pointed at OrgLookup.
          found = finding.Descendants(ns + "InteractionController")
                         .Select(
                           element =>
                           new
                           {
                             element,
                             nAttribute = element.Attribute("name")
                           })
                         .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "LocateContactPhone", true) == 0)
                         .Select(a => a.element)
                         .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("conduit", "ServiceDesk");
            found.SetAttributeValue("plugin", "ServiceDesk.Common");
            found.SetAttributeValue("className", "OrgLookup");
          }

          found = finding.Descendants(ns + "InteractionController")
                         .Select(
                           element =>
                           new
                           {
                             element,
                             nAttribute = element.Attribute("name")
                           })
                         .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "LocateContactName", true) == 0)
                         .Select(a => a.element)
                         .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("conduit", "ServiceDesk");
            found.SetAttributeValue("plugin", "ServiceDesk.Common");
            found.SetAttributeValue("className", "OrgLookup");
          }

          // The machine finder becomes an asset lookup and also gets a window title.
          found = finding.Descendants(ns + "InteractionController")
                         .Select(
                           element =>
                           new
                           {
                             element,
                             nAttribute = element.Attribute("name")
                           })
                         .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "FindMachine", true) == 0)
                         .Select(a => a.element)
                         .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("conduit", "ServiceDesk");
            found.SetAttributeValue("plugin", "ServiceDesk.Common");
            found.SetAttributeValue("className", "AssetLookup");
            found.SetAttributeValue("windowTitle", "Choose an Asset");
          }
        }

        // The subcategory value object is removed at MetaForm level as well as inside the data
        // record and the main MetaObject.
        elemModify = input.Descendants(ns + "MetaForm")
                          .Elements(ns + "MetaObject")
                          .Select(
                            element =>
                            new
                            {
                              element,
                              nAttribute = element.Attribute("name")
                            })
                          .Where(a => a.nAttribute != null && a.nAttribute.Value == "cboSubCategory_value")
                          .Select(a => a.element)
                          .SingleOrDefault();
        if (elemModify != null)
          elemModify.Remove();

        // Inside RelatedIncidentForm, the old category fields are removed whatever their element
        // type, since Descendants() is unfiltered. The name test ignores case, so "txtSubcategory"
        // also matches "txtSubCategory".
        elemModify = input.Descendants(ns + "MetaForm")
                          .Elements(ns + "MetaObject")
                          .Select(
                            element =>
                            new
                            {
                              element,
                              nAttribute = element.Attribute("name")
                            })
                          .Where(a => a.nAttribute != null && a.nAttribute.Value == "RelatedIncidentForm")
                          .Select(a => a.element)
                          .SingleOrDefault();
        if (elemModify != null)
        {
          found = elemModify.Descendants()
                            .Select(
                              element =>
                              new
                              {
                                element,
                                nAttribute = element.Attribute("name")
                              })
                            .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "txtCategory", true) == 0)
                            .Select(a => a.element)
                            .SingleOrDefault();
          if (found != null) found.Remove();

          found = elemModify.Descendants()
                            .Select(
                              element =>
                              new
                              {
                                element,
                                nAttribute = element.Attribute("name")
                              })
                            .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "txtSubcategory", true) == 0)
                            .Select(a => a.element)
                            .SingleOrDefault();
          if (found != null) found.Remove();
        }

        // The same MetaObject as in the lookup above, fetched again; it holds the data fields that
        // back the form controls.
        elemModify = input.Descendants(ns + "MetaForm")
                          .Elements(ns + "MetaObject")
                          .Select(
                            element =>
                            new
                            {
                              element,
                              nAttribute = element.Attribute("name")
                            })
                          .Where(a => a.nAttribute != null && a.nAttribute.Value == "unnamed")
                          .Select(a => a.element)
                          .SingleOrDefault();
        if (elemModify != null)
        {
          // Removes the reference to the subcategory value object dropped earlier.
          found = elemModify.Elements(ns + "MetaObjectReference")
                            .Select(
                              element =>
                              new
                              {
                                element,
                                nAttribute = element.Attribute("name")
                              })
                            .Where(a => a.nAttribute != null && a.nAttribute.Value == "cboSubCategory_value")
                            .Select(a => a.element)
                            .SingleOrDefault();
          if (found != null)
            found.Remove();

          // A control inserted in this run has its data field hidden. Forms that already had
          // cboServiceDesk keep their field's existing visible setting.
          if (ModChainedInclude)
          {
            found = elemModify.Descendants(ns + "ConstrainedStringField")
                              .Select(
                                element =>
                                new
                                {
                                  element,
                                  nAttribute = element.Attribute("name")
                                })
                              .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "cboServiceDesk", true) == 0)
                              .Select(a => a.element)
                              .SingleOrDefault();
            if (found != null)
              found.SetAttributeValue("visible", "false");

          }

          // The same rule applies to the assignee field when its combobox was added in this run.
          if (mod_cboAssignee == true)
          {
            found = elemModify.Descendants(ns + "ConstrainedStringField")
                              .Select(
                                element =>
                                new
                                {
                                  element,
                                  nAttribute = element.Attribute("name")
                                })
                              .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "cboAssignee", true) == 0)
                              .Select(a => a.element)
                              .SingleOrDefault();
            if (found != null)
              found.SetAttributeValue("visible", "false");

          }

          // FindIncident and AddIncident both move to IncidentLookup. AddIncident here is the same
          // element already retargeted above, so setting it again gives the same result.
          found = elemModify.Descendants(ns + "InteractionController")
                            .Select(
                              element =>
                              new
                              {
                                element,
                                nAttribute = element.Attribute("name")
                              })
                            .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "FindIncident", true) == 0)
                            .Select(a => a.element)
                            .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("conduit", "ServiceDesk");
            found.SetAttributeValue("plugin", "ServiceDesk.Common");
            found.SetAttributeValue("className", "IncidentLookup");
          }

          found = elemModify.Descendants(ns + "InteractionController")
                            .Select(
                              element =>
                              new
                              {
                                element,
                                nAttribute = element.Attribute("name")
                              })
                            .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "AddIncident", true) == 0)
                            .Select(a => a.element)
                            .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("conduit", "ServiceDesk");
            found.SetAttributeValue("plugin", "ServiceDesk.Common");
            found.SetAttributeValue("className", "IncidentLookup");
          }

          // LocateContactOrg is handled only here and is pointed at OrgLookup.
          found = elemModify.Descendants(ns + "InteractionController")
                            .Select(
                              element =>
                              new
                              {
                                element,
                                nAttribute = element.Attribute("name")
                              })
                            .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "LocateContactOrg", true) == 0)
                            .Select(a => a.element)
                            .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("conduit", "ServiceDesk");
            found.SetAttributeValue("plugin", "ServiceDesk.Common");
            found.SetAttributeValue("className", "OrgLookup");
          }

          // Only the caption changes; the field name stays txtMachine.
          found = elemModify.Descendants(ns + "StringField")
                            .Select(
                              element =>
                              new
                              {
                                element,
                                nAttribute = element.Attribute("name")
                              })
                            .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "txtMachine", true) == 0)
                            .Select(a => a.element)
                            .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("caption", "Inventory Asset");
          }

          // Both old category fields are located before anything is inserted. Once the new
          // cboCategory field exists, a second lookup by that name would find two elements and
          // SingleOrDefault would throw.
          XElement categories1 = elemModify.Descendants(ns + "ConstrainedStringField")
                                           .Select(
                                             element =>
                                             new
                                             {
                                               element,
                                               nAttribute = element.Attribute("name")
                                             })
                                           .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "cboCategory", true) == 0)
                                           .Select(a => a.element)
                                           .SingleOrDefault();

          XElement categories2Hidden = elemModify.Descendants(ns + "ConstrainedStringField")
                                                 .Select(
                                                   element =>
                                                   new
                                                   {
                                                     element,
                                                     nAttribute = element.Attribute("name")
                                                   })
                                                 .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "cboSubCategory", true) == 0)
                                                 .Select(a => a.element)
                                                 .SingleOrDefault();
          // Chooses the anchor for the new fields: cboSubCategory wins when both exist, otherwise
          // cboCategory is used. With neither present, no category fields are added.
          found = null;
          if (categories1 != null)
            found = categories1;

          if (categories2Hidden != null)
            found = categories2Hidden;

          // Each new field is inserted right after the previous one, so the chain keeps its order.
          // With the anchor at position k, cboCategory and Category2 to Category5 take positions
          // k+1 to k+5.
          if (found != null)
          {
            // add in the categories
            elemAdd = new XElement(ns + "ConstrainedStringField");
            // All five fields share the same selection-dialog settings and differ only in name and
            // caption.
            elemAdd.SetAttributeValue("name", "cboCategory");
            elemAdd.SetAttributeValue("caption", "Category 1");
            elemAdd.SetAttributeValue("conduit", "MaintServDesk");
            elemAdd.SetAttributeValue("plugin", "MaintServDesk");
            elemAdd.SetAttributeValue("className", "SelectionDialog");
            elemAdd.SetAttributeValue("displayField", "codeRef");
            elemAdd.SetAttributeValue("valueField", "ref");
            found.AddAfterSelf(elemAdd);
            // Moving the anchor to the field just added keeps the five in sequence; inserting each
            // after the original anchor would reverse their order.
            found = elemAdd;

            elemAdd = new XElement(ns + "ConstrainedStringField");
            elemAdd.SetAttributeValue("name", "Category2");
            elemAdd.SetAttributeValue("caption", "Category 2");
            elemAdd.SetAttributeValue("conduit", "MaintServDesk");
            elemAdd.SetAttributeValue("plugin", "MaintServDesk");
            elemAdd.SetAttributeValue("className", "SelectionDialog");
            elemAdd.SetAttributeValue("displayField", "codeRef");
            elemAdd.SetAttributeValue("valueField", "ref");
            found.AddAfterSelf(elemAdd);
            found = elemAdd;

            elemAdd = new XElement(ns + "ConstrainedStringField");
            elemAdd.SetAttributeValue("name", "Category3");
            elemAdd.SetAttributeValue("caption", "Category 3");
            elemAdd.SetAttributeValue("conduit", "MaintServDesk");
            elemAdd.SetAttributeValue("plugin", "MaintServDesk");
            elemAdd.SetAttributeValue("className", "SelectionDialog");
            elemAdd.SetAttributeValue("displayField", "codeRef");
            elemAdd.SetAttributeValue("valueField", "ref");
            found.AddAfterSelf(elemAdd);
            found = elemAdd;

            elemAdd = new XElement(ns + "ConstrainedStringField");
            elemAdd.SetAttributeValue("name", "Category4");
            elemAdd.SetAttributeValue("caption", "Category 4");
            elemAdd.SetAttributeValue("conduit", "MaintServDesk");
            elemAdd.SetAttributeValue("plugin", "MaintServDesk");
            elemAdd.SetAttributeValue("className", "SelectionDialog");
            elemAdd.SetAttributeValue("displayField", "codeRef");
            elemAdd.SetAttributeValue("valueField", "ref");
            found.AddAfterSelf(elemAdd);
            found = elemAdd;

            elemAdd = new XElement(ns + "ConstrainedStringField");
            elemAdd.SetAttributeValue("name", "Category5");
            elemAdd.SetAttributeValue("caption", "Category 5");
            elemAdd.SetAttributeValue("conduit", "MaintServDesk");
            elemAdd.SetAttributeValue("plugin", "MaintServDesk");
            elemAdd.SetAttributeValue("className", "SelectionDialog");
            elemAdd.SetAttributeValue("displayField", "codeRef");
            elemAdd.SetAttributeValue("valueField", "ref");
            found.AddAfterSelf(elemAdd);
          }
          // The old fields are removed after the insertions, so the new fields take their place,
          // and the new cboCategory replaces the old one of the same name.
          if (categories1 != null)
            categories1.Remove();
          if (categories2Hidden != null)
            categories2Hidden.Remove();
        }
        // Reset so that the anchor test below does not see the last inserted data field.
        found = null;
        // The old combobox controls are searched across the whole document, and as above, both are
        // located before the container is added.
        XElement categoriesContainer = input.Descendants(ns + "Combobox")
                                            .Select(
                                              element =>
                                              new
                                              {
                                                element,
                                                nAttribute = element.Attribute("fieldName")
                                              })
                                            .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "cboCategory", true) == 0)
                                            .Select(a => a.element)
                                            .SingleOrDefault();

        XElement chainedCategories = input.Descendants(ns + "Combobox")
                                          .Select(
                                            element =>
                                            new
                                            {
                                              element,
                                              nAttribute = element.Attribute("fieldName")
                                            })
                                          .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "cboSubCategory", true) == 0)
                                          .Select(a => a.element)
                                          .SingleOrDefault();

        // Here cboCategory is preferred as the anchor, the reverse of the data-field choice above.
        // cboSubCategory is used only when cboCategory is absent.
        if (categoriesContainer != null)
          found = categoriesContainer;
        if (chainedCategories != null && found == null)
          found = chainedCategories;


        // now build the combobox container
        if (found != null)
        {
          // The container is 375 px wide and holds five chained comboboxes of 225 px each.
          elemAdd = new XElement(ns + "ChainedComboboxContainer");
          elemAdd.SetAttributeValue("containerName", "chainedCombos");
          elemAdd.SetAttributeValue("title", "Categories");
          elemAdd.SetAttributeValue("widthUnit", "PX");
          elemAdd.SetAttributeValue("width", "375");
          elemAdd.SetAttributeValue("collapsed", "false");
          elemAdd.SetAttributeValue("collapsible", "true");
          elemAdd.SetAttributeValue("focusOnSelect", "false");
          // Only the first level starts enabled; levels 2 to 5 are created with disabled set to
          // true.
          XElement elemAdd2 = new XElement(ns + "ChainedCombobox");
          elemAdd2.SetAttributeValue("fieldName", "cboCategory");
          elemAdd2.SetAttributeValue("widthUnit", "PX");
          elemAdd2.SetAttributeValue("width", "225");
          elemAdd.Add(elemAdd2);
          elemAdd2 = new XElement(ns + "ChainedCombobox");
          elemAdd2.SetAttributeValue("fieldName", "Category2");
          elemAdd2.SetAttributeValue("widthUnit", "PX");
          elemAdd2.SetAttributeValue("width", "225");
          elemAdd2.SetAttributeValue("disabled", "true");
          elemAdd.Add(elemAdd2);
          elemAdd2 = new XElement(ns + "ChainedCombobox");
          elemAdd2.SetAttributeValue("fieldName", "Category3");
          elemAdd2.SetAttributeValue("widthUnit", "PX");
          elemAdd2.SetAttributeValue("width", "225");
          elemAdd2.SetAttributeValue("disabled", "true");
          elemAdd.Add(elemAdd2);
          elemAdd2 = new XElement(ns + "ChainedCombobox");
          elemAdd2.SetAttributeValue("fieldName", "Category4");
          elemAdd2.SetAttributeValue("widthUnit", "PX");
          elemAdd2.SetAttributeValue("width", "225");
          elemAdd2.SetAttributeValue("disabled", "true");
          elemAdd.Add(elemAdd2);
          elemAdd2 = new XElement(ns + "ChainedCombobox");
          elemAdd2.SetAttributeValue("fieldName", "Category5");
          elemAdd2.SetAttributeValue("widthUnit", "PX");
          elemAdd2.SetAttributeValue("width", "225");
          elemAdd2.SetAttributeValue("disabled", "true");
          elemAdd.Add(elemAdd2);

          // The container goes after the anchor, and both old comboboxes are removed afterwards,
          // so it takes their place in the layout.
          found.AddAfterSelf(elemAdd);
        }
        else
        {
          // A template without the old comboboxes may already have the container, and if so it is
          // only set to expanded. With neither present, the result has no category controls.
          found = input.Descendants(ns + "ChainedComboboxContainer")
                       .Select(
                         element =>
                         new
                         {
                           element,
                           nAttribute = element.Attribute("containerName")
                         })
                       .Where(a => a.nAttribute != null && string.Compare(a.nAttribute.Value, "chainedCombos", true) == 0)
                       .Select(a => a.element)
                       .SingleOrDefault();
          if (found != null)
          {
            found.SetAttributeValue("collapsed", "false");
          }

        }
        // Removal comes after the anchor has been used, because AddAfterSelf needs the anchor to
        // still have a parent in the tree.
        if (categoriesContainer != null)
          categoriesContainer.Remove();
        if (chainedCategories != null)
          chainedCategories.Remove();

        // Every RichText control gets a usable height and unit and loses two attributes.
        foreach (XElement eRichText in input.Descendants(ns + "RichText"))
        {
          attrHeight = eRichText.Attribute("height");
          attrHeightUnit = eRichText.Attribute("heightUnit");
          xtag = eRichText.Attribute("extensionConfiguration");
          xtype = eRichText.Attribute("xtype");

          // A missing height becomes 300.
          if (attrHeight == null)
            eRichText.SetAttributeValue("height", "300");
          else
          {
            // A stored height from 1 to 199 is raised to 200; for example "150" becomes "200",
            // while "0" and "250" stay as they are. The value is read through the ToInt extension.
            if (eRichText.Attribute("height").Value.ToInt() < 200
                && eRichText.Attribute("height").Value.ToInt() > 0)
              eRichText.SetAttributeValue("height", "200");
          }
          // A missing unit becomes PX. An existing unit is kept, even when the height was just
          // changed.
          if (attrHeightUnit == null)
          {
            eRichText.SetAttributeValue("heightUnit", "PX");
          }

          // extensionConfiguration and xtype are dropped whenever they are present.
          if (xtag != null)
          {
            eRichText.Attribute("extensionConfiguration").Remove();
          }

          if (xtype != null)
          {
            eRichText.Attribute("xtype").Remove();
          }

        }

        // Saving comes before the rename, so if the save fails the source keeps its .xml name and
        // is converted again on a later run.
        input.Save(fileName);
        // The ".jaldetro" suffix is exactly what Process strips to restore the file, so the 9-character
        // cut there depends on this name.
        File.Move(baseFileName, baseFileName + ".jaldetro");
      }
    }
  }
}
