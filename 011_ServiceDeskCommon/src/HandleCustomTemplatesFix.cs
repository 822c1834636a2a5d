using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Hermes;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.Desks;
using System.Data;
using ServiceDesk.Common.Models;
using ServiceDesk.Common.enums;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common
{
/// <summary>
/// This class is used to Repair some edit templates, specifically the rLookupContact Interaction controller
/// which still had its conduit and plugin set to MaintServDesk, and the deleteNote controller of the noteGrid
/// that had the validate attribute not set to false.
/// This Fix was setup to run once at a time, so that the svccontrol app can turn it on and off using the schedule option
/// You can either fix ALL desks or Just one desk. 
/// If Sent all then it uses the format  "All"; otherwise, it passed PartitionID|DeskID.
/// </summary>
 public class HandleCustomTemplatesFix : TransactionGenericBase
 {
   /// <summary>
   /// When true, every desk is processed and PartitionId and DeskId stay unset.
   /// </summary>
   private bool bAll;
   private decimal PartitionId;
   private decimal DeskId;
   public XNamespace ns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";
    #region Transactional

    /// <summary>
    /// The request data is either exactly "All" or "PartitionID|DeskID", for example "1|42". Any
    /// other text fails in decimal.Parse, or with an index error if there is no '|'.
    /// </summary>
    public override bool Initialize()
        {
            //based on what is passed in the variables that are windows variables   
            if (hermes.MTTransaction.Request.Data.Equals("All"))
            {
                bAll = true;
            }
            else
            {
                bAll = false;
                string[] theIds = hermes.MTTransaction.Request.Data.Split('|');
                PartitionId = decimal.Parse(theIds[0]);
                DeskId = decimal.Parse(theIds[1]);
            }


            return base.Initialize();
        }

    /// <summary>
    /// This wil either process all the desk, or just one
    /// </summary>
    /// <returns></returns>
    public override bool Process()
    {
        if (bAll)
        {
            // Every desk is walked in its own partition, and the template directories are worked
            // out from each desk's partitionId and ref.
            DataObject DesksData = DesksDataProvider.GetDesks();
            if (DesksData != null)
            {
                CustomFieldXml objCustomFieldXml = null;
                foreach (DataRecord dr in DesksData.DataRecord)
                {
                    // A missing id or partitionId reads as -1 and still produces a directory walk.
                    decimal id = dr.FindValue<decimal>("id", -1);
                    decimal pId = dr.FindValue<decimal>("partitionId", -1);
                    string serviceDeskName = dr.FindValue<string>("ref", "");
                    objCustomFieldXml = new CustomFieldXml(pId , id);
                    WalkDirectories(objCustomFieldXml, pId, serviceDeskName);

                }
            }

        }
        else
        {
            // A single desk has its name looked up from its id, so the same walk as in the
            // all-desks branch can run.
            string serviceDeskName = CommonDataProvider.GetDeskRef(DeskId, PartitionId);
            CustomFieldXml objCustomFieldXml = new CustomFieldXml(PartitionId , DeskId);
            WalkDirectories(objCustomFieldXml, PartitionId, serviceDeskName);
        }


        return true;
   }

    #endregion

    #region Private Methods


    /// <summary>
    /// Repairs one edit template file.
    /// If the file doesn't need any change, doesn't do anything
    /// </summary>
    /// <param name="FileName"></param>
    private void DoFix(string FileName)
    {
        bool bChanged = false;
        // The whole file is loaded and saved only when a repair was made, so untouched files keep
        // their timestamps and formatting.
        XDocument doc = XDocument.Load(FileName);
        // SingleOrDefault throws if more than one MetaObject is named "unnamed"; that exception is
        // caught and logged per file by the caller.
        XElement NotesElement = doc.Descendants(ns + "MetaForm").
            Elements(ns + "MetaObject").
            Select(element => new
            {
                element,
                nAttribute = element.Attribute("name")
            }).
            Where(a => a.nAttribute != null && a.nAttribute.Value == "unnamed").
            Select(a => a.element).
            SingleOrDefault();

        if (NotesElement != null)
        {
            // Controllers are matched only when conduit, plugin and className are all set to the
            // old values, compared case-insensitively. A controller that has already been repaired
            // no longer matches, so running the job again changes nothing.
            var elemic = NotesElement.Descendants(ns + "InteractionController").
                Select(element => new
                {
                    element,
                    cnAttribute = element.Attribute("className")
                }).
                Select(a => new
                {
                    classItem = a,
                    conduitAttribute = a.element.Attribute("conduit")
                }).
                Select(a => new
                {
                    conduitItem = a,
                    pluginAttribute = a.classItem.element.Attribute("plugin")
                }).
                Where(a => a.conduitItem.conduitAttribute != null
                            && string.Compare(a.conduitItem.conduitAttribute.Value, "MaintServDesk", true) == 0
                            && a.pluginAttribute != null
                            && string.Compare(a.pluginAttribute.Value, "MaintServDesk", true) == 0
                            && a.conduitItem.classItem.cnAttribute != null
                            && string.Compare(a.conduitItem.classItem.cnAttribute.Value, "rLookupContact", true) == 0
                            ).Select(
                    a => a.conduitItem.classItem.element).ToList();

            if (elemic != null && elemic.Count > 0)
            {
                foreach (var element in elemic)
                {
                    // All three attributes are rewritten together, so a controller never ends up
                    // partly converted.
                    element.SetAttributeValue("conduit", "ServiceDesk");
                    element.SetAttributeValue("plugin", "ServiceDesk.Common");
                    element.SetAttributeValue("className", "OrgLookup");
                }
                bChanged = true;
            }
        }//end if NotesElement != null

        // This is a separate search from the one above, so the noteGrid repair runs even when no
        // "unnamed" object exists.
        XElement NotesElement2 = doc.Descendants(ns + "MetaForm").
                    Elements(ns + "MetaObject").
                    Select(element => new
                    {
                        element,
                        nAttribute = element.Attribute("name")
                    }).
                    Where(a => a.nAttribute != null && a.nAttribute.Value == "noteGrid").
                    Select(a => a.element).
                    SingleOrDefault();

        if (NotesElement2 != null)
        {
            //Find deleteNote
            XElement deleteElement = NotesElement2.Descendants(ns + "InteractionController").
                Select(element => new
                {
                    element,
                    nAttribute = element.Attribute("name")
                }).
                Select(a => new
                {
                    nameItem = a,
                    validateAttribute = a.element.Attribute("validate")
                }).
                Where(a => a.nameItem.nAttribute != null
                            && string.Compare(a.nameItem.nAttribute.Value, "deleteNote", true) == 0
                            && (a.validateAttribute == null
                            || string.Compare(a.validateAttribute.Value, "false", true) != 0)
                            ).Select(
                    a => a.nameItem.element).SingleOrDefault();

            if (deleteElement != null)
            {
                // When the attribute is missing it is added, and when it is present its value is
                // replaced with "false".
                XAttribute attr = deleteElement.Attribute("validate");
                if (attr != null)
                {
                    attr.Value = "false";
                }
                else
                {
                    attr = new XAttribute("validate", "false");
                    deleteElement.Add(attr);
                }
                bChanged = true;
            }

        }//end if NotesElement != null
        
        //savechanges
        if (bChanged)
        {
            doc.Save(FileName);
        }
   }

   /// <summary>
   /// walks the default, custom and service desk directories and repairs the templates;
   /// a service desk file is only repaired when no default or custom file has the same name
   /// </summary>
   /// <param name="cXml"></param>
   /// <param name="pId"></param>
   /// <param name="serviceDeskName"></param>
    private void WalkDirectories(CustomFieldXml cXml, decimal pId, string serviceDeskName)
    {

        string restpath = CommonStrings.BaseEditingTemplatesKey;
        DirectoryInfo di = new DirectoryInfo(Path.Combine( Util.GetPathXML() ,restpath) );
        // Files are searched for recursively. A missing default directory throws, and that
        // exception is not caught inside this method.
        FileInfo[] rgFiles = di.GetFiles("*.xml", SearchOption.AllDirectories);

        //ServiceDesk Directories
        restpath = string.Format(CommonStrings.EditingTemplates_Dir, pId, serviceDeskName);
        DirectoryInfo sdDi = new DirectoryInfo(Path.Combine(Util.GetPathXML(), restpath));
        // A desk directory that does not exist yet has no desk files to repair.
        FileInfo[] sdFiles = sdDi.Exists ? sdDi.GetFiles("*.xml", SearchOption.AllDirectories) : null;

        if (rgFiles != null)
        {
            foreach (FileInfo file in rgFiles)
            {
                string theFile = file.FullName;
                // One bad file is logged and skipped, so the rest of the walk still runs.
                try
                {
                    DoFix(file.FullName);
                }
                catch (Exception ex)
                {
                    CommonFunctions.LogException(pId, ex, "Error Handling CustomTemplatesFix '{0}'", theFile);
                }
            }
        }

        //check the custom directory
        FileInfo[] rgCustomFiles = null;
        restpath = string.Format(CommonStrings.CustomEditingTemplates_Dir, pId);
        di = new DirectoryInfo(Path.Combine(Util.GetPathXML(), restpath));
        // The custom directory is optional for each partition and is only read when it exists.
        if (di.Exists)
        {
            rgCustomFiles = di.GetFiles("*.xml", SearchOption.AllDirectories);
            // The guard tests rgFiles, not rgCustomFiles. The restpath assigned below is not used
            // after this point.
            if (rgFiles != null)
            {

                //ServiceDesk Directories
                restpath = string.Format(CommonStrings.EditingTemplates_Dir, pId, serviceDeskName);
                
                foreach (FileInfo file in rgCustomFiles)
                {
                    string theFile = file.FullName;
                    try
                    {
                        DoFix(file.FullName);
                    }
                    catch (Exception ex)
                    {
                        CommonFunctions.LogException(pId, ex, "Error Handling CustomTemplatesFix '{0}'", theFile);
                    }
                }
            }

        }

        // now walk the service desk files
        if (sdFiles != null)
        {
            foreach (FileInfo file in sdFiles)
            {
                // A desk file is skipped when a default or custom file has the same name, ignoring
                // case, because that file has already been handled above.
                FileInfo found = null;
                string theFile = file.FullName;
                try
                {
                    if (rgFiles != null)
                    {
                        found = (from xx in rgFiles
                                 where xx.Name.Equals(file.Name, StringComparison.CurrentCultureIgnoreCase)
                                 select xx).FirstOrDefault();
                    }
                    if (found == null && rgCustomFiles != null)
                    {
                        found = (from xxxX in rgCustomFiles
                                 where xxxX.Name.Equals(file.Name, StringComparison.CurrentCultureIgnoreCase)
                                 select xxxX).FirstOrDefault();
                    }
                    if (found == null)
                    {
                        DoFix(file.FullName);
                    }
                }
                catch (Exception ex)
                {
                    CommonFunctions.LogException(pId, ex, "Error Handling CustomTemplatesFix '{0}'", theFile);
                }

            }
        }

    }
    #endregion
}
}
