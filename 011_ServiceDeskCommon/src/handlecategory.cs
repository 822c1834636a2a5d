/*
 * Runs one of two category maintenance modes, chosen by the request text. With the
 * "CategoryEdited::" prefix, the rest of the text is a category reference, the partition comes
 * from the message header, and Process recomputes category full text for each ticket the provider
 * returns for that category. Otherwise the first pipe field is the partition, and two default
 * flags decide whether Process recomputes missing full text and rewrites category values inside
 * stored procedure XML for every returned partition that has desks. Per-record try blocks keep one
 * bad ticket, parameter or save from stopping the rest. Once the pass finishes, the flags are set
 * to "0" so it does not repeat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.Models;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.Procedures.SDProcedures;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.DataAccess.Desks;

namespace ServiceDesk.Common
{
    public class HandleCategory : TransactionGenericBase
    {
        /// <summary>
        /// Filled only in edit mode; the other mode never reads it.
        /// </summary>
        private string categoryRef = string.Empty;
        /// <summary>
        /// Set by Initialize and used by Process to pick the branch.
        /// </summary>
        private bool categoryEdited = false;
        /// <summary>
        /// Comes from the header in edit mode and from the first data field otherwise.
        /// </summary>
        private decimal partitionId = 0;

        /// <summary>
        /// Prefix marking an edit request; the text after it is taken as the category reference,
        /// unparsed.
        /// </summary>
        static String CATEGORY_EDIT = "CategoryEdited::";

        public override bool Initialize()
        {
            if (hermes.MTTransaction.Request.Data.StartsWith(CATEGORY_EDIT))
            {
                categoryEdited = true;
                categoryRef = hermes.MTTransaction.Request.Data.Substring(CATEGORY_EDIT.Length);
                // The partition comes from the message header here, not from the request data.
                partitionId = decimal.Parse(hermes.HermesHeader.PartitionId);
            }
            else
            {
               // Only the first field is used; a non-numeric value throws a FormatException here.
               string[] HandleCategoriesData = hermes.MTTransaction.Request.Data.Split('|');

                partitionId = decimal.Parse(HandleCategoriesData[0]);
            }

            return base.Initialize();
        }

        public override bool Process()
        {
            if (categoryEdited)
            {
                // A null result means nothing is updated; each returned record supplies its own
                // category key.
                DataObject dataObject = CategoriesDataProvider.GetTicketsAssignedToCategoryOrDescendants(categoryRef, partitionId);

                if (dataObject != null)
                    // loop trough the tickets and update CategoryFullText
                    foreach (DataRecord dr in dataObject.DataRecord)
                        UpdateCategoryFullTextForIncidentSet(dr.FindValue<decimal>("id", 0),
                                                            partitionId,
                                                            dr.FindValue<decimal>("sdCategoryFK", 0));
            }
            // This flag may be set in the Admin until needed to be checked for new partitions
            // Default is 1
            else
            {
                try
                {
                    // Both flags are looked up for the request's partition.
                    DataRecord dvcategoryFullText = DefaultsDataProvider.GetDefault(partitionId, enums.defaults.ReprocessCategoryFullText);
                    DataRecord mrReplaceOldCategoryRecords = DefaultsDataProvider.GetDefault(partitionId, enums.defaults.HandleProcCategoryReplacement);

                    bool doFullText = false;
                    // A missing default or a value of 1 turns the step on; any other value, such
                    // as the "0" written at the end, turns it off until it is set back to 1.
                    if (dvcategoryFullText == null || dvcategoryFullText.FindValue<Int32>("value") == 1)
                        doFullText = true;

                    bool doProcCategoryReplacement = false;
                    if (mrReplaceOldCategoryRecords == null || mrReplaceOldCategoryRecords.FindValue<Int32>("value") == 1)
                        doProcCategoryReplacement = true;

                    if (doFullText)
                    {
                        // Takes no partition argument, and each record's own partition is used, so
                        // this pass is not limited to the request's partition.
                        DataObject dataObject = CategoriesDataProvider.GetTicketsWithoutCategoryFullText();
                        // loop through the tickets and update CategoryFullText (if any)
                        foreach (DataRecord dr in dataObject.DataRecord)
                            UpdateCategoryFullTextForIncidentSet(dr.FindValue<decimal>("id", 0),
                                                                dr.FindValue<decimal>("partitionid", 0),
                                                                dr.FindValue<decimal>("sdCategoryFK", 0));
                    }
                    // The procedure pass runs if either flag is on, but inside it the rename and
                    // the category rewrite are each gated by their own flag.
                    if (doProcCategoryReplacement || doFullText)
                    {
                        DataObject data = DesksDataProvider.GetPartitionsWithDesks();
                        if (data != null)
                        {
                            foreach (DataRecord d in data.DataRecord)
                            {
                                // A record without a partition yields -1 and is skipped.
                                decimal deskPartitionId = d.FindValue<decimal>("partitionId", -1);

                                if (deskPartitionId != -1)
                                {
                                    // Get the default desk - its name is the placeholder for the default category
                                    string strDefaultName = string.Empty;

                                    // The default desk's ref is the last tie-break prefix below;
                                    // it stays empty when no default desk is returned.
                                    DataRecord drDefaultDesk = DesksDataProvider.GetDefaultDesk(deskPartitionId);
                                    if (drDefaultDesk != null)
                                        strDefaultName = drDefaultDesk.FindValue<string>("ref","");

                                    // get categories and add to categoryList
                                    DataObject dataObject = CategoriesDataProvider.GetCategoryFullPathWithPipes("", deskPartitionId);
                                    // Built once per partition and reused for every procedure in
                                    // it.
                                    List<CategoryFullPath> categoryList = CategoryFullPath.BuildCategoryFullPathList(dataObject);

                                    DataObject procs = SDProceduresDataProvider.GetProcedure(deskPartitionId);

                                    foreach (DataRecord drProc in procs.DataRecord)
                                    {
                                        string procXml = drProc.FindValue<string>("procBody","");
                                        // Ref prefix for the second tie-break, so a category under
                                        // this procedure's own tree wins.
                                        string sProcessKey = drProc.FindValue<string>("treeFullPath", "");

                                        // Both strings are matched as raw text in the stored XML,
                                        // not as parsed attributes.
                                        string strsubCategoryString = "value=\"SubCategory\"";
                                        string strcategoryString = "value=\"Category\"";

                                        bool bxmlChanged = false;
                                        // Replaces every occurrence of value="SubCategory" in the
                                        // body with value="Category", so the rewrite below also
                                        // finds those parameters.
                                        if (doFullText && procXml.IndexOf(strsubCategoryString) > -1)
                                        {
                                            // we handle both... switch subCategory for Category"
                                            procXml = procXml.Replace(strsubCategoryString, strcategoryString);
                                            bxmlChanged = true;
                                        }

                                        // The cheap text check avoids parsing XML that has no
                                        // Category value.
                                        if (doProcCategoryReplacement && procXml.IndexOf(strcategoryString) > -1)
                                        {
                                            bool bCateoryUpdated = false;
                                            // ns qualifies the Parameter elements and nsPS the
                                            // FLOWCHART_ elements queried below.
                                            XNamespace ns = "http://www.pridavex.com/vsa/2008/12/Scripting";
                                            XNamespace nsPS = "http://www.pridavex.com/vsa/2008/09/PresentationServices";
                                            XDocument xmlDoc = XDocument.Parse(procXml);

                                            // Finds list parameters named PropertyName with value
                                            // Category under a
                                            // FLOWCHART_PARAMETERS_/FLOWCHART_PARAMETER_ chain;
                                            // their sibling Value parameter holds the category
                                            // text to rewrite.
                                            List<XElement> flowChartResult = xmlDoc.Descendants().Elements(nsPS + "FLOWCHART_PARAMETERS_")
                                                .Elements(nsPS + "FLOWCHART_PARAMETER_")
                                                .Elements(nsPS + "FLOWCHART_LIST_PARAMETER_")
                                                .Select(item => new { item, nAttribute = item.Attribute("name") })
                                                .Select(a => new { a, vAttribute = a.item.Attribute("value") })
                                                .Where(a => (a.a.nAttribute != null && a.a.nAttribute.Value.Equals("PropertyName") && a.vAttribute != null && a.vAttribute.Value.Equals("Category")))
                                                .Select(a => a.a.item)
                                                .ToList();

                                            foreach (XElement el in flowChartResult)
                                            {
                                                // The grandparent is the FLOWCHART_PARAMETERS_
                                                // element, so the lookup below searches across all
                                                // of its FLOWCHART_PARAMETER_ children.
                                                var parent = el.Parent.Parent;
                                                try
                                                {
                                                    // Single throws when there is no sibling Value
                                                    // parameter or more than one, and a missing name
                                                    // attribute throws too. The catch below then
                                                    // skips only this parameter.
                                                    var StringOrBoolType = parent.Elements(nsPS + "FLOWCHART_PARAMETER_").Elements(nsPS + "FLOWCHART_STRING_PARAMETER_").Where(item => (item.Attribute("name").Value.Equals("Value"))).Single();

                                                    string ValueStr = StringOrBoolType.Attribute("value").Value;
                                                    // Candidates match on CodeRef, ignoring case under
                                                    // the current culture.
                                                    List<CategoryFullPath> foundList = categoryList.FindAll(cE => cE.CodeRef.Equals(ValueStr, StringComparison.CurrentCultureIgnoreCase));

                                                    if (foundList.Count > 0)
                                                    {
                                                        CategoryFullPath foundCategory = null;
                                                        // Tie-break order: an exact CategoryPath match, then
                                                        // a Ref under the procedure key, then a Ref under
                                                        // the default desk name, else the first candidate.
                                                        // Example: value "Printer" with process key "HR" and
                                                        // no exact path match picks the candidate whose Ref
                                                        // starts with "HR||".
                                                        if (foundList.Count > 1)
                                                        {
                                                            if ((foundCategory = foundList.Find(cE => cE.CategoryPath.Equals(ValueStr, StringComparison.CurrentCultureIgnoreCase))) == null)
                                                                if ((foundCategory = foundList.Find(cE => cE.Ref.StartsWith(sProcessKey + "||", StringComparison.CurrentCultureIgnoreCase))) == null)
                                                                    if (!StringExtender.IsNullOrEmpty(strDefaultName))
                                                                        foundCategory = foundList.Find(cE => cE.Ref.StartsWith(strDefaultName + "||", StringComparison.CurrentCultureIgnoreCase));
                                                            if (foundCategory == null)
                                                                foundCategory = foundList[0];
                                                        }
                                                        else
                                                            foundCategory = foundList[0];

                                                        // Writes only when the stored value differs from the
                                                        // full path, so values already holding the path
                                                        // leave the procedure unsaved.
                                                        if (!ValueStr.Equals(foundCategory.CategoryPath, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            StringOrBoolType.SetAttributeValue("value", foundCategory.CategoryPath);
                                                            bxmlChanged = true;
                                                            bCateoryUpdated = true;
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                    // We forgot about this then or we have some kind of legacy conversion with bad data
                                                }
                                            }

                                            // Second pass over plain Parameter elements whose
                                            // value is Category, each paired with its sibling
                                            // named Value under the same parent.
                                            List<XElement> Parameters = xmlDoc.Descendants().Elements(ns + "Parameter")
                                                .Where(item => item.Attribute("value").Value.Equals("Category"))
                                                .ToList();

                                            foreach (XElement el in Parameters)
                                            {
                                                var parent = el.Parent;
                                                if (parent != null)
                                                {
                                                    try
                                                    {
                                                        // Single throws on zero or several Value siblings,
                                                        // and the catch below skips just this parameter.
                                                        var sibling = parent.Elements(ns + "Parameter").Where(item => item.Attribute("name").Value.Equals("Value")).Single();

                                                        string ValueStr = sibling.Attribute("value").Value;
                                                        List<CategoryFullPath> foundList = categoryList.FindAll(cE => cE.CodeRef.Equals(ValueStr, StringComparison.CurrentCultureIgnoreCase));

                                                        if (foundList.Count > 0)
                                                        {
                                                            CategoryFullPath foundCategory = null;
                                                            // Same tie-break order as the flowchart pass above.
                                                            if (foundList.Count > 1)
                                                            {
                                                                if ((foundCategory = foundList.Find(cE => cE.CategoryPath.Equals(ValueStr, StringComparison.CurrentCultureIgnoreCase))) == null)
                                                                    if ((foundCategory = foundList.Find(cE => cE.Ref.StartsWith(sProcessKey + "||", StringComparison.CurrentCultureIgnoreCase))) == null)
                                                                        if (!StringExtender.IsNullOrEmpty(strDefaultName))
                                                                            foundCategory = foundList.Find(cE => cE.Ref.StartsWith(strDefaultName + "||", StringComparison.CurrentCultureIgnoreCase));
                                                                if (foundCategory == null)
                                                                    foundCategory = foundList[0];
                                                            }
                                                            else
                                                                foundCategory = foundList[0];

                                                            if (!ValueStr.Equals(foundCategory.CategoryPath, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                sibling.SetAttributeValue("value", foundCategory.CategoryPath);
                                                                bxmlChanged = true;
                                                                bCateoryUpdated = true;
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        // We forgot about this then or we have some kind of legacy conversion with bad data
                                                    }
                                                }
                                            }

                                            // Re-serialises only after a category value changed;
                                            // the SubCategory rename alone keeps the text-replaced
                                            // body, unreformatted.
                                            if (bCateoryUpdated)
                                            {
                                                StringBuilder sb = new StringBuilder();
                                                using (TextWriter tr = new StringWriter(sb))
                                                {
                                                    xmlDoc.Save(tr);
                                                }
                                                procXml = sb.ToString();
                                            }
                                        }

                                        // Covers both the SubCategory rename and the category
                                        // rewrite.
                                        if (bxmlChanged)
                                        {
                                            decimal procId = drProc.FindValue<decimal>("id", 0);
                                            try
                                            {
                                                // A failed save is logged against the request's
                                                // partition, not the desk partition, and the loop
                                                // moves on to the next procedure.
                                                SDProceduresDataProvider.AddEditProcedure(procId, procXml);
                                            }
                                            catch (Exception ex)
                                            {
                                                string idsdEscalationTargetMap = "procId=" + procId.ToString() + ". ";

                                                CommonFunctions.LogException(partitionId, ex, "Error processing Categories: " + idsdEscalationTargetMap);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The flags are reset only for the request's partition, though the
                        // procedure pass covered every returned partition; per-record failures
                        // caught above do not stop the reset.
                        if (doFullText)   
                            DefaultsDataProvider.AddEditDefault(partitionId, "0", enums.defaults.ReprocessCategoryFullText, "Handle Categories");

                        if (doProcCategoryReplacement)
                            DefaultsDataProvider.AddEditDefault(partitionId, "0", enums.defaults.HandleProcCategoryReplacement, "Handle Proc Categories");
                    }
                }
                catch (Exception ex)
                {
                    // Failures outside the per-record catches, such as an XML parse error, end the
                    // run here before the flags are reset, so the next run repeats the work.
                    CommonFunctions.LogException(partitionId, ex, "Error processing Categories");
                }
            }

            return true;
        }

        /// <summary>
        /// Shared by both branches; each caller passes all three values, with 0 when a record lacks
        /// the column.
        /// </summary>
        private void UpdateCategoryFullTextForIncidentSet(decimal id = 0, decimal partitionID = 0, decimal catID = 0)
        {
            // in try catch - one record will not derail the following records
            try
            {
                CategoriesDataProvider.UpdateCategoryFullText(id, partitionID, catID);
            }
            catch (Exception ex)
            {
                // Logged under the ticket's own partition, so entries from the cross-partition
                // pass land in the right partition.
                string sIdanddpartitionID = "id=" + id.ToString() + ", partitionid=" + partitionID.ToString() + ", categoryID=" + catID.ToString() + ". ";

                CommonFunctions.LogException(partitionID, ex, "Error processing Categories: " + sIdanddpartitionID);
            }
        }
    }
}
